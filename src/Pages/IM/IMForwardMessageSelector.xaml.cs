/*
 * A window for picking a forward target. On load it fetches the friends, drops the current
 * conversation and the entry named 官方客服, fills a display name and head image for each, and binds
 * the list. Clicking a friend stores it in FriendInfo and closes the window. Closing it any other
 * way leaves FriendInfo null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Business;
using pelriLin.Pages.IM.IMClass;
using pelriLin.Windows;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMForwardMessageSelector.xaml 的交互逻辑：选择转发的好友
    /// </summary>
    public partial class IMForwardMessageSelector : Window
    {
        public IMForwardMessageSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 当前会话，不在可选列表中
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 选中的好友；未选为 null
        /// </summary>
        public IMFriendInfo FriendInfo { get; private set; }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var api = await VLogic.GetFriendsByName(null);
            if (!api.IsSuccess)
            {
                // On failure only a toast shows; the list stays unbound and the no-friend marker
                // is left as it was.
                VToastBox.Show(this, api.msg, 60, 170, 2000, VToastState.Error);
                return;
            }
            // A null list is treated as empty, which then shows the no-friend marker.
            var friends = (api.As() ?? new System.Collections.Generic.List<IMFriendInfo>())
                .Where(x => x.groupId != GroupId && x.surfaceName != "官方客服").ToList();
            foreach (var item in friends)
            {
                // IsNullOrWhiteSpace sends a remark of only spaces to the surface-name fallback.
                item.NewName = string.IsNullOrWhiteSpace(item.remarkName) ? item.surfaceName : item.remarkName;
                // Head images are fetched one by one before binding, so the list appears only
                // after every image is loaded.
                item.HeadImage = await IMImage.GetHeadPhoto(item.headImgUrl);
            }
            xNoneFriend.Visibility = friends.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            xList.ItemsSource = friends;
        }

        private void Friend_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FriendInfo = (sender as FrameworkElement).DataContext as IMFriendInfo;
            this.Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // DragMove must run while the left button is held down, as it is inside this
            // mouse-down handler.
            this.DragMove();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
