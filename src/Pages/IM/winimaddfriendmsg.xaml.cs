/*
 * Dialog that sends a friend request. On load it fills the request box with a self-introduction
 * built from the signed-in user's profile name. OK submits that text for the target id and then
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Pages.User;
using pelriLin.tools;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMAddFriendMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winIMAddFriendMsg : System.Windows.Window
    {
        /// <summary>
        /// Target of the request. The caller must set it before OK is clicked, because the (int)
        /// cast throws when it is null.
        /// </summary>
        public int? id;
        public winIMAddFriendMsg()
        {
            InitializeComponent();

        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private async void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            var ret = await CloudPhoneBLL.ApplyAddFriend((int)id, rtxtfriendReq.Text);
            // Only a zero result clears the box, and the window closes on every result.
            if(ret == 0)
                rtxtfriendReq.Clear();

            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var result = await Http.GetAsync<ApiResult<DataEx<PersonalInfoModel>>>(ApiUri.UserInfo, "application/json", VContext.AuthorizationHeader);
            // When the profile request fails, the cached username2 is used instead of surfaceName.
            if(result.IsSuccess)
                rtxtfriendReq.Text = "我是" + result.As().info.surfaceName;
            else
                rtxtfriendReq.Text = "我是" + VContext.User.username2;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
