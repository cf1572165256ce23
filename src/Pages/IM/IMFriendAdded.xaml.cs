/*
 * Lets the user search for another user by numeric username, then either open a chat with them or
 * add them as a friend. Loaded sets the main window title, hooks its title click and fetches an
 * invite link, and Unloaded unhooks the click. A successful search stores its payload in
 * iMFriendInfo, and the add button reads that field to choose one of three paths. Friends that are
 * accepted locally end with a local friend row and navigation to the message page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;
using pelriLin.Business;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMFriendAdded.xaml 的交互逻辑
    /// </summary>
    public partial class IMFriendAdded : Page
    {
        public IMFriendAdded()
        {
            InitializeComponent();

            // Attaching the title handler on Loaded pairs with its removal on Unloaded, so each
            // load of the page holds one subscription on the shared main window.
            this.Loaded += IMFriendAdded_Loaded;
            this.Unloaded += IMFriendAdded_Unloaded;
        }

        private void IMFriendAdded_Unloaded(object sender, RoutedEventArgs e)
        {
            // The main window is looked up again on every access, so it is checked before the
            // handler is detached.
            if(iMMainWindow != null)
                iMMainWindow.xspTitle.Click -= XspTitle_Click;
        }

        /// <summary>
        /// This runs as fire-and-forget from Loaded. If the call returns no model, the link box
        /// keeps its current text.
        /// </summary>
        private async void GetUrl()
        {
            var model = await CloudPhoneBLL.GetImPromoteUrl();
            if (model != null)
            {
                txtUrl.Text = model.url;
            }
        }

        private void IMFriendAdded_Loaded(object sender, RoutedEventArgs e)
        {
            iMMainWindow.IsShowTitle(true, "添加好友", null, false);
            iMMainWindow.xspTitle.Click += XspTitle_Click;
            GetUrl();
        }

        /// <summary>
        /// Clicking the title returns from the result view: it restores the title with a dark brush
        /// and hides the whole result area.
        /// </summary>
        private void XspTitle_Click(object sender, RoutedEventArgs e)
        {
            iMMainWindow.IsShowTitle(true, "添加好友", CommonEx.Brush("#333333"), false);
            
            xResult.Visibility = Visibility.Collapsed;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Any edit hides both outcome panels, so a result from an earlier username is never
            // shown next to new input.
            gNone.Visibility = gInfo.Visibility = Visibility.Collapsed;
            
            btnFind.IsEnabled = txtUsername.Text.Length > 0;
            qcImg.Visibility = txtUsername.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Set only by a successful search and reset to null at the start of each search;
        /// btnAdded_Click and AppendNativeFriendInfo both read it.
        /// </summary>
        IMFriendInfoEx iMFriendInfo;
        

        private async  void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // The trimmed input is compared with the current user's username2, and the search
            // stops with a warning toast when they match.
            if (txtUsername.Text.Trim() == VContext.User.username2)
            {
                VToastBox.Show(iMMainWindow, "不能添加自己为好友", 60d, 170d, 2000, VToastState.Warning, null);
                return;
            }

            // Cleared before the await, so a failed search leaves no earlier friend behind for the
            // add button.
            iMFriendInfo = null;
            gNone.Visibility = gInfo.Visibility = Visibility.Collapsed;

            var result = (await VLogic.FindIMFriendInfo(txtUsername.Text));

            var model = result.As();

            xResult.Visibility = Visibility.Visible;
         
            
            // Both the success flag and a non-null payload are needed; otherwise the "not found"
            // panel is shown.
            if (result.IsSuccess && model != null)
            {

                iMFriendInfo = model;

                gInfo.Visibility = Visibility.Visible;

                txtNikoname.Text = model.userInfo.surfaceName;

                // The button caption follows whetherFriend, the same flag btnAdded_Click branches
                // on.
                btnAdded.Content = model.userInfo.whetherFriend ? "发消息" : "添加";

                imgTouxiang.Source = await IMImage.GetHeadPhoto(model.userInfo.headImgUrl);
            } 
            else
            {
                gNone.Visibility = Visibility.Visible;
            }


            // The title switches to the search-result form on both outcomes.
            iMMainWindow.IsShowTitle(true, "搜索结果", CommonEx.Brush("#7E8495"), true);
        }



        private async  void btnAdded_Click(object sender, RoutedEventArgs e)
        {
            // An existing friend skips any server call and goes straight to the local record and
            // the chat.
            if (iMFriendInfo.userInfo.whetherFriend)
            {
                AppendNativeFriendInfo(iMFriendInfo.groupId);
            }
            else if(iMFriendInfo.friendtype == 3)
            {
                // friendtype 3 adds the user directly through the API, using the userId as a
                // string.
                var apiResult = await VLogic.AddIMFriend(iMFriendInfo.userInfo.userId.ToString());

                var model = apiResult.As();
                // With no payload, the method returns without writing anything locally.
                if (model == null)
                {
                    return;
                }
                // Records an "applyFriend" entry (msgType 10) in the local message store. The uid
                // is a new GUID in "N" format, which is 32 hex digits with no hyphens.
                iMHandler.InsertIMMessageData(new IMMessageData
                {
                    uid = Guid.NewGuid().ToString("N"),
                    type = "applyFriend",
                    msgType = 10,
                    headImgUrl = iMFriendInfo.userInfo.headImgUrl,
                    groupId = model.groupId,
                    createUserId = iMFriendInfo.userInfo.userId,
                    content = iMFriendInfo.userInfo.surfaceName,
                    surfaceName = iMFriendInfo.userInfo.surfaceName,
                    username = iMFriendInfo.userInfo.username,
                    timestamp = IMHandler.GetTimeStamp(),
                    createTime = IMHandler.GetTimeStamp()
                });
                AppendNativeFriendInfo(model.groupId.Value);
            }
            else
            {
                // Any other friendtype opens a modal dialog for the target userId instead of
                // adding directly.
                new winIMAddFriendMsg() { Owner = iMMainWindow, id = iMFriendInfo.userInfo.userId }.ShowDialog();
            }
        }

        private async void AppendNativeFriendInfo(int groupId)
        {
            // A local friend row is inserted only when IsIMFriend reports none for this username,
            // which avoids duplicates on repeated clicks. The navigation below happens either way.
            if(!await iMHandler.IsIMFriend(iMFriendInfo.userInfo.username))
            {
                iMHandler.InsertIMFriendData(new IMFriendData
                {
                    Username = iMFriendInfo.userInfo.username,
                    headImgUrl = iMFriendInfo.userInfo.headImgUrl,
                    surfaceName = iMFriendInfo.userInfo.surfaceName,
                    createUserId = iMFriendInfo.userInfo.userId,
                    groupId = groupId,
                    ctime = IMHandler.GetTimeStamp()
                });
            }

            iMMainWindow.xFrame.Navigate(new IMMessageBox() { LoadedFriendUsername = iMFriendInfo.userInfo.username });
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Emptying the text raises TextChanged, which disables Find and hides this clear icon.
            txtUsername.Text = "";
        }

        private void txtUsername_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtUsername.Text.Length > 0)
            {
                qcImg.Visibility = Visibility.Visible;
            }
        }

        private void txtUsername_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus always hides the clear icon; GotFocus shows it again only when there is
            // text.
            qcImg.Visibility = Visibility.Collapsed;
        }

        private IMMainWindow iMMainWindow => VWindow.Get<IMMainWindow>();

        private IMHandler iMHandler => SR<IMHandler>.Instace;

        private void txtUsername_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that CommonEx.IsNumber rejects is swallowed. Space is blocked separately
            // in PreviewKeyDown.
            if (!CommonEx.IsNumber(e.Text)){
                e.Handled = true;
            }
        }

        private void txtUsername_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void bdCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The invite link is placed on the clipboard before the confirmation dialog is shown.
            Clipboard.SetDataObject(txtUrl.Text);
            VDialogBox.Show(iMMainWindow, "复制链接成功，快快发送给好友，邀请好友加入双子星，和你一起畅玩云手机！", "提示", MessageBoxButton.OK, new string[] { "好的" });
        }
    }

    /// <summary>
    /// Search payload: friendtype picks the add path, and groupId is the conversation id used when
    /// the user is already a friend.
    /// </summary>
    public class IMFriendInfoEx
    {
        public int friendtype { get; set; }

        public int groupId { get; set; }
        public IMFriendInfo userInfo { get; set; }
    }
}
