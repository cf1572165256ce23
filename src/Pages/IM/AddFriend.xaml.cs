/*
 * Drives the add-friend page: the user types an 11-digit account, a search fills in the found
 * user's details, and the send-message and add-friend buttons reuse what that search stored.
 * Page_Loaded reconfigures the shared IM window's header for this page. A successful search writes
 * id, friend, igroudid, imgUrl and friendtype into fields, so btnSendMsg_Click and
 * btnAddFriend_Click only act on correct data after a search has succeeded. Adding either
 * completes straight away, saving a local record and opening the chat, or goes through a modal
 * request dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using vClientManage.Common;
using pelriLin.Pages.IM.IMClass;
using pelriLin.tools;
using pelriLin.Windows;
using pelriLin.Controls;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// AddFriend.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriend : Page
    {
        /// <summary>
        /// Set from the search result; the value 3 makes btnAddFriend_Click add the friend straight
        /// away instead of opening the request dialog.
        /// </summary>
        private int friendtype=0;
        public  int? id = 0;
        private int? igroudid = 0;
        private string imgUrl = "";
        private string friend = "";


        public AddFriend()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            txtSearch.Focus();
            // The search border starts in the blue focus colour; txtSearch_TextChanged switches it
            // to grey whenever the box is empty.
            bd.BorderBrush = new SolidColorBrush(Color.FromRgb(54, 102, 242));
            MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0);
            MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Hidden;
            MainWindow.iMWindow.bdSearch.Visibility = Visibility.Collapsed;
            MainWindow.iMWindow.lbimfriend.Content = "添加好友";
            MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Visible;
            MainWindow.iMWindow.spback.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// clearImage的鼠标左击清空文本框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtSearch.Clear();
        }

        /// <summary>
        /// txtSearch的文本变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Any edit hides the previous search result, so a stale user is never shown beside new
            // input.
            spFriend.Visibility = Visibility.Collapsed;
            spResult.Visibility = Visibility.Collapsed;


            clearImage.Visibility = txtSearch.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            bd.BorderBrush = new SolidColorBrush(Color.FromRgb(54, 102, 242));
            spResult.Visibility = Visibility.Hidden;
             if (txtSearch.Text.Trim().Length==0)
            {
                btnSearchFriend.IsEnabled = false;
                bd.BorderBrush = new SolidColorBrush(Color.FromRgb(228, 228, 228));
            }
            // The search button is enabled only for exactly 11 trimmed characters, and
            // PreviewTextInput blocks non-digits, so in practice 11 digits; for example "1380013"
            // stays disabled.
            if (txtSearch.Text.Trim()!="" && txtSearch.Text.Trim().Length == 11)
            {
                btnSearchFriend.IsEnabled = true;
               
            }
            else
            {
                btnSearchFriend.IsEnabled = false;
            }
        }

        /// <summary>
        /// 搜索好友账号事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnSearchFriend_Click(object sender, RoutedEventArgs e)
        {

            imgFriendTX.Source = null;
            lbFriendName.Content = null;

            // Searching for the logged-in user's own account stops here with a warning and no
            // server call.
            if (txtSearch.Text.Trim()== VContext.User.username2)
            {

                VToastBox.ShowWarning("不能添加自己为好友");
          
                return;
            }
            // A null response means no user was found; the else branch then shows spResult instead
            // of the friend panel.
            BaseListResponseF<BaseIMF> find = await CloudPhoneBLL.SearchFriend(txtSearch.Text.Trim());

            if (find != null)
            {
                spFriend.Visibility = Visibility.Visible;
                spResult.Visibility = Visibility.Hidden;
                friendtype = find.friendType;

                #region 搜索到好友

                id = find.userInfo.userId;
                friend = find.userInfo.surfaceName;
                igroudid = find.groupId;
                // The stored URL has every "?" removed and is later passed to showCAsync, while
                // the avatar itself is loaded from the unmodified headImgUrl.
                imgUrl = find.userInfo.headImgUrl.Replace("?", "");


                // The two branches differ only in the button: existing friends get "send message",
                // everyone else gets "add friend".
                if (find.userInfo.whetherFriend)
                {
                    imgFriendTX.Source = await IMImage.GetHeadPhoto(find.userInfo.headImgUrl);
                    lbFriendName.Content = find.userInfo.surfaceName;
                    btnSendMsg.Visibility = Visibility.Visible;
                    btnAddFriend.Visibility = Visibility.Collapsed;

                }
                else
                {
                    imgFriendTX.Source =  await IMImage.GetHeadPhoto(find.userInfo.headImgUrl);

                    lbFriendName.Content = find.userInfo.surfaceName;
                    btnSendMsg.Visibility = Visibility.Collapsed;
                    btnAddFriend.Visibility = Visibility.Visible;

                }
                #endregion
            }
            else
            {
                spResult.Visibility = Visibility.Visible;
                spFriend.Visibility = Visibility.Hidden;
          
            }
        }

        private void btnSendMsg_Click(object sender, RoutedEventArgs e)
        {
            // Switches the IM window to the chat-record menu, points iMRecord at the group stored
            // by the last search, and navigates to it; the OnLoading callback then shows the chat
            // with the stored avatar URL and name.
            VWindow.GetIM<IMWindow>().SelectedMenu(VWindow.GetIM<IMWindow>().imRecord);

            MainWindow.iMWindow.iMRecord.groupId = igroudid;
            MainWindow.iMWindow.xFriendList.Navigate(MainWindow.iMWindow.iMRecord);
            MainWindow.iMWindow.iMRecord.OnLoading = async () =>
            {
                await MainWindow.iMWindow.iMRecord.showCAsync(imgUrl, friend, 0, 0);
            };
        }

        /// <summary>
        /// 需要返回秒
        /// </summary>
        /// <returns></returns>
        private int GetCreatetime()
        {
            // The origin is 08:00 on 1 Jan 1970, so with a clock eight hours ahead of UTC the
            // result equals Unix seconds; for example, local 09:00 on that day gives 3600.
            DateTime dt_1970 = new DateTime(1970, 1, 1, 8, 0, 0);
            return Convert.ToInt32((DateTime.Now - dt_1970).TotalSeconds);
        }


        private async void btnAddFriend_Click(object sender, RoutedEventArgs e)
        {

            // friendtype 3 adds the friend directly with the id from the last search; any other
            // value opens a dialog that handles the request for that id instead.
            if (friendtype==3)
             {
                 addFriend add = await CloudPhoneBLL.AddFriend(id.Value);

                // Any status other than 0 falls through with no feedback and no navigation.
                if (add.status==0)
                {

                    Dispatcher.Invoke(new Action(() =>
                    {
                        #region 发送之后保存
                      // Builds a local chat entry of msgType 101 with id 0, holding the friend's
                      // name and the current time in seconds, and saves it under the new group's
                      // history file.
                      IMChatTextControl impost = new IMChatTextControl
                        {
                            msgType = 101,
                            id = 0,
                            groupId = add.groupId.ToInt32(),
                            contentMes = friend,
                            times = GetCreatetime().ToString(),
                            userId = 1,
                            createUserId = 1
                        };

                        ChatIm.save(impost, impost.groupId); 
                        #endregion
                    }));


                    VWindow.GetIM<IMWindow>().SelectedMenu(VWindow.GetIM<IMWindow>().imRecord);
                    MainWindow.iMWindow.lbsurfaceName.Content = add.surfaceName;
                    MainWindow.iMWindow.iMRecord.groupId = add.groupId;

                 
                  // showCAsync is not awaited, so navigation proceeds while the chat view loads.
                  MainWindow.iMWindow.iMRecord.showCAsync(imgUrl, friend, 0, 6);

                 MainWindow.iMWindow.xFriendList.Navigate(MainWindow.iMWindow.iMRecord);

                }
            }
            else
            {
                winIMAddFriendMsg addFriendMsg = new winIMAddFriendMsg();

                addFriendMsg.Owner = MainWindow.iMWindow;

                addFriendMsg.id = id;

                // ShowDialog blocks until the request dialog closes; the owner window is then
                // activated again.
                addFriendMsg.ShowDialog();

                addFriendMsg.Owner.Activate();

            }
        }

        /// <summary>
        /// 当文本框内容改变引发该事件(验证输入的内容必须为数字)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a non-digit character, so only digits reach the
            // box.
            Regex reg = new Regex("[^0-9]+");
            e.Handled = reg.IsMatch(e.Text);
        }

        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            clearImage.Visibility = txtSearch.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // The clear button is shown only while the box has focus and holds text.
            clearImage.Visibility = Visibility.Hidden;
        }
    }
}
