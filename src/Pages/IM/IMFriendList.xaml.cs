/*
 * Shows the user's friend list, grouped and sorted by a first-character key, with a detail pane
 * for the selected friend and actions to message, delete or rename them. Loaded fetches every
 * friend, works out each display name and group key, sorts and filters the list, and then binds it
 * with grouping. Each selection change loads that friend's details from the server. The action
 * handlers work on CurrentInfo, the last selected item. Remark editing goes through a
 * winIMRemarkName dialog whose OK button is wired back to this control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMFriendList.xaml 的交互逻辑
    /// </summary>
    public partial class IMFriendList : UserControl
    {
        /// <summary>
        /// A new collection is created on every Loaded, so a reload never shows stale entries.
        /// </summary>
        private ObservableCollection<IMFriendInfo> DataList;

        /// <summary>
        /// The last selected friend; the message, delete and remark handlers all act on it.
        /// </summary>
        IMFriendInfo CurrentInfo;
        /// <summary>
        /// Kept as a field so the OK handler and UpdateRemarkName can read the dialog's text and
        /// close it.
        /// </summary>
        winIMRemarkName winRemark;
        public IMFriendList()
        {
            InitializeComponent();

            this.Loaded += IMFriendList_Loaded;

            this.Unloaded += (s,e) => { 
                if(iMMainWindow != null)
                    iMMainWindow.SetNoneSearch();
            };
        }

        private async void IMFriendList_Loaded(object sender, RoutedEventArgs e)
        {
            DataList = new ObservableCollection<IMFriendInfo>();
            xFriends.ItemsSource = DataList;
            iMMainWindow.IsSearchBox(true);
            // Passing null as the name asks for the whole friend list.
            var result = await VLogic.GetFriendsByName(null);
            if (result.IsSuccess)
            {
                var all = result.As();
                // With no data the placeholder is shown and gRoot is left as it was.
                if(all == null || all.Count == 0)
                {
                    gNoneMessageRecord.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    gNoneMessageRecord.Visibility = Visibility.Collapsed;

                    gRoot.Visibility = Visibility.Visible;

                    foreach (var item in all)
                    {
                        // Head images are loaded one after another, with one await per friend,
                        // before anything is bound.
                        item.HeadImage = await IMImage.GetHeadPhoto(item.headImgUrl);
                        
             
                        // The group key comes from the whole remark name when one is set, and
                        // otherwise from the first character of surfaceName. GetFirstCharCode
                        // returns a pair: Item1 is the group label and Item2 is the sort index.
                        // NewName uses the same remark-first rule.
                        var firstChar = CommonEx.GetFirstCharCode(string.IsNullOrWhiteSpace(item.remarkName) ? item.surfaceName[0].ToString() : item.remarkName);
                        item.NewName = string.IsNullOrWhiteSpace(item.remarkName) ? item.surfaceName : item.remarkName;
                        item.GroupType = firstChar.Item1;
                        item.GroupIndex = firstChar.Item2;
                    }

                    // OrderBy is a stable sort, so friends with the same index keep the order the
                    // server sent them in.
                    foreach (var item in all.OrderBy(x => x.GroupIndex))
                    {
                        // One fixed surfaceName is left out of the list. If that leaves nothing,
                        // the placeholder below is shown.
                        if(item.surfaceName != "官方客服")
                        {
                            DataList.Add(item);
                        }
                    }

                    if (DataList.Count == 0)
                    {
                        gNoneMessageRecord.Visibility = Visibility.Visible;
                        gRoot.Visibility = Visibility.Collapsed;
                        return;
                    }

                    xFriends.ItemsSource = DataList;

                    // Grouping on GroupType over a list already sorted by index makes the group
                    // headers appear in index order. Setting SelectedIndex to 0 raises
                    // SelectionChanged, which fills the detail pane.
                    CollectionViewSource.GetDefaultView(xFriends.ItemsSource).GroupDescriptions.Add(new PropertyGroupDescription("GroupType"));
                    xFriends.SelectedIndex = 0;
                }
            }
            else
            {
                gNoneMessageRecord.Visibility = Visibility.Visible;
            }
        }



        private async void xFriends_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (xFriends.Items.Count == 0) return;
            // When the selection is cleared, for example after the selected friend is deleted, the
            // first item is selected instead.
            if(xFriends.SelectedItem == null)
            {
                xFriends.SelectedItem = xFriends.Items[0];
            }

            var item = xFriends.SelectedItem as IMFriendInfo;

            CurrentInfo = item;

            // Details are fetched from the server on every selection rather than taken from the
            // list item. If userInfo is missing, the pane keeps its previous content.
            var info = (await VLogic.GetFriendInfo(item.userId.ToString())).As();
            var userInfo = info?.userInfo;
            if (userInfo == null) return;

            lbFriendName.Content = userInfo.surfaceName;
            // Masks the middle four digits of an eleven-digit run, so 12345678901 becomes
            // 123****8901. Text that does not match the pattern is shown unchanged.
            lbphone.Content = Regex.Replace(userInfo.phoneNumber, @"(\d{3})\d{4}(\d{4})", "$1****$2");
            if (string.IsNullOrWhiteSpace(userInfo.remarkName))
            {
                // Without a remark the label is empty, so the button sits flush left; with a
                // remark it gets a 10px gap.
                btnRemark.Margin = new Thickness(0, 6, 0, 0);
            }
            else
            {
                btnRemark.Margin = new Thickness(10, 6, 0, 0);
            }
            lblremark.Content = userInfo.remarkName;
            SetDetailLabel(lblsex, userInfo.sex, "未填写");
            SetDetailLabel(lblarea, userInfo.workAddr, "未填写");
            SetDetailLabel(lbledu, userInfo.education, "未填写");
            SetDetailLabel(lbljob, userInfo.job, "未填写");

            imgfriendtoux.Source = await IMImage.GetHeadPhoto(userInfo.headImgUrl);
        }

        private void SetDetailLabel(Label lbl, string text, string text2)
        {
            // An empty value, or one that already equals the placeholder literal, is drawn grey at
            // 14pt with the fallback text. Anything else is drawn dark with its own text.
            if (string.IsNullOrEmpty(text) || text == "未填写")
            {
                lbl.Foreground = CommonEx.Brush<SolidColorBrush>("#666666");
                lbl.FontSize = 14;
                lbl.Content = text2;
            }
            else
            {
                lbl.Foreground = CommonEx.Brush<SolidColorBrush>("#333333");
                lbl.Content = text;
            }
        }

        private async void SendMessage_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as in IMFriendAdded, except the local row stores the remark name as
            // surfaceName when a remark is set.
            if(!await iMHandler.IsIMFriend(CurrentInfo.username))
            {
                iMHandler.InsertIMFriendData(new IMFriendData
                {
                    Username = CurrentInfo.username,
                    headImgUrl = CurrentInfo.headImgUrl,
                    surfaceName = string.IsNullOrWhiteSpace(CurrentInfo.remarkName) ? CurrentInfo.surfaceName : CurrentInfo.remarkName,
                    createUserId = CurrentInfo.userId,
                    groupId = CurrentInfo.groupId.Value,
                    ctime = IMHandler.GetTimeStamp()
                });
            }

            iMMainWindow.xFrame.Navigate(new IMMessageBox() { LoadedFriendUsername = CurrentInfo.username });
        }

        private async void DeleteFriend_Click(object sender, RoutedEventArgs e)
        {
            var surfaceName = string.IsNullOrWhiteSpace(CurrentInfo.remarkName) ? CurrentInfo.surfaceName : CurrentInfo.remarkName;

            // Nothing is deleted unless the dialog returns true.
            if (VDialogBox.Show(iMMainWindow, $"确定将好友\"{surfaceName}\"删除，同时删除与该好友的消息记录？", "提示", MessageBoxButton.OKCancel, null) == true)
            {
                var (success, message) = await VLogic.DeleteIMFriend(CurrentInfo.userId.ToString());
                if (success)
                {
                    await iMHandler.DeleteIMFriend(CurrentInfo.username);
                    // Local cleanup runs only after the server reports success: the friend row is
                    // removed by username, then the messages by groupId.
                    await iMHandler.DeleteIMMessage(CurrentInfo.groupId.Value);
                    // Removing the selected item clears the selection, and SelectionChanged then
                    // moves to the first remaining item.
                    DataList.Remove(CurrentInfo);
                    VToastBox.Show(iMMainWindow, $"成功删除好友{surfaceName}", 60d, 170d, 2000, VToastState.Success, null);

                    if(DataList.Count == 0)
                    {
                        gNoneMessageRecord.Visibility = Visibility.Visible;
                        gRoot.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    VToastBox.Show(iMMainWindow, message, 60d, 170d, 2000, VToastState.None, null);
                }
            }
        }

        private IMMainWindow iMMainWindow => VWindow.Get<IMMainWindow>();

        private IMHandler iMHandler => SR<IMHandler>.Instace;

        private void btnRemark_Click(object sender, RoutedEventArgs e)
        {
            winRemark = new winIMRemarkName();
            winRemark.Owner = iMMainWindow;

            winRemark.surfaceName = string.IsNullOrWhiteSpace(CurrentInfo.remarkName) ? CurrentInfo.surfaceName : CurrentInfo.remarkName;

            winRemark.username = CurrentInfo.username;

            // A new dialog is created on every click, so each instance gets exactly one OK
            // subscription.
            winRemark.btnOKRemark.Click += btnOKRemark_Click;

            winRemark.ShowDialog();
        }

        /// <summary>
        /// 修改备注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOKRemark_Click(object sender, RoutedEventArgs e)
        {
            UpdateRemarkName(winRemark.txtRemark.Text, CurrentInfo.groupId.ToString(), CurrentInfo.username);
        }

        private async void UpdateRemarkName(string remarkName, string groupId, string username)
        {
            // The server is updated first. The label, the in-memory item and the local store
            // change only on success, and the dialog closes either way.
            var result = await CloudPhoneBLL.UpdateRemark(remarkName, groupId);
            if (result)
            {
                lblremark.Content = winRemark.txtRemark.Text;
                CurrentInfo.remarkName = remarkName;
                // Clearing the remark makes the display name fall back to surfaceName.
                CurrentInfo.NewName = string.IsNullOrWhiteSpace(remarkName) ? CurrentInfo.surfaceName : remarkName;
                await iMHandler.UpdateIMFriendName(remarkName, username);
            }
            else
            {
                VToastBox.Show(iMMainWindow, "修改失败", 60d, 170d, 2000, VToastState.Error, null);
            }

            winRemark.Close();
        }

        /// <summary>
        /// Payload shape for a grouped friend list: each FriendData pairs a fristMatch key with its
        /// friends.
        /// </summary>
        public class IMFriendInfoEx2
        {
            public List<FriendData> friendData { get; set; }
        }

        public class FriendData
        {
            public string fristMatch { get; set; }

            public List<IMFriendInfo> data { get; set; }
        }
    }
}
