/*
 * One conversation entry in the chat list, bound to itself. Its display properties raise
 * PropertyChanged. UnreadNumber also toggles the unread badge, and IsSelected paints the
 * background directly. Hovering the entry shows its delete button. A left-button release anywhere
 * but on that button raises Selected. The remaining auto-properties hold ids, names and a URL for
 * the list's owner.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMMessageBoxFriend.xaml 的交互逻辑：聊天列表中的一个会话
    /// </summary>
    public partial class IMMessageBoxFriend : UserControl, INotifyPropertyChanged
    {
        public IMMessageBoxFriend()
        {
            InitializeComponent();
            DataContext = this;
            // Set explicitly as well, so the button's bindings also resolve against this control.
            btnDelete.DataContext = this;
            MouseEnter += (s, e) => btnDelete.Visibility = Visibility.Visible;
            // The delete button is visible only while the pointer is over the entry.
            MouseLeave += (s, e) => btnDelete.Visibility = Visibility.Collapsed;
        }

        public event EventHandler Selected;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// unreadNumber starts as "0", but the badge's visibility changes only when the
        /// UnreadNumber setter runs.
        /// </summary>
        private string nickname, message, lastTime, unreadNumber = "0";
        private ImageSource friendImage;
        private bool isSelected;

        public string Nickname { get => nickname; set { nickname = value; OnPropertyChanged(nameof(Nickname)); } }
        public string Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }
        public string LastTime { get => lastTime; set { lastTime = value; OnPropertyChanged(nameof(LastTime)); } }
        public string UnreadNumber
        {
            get => unreadNumber;
            set
            {
                unreadNumber = value;
                // The same rule as the setter's check: null, empty or "0" hides the badge, and any
                // other text shows it.
                xUnread.Visibility = string.IsNullOrEmpty(value) || value == "0" ? Visibility.Collapsed : Visibility.Visible;
                OnPropertyChanged(nameof(UnreadNumber));
            }
        }
        public ImageSource FriendImage { get => friendImage; set { friendImage = value; OnPropertyChanged(nameof(FriendImage)); } }
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // No PropertyChanged is raised here, so a binding to IsSelected does not refresh;
                // only the background changes.
                isSelected = value;
                xRoot.Background = value ? CommonEx.Brush("#E0E5F5") : Brushes.Transparent;
            }
        }
        public string SurfaceName { get; set; }
        public int Id { get; set; }
        public string Username { get; set; }
        public string Timestamp { get; set; }
        public string HeadImgUrl { get; set; }
        public int CreateUserId { get; set; }
        public int FriendType { get; set; }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release on the delete button or anything inside it does not select the entry, so
            // deleting a conversation does not also open it.
            if (e.OriginalSource is DependencyObject d && btnDelete.IsAncestorOf(d))
            {
                return;
            }
            Selected?.Invoke(this, EventArgs.Empty);
        }
    }
}
