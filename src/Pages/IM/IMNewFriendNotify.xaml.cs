/*
 * Page that lists pending friend applications fetched from the server, shows the selected one, and
 * lets the user accept it, delete its record, open a chat or delete the friend. On load the
 * applications get default text and head images and are bound to the list through DataList.
 * Changing the selection stores the item in CurrentInfo and fills one of two detail panels. The
 * message and delete buttons act on CurrentInfo, and the accept button falls back to it, so they
 * expect a selection to have happened first. Accept and record deletion remove the entry and show
 * the empty placeholder once DataList is empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Business;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMNewFriendNotify.xaml 的交互逻辑
    /// </summary>
    public partial class IMNewFriendNotify : Page
    {
        /// <summary>
        /// Expression-bodied, so VWindow.Get runs again on every access instead of caching the
        /// window.
        /// </summary>
        private IMMainWindow iMMainWindow => VWindow.Get<IMMainWindow>();
        private IMClass.IMHandler iMHandler => SR<IMClass.IMHandler>.Instace;

        /// <summary>
        /// Stays null when the load fails or returns no applications; otherwise it backs the list,
        /// and removals here update the bound list directly.
        /// </summary>
        private ObservableCollection<IMClass.IMFriendInfo> DataList;
        /// <summary>
        /// Item from the latest selection change; null until the first one.
        /// </summary>
        private IMClass.IMFriendInfo CurrentInfo;

        public IMNewFriendNotify()
        {
            InitializeComponent();
            Loaded += IMNewFriendNotify_Loaded;
        }

        /// <summary>
        /// The title is set before the request. On failure or an empty result the method returns
        /// before it touches the panels or binds anything.
        /// </summary>
        private async void IMNewFriendNotify_Loaded(object sender, RoutedEventArgs e)
        {
            iMMainWindow.IsShowTitle(true, "新的好友", null, false);

            var apiResult = await VLogic.FindNewFriends();
            if (apiResult.IsSuccess)
            {
                var friends = apiResult.As();
                if (friends == null || friends.Count == 0) return;

                spNone.Visibility = Visibility.Hidden;
                gRoot.Visibility = Visibility.Visible;

                DataList = new ObservableCollection<IMClass.IMFriendInfo>();
                foreach (var item in friends)
                {
                    // Applications without a message get a default text before display, so the
                    // detail panel never shows a blank message.
                    if (string.IsNullOrWhiteSpace(item.applyContent))
                    {
                        item.applyContent = "申请加你为好友";
                    }
                    // Head photos are awaited one at a time in list order, so the list is bound
                    // only after every image has been fetched.
                    item.HeadImage = await IMClass.IMImage.GetHeadPhoto(item.headImgUrl);
                    DataList.Add(item);
                }

                xNewFriends.ItemsSource = DataList;
            }
        }

        private async void xFriends_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, such as after an item is removed, the first entry is
            // selected and this pass continues with it.
            if (xNewFriends.Items.Count == 0) return;
            if (xNewFriends.SelectedItem == null)
                xNewFriends.SelectedItem = xNewFriends.Items[0];

            var info = xNewFriends.SelectedItem as IMClass.IMFriendInfo;
            // All three panels are hidden first, so only the one picked below stays visible.
            gAddUserInfo.Visibility = gUserInfo.Visibility = gDefult.Visibility = Visibility.Hidden;

            CurrentInfo = info;

            // The profile is requested for every selection but is read only in the status "1"
            // branch.
            var apiResult = await VLogic.GetFriendInfo(info.userId.ToString());
            // Status "1" shows the server profile in gUserInfo; any other status shows the
            // application panel filled from the list item itself.
            if (info.status == "1")
            {
                var friend = apiResult.As().userInfo;
                gUserInfo.Visibility = Visibility.Visible;
                lbFriendName.Content = friend.surfaceName;
                // Masks the middle four of eleven digits, e.g. 13812345678 becomes 138****5678; a
                // number without such a run of digits is left as is.
                lbphone.Content = System.Text.RegularExpressions.Regex.Replace(friend.phoneNumber, @"(\d{3})\d{4}(\d{4})", "$1****$2");

                SetDetailLabel(lblsex, friend.sex, "未填写");
                SetDetailLabel(lblarea, friend.workAddr, "未填写");
                SetDetailLabel(lbledu, friend.education, "未填写");
                SetDetailLabel(lbljob, friend.job, "未填写");

                imgfriendtoux.Source = await IMClass.IMImage.GetHeadPhoto(friend.headImgUrl);
            }
            else
            {
                gAddUserInfo.Visibility = Visibility.Visible;
                lbFriendName1.Content = info.surfaceName;
                lbphone1.Content = System.Text.RegularExpressions.Regex.Replace(info.phoneNumber, @"(\d{3})\d{4}(\d{4})", "$1****$2");
                txtApplyContent.Text = info.applyContent;
                imgfriendtoux1.Source = await IMClass.IMImage.GetHeadPhoto(info.headImgUrl);
            }

        }

        /// <summary>
        /// Null, empty or the placeholder itself counts as missing, and text2 is shown instead.
        /// </summary>
        private void SetDetailLabel(Label lbl, string text, string text2)
        {
            if (string.IsNullOrEmpty(text) || text == "未填写")
                lbl.Content = text2;
            else
                lbl.Content = text;
        }

        /// <summary>
        /// Uses CurrentInfo from the last selection. A local friend record is written only if one
        /// doesn't exist yet, with groupId taken from the server profile, and then the chat page
        /// opens for that username.
        /// </summary>
        private async void SendMessage_Click(object sender, RoutedEventArgs e)
        {
            var apiResult = await VLogic.GetFriendInfo(CurrentInfo.userId.ToString());
            var info = apiResult.As();
            if (!await iMHandler.IsIMFriend(CurrentInfo.username))
            {
                iMHandler.InsertIMFriendData(new IMClass.IMFriendData()
                {
                    Username = CurrentInfo.username,
                    headImgUrl = CurrentInfo.headImgUrl,
                    surfaceName = CurrentInfo.surfaceName,
                    createUserId = CurrentInfo.userId,
                    groupId = info.userInfo.groupId.Value,
                    ctime = IMClass.IMHandler.GetTimeStamp()
                });
            }

            iMMainWindow.xFrame.Navigate(new IMMessageBox() { LoadedFriendUsername = CurrentInfo.username });
        }

        private async void DeleteFriend_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the user confirms with OK.
            if (VDialogBox.Show(iMMainWindow, $"确定将好友\"{CurrentInfo.surfaceName}\"删除，同时删除与该好友的消息记录？", "提示", MessageBoxButton.OKCancel))
            {
                var result = await VLogic.DeleteIMFriend(CurrentInfo.userId.ToString());
                // Item1 reports server success and Item2 carries the error text. Local friend data
                // and messages, keyed by groupId, are removed only after the server succeeds.
                if (result.Item1)
                {
                    await iMHandler.DeleteIMFriend(CurrentInfo.username);
                    await iMHandler.DeleteIMMessage(CurrentInfo.groupId.Value);

                    DataList.Remove(CurrentInfo);

                    VToastBox.Show(iMMainWindow, "成功删除好友" + CurrentInfo.surfaceName, 60d, 170d, 2000, VToastState.Success);
                }
                else VToastBox.Show(iMMainWindow, result.Item2, 60d, 170d, 2000, VToastState.Error);
            }
        }

        private async void btnApped_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // A click inside a list row takes that row's item from the DataContext; otherwise the
            // selected CurrentInfo is used.
            var currentInfo = button.DataContext as IMClass.IMFriendInfo ?? CurrentInfo;
            var result = await VLogic.AgreeFriendApply(currentInfo.id.ToString());
            // Status "3001" shows the server message as a warning and drops the application from
            // the list without creating a friend.
            if (result.status == "3001")
            {
                VToastBox.Show(VWindow.Get<IMMainWindow>(), result.msg, 60d, 170d, 2000, VToastState.Warning);
                // Matched by id rather than by reference, so a different instance with the same id
                // is still found.
                var itm = DataList.Where(c => c.id == currentInfo.id).FirstOrDefault();
                DataList.Remove(itm);

                if (DataList.Count > 0)
                {
                    // ItemsSource is reassigned and the first entry selected, which refreshes the
                    // detail panel for the remaining items.
                    xNewFriends.ItemsSource = DataList;
                    xNewFriends.SelectedItem = xNewFriends.Items[0];
                }
                else
                {
                    gRoot.Visibility = Visibility.Hidden;
                    spNone.Visibility = Visibility.Visible;
                }
                return;
            }
            // On success a friend record with a notice text is added if missing. An
            // "applyAddFriend" message is then stored so the conversation has an entry. The
            // new-friend count is refreshed and the chat opens.
            if (result.IsSuccess)
            {
                var info = result.As();
                if (!await iMHandler.IsIMFriend(info.friendUsername))
                {
                    iMHandler.InsertIMFriendData(new IMClass.IMFriendData()
                    {
                        Username = info.friendUsername,
                        headImgUrl = info.friendHeadImgUrl,
                        surfaceName = info.surfaceName,
                        createUserId = currentInfo.userId,
                        groupId = info.groupId.Value,
                        ctime = IMClass.IMHandler.GetTimeStamp(),
                        content = "你已通过 " + info.surfaceName + " 的好友申请"
                    });
                }

                iMHandler.InsertIMMessageData(new IMClass.IMMessageData()
                {
                    uid = Guid.NewGuid().ToString("N"),
                    type = "applyAddFriend",
                    msgType = 0,
                    headImgUrl = info.friendHeadImgUrl,
                    groupId = info.groupId,
                    createUserId = currentInfo.userId,
                    content = info.surfaceName,
                    surfaceName = info.surfaceName,
                    username = info.friendUsername,
                    timestamp = IMClass.IMHandler.GetTimeStamp(),
                    createTime = IMClass.IMHandler.GetTimeStamp(),
                });
                iMMainWindow.LoadNewFriendCount();
                iMMainWindow.xFrame.Navigate(new IMMessageBox() { LoadedFriendUsername = info.friendUsername });
            }
        }

        /// <summary>
        /// The menu item's DataContext is the row's application. Its record is deleted on the
        /// server by id, and only on success is it removed locally with the same empty-list
        /// handling as the "3001" path.
        /// </summary>
        async private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as MenuItem).DataContext as IMClass.IMFriendInfo;
            var id = item.id.Value;
            if (await CloudPhoneBLL.DelFriendRecode(id))
            {
                var itm = DataList.Where(c => c.id == id).FirstOrDefault();
                DataList.Remove(itm);
                if (DataList.Count > 0)
                {
                    xNewFriends.ItemsSource = DataList;
                    xNewFriends.SelectedItem = xNewFriends.Items[0];
                }
                else
                {
                    gRoot.Visibility = Visibility.Hidden;
                    spNone.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
