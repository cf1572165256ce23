/*
 * Drives a chat page: a chat list on one side, the selected friend's message history on the other,
 * plus text, file, star-coin and multi-select tools. Incoming websocket messages and this user's
 * sends both pass through GetElement, which turns an IMMessageData into a bubble control and adds
 * it to MessageList. Sends are also written to the local store through iMHandler. Friends and
 * CurrentFriend are shared state, and the send, save and forward paths assume Friend_Selected has
 * already chosen a chat. History comes from the local store in pages of MaxLoadedMessageCount, and
 * a new page loads each time the user scrolls to the top.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Pages.IM.IMClass;
using pelriLin.Pages.IM.IMCommon;
using pelriLin.Windows;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class IMMessageBox : Page
    {
        #region 变量
        /// <summary>
        /// Star-coin balance from the last successful fetch in IsSendStarCoin.
        /// txtStarCoin_TextChanged compares typed amounts against it, and it stays 0 until a fetch
        /// succeeds.
        /// </summary>
        long StarCoinCount = 0;
        /// <summary>
        /// Folder under the user's temp path where SaveMessage downloads files before uploading
        /// them to cloud disk.
        /// </summary>
        string saveTemp = Path.GetTempPath() + "CloudPhone";
        IMMainWindow iMMainWindow;
        /// <summary>
        /// Chat list entries. LoadMessageBoxFriendsData sorts them by Timestamp, newest first, and
        /// replaces this list instance each time it sorts.
        /// </summary>
        List<IMMessageBoxFriend> Friends;
        /// <summary>
        /// The friend whose history is shown. It is null before the first selection and for a
        /// moment after a chat is deleted.
        /// </summary>
        IMMessageBoxFriend CurrentFriend;

        /// <summary>
        /// Page size for history loads: the first load and each scroll-to-top load ask the store
        /// for this many more messages.
        /// </summary>
        private readonly int MaxLoadedMessageCount = 20;
        /// <summary>
        /// Bound to xMessageList. Every handler casts the items to IMMessageBase, so only bubbles
        /// built by GetElement may be added.
        /// </summary>
        public ObservableCollection<FrameworkElement> MessageList;
        /// <summary>
        /// Looked up lazily because the ScrollViewer only exists once xMessageList's template is
        /// applied. The null check on the backing field means ScrollChanged is hooked only once.
        /// When the template is not ready yet, the property returns null and the lookup runs again
        /// on the next access.
        /// </summary>
        ScrollViewer xScrollViewer
        {
            get
            {
                if (_xScrollViewer == null)
                {
                    _xScrollViewer = CommonEx.FindVisualChild<ScrollViewer>(xMessageList);
                    if (_xScrollViewer != null)
                        _xScrollViewer.ScrollChanged += XScrollViewer_ScrollChanged;
                }
                return _xScrollViewer;
            }
        }
        ScrollViewer _xScrollViewer;
        /// <summary>
        /// Shared handler that raises the websocket events and reads and writes the local message
        /// and friend store.
        /// </summary>
        IMHandler iMHandler => SR<IMHandler>.Instace;
        /// <summary>
        /// Username to select when the friend list reloads with isLoad true. ForwardMessage sets it
        /// so the forward target is open afterwards.
        /// </summary>
        public string LoadedFriendUsername { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// The handlers on iMHandler and on the main window's star-coin control are attached here
        /// once and removed in IMMessageBox_Unloaded. Loaded only rebuilds the lists.
        /// </summary>
        public IMMessageBox()
        {
            InitializeComponent();
            Loaded += IMMessageBox_Loaded;
            Unloaded += IMMessageBox_Unloaded;
            Friends = new List<IMMessageBoxFriend>();

            iMMainWindow = VWindow.Get<IMMainWindow>();
            iMHandler.OnIMMessage += WebsocketOnIMMessage;

            iMHandler.OnIMMessageReturnResult += IMHandler_OnIMMessageReturnResult;
            iMMainWindow.xSendStarCoin.MouseLeftButtonDown += xSendStarCoin_MouseLeftButtonDown;
        }

        /// <summary>
        /// Reads the video-communication switch from the server and falls back to "0" when the
        /// reply is null. Callers treat "1" as video sending disabled, so the fallback leaves video
        /// allowed.
        /// </summary>
        async ValueTask<string> GetSwitch()
        {
            var data = await CloudPhoneBLL.CommunicationVideo();
            if (data != null)
            {
                return data.configValue;
            }
            return "0";
        }

        /// <summary>
        /// Passes the wheel to the message box's inner ScrollViewer so it moves one line per event.
        /// A negative Delta scrolls down; any other value scrolls up.
        /// </summary>
        private void xTxtMessage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = CommonEx.FindVisualChild<ScrollViewer>(xTxtMessage);
            if (e.Delta < 0)
            {
                scrollViewer.LineDown();
            }
            else
            {
                scrollViewer.LineUp();
            }

        }
        #endregion

        #region 页面
        /// <summary>
        /// Detaches everything the constructor attached, so the shared IMHandler and the main
        /// window stop calling into this page. It then resets the main window's search,
        /// empty-record and star-coin states.
        /// </summary>
        private void IMMessageBox_Unloaded(object sender, RoutedEventArgs e)
        {
            iMHandler.OnIMMessage -= WebsocketOnIMMessage;
            iMHandler.OnIMMessageReturnResult -= IMHandler_OnIMMessageReturnResult;
            iMMainWindow.xSendStarCoin.MouseLeftButtonDown -= xSendStarCoin_MouseLeftButtonDown;
            iMMainWindow.SetNoneSearch();
            iMMainWindow.IsNoneMessageRecord(false);
            iMMainWindow.IsSendStarCoin(false);
        }
        /// <summary>
        /// Binds a fresh MessageList on each load, rebuilds the chat list from the store and
        /// selects LoadedFriendUsername or the first chat. The star-coin icon is shown only when
        /// the star-note config returns configValue 0; a failed request leaves it collapsed.
        /// </summary>
        private async void IMMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            MessageList = new ObservableCollection<FrameworkElement>();
            iMMainWindow.SelectedMenu(iMMainWindow.xMessageBox);
            xMessageList.ItemsSource = MessageList;

            // Not awaited because the method is async void, so the star-note request below runs
            // while the chat list is still loading.
            this.LoadMessageFriendList(isLoad: true);

            bool IsSendStarCoinButton = false;
            var result = await VLogic.CommunicationStarNote();
            if (result.IsSuccess)
                IsSendStarCoinButton = result.As<int>("data.configValue") == 0;

            this.ximgstarcoin.Visibility = IsSendStarCoinButton ? Visibility.Visible
                : Visibility.Collapsed;
        }
        /// <summary>
        /// The delete icon sits inside a chat entry, so the friend comes from its DataContext.
        /// Selecting that friend first makes the chat being confirmed the visible one. The friend
        /// record is deleted by username and its messages by group id.
        /// </summary>
        private async void BtnDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VIconFont control = sender as VIconFont;
            IMMessageBoxFriend friend = control.DataContext as IMMessageBoxFriend;
            Friend_Selected(friend, null);
            if (VDialogBox.Show(this.iMMainWindow, $"确定删除好友\"{friend.Nickname}\"聊天记录？"))
            {
                await iMHandler.DeleteIMFriend(friend.Username);
                await Task.Delay(1);
                await iMHandler.DeleteIMMessage(friend.Id);

                // Position and count are read before removal so the next chat can be chosen
                // relative to the deleted slot.
                var index = Friends.FindIndex(x => x == friend);
                var count = Friends.Count;
                Friends.Remove(friend);
                this.LoadMessageBoxFriendsData();
                MessageCount();
                MessageList.Clear();
                if (Friends.Count == 0)
                {
                    iMMainWindow.IsNoneMessageRecord(true);
                    this.gRoot.Visibility = Visibility.Collapsed;
                    IsNoneFriends(true);
                }
                else
                {
                    // Clearing CurrentFriend makes Friend_Selected treat the next pick as a change
                    // and run its full selection path.
                    CurrentFriend = null;
                    // Worked example with five chats: deleting index 4 (the last) selects the new
                    // last entry. Deleting index 0 selects the new first entry. Deleting index 2
                    // selects Friends[2], which after removal is the entry that followed the
                    // deleted one.
                    if ((count - 1) == index)
                    {
                        Friend_Selected(Friends.Last(), null);
                    }
                    else if (index == 0)
                    {
                        Friend_Selected(Friends.First(), null);
                    }
                    else
                    {
                        Friend_Selected(Friends[index], null);
                    }
                }

            }
        }

        /// <summary>
        /// Handles websocket pushes on the UI thread through Dispatcher.Invoke, because it changes
        /// bound controls and collections. Status 3 is ignored. Otherwise there are three outcomes.
        /// If the page is collapsed because there are no chats, it is shown and the list reloaded.
        /// If the message belongs to the open chat, it is appended. If it belongs to another chat,
        /// that chat's preview and unread counter are updated.
        /// </summary>
        private void WebsocketOnIMMessage(object sender, IMMessage e)
        {
            this.Dispatcher.Invoke(async () =>
            {
                if (e.status == 3) //下线
                {

                }
                else
                {
                    if (this.gRoot.Visibility == Visibility.Collapsed)
                    {
                        this.gRoot.Visibility = Visibility.Visible;
                        this.LoadMessageFriendList(true);
                    }
                    else
                    {
                        // The open chat is matched on group id, not on username.
                        if (this.CurrentFriend != null
                            && this.CurrentFriend.Id == e.data.groupId)
                        {
                            var element = GetElement(e.data, e.data.type);
                            CurrentFriend.Message = e.data.content;
                            CurrentFriend.LastTime = IMHandler.GetTime2(e.data.createTime.ToString());
                            CurrentFriend.Timestamp = e.data.createTime.ToString();

                            if (!string.IsNullOrWhiteSpace(e.data.remarkName))
                            {
                                CurrentFriend.Nickname = e.data.remarkName;
                            }

                            if (CurrentFriend.HeadImgUrl != e.data.headImgUrl)
                            {
                                CurrentFriend.HeadImgUrl = e.data.headImgUrl;
                                CurrentFriend.FriendImage = await IMImage.GetHeadPhoto(e.data.headImgUrl);
                                // When the friend's avatar URL changes, every received bubble
                                // (SendOrReceive 1) is pointed at the new image. Sent bubbles keep
                                // the user's own avatar.
                                foreach (var elm in MessageList.Where(x => (x as IMMessageBase).IMMessage.SendOrReceive == 1))
                                    (elm as IMMessageBase).SetTouxiang(CurrentFriend.HeadImgUrl);
                            }

                            // GetElement returns null for types it has no bubble for. Such
                            // messages still update the preview fields above and the unread badge,
                            // but add nothing to the history.
                            if (element != null)
                            {
                                IsShowTime(element);
                                MessageList.Add(element);
                                // Re-sorting moves this chat to the top, and LoadMessageListData
                                // scrolls to the newest message.
                                this.LoadMessageBoxFriendsData();
                                this.LoadMessageListData();
                            }
                            MessageCount();
                        }
                        else
                        {
                            var _f = Friends.Find(x => x.Id == e.data.groupId);
                            if (_f != null)
                            {
                                _f.Message = e.data.content;
                                _f.LastTime = IMHandler.GetTime(e.data.createTime.ToString());
                                _f.Timestamp = e.data.createTime.ToString();

                                if (!string.IsNullOrWhiteSpace(e.data.remarkName))
                                {
                                    _f.Nickname = e.data.remarkName;
                                }
                                // The counter is a string. Once it holds "…" (more than 99) the
                                // parse fails and it stays "…". Example: "5" becomes "6", and "99"
                                // becomes 100, which is shown as "…".
                                if (int.TryParse(_f.UnreadNumber, out int _n))
                                {
                                    var c = int.Parse(_f.UnreadNumber) + 1;
                                    _f.UnreadNumber = c > 99 ? "…" : c.ToString();
                                }

                                if (_f.HeadImgUrl != e.data.headImgUrl)
                                {
                                    _f.HeadImgUrl = e.data.headImgUrl;
                                    _f.FriendImage = await IMImage.GetHeadPhoto(e.data.headImgUrl);
                                }

                                this.LoadMessageBoxFriendsData();
                            }
                            else
                            {
                                // Handles a message for a chat that is not in the list yet. After
                                // 3 seconds the whole list is reloaded from the store. The reload
                                // is skipped if the page was unloaded in the meantime.
                                if (this.IsLoaded)
                                {
                                    await Task.Delay(3000);
                                    LoadMessageFriendList();
                                }
                            }
                        }


                    }
                }
            });
        }

        /// <summary>
        /// Server acknowledgement for sent chat messages. A chatMsgReturn with status "3" forces
        /// IsValidateFriend into its not-a-friend branch, which offers to send a friend request.
        /// </summary>
        private void IMHandler_OnIMMessageReturnResult(object sender, ApiResult<IMMessageReturnData> e)
        {
            this.Dispatcher.Invoke(async () =>
            {
                if (e.type == "chatMsgReturn")
                {
                    if (e.status == "3")
                    {
                        await IsValidateFriend(true);

                    }
                }
            });
        }


        #endregion 

        #region 发送消息
        /// <summary>
        /// Checks friendship first, then rejects empty input with a popup that closes after 1.5
        /// seconds. UpdateMessage must run before the websocket send, because it fills groupId and
        /// timestamp on the model and the outgoing packet copies them.
        /// </summary>
        private async void xSendMessage_Click(object sender, RoutedEventArgs e)
        {
            if (!await IsValidateFriend())
            {
                return;
            }
            if (xTxtMessage.Text.Length == 0)
            {
                pNoneMessage.IsOpen = true;
                VTimer.Timerout(1500, (x) =>
                {
                    pNoneMessage.IsOpen = false;

                });
                return;
            }
            var model = new IMMessageData();
            // SendOrReceive 0 marks a message this user sent; received messages carry 1 elsewhere
            // in this page.
            model.SendOrReceive = 0;
            model.Status = 0;
            model.content = xTxtMessage.Text;
            model.type = "chatMsg";
            UpdateMessage(model);
            VWindow.WebSocket.Send(new sendMes
            {
                type = "im",
                msgType = "chatMsg",
                receiver = CurrentFriend.Username,
                groupId = model.groupId.ToString(),
                content = xTxtMessage.Text,
                timestamp = model.timestamp
            }.Json());
            xTxtMessage.Text = "";
            xTxtMessage.Focus();
        }

        /// <summary>
        /// Only text that CommonEx.IsNumber accepts reaches the amount box; any other input is
        /// marked handled and dropped.
        /// </summary>
        private void SendStarCoin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!CommonEx.IsNumber(e.Text))
                e.Handled = true;
        }
        /// <summary>
        /// Escape is swallowed while the amount box has focus.
        /// </summary>
        private void SendStarCoin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                e.Handled = true;
        }

        //打开星币
        private async void xSendStarCoin_Click(object sender, MouseButtonEventArgs e)
        {
            // The star-coin panel opens only after the friendship check passes.
            if (!await IsValidateFriend())
            {
                return;
            }
            iMMainWindow.IsSendStarCoin(true);
            IsSendStarCoin(true);
        }

        //关闭星币
        private void xSendStarCoin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closing path, attached to the main window's control in the constructor. It hides
            // both the window's and this page's star-coin panels.
            iMMainWindow.IsSendStarCoin(false);
            IsSendStarCoin(false);
        }
        private void txtStarCoin_GotFocus(object sender, RoutedEventArgs e)
        {
            // The clear icon appears on focus only when there is text. LostFocus hides it, and
            // TextChanged keeps it in step while typing.
            if (txtStarCoin.Text.Length > 0)
            {
                imgQcStarCoin.Visibility = Visibility.Visible;
            }
        }

        private void txtStarCoin_LostFocus(object sender, RoutedEventArgs e)
        {
            this.imgQcStarCoin.Visibility = Visibility.Collapsed;
        }

        private void imgQcStarCoin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtStarCoin.Clear();
        }

        /// <summary>
        /// Validates the amount on every change. A leading "0" clears the box, so the "0" written
        /// by IsSendStarCoin becomes an empty box at once. A non-empty amount enables Send only
        /// when it does not exceed StarCoinCount. Example with a balance of 100: "80" enables it
        /// and "150" disables it.
        /// </summary>
        private void txtStarCoin_TextChanged(object sender, TextChangedEventArgs e)
        {
            imgQcStarCoin.Visibility = txtStarCoin.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            if (!string.IsNullOrEmpty(txtStarCoin.Text.Trim()))
            {
                if (txtStarCoin.Text.StartsWith("0"))
                {
                    txtStarCoin.Clear();
                    IsSendEnabled(false);
                    return;
                }

                long.TryParse(txtStarCoin.Text, out long count);
                if (StarCoinCount < count)
                {
                    IsSendEnabled(false);
                }
                else
                {
                    IsSendEnabled(true);
                }
            }
            else
            {
                IsSendEnabled(false);
            }

            // The button always follows isShow, but the balance and error hints are swapped when
            // the box is empty. An empty box with isShow false therefore shows the balance hint
            // rather than the error; only non-empty, over-limit text shows the error.
            void IsSendEnabled(bool isShow)
            {
                btnSendStarCoin.IsEnabled = isShow;
                if (this.txtStarCoin.Text.Length == 0)
                {
                    isShow = !isShow;
                }
                txtStarCoinCount.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                txtStarCoinError.Visibility = isShow ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        private async void btnSendStarCoin_Click(object sender, RoutedEventArgs e)
        {
            // Requests a verification code of type send_star_coin for the signed-in user's phone
            // (username2) before the code window opens. On failure the server message is toasted
            // and the window never opens. The toast is styled as an error when the message
            // contains the Chinese word for failure or for error.
            var data = JsonExtends.Json<ApiResult>(await Http.PostAsync(ApiUri.VCodePhone, new { type = "send_star_coin", phone = VContext.User.username2 }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
            if (!data.IsSuccess)
            {
                VToastBox.Show(this, data.msg, 60, 170, 2000, data.msg.Contains("失败") | data.msg.Contains("错误") ? VToastState.Error : VToastState.Success);
                return;
            }
            // The amount is read once here. The OK handler captures this value, so later edits to
            // txtStarCoin do not change the transfer.
            long.TryParse(txtStarCoin.Text, out long lStarCoinCount);

            winIMVerificationCode winCode = new winIMVerificationCode();
            winCode.Owner = iMMainWindow;
            winCode.igroupId = CurrentFriend.Id;
            winCode.iGiveCoin = lStarCoinCount;
            winCode.strsurfaceName = CurrentFriend.SurfaceName;
            // OK disables itself while the transfer runs and is enabled again afterwards, whatever
            // the outcome. The code is the six boxes joined in order: boxes holding 1, 2, 3, 4, 5,
            // 6 give "123456".
            winCode.okBtn.Click += async (s, args) =>
            {
                winCode.okBtn.IsEnabled = false;
                string code = winCode.txtCode1.Text.Trim()
                        + winCode.txtCode2.Text.Trim()
                        + winCode.txtCode3.Text.Trim()
                        + winCode.txtCode4.Text.Trim()
                        + winCode.txtCode5.Text.Trim()
                        + winCode.txtCode6.Text.Trim();
                var result = await VLogic.SendStarCoins(CurrentFriend.Id.ToString(), code, lStarCoinCount);


                // On success the server's record supplies id, msgType and coinsNum, and the
                // transfer is added locally as a sent starCoinMsg. The code window and both
                // star-coin panels close before the bubble is appended. On failure the server
                // message is shown inside the code window.
                if (result.IsSuccess)
                {
                    //信息加到列表
                    var del = result.As();
                    var model = new IMMessageData();
                    model.SendOrReceive = 0;
                    model.Status = 0;
                    model.id = del.id;
                    model.content = "[星币]";
                    model.type = "starCoinMsg";
                    model.msgType = model.fileType = del.msgType;
                    model.coinsNum = del.coinsNum;
                    model.surfaceName = this.CurrentFriend.SurfaceName;
                    model.remarkName = this.CurrentFriend.Nickname;
                    winCode.Close();
                    IsSendStarCoin(false);
                    iMMainWindow.IsSendStarCoin(false);
                    UpdateMessage(model);

                }
                else
                {
                    winCode.lblCodeError.Text = result.msg;
                    winCode.lblCodeError.Visibility = Visibility.Visible;
                }

                winCode.okBtn.IsEnabled = true;
            };
            // Resend starts a 60-second countdown and requests a new code. Because of the
            // pre-decrement, the first tick shows 59s. On the tick after the one showing 0s,
            // AllTime is 0, so the timer stops and the link is restored.
            winCode.lblReSend.MouseLeftButtonDown += async (s, args) =>
            {
                winCode.lblReSend.IsEnabled = false;
                winCode.lblReSend.Opacity = 0.5;
                winCode.lblCodeError.Visibility = Visibility.Collapsed;
                int AllTime = 60;
                VTimer.Timer(1000, (x) =>
                {
                    if (AllTime <= 0)
                    {
                        CommonEx.StopX(x);
                        winCode.lblReSend.Text = "重新发送";
                        winCode.lblReSend.IsEnabled = true;
                        winCode.lblReSend.Opacity = 1;
                    }
                    else
                    {
                        winCode.lblReSend.Text = $"{--AllTime}s后重试";
                    }
                });
                var res = JsonExtends.Json<ApiResult>(await Http.PostAsync(ApiUri.VCodePhone, new { type = "send_star_coin", phone = VContext.User.username2 }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader));
                if (!res.IsSuccess)
                {
                    VToastBox.Show(this, res.msg, 60, 170, 2000, res.msg.Contains("失败") || res.msg.Contains("错误") ? VToastState.Error : VToastState.Success);
                }
            };
            winCode.ShowDialog();

        }

        /// <summary>
        /// 发送的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void xSendFile_Click(object sender, MouseButtonEventArgs e)
        {
            // File sending needs the friendship check first. A switch value of "1" shows a
            // video-unsupported warning but does not return here. Instead, videos are removed from
            // local picks below, and the switch value is passed to the disk selector.
            if (!await IsValidateFriend())
            {
                return;
            }
            string configValue = await GetSwitch();
            if (configValue == "1")
            {
                VToastBox.Show(this, "不支持发送视频文件", 60, 170, 2000, VToastState.Warning);
            }
            IMSendFileSelector selector = new IMSendFileSelector();

            CommonEx.CenterOwner(iMMainWindow, selector);
            selector.ShowDialog();
            // IsLocal null means the selector was dismissed; true means a local pick and false a
            // cloud-disk pick.
            if (selector.IsLocal == null)
            {
                return;
            }
            if (selector.FileNames != null && selector.IsLocal.Value)
            {
                var list = selector.FileNames.ToList();
                if (configValue == "1")
                {
                    // Removes entries with video extensions in place; i-- makes the loop check the
                    // same index again, which now holds the next file. Example: [a.mp4, b.mov,
                    // c.txt] loses a.mp4 at index 0, then b.mov at index 0, and c.txt is kept.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (Path.GetExtension(list[i]).ToLower() == ".mp4"
                            || Path.GetExtension(list[i]).ToLower() == ".avi"
                            || Path.GetExtension(list[i]).ToLower() == ".rmvb"
                            || Path.GetExtension(list[i]).ToLower() == ".mov"
                            || Path.GetExtension(list[i]).ToLower() == ".wmv")
                        {
                            list.Remove(list[i]);
                            i--;
                        }
                    }
                }

                foreach (var FilePath in list.ToArray())
                {
                    // Each local file becomes its own outgoing fileMsg with Status 1. Its size is
                    // stored both as raw bytes and as a unit string, and content and msgType come
                    // from the extension lookup.
                    FileInfo file = new FileInfo(FilePath);
                    var msg = new IMMessageData();
                    msg.SendOrReceive = 0;
                    msg.Status = 1;
                    msg.fileName = file.Name;
                    msg.fileUrl = FilePath;
                    msg.fileCompany = CommonEx.GetFileSzieUnit(file.Length);
                    msg.fileSize = file.Length.ToString();
                    msg.filepath = FilePath;
                    var t = IMHandler.GetMsgType(file.Extension.ToLower()).Value;
                    msg.content = t.Item1 ?? "";
                    msg.type = "fileMsg";
                    msg.fileType = msg.msgType = t.Item2;
                    this.UpdateMessage(msg);
                };
            }
            else
            {
                // Cloud-disk picks carry only a path, so no size is filled in. filepath holds the
                // ToUTF8 form of the path while fileUrl keeps the path as given.
                IMSendDiskFileSelector diskFileSelector = new IMSendDiskFileSelector();
                diskFileSelector.Owner = this.iMMainWindow;
                diskFileSelector.configValue = configValue;
                diskFileSelector.ShowDialog();
                if (diskFileSelector.FileNames!=null)
                {
                    foreach (var FilePath in diskFileSelector.FileNames)
                    {
                        var msg = new IMMessageData();
                        msg.SendOrReceive = 0;
                        msg.Status = 1;
                        msg.filepath = FilePath.ToUTF8();
                        msg.fileName = Path.GetFileName(FilePath);
                        msg.fileUrl = FilePath;
                        var t = IMHandler.GetMsgType(Path.GetExtension(FilePath).ToLower()).Value;
                        msg.content = t.Item1 ?? "";

                        msg.type = "fileMsg";
                        msg.msgType = t.Item2;
                        msg.fileType = t.Item2;
                        this.UpdateMessage(msg);
                    }
                }
                
            }
        }
        private void imgMultipleClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Close icon on the multi-select toolbar; it leaves the mode without acting on the
            // selection.
            IsMultiple(false);
        }

        private void Elm_IMMessageSelected(object sender, IMMessageSelectedArgs e)
        {


            // Caps the selection at nine. When the ninth bubble is chosen, a warning is shown and
            // unselected bubbles lose their checkboxes. Any other count enables them again, so
            // unselecting one of nine frees the rest.
            if (MessageList.Where(x => (x as IMMessageBase).IsSelected).Count() == 9)
            {
                VToastBox.Show(iMMainWindow, "最多可选择9个！", 60, 170, 2000, VToastState.Warning);

                foreach (var data in MessageList.Where(x => !(x as IMMessageBase).IsSelected))
                {
                    (data as IMMessageBase).IsEnabledSelector(false);
                }
            }
            else
            {
                foreach (var data in MessageList.Where(x => !(x as IMMessageBase).IsSelected))
                {
                    (data as IMMessageBase).IsEnabledSelector(true);
                }
            }
        }
        private void IMMessageMenuCommand(object sender, IMMessageArgs e)
        {
            // Context-menu actions from a single bubble. Save and Forward refuse any message whose
            // Status is not 0. Delete asks for confirmation first, and Multiple turns on the
            // checkboxes.
            switch (e.Mode)
            {
                case IMCommandMode.Copy:
                    Clipboard.SetText(e.Data.content);
                    VToastBox.Show(iMMainWindow, "复制成功", 60, 170, 2000, VToastState.Success);
                    break;
                case IMCommandMode.Save:
                    if (e.Data.Status != 0)
                    {
                        VToastBox.Show(iMMainWindow, "失败消息不能保存", 60, 170, 2000, VToastState.Warning);
                    }
                    else
                    {
                        this.SaveMessage(e.Data);
                    }

                    break;
                case IMCommandMode.Forward:
                    if (e.Data.Status != 0)
                    {
                        VToastBox.Show(iMMainWindow, "失败消息不能转发", 60, 170, 2000, VToastState.Warning);
                    }
                    else
                    {
                        this.ForwardMessage(e.Data);
                    }

                    break;
                case IMCommandMode.Delete:
                    {
                        if (VDialogBox.Show(this.iMMainWindow, "是否删除该条信息？"))
                        {
                            this.DeleteMessage(e.Data);
                        }

                    }
                    break;
                case IMCommandMode.Multiple:
                    this.IsMultiple(true);
                    break;
            }
        }

        private void btnSaveMessage_Click(object sender, RoutedEventArgs e)
        {
            // Keeps only saveable items: fileMsg, or forwardMsg with a non-zero msgType, since
            // msgType 0 forwards render as text. A notice is shown if anything was dropped. After
            // that, one message with a non-zero Status cancels the whole batch instead of saving
            // the rest.
            var data = MessageList.Where(x => (x as IMMessageBase).IsSelected).ToList();
            var datarestrictions = data.Where(x => ((x as IMMessageBase).IMMessage.type != "fileMsg" && ((x as IMMessageBase).IMMessage.type != "forwardMsg" || (x as IMMessageBase).IMMessage.msgType.GetValueOrDefault() == 0))).Count();
            if (datarestrictions != 0)
            {
                VDialogBox.Show(this.iMMainWindow, "只能保存图片、视频、文件", "提示", MessageBoxButton.OK, "好的");
                data = data.Where(x => ((x as IMMessageBase).IMMessage.type == "fileMsg" || ((x as IMMessageBase).IMMessage.type == "forwardMsg" && (x as IMMessageBase).IMMessage.msgType.GetValueOrDefault() != 0))).ToList();
            }
            // Leaves multi-select mode before the early returns, so the toolbar closes even when
            // nothing is saved.
            IsMultiple(false);
            if (data.Count == 0)
            {
                return;
            }
            if (data.Where(x => (x as IMMessageBase).IMMessage.Status != 0).Count() > 0)
            {
                VToastBox.Show(iMMainWindow, "失败消息不能保存", 60, 170, 2000, VToastState.Warning);
                return;
            }
            var datas = new IMMessageData[data.Count];
            int index = 0;
            foreach (var msg in data)
            {
                datas[index] = (msg as IMMessageBase).IMMessage;
                index++;
            }
            this.SaveMessage(datas);
        }

        private void btnForwardMessage_Click(object sender, RoutedEventArgs e)
        {
            // Filters like the save button, but text (chatMsg) is allowed and forwardMsg is
            // accepted whatever its msgType.
            var data = MessageList.Where(x => (x as IMMessageBase).IsSelected).ToList();
            var datarestrictions = data.Where(x => ((x as IMMessageBase).IMMessage.type != "chatMsg" && (x as IMMessageBase).IMMessage.type != "fileMsg" && (x as IMMessageBase).IMMessage.type != "forwardMsg")).Count();
            if (datarestrictions != 0)
            {
                VDialogBox.Show(this.iMMainWindow, "只能转发文字和文件信息", "提示", MessageBoxButton.OK, "好的");
                data = data.Where(x => ((x as IMMessageBase).IMMessage.type == "chatMsg" || (x as IMMessageBase).IMMessage.type == "fileMsg" || (x as IMMessageBase).IMMessage.type == "forwardMsg")).ToList();
            }
            IsMultiple(false);
            if (data.Count == 0)
            {
                return;
            }
            if (data.Where(x => (x as IMMessageBase).IMMessage.Status != 0).Count() > 0)
            {
                VToastBox.Show(iMMainWindow, "失败消息不能转发", 60, 170, 2000, VToastState.Warning);
                return;
            }
            var datas = new IMMessageData[data.Count];
            int index = 0;
            foreach (var msg in data)
            {
                datas[index] = (msg as IMMessageBase).IMMessage;
                index++;
            }
            this.ForwardMessage(datas);
        }

        private void btnDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            // Confirms before collecting the selection, so cancelling keeps both the selection and
            // multi-select mode.
            if (!VDialogBox.Show(this.iMMainWindow, "是否删除所选信息？"))
            {
                return;
            }
            var data = MessageList.Where(x => (x as IMMessageBase).IsSelected).ToList();
            IsMultiple(false);
            if (data.Count > 0)
            {
                var datas = new IMMessageData[data.Count];
                int index = 0;
                foreach (var msg in data)
                {
                    datas[index] = (msg as IMMessageBase).IMMessage;
                    index++;
                }
                this.DeleteMessage(datas);
            }
        }

        /// <summary>
        /// Switches between the input area and the multi-select toolbar, and does nothing when no
        /// chat is selected. FriendType 1 chats have no input row, so the toolbar row is opened to
        /// 119 and the list shrunk from 500 to 397 to make room. For other chats the input grid is
        /// hidden instead. Every bubble's checkbox follows isShow.
        /// </summary>
        private void IsMultiple(bool isShow)
        {
            if (CurrentFriend == null) return;

            if (CurrentFriend.FriendType == 1)
            {
                if (isShow == false)
                {
                    rowMessageBox.Height = new GridLength(0);
                    xMessageList.Height = 500;
                }
                else
                {
                    rowMessageBox.Height = new GridLength(119);
                    xMessageList.Height = 397;
                }
            }
            if (CurrentFriend.FriendType != 1)
            {
                gSendMessage.Visibility = isShow ? Visibility.Collapsed : Visibility.Visible;
            }
            gMultiple.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;

            foreach (var msg in MessageList)
            {
                (msg as IMMessageBase).IsShowSelector(isShow);
            }
        }
        #endregion

        #region 消息

        /// <summary>
        /// Common path for everything this user sends. It stamps the message with the open chat's
        /// ids and names, the current timestamp and a fresh uid, then updates the chat preview. It
        /// saves the message to the local store, appends the bubble and persists the friend row.
        /// Callers pass only chatMsg, fileMsg and starCoinMsg, and GetElement builds a bubble for
        /// each of these.
        /// </summary>
        private void UpdateMessage(IMMessageData msg)
        {
            msg.groupId = CurrentFriend.Id;
            msg.createTime = IMHandler.GetTimeStamp();
            msg.timestamp = IMHandler.GetTimeStamp();
            msg.createUserId = CurrentFriend.CreateUserId;
            msg.remarkName = CurrentFriend.Nickname;
            msg.surfaceName = CurrentFriend.SurfaceName;
            // The uid is the key DeleteMessage uses to find both the stored copy and the displayed
            // bubble.
            msg.uid = Guid.NewGuid().ToString("N");
            //更新好友列表
            CurrentFriend.Message = msg.content;
            CurrentFriend.LastTime = IMHandler.GetTime2(msg.createTime);
            CurrentFriend.Timestamp = msg.timestamp;

            iMHandler.InsertIMMessageData(msg);
            var element = GetElement(msg, msg.type);
            IsShowTime(element);
            MessageList.Add(element);
            this.LoadMessageListData();
            this.LoadMessageBoxFriendsData();
            UpdateFriendLastMessage(CurrentFriend);
        }

        private void UpdateFriendLastMessage(IMMessageBoxFriend friend)
        {
            // Writes the chat's current preview, timestamp, names, avatar and unread count back to
            // the local friend store, so a later reload of the list shows the same state.
            var friendDB = new IMFriendData()
            {
                Username = friend.Username,
                createUserId = friend.CreateUserId,
                groupId = friend.Id,
                content = friend.Message,
                ctime = friend.Timestamp,
                surfaceName = friend.SurfaceName,
                remarkName = friend.Nickname,
                headImgUrl = friend.HeadImgUrl,
                UnreadNumber = int.Parse(friend.UnreadNumber),
                friendType = friend.FriendType,
            };

            iMHandler.InsertIMFriendData(friendDB);
        }
        private void UpdateFriendLastMessage()
        {
            // Recomputes the preview after deletions from the last bubble still shown. With none
            // left, the preview is emptied and stamped with the current time.
            var list = this.MessageList.LastOrDefault();
            if (list != null)
            {
                var element = list as IMMessageBase;
                CurrentFriend.Message = element.IMMessage.content;
                CurrentFriend.LastTime = IMHandler.GetTime2(element.IMMessage.createTime);
                CurrentFriend.Timestamp = element.IMMessage.createTime;
            }
            else
            {
                CurrentFriend.Message = "";
                CurrentFriend.LastTime = IMHandler.GetTime2(IMHandler.GetTimeStamp());
                CurrentFriend.Timestamp = IMHandler.GetTimeStamp();
            }

            UpdateFriendLastMessage(CurrentFriend);
        }
        #endregion

        #region 聊天列表
        public async void SelectMessageBoxFriend(IMFriendInfo info)
        {
            // Opens a chat from outside the page by username. An unknown friend is first saved to
            // the store with an empty preview and zero unread, then added to the list and
            // selected. A friend already in the list is just selected.
            var _f = Friends.Find(x => x.Username == info.username);
            if (_f == null)
            {
                var fd = new IMFriendData()
                {
                    Username = info.username,
                    createUserId = info.userId,
                    groupId = info.groupId.Value,
                    content = "",
                    ctime = IMHandler.GetTimeStamp(),
                    surfaceName = info.surfaceName,
                    headImgUrl = info.headImgUrl,
                    UnreadNumber = 0,
                    remarkName = info.remarkName,
                };
                iMHandler.InsertIMFriendData(fd);
                var messageBoxFriend = new IMMessageBoxFriend()
                {
                    Nickname = string.IsNullOrWhiteSpace(fd.remarkName) ? fd.surfaceName : fd.remarkName,
                    SurfaceName = fd.surfaceName,
                    LastTime = IMHandler.GetTime2(fd.ctime),
                    Message = fd.content,
                    Id = fd.groupId,
                    Username = fd.Username,
                    Timestamp = fd.ctime,
                    FriendImage = await IMImage.GetHeadPhoto(fd.headImgUrl),
                    HeadImgUrl = fd.headImgUrl,
                    CreateUserId = fd.createUserId,
                    FriendType = fd.friendType
                };
                Friends.Add(messageBoxFriend);
                LoadMessageBoxFriendsData();
                Friend_Selected(messageBoxFriend, null);
            }
            else
            {
                Friend_Selected(_f, null);
            }
        }
        public async void IsSendStarCoin(bool isShow)
        {
            // Shows or hides the star-coin panel in place of the message area. It resets the
            // amount box, which TextChanged then turns into an empty box, and refreshes the
            // balance. On a failed request only the label shows 0, and StarCoinCount keeps its
            // previous value.
            this.gSendStarCoin.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
            this.gMessagebox.Visibility = !isShow ? Visibility.Visible : Visibility.Collapsed;

            this.txtStarCoin.Text = "0";
            //获取星币总数
            var res = JsonExtends.Json<ApiResult<object>>(await Http.GetAsync(ApiUri.StarcoinCount, "application/json", VContext.AuthorizationHeader));
            if (!res.IsSuccess)
            {
                xStarCoinValue.Text = "0";
            }
            else
            {
                xStarCoinValue.Text = ((dynamic)res.data)["starCoin"].Value.ToString();
                long.TryParse(xStarCoinValue.Text, out StarCoinCount);
            }
        }
        DateTime IsShowTime(DateTime time, IMMessageBase element)
        {
            // Shows the bubble's timestamp when it is more than five minutes after the previous
            // one, and returns this bubble's time for the next call in the chain. Example: after
            // 10:00, a bubble at 10:07 shows its time and one at 10:04 does not. Starting from
            // DateTime.MinValue always shows the first bubble's time.
            var control = element as IMMessageBase;
            if ((control.Time - time).TotalMinutes > 5)
                control.ShowTimestamp();
            time = control.Time;
            return time;
        }
        void IsShowTime(FrameworkElement element)
        {
            // For a single new bubble, compares with the last bubble shown, or with five minutes
            // ago when the list is empty.
            if (MessageList.Count > 0)
            {
                IsShowTime((MessageList.Last() as IMMessageBase).Time, element as IMMessageBase);
            }
            else
            {
                IsShowTime(DateTime.Now.AddMinutes(-5), element as IMMessageBase);
            }

        }
        FrameworkElement GetElement(IMMessageData item, string type)
        {
            // Wraps CreateElement and subscribes the page to the new bubble's menu and selection
            // events. Unknown types return null with nothing subscribed.
            FrameworkElement result = CreateElement(item, type);
            if (result == null)
            {
                return null;
            }
            (result as IMMessageBase).IMMenuCommand += this.IMMessageMenuCommand;
            (result as IMMessageBase).IMMessageSelected += Elm_IMMessageSelected;
            return result;

            FrameworkElement CreateElement(IMMessageData data, string t)
            {
                FrameworkElement element = null;
                // Maps type first, then msgType. For fileMsg, 3 gives an image, 4 voice, 5 video,
                // 7 GIF, and any other value a file bubble. forwardMsg also maps 0 to text and 9
                // to custom HTML, and returns null for any value not listed. costomerServiceMsg
                // renders only msgType 9.
                switch (t)
                {
                    case "chatMsg":
                        element = new IMTextMessage(data);
                        break;
                    case "fileMsg":
                        switch (data.msgType)
                        {
                            case 2:
                                element = new IMFileMessage(data);
                                break;
                            case 3:
                                element = new IMImageMessage(data);
                                break;
                            case 4:
                                element = new IMVoiceMessage(data);
                                break;
                            case 5:
                                element = new IMVideoMessage(data);
                                break;
                            case 6:
                                element = new IMFileMessage(data);
                                break;
                            case 7:
                                element = new IMGifMessage(data);
                                break;
                            case 8:
                                element = new IMFileMessage(data);
                                break;
                            default:
                                element = new IMFileMessage(data);
                                break;
                        }
                        break;
                    case "voiceMsg":
                        element = new IMVoiceMessage(data);
                        break;
                    case "starCoinMsg":
                        element = new IMStarCoinMessage(data);
                        break;
                    case "giveStarNoteMsg":
                        element = new IMStarCoinMessage(data);
                        break;
                    case "forwardMsg":
                        switch (data.msgType)
                        {
                            case 0:
                                element = new IMTextMessage(data);
                                break;
                            case 2:
                                element = new IMFileMessage(data);
                                break;
                            case 3:
                                element = new IMImageMessage(data);
                                break;
                            case 4:
                                element = new IMVoiceMessage(data);
                                break;
                            case 5:
                                element = new IMVideoMessage(data);
                                break;
                            case 6:
                                element = new IMFileMessage(data);
                                break;
                            case 7:
                                element = new IMGifMessage(data);
                                break;
                            case 8:
                                element = new IMFileMessage(data);
                                break;
                            case 9:
                                element = new IMCustomerHtmlMessage(data);
                                break;
                            default:
                                element = null;
                                break;
                        }
                        break;
                    case "applyAddFriend":
                        element = new IMTextAddedFriendMessage(data);
                        break;
                    case "applyFriend":
                        element = new IMTextAddedFriendMessage(data);
                        break;
                    case "costomerServiceMsg"://客服链接发送成功
                        if (data.msgType == 9)
                            element = new IMCustomerHtmlMessage(data);
                        else
                            element = null;
                        break;
                    default:
                        element = null;
                        break;
                }
                return element;
            }
        }
        private async void SaveMessage(params IMMessageData[] datas)
        {
            // Requires friendship, then asks where to save. For a local save, each file goes into
            // the chosen folder under a name passed through CommonEx.FileRename, with one toast
            // per file. For a cloud save, each file is downloaded into saveTemp, checked against
            // cloud-disk space and uploaded to the root cloud folder.
            if (!await IsValidateFriend())
            {
                return;
            }
            IMSaveMessageSelector selector = new IMSaveMessageSelector();
            selector.Owner = this.iMMainWindow;
            selector.ShowDialog();
            // The loading overlay appears even when the dialog was dismissed (IsLocal null); the
            // final call at the end hides it again.
            VLoding.Loading(iMMainWindow);
            if (selector.IsLocal == true)
            {
                foreach (var item in datas)
                {
                    var filePath = CommonEx.FileRename(Path.Combine(selector.Folder, Path.GetFileName(item.fileName)));
                    if (!await IMFile.SaveFile(item.fileUrl, filePath))
                    {
                        VToastBox.Show(iMMainWindow, "保存失败", 60, 170, 2000, VToastState.Error);
                    }
                    else
                    {
                        VToastBox.Show(iMMainWindow, "保存成功", 60, 170, 2000, VToastState.Success);
                    }
                }
            }
            else if (selector.IsLocal == false)
            {

                if (!Directory.Exists(saveTemp))
                {
                    Directory.CreateDirectory(saveTemp);
                }
                foreach (var item in datas)
                {
                    var tempFilePath = Path.Combine(saveTemp, Path.GetFileName(item.fileName));
                    // A failed download stops the whole batch and hides the overlay before
                    // returning. A space or upload failure only shows a toast, and the next file
                    // is tried.
                    if (!await IMFile.SaveFile(item.fileUrl, tempFilePath))
                    {
                        VToastBox.Show(iMMainWindow, "保存失败", 60, 170, 2000, VToastState.Error);
                        VLoding.Loading(iMMainWindow, false);
                        return;
                    }
                    FileInfo file = new FileInfo(tempFilePath);
                    var res = await CloudPhoneBLL.SelectCloudDiskSpace(item.groupId.Value, file.Length.ToString());
                    // Status 0 from the space check lets the upload go ahead; the file size is
                    // sent as a byte-count string.
                    if (res.status == 0)
                    {
                        HttpFileInfo path = new LcalFileInfo(tempFilePath, HttpFileTransferType.Upload);
                        path.DirName = "/我的云盘";
                        path.Href = "";
                        HttpFileTransfer.Current.Add(path);
                        if (await HttpFileTransfer.Current.LocalUploadIM(path))
                        {
                            VToastBox.Show(iMMainWindow, item.fileName + " 已保存到“/我的云盘”路径", 60, 170, 2000, VToastState.Success);
                        }
                        else
                        {
                            VToastBox.Show(iMMainWindow, item.fileName + " 保存失败", 60, 170, 2000, VToastState.Error);
                        }
                    }
                    else
                    {
                        VToastBox.Show(iMMainWindow, "云盘空间不足", 60, 170, 2000, VToastState.Error);
                    }
                }
            }
            VLoding.Loading(iMMainWindow, false);
        }

        /// <summary>
        /// 删除聊天记录
        /// </summary>
        /// <param name="datas"></param>
        private async void DeleteMessage(params IMMessageData[] datas)
        {

            // Removes each message from the store by uid and then from the displayed list, then
            // recomputes the chat preview from what remains.
            foreach (var item in datas)
            {
                await iMHandler.DeleteIMMessage(item.uid);
                MessageList.Remove(MessageList.First(x => (x as IMMessageBase).IMMessage.uid == item.uid));
            }

            UpdateFriendLastMessage();
            VToastBox.Show(iMMainWindow, "删除成功", 60, 170, 2000, VToastState.Success);


        }

        private async void ForwardMessage(params IMMessageData[] datas)
        {
            // Asks for a target chat and checks friendship with that target. Each message is
            // re-read from the store by its timestamp and rewritten as a new sent forwardMsg for
            // the target, with a fresh uid, new timestamps and the target's ids and names. It is
            // stored both as a message and as the target's friend row. The websocket packet
            // carries only the message's server id as content.
            var win = new IMForwardMessageSelector();
            win.Owner = iMMainWindow;
            win.GroupId = this.CurrentFriend.Id;
            win.ShowDialog();
            //获取转发目标
            if (win.FriendInfo == null)
            {
                return;
            }
            IMFriendInfo info = win.FriendInfo;
            // The overload's default isNotFriend of true means the server really is queried here.
            if (!await IsValidateFriend(info))
            {
                return;
            }
            foreach (var item in datas)
            {
                //从本地查找历史记录
                var msg = await iMHandler.FindNativeMessageData(item.timestamp);

                msg.uid = Guid.NewGuid().ToString("N");
                msg.groupId = info.groupId;
                msg.createUserId = info.userId;
                msg.headImgUrl = info.headImgUrl;
                msg.type = "forwardMsg";

                msg.createTime = IMHandler.GetTimeStamp();
                msg.timestamp = IMHandler.GetTimeStamp();
                msg.Status = 0;
                msg.SendOrReceive = 0;

                msg.remarkName = info.remarkName;
                msg.surfaceName = info.surfaceName;
                msg.username = info.username;
                msg.friendType = 0;

                iMHandler.InsertIMMessageData(msg);
                iMHandler.InsertIMFriendData(msg);

                VWindow.WebSocket.Send(new sendMes()
                {
                    type = "im",
                    msgType = "forwardMsg",
                    receiver = info.username,
                    groupId = info.groupId.ToString(),
                    content = msg.id.ToString(),
                    timestamp = msg.timestamp
                }.Json());
            }
            // Reloading with LoadedFriendUsername set makes the target the open chat after
            // forwarding.
            this.LoadedFriendUsername = info.username;
            LoadMessageFriendList(true);
            VToastBox.Show(iMMainWindow, "转发成功", 60, 170, 2000, VToastState.Success);
        }
        #endregion

        #region 聊天记录
        /// <summary>
        /// Rebuilds Friends from the local friend store. An empty store shows the empty-record view
        /// and leaves Friends empty. Each entry gets delete and selection handlers, and unread
        /// counts above 99 show as "…". The list is then sorted and the badge refreshed. With
        /// isLoad true, the LoadedFriendUsername entry is selected, or the first entry when that
        /// name is null or not found.
        /// </summary>
        private async void LoadMessageFriendList(bool isLoad = false)
        {
            //添加到右侧列表
            Friends.Clear();
            var fds = await iMHandler.FindNativeFriendList();
            // Cleared again after the await; further down the list is replaced by a new instance
            // rather than filled in place.
            Friends.Clear();
            if (fds.Count == 0)
            {
                //初始化聊天列表
                this.IsNoneFriends(true);
                return;
            }
            this.gRoot.Visibility = Visibility.Visible;
            iMMainWindow.IsNoneMessageRecord(false);
            xTxtMessage.Focus();
            var list = new List<IMMessageBoxFriend>();
            foreach (var item in fds)
            {
                var messageBoxFriend = new IMMessageBoxFriend
                {
                    Nickname = string.IsNullOrWhiteSpace(item.remarkName) ? item.surfaceName : item.remarkName,
                    SurfaceName = item.surfaceName,
                    LastTime = IMHandler.GetTime2(item.ctime),
                    UnreadNumber = item.UnreadNumber > 99 ? "…" : item.UnreadNumber.ToString(),
                    Message = item.content,
                    Id = item.groupId,
                    Username = item.Username,
                    Timestamp = item.ctime,
                    FriendImage = await IMImage.GetHeadPhoto(item.headImgUrl),
                    HeadImgUrl = item.headImgUrl,
                    CreateUserId = item.createUserId,
                    FriendType = item.friendType
                };

                messageBoxFriend.btnDelete.MouseLeftButtonDown += BtnDelete_MouseLeftButtonDown;

                messageBoxFriend.Selected += Friend_Selected;
                list.Add(messageBoxFriend);
            }
            Friends = list;
            this.LoadMessageBoxFriendsData();//绑定数据
            MessageCount();
            if (isLoad)
            {
                Friend_Selected((LoadedFriendUsername != null ? Friends.Find(x => x.Username == LoadedFriendUsername) : null) ?? Friends.First(), null);
            }
        }

        private void Friend_Selected(object sender, EventArgs e)
        {
            // Acts only when the selected friend changes. It leaves multi-select, moves the
            // highlight, and sets the unread counter to zero and saves it. It also loads the
            // newest page of history and resizes the layout. FriendType 1 chats get no input row
            // and a 500-high list; other chats get a 119 input row and a 397-high list.
            var control = sender as IMMessageBoxFriend;
            if (control != CurrentFriend)
            {
                IsMultiple(false);
                foreach (var u in Friends)
                {
                    u.IsSelected = false;
                }
                control.IsSelected = true;
                this.CurrentFriend = control;
                iMMainWindow.SetFriendNickname(control.Nickname);
                control.UnreadNumber = "0";
                FindNativeMessageList(control.Id.ToString());
                UpdateFriendLastMessage(control);
                if (control.FriendType == 1)
                {
                    gSendMessage.Visibility = Visibility.Collapsed;
                    xMessageList.Height = 500;
                    rowMessageBox.Height = new GridLength(0);
                    gSendMessage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gSendMessage.Visibility = Visibility.Collapsed;
                    rowMessageBox.Height = new GridLength(119);
                    xMessageList.Height = 397;
                    gSendMessage.Visibility = Visibility.Visible;
                }
                xTxtMessage.Text = "";
                xTxtMessage.Focus();
                MessageCount();
            }


        }

        private async void FindNativeMessageList(string groupid)
        {
            // Loads the newest page for a chat. Clearing first makes MessageList.Count 0, so the
            // request covers 0 to 20, and the list is cleared again after the await. Results are
            // shown oldest first by createTime, received ones take the friend's avatar, and time
            // labels are chained from DateTime.MinValue.
            MessageList.Clear();
            //从本地查找历史记录
            var datas = await iMHandler.FindNativeMessageList(groupid, MessageList.Count, MessageList.Count + MaxLoadedMessageCount);
            MessageList.Clear();
            if (datas.Count == 0)
            {
                return;
            }
            DateTime time = DateTime.MinValue;
            foreach (var item in datas.OrderBy(x => x.createTime))
            {
                if (item.SendOrReceive == 1)
                {
                    item.headImgUrl = CurrentFriend.HeadImgUrl;
                }
                var elm = GetElement(item, item.type);
                if (elm != null)
                {
                    time = IsShowTime(time, elm as IMMessageBase);
                    MessageList.Add(elm);
                }
            }
            LoadMessageListData();
        }

        private async void FindNativeMessageListPage(string groupid)
        {
            //从本地查找历史记录
            var datas = await iMHandler.FindNativeMessageList(groupid, MessageList.Count, MessageList.Count + MaxLoadedMessageCount);
            DateTime time = DateTime.MinValue;
            var first = MessageList.FirstOrDefault();
            foreach (var item in datas)
            {
                var elm = GetElement(item, item.type);
                if (elm != null)
                {
                    time = IsShowTime(time, elm as IMMessageBase);
                    MessageList.Insert(0, elm);
                }


            }
            if (first != null)
                xMessageList.ScrollIntoView(first);
        }

        #endregion

        #region 辅助方法 
        private void XScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // At the very top, with no change in content height, another page is requested.
            // Inserting a page changes the extent, so the ScrollChanged it raises does not start
            // another load at once.
            if (xScrollViewer.VerticalOffset == 0)
            {
                if (e.ExtentHeightChange == 0)
                {
                    FindNativeMessageListPage(CurrentFriend.Id.ToString());
                }
            }
        }


        private void IsNoneFriends(bool isShow)
        {
            // Swaps the chat area for the main window's empty-record view, and back again when
            // isShow is false.
            this.gRoot.Visibility = isShow ? Visibility.Collapsed : Visibility.Visible;
            iMMainWindow.IsNoneMessageRecord(isShow);
        }
        private void LoadMessageListData()
        {
            // Scrolls to the newest message. Before the list's ScrollViewer exists, it falls back
            // to ScrollIntoView on the last item.
            if (this.xScrollViewer != null)
            {
                xScrollViewer.ScrollToEnd();
            }
            else
            {
                xMessageList.ScrollIntoView(MessageList[MessageList.Count - 1]);
            }



        }
        private void LoadMessageBoxFriendsData()
        {
            // List<T> does not raise change notifications, so the source is set to null and bound
            // again after sorting newest first. An empty list stays unbound.
            this.xFriends.ItemsSource = null;
            if (Friends == null || Friends.Count == 0)
            {
                return;
            }
            Friends = Friends.OrderByDescending(x => x.Timestamp).ToList();
            this.xFriends.ItemsSource = Friends;
        }
        private void MessageCount()
        {
            // Sets the badge on the main window. It shows "…" if any chat shows "…"; otherwise it
            // shows the sum of the numeric counters, as "…" above 99 and hidden at 0. Example:
            // counters 60 and 50 give 110, shown as "…".
            var res = Friends.Where(x => x.UnreadNumber == "…").FirstOrDefault();
            if (res == null)
            {
                var count = Friends.Where(x => int.TryParse(x.UnreadNumber, out int num)).Sum(x => int.Parse(x.UnreadNumber));
                iMMainWindow.xMessageApply.Visibility = Visibility.Collapsed;
                iMMainWindow.lbMessageApplyNum.Content = "0";
                if (count > 0)
                {
                    iMMainWindow.xMessageApply.Visibility = Visibility.Visible;
                    iMMainWindow.lbMessageApplyNum.Content = count > 99 ? "…" : count.ToString();
                }
            }
            else
            {
                iMMainWindow.xMessageApply.Visibility = Visibility.Visible;
                iMMainWindow.lbMessageApplyNum.Content = "…";
            }
        }
        /// <summary>
        /// 是否至少在列表里面存在一个好友
        /// </summary>
        /// <returns></returns>
        private async ValueTask<bool> IsValidateFriend(bool isNotFriend = false)
        {
            try
            {
                // Server codes: 3 means not a friend and offers to send a friend request; 3001
                // means this user is no longer on the other side's list; 500 means a network
                // problem. Only 0 passes. isNotFriend true skips the server and goes straight to
                // the code 3 dialog. Exceptions are logged and rethrown.
                int code;
                if (isNotFriend)
                {
                    code = 3;
                }
                else
                {
                    code = await CloudPhoneBLL.FindWhetherFriend(CurrentFriend.Username);
                }

                if (code == 3)
                {
                    if (VDialogBox.Show(this.iMMainWindow, $"你已不是{CurrentFriend.SurfaceName}的好友，请先发送好友验证对方验证通过后，才能聊天。", "提示", MessageBoxButton.OKCancel, "发送验证"))
                    {
                        var w = new winIMAddFriendMsg() { Owner = this.iMMainWindow, id = this.CurrentFriend.CreateUserId };
                        w.ShowDialog();
                    }
                    return false;
                }
                if (code == 3001)
                {
                    VToastBox.Show(VWindow.Get<IMMainWindow>(), $"你已不在对方好友列表中", 60, 170, 2000, VToastState.Warning);
                    return false;
                }
                if (code == 500)
                {
                    VToastBox.Show(VWindow.Get<IMMainWindow>(), $"网络异常", 60, 170, 2000, VToastState.Warning);
                    return false;
                }

                return code == 0;
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex); throw ex;
            }
        }

        private async ValueTask<bool> IsValidateFriend(IMFriendInfo info, bool isNotFriend = true)
        {
            // Runs the same check for any friend, but the flag works the other way. isNotFriend
            // true (the default) queries the server, and false jumps straight to the code 3
            // dialog. Any code other than 0 returns false, with no toast for 3001 or 500.
            int code;
            if (isNotFriend)
            {
                code = await CloudPhoneBLL.FindWhetherFriend(info.username);
            }
            else
            {
                code = 3;
            }
            if (code == 3)
            {
                if (VDialogBox.Show(this.iMMainWindow, $"你已不是{info.surfaceName}的好友，请先发送好友验证对方验证通过后，才能聊天。", "提示", MessageBoxButton.OKCancel, "发送验证"))
                {
                    var w = new winIMAddFriendMsg() { Owner = this.iMMainWindow, id = info.userId };
                    w.ShowDialog();
                }
                return false;
            }
            else if (code == 0 || code == 3)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
