/*
 * A conversation row control that binds to itself: the constructor sets the control and its delete
 * button as their own data context. The capitalized properties raise PropertyChanged through Set
 * so that bindings update. Lowercase twins such as friendName, time and nicheng are plain
 * auto-properties with no notification. MarkerNum also shows or hides the corner marker directly.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMFriendRecordList.xaml 的交互逻辑：旧版聊天的会话行
    /// </summary>
    public partial class IMFriendRecordList : UserControl, INotifyPropertyChanged
    {
        public IMFriendRecordList()
        {
            InitializeComponent();
            DataContext = this;
            btndelRecord.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on every set, even when the value is unchanged; CallerMemberName
        /// supplies the calling property's name.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string _FriendName, _Msg, _Time, _MarkerNum;
        private ImageSource _ImgSource;
        private int _unReadNum;

        public int Id { get; set; }
        public string FriendName { get => _FriendName; set => Set(ref _FriendName, value); }
        public string friendName { get; set; }
        public string nicheng { get; set; }
        public string Msg { get => _Msg; set => Set(ref _Msg, value); }
        public string Time { get => _Time; set => Set(ref _Time, value); }
        public string time { get; set; }
        public string timestamp { get; set; }
        public string MarkerNum
        {
            get => _MarkerNum;
            set
            {
                Set(ref _MarkerNum, value);
                // Hidden for null, empty or exactly "0"; any other text shows it, so "00" would
                // still display.
                xCornerMarker.Visibility = string.IsNullOrEmpty(value) || value == "0" ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        /// <summary>
        /// Raises a notification but leaves the corner marker alone; only MarkerNum changes it.
        /// </summary>
        public int unReadNum { get => _unReadNum; set => Set(ref _unReadNum, value); }
        public int nf { get; set; }
        public ImageSource ImgSource { get => _ImgSource; set => Set(ref _ImgSource, value); }
        public string touxUrl { get; set; }
    }
}
