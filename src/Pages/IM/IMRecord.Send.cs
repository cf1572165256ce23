/*
 * Handles the sending side of the chat page: text messages over the shared WebSocket, star-coin
 * gifts confirmed by a phone verification code, and file sends from the cloud-phone dialog or from
 * local disk. Each path adds the outgoing item to the chat view. It then updates the matching
 * entry in list (Time, timestamp, Msg preview), re-sorts list newest first and rebinds
 * ListFriendList. Coin gifting runs across several dialogs in order: btnSendCoin_Click shows the
 * coin panel, btnGiveCoin_Click requests a code, and the code window's OK button calls
 * SendCoin_Click, which runs GiveStarCoin. Shared fields such as groupId, receiver, iGiveCoin,
 * iTotalCoin, winCode, win, checkFriend, cloudPhoneFile and diskFile are set by earlier handlers
 * and read by later ones, so that order matters.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using pelriLin.Controls;
using pelriLin.Windows;
using WebSocketSharp;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Threading;
using System.Data;
using pelriLin.tools;
using pelriLin.Common;
using vClientManage.Common;
using pelriLin.Pages.CloudDisk;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMRecord.xaml 的交互逻辑
    /// </summary>
    public partial class IMRecord : Page
    {
        #region 发送消息

        /// <summary>
        /// Sends the typed text to the current conversation, or shows the pop3 warning when the box
        /// holds only whitespace.
        /// </summary>
        private void btnSendMsg_Click(object sender, RoutedEventArgs e)
        {
            // Closes any warning that is already open, so a repeated empty send opens it again
            // from a closed state.
            pop3.IsOpen = false;
            if (txtMsg.Text.Trim().Length == 0)
            {
                // The task only hands work back to the UI thread with BeginInvoke at Background
                // priority, so pop3 opens after pending UI work; PopAction is the code here that
                // closes it and stops popTimer.
                Task oneMinuteTask = new Task(() =>
                {

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)delegate ()
                    {
                        pop3.IsOpen = true;
                        popTimer.Start();
                    });
                });
                oneMinuteTask.Start();
                return;
            }

            string group = groupId.ToString();
            // One millisecond timestamp is used for the WebSocket payload, the local chat entry
            // and the conversation's sort key, so all three agree.
            string timestamp = GetTimeStamp();
            // The payload carries the untrimmed text, so leading and trailing spaces are sent as
            // typed.
            var textToSend = new sendMes
            {
                type = "im",
                msgType = "chatMsg",
                receiver = receiver,
                groupId = group,
                content = txtMsg.Text,
                timestamp = timestamp
            };
            //利用websocket发送消息
            VWindow.WebSocket.Send(textToSend.Json(Newtonsoft.Json.Formatting.None));

            //发送信息
            fasong(timestamp, txtMsg.Text, true, groupId);

            //修改主页
            var mainmessage = list.Where(c => c.Id == groupId).FirstOrDefault();
            // Moves the conversation's summary to this message; the text read here is still the
            // sent text because the box is cleared only at the end.
            mainmessage.Time = GetTime(timestamp);
            mainmessage.timestamp = timestamp;
            // Texts longer than 12 characters become their first 10 plus "...", so a 15-character
            // text shows 13 characters; texts of 12 or fewer show whole.
            mainmessage.Msg = txtMsg.Text.Length > 12 ? txtMsg.Text.Substring(0, 10) + "..." : txtMsg.Text;

            // timestamp is compared as a string, which gives newest-first order only while all
            // values have the same number of digits.
            list = list.OrderByDescending(o => o.timestamp).ToList();
            // Setting ItemsSource to null before assigning the new list makes the control rebuild
            // its items with the new order and values.
            ListFriendList.ItemsSource = null;
            ListFriendList.ItemsSource = list;
            // Cleared last because every earlier step reads txtMsg.Text.
            txtMsg.Text = "";
        }

        #endregion

        #region 窗体操作

        /// <summary>
        /// 重置所有弹框动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopAction(object sender, EventArgs e)
        {
            // Runs the popup changes through Dispatcher.Invoke, so the handler works when it is
            // raised from a non-UI thread.
            this.Dispatcher.Invoke((Action)delegate ()
            {
                pop3.IsOpen = false;
                // Puts focus back in the message box so the user can type right away.
                txtMsg.Focus();
                popTimer.Stop();
            });
        }

        /// <summary>
        /// 刷新时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshTime(object sender, ElapsedEventArgs e)
        {
            // Recomputes the current conversation's displayed time from its stored timestamp on
            // the UI thread, then stops msgTimer, so each start gives one refresh.
            this.Dispatcher.Invoke((Action)delegate ()
            {
                var list1 = list.Where(c => c.Id == groupId).FirstOrDefault();
                list1.Time = GetTime(list1.timestamp);
                msgTimer.Stop();
            });
        }

        /// <summary>
        /// Returns whole milliseconds since 1970-01-01 UTC as a decimal string; for example, 1.5
        /// seconds after that moment gives "1500". Convert.ToInt64 rounds any fractional
        /// milliseconds.
        /// </summary>
        public static string GetTimeStamp()
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt64(ts.TotalMilliseconds).ToString();
        }



        /// <summary>
        /// 设置弹框为关闭状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClosePopup(object sender, ElapsedEventArgs e)
        {
        }




        #endregion


        #region 赠送星币
        /// <summary>
        /// Checks the friend status of receiver: 0 opens the coin panel, 3 opens the friend-check
        /// dialog, and any other value does nothing.
        /// </summary>
        private async void btnSendCoin_Click(object sender, RoutedEventArgs e)
        {
            var friend = await CloudPhoneBLL.FindWhetherFriend(receiver);
            if (friend == 0)
            {
                //主界面控制
                MainWindow.iMWindow.ImgGoBack.MouseLeftButtonDown -= imgback;
                // Removing the handler before adding it keeps one imgback subscription, however
                // often the panel is opened.
                MainWindow.iMWindow.ImgGoBack.MouseLeftButtonDown += imgback;//返回箭头
                MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Hidden;
                MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 0, 0);
                MainWindow.iMWindow.bdSearch.Visibility = Visibility.Collapsed;
                MainWindow.iMWindow.spback.Visibility = Visibility.Visible;

                // Swaps the list and chat panels for spcoin; imgback and a successful GiveStarCoin
                // swap them back.
                splist.Visibility = Visibility.Collapsed;
                spchat.Visibility = Visibility.Collapsed;
                spcoin.Visibility = Visibility.Visible;

                // GetStarCoinNum is async void and not awaited, so iTotalCoin keeps its previous
                // value until the balance reply arrives.
                this.GetStarCoinNum();
                
                txtGiveCoin.Focus();

                bd.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(54, 102, 242));
                lbCoin.Visibility = Visibility.Visible;
                lbChaochu.Visibility = Visibility.Collapsed;
            }


            if (friend == 3)
            {
                checkFriend = new winIMCheckFriend();
                checkFriend.Owner = MainWindow.iMWindow;
                checkFriend.lbFriendName.Text = surfaceName;
                // btnSendYanZheng_Click closes the dialog through the checkFriend field, so that
                // field must hold the instance shown here.
                checkFriend.btnSendYanZheng.Click += btnSendYanZheng_Click;
                checkFriend.ShowDialog();
            }
        }
        /// <summary>
        /// Closes the friend-check dialog and opens the add-friend request window for friendId.
        /// </summary>
        private void btnSendYanZheng_Click(object sender, RoutedEventArgs e)
        {
            checkFriend.Close();
            var win = new winIMAddFriendMsg();
            win.Owner = MainWindow.iMWindow;
            win.id = friendId;
            win.ShowDialog();
        }

        /// <summary>
        /// 获取星币数量
        /// </summary>
        private async void GetStarCoinNum()
        {

            // Fetches the balance with the auth header; on failure it shows the server message and
            // leaves iTotalCoin unchanged.
            var sv = Http.GetAsync(ApiUri.StarcoinCount, "application/json", VContext.AuthorizationHeader);
            var sva = (await sv).Json<ApiResult<dynamic>>();

            if (!sva.IsSuccess)
            {
                VToastBox.Show(sva.msg);
                return;
            }

            // 加载数据
            lbCoin.Content = "可用星币：" + sva.data["starCoin"].Value;
            // The same starCoin value is shown in lbCoin and parsed into iTotalCoin, which
            // txtGiveCoin_TextChanged compares the entered amount against.
            string num = sva.data["starCoin"];
            iTotalCoin = num.ToInt32();
        }
        /// <summary>
        /// 验证金额
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtGiveCoin_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows the clear icon whenever the box has text and resets the border to the active
            // blue before validating.
            clearImage.Visibility = txtGiveCoin.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            bd.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(54, 102, 242));
            if (txtGiveCoin.Text.Trim() != "")
            {
                // A leading zero clears the whole box, so "0" or "05" becomes empty and amounts
                // always start with 1 to 9; the Clear raises TextChanged again with empty text.
                if (txtGiveCoin.Text.Substring(0, 1) == "0")
                {
                    txtGiveCoin.Clear();
                    return;
                }
                // Only the first six digits count, so "1234567" gives iGiveCoin 123456; six digits
                // also fit in an Int32.
                if (txtGiveCoin.Text.Trim().Length > 6)
                {
                    iGiveCoin = txtGiveCoin.Text.Trim().Substring(0, 6).ToInt32();
                }
                else
                {
                    iGiveCoin = txtGiveCoin.Text.Trim().ToInt32();
                }

                clearImage.Visibility = Visibility.Visible;


                // When the amount is above the balance, lbChaochu replaces lbCoin and giving is
                // disabled; an amount equal to the balance is allowed.
                if (iTotalCoin < iGiveCoin)
                {
                    lbCoin.Visibility = Visibility.Collapsed;
                    lbChaochu.Visibility = Visibility.Visible;
                    btnGiveCoin.IsEnabled = false;
                }
                else
                {
                    lbCoin.Visibility = Visibility.Visible;
                    lbChaochu.Visibility = Visibility.Collapsed;
                    btnGiveCoin.IsEnabled = true;
                }
            }


            // Empty input disables giving, greys the border and brings back the balance label.
            if (txtGiveCoin.Text.Trim().Length == 0)
            {
                btnGiveCoin.IsEnabled = false;
                bd.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(228, 228, 228));
                lbCoin.Visibility = Visibility.Visible;
                lbChaochu.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 清除输入的数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtGiveCoin.Clear();
        }

        /// <summary>
        /// 限制文本框数字输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtGiveCoin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks typed input containing any non-digit as handled, which stops it from entering
            // the box.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }
        /// <summary>
        /// 点击确认赠送星币按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGiveCoin_Click(object sender, RoutedEventArgs e)
        {
            // Giving starts with a verification code request; the coins move only after the code
            // is entered in the code window.
            CodePhone();
        }
        /// <summary>
        /// 发送验证码到手机
        /// </summary>
        public async void CodePhone()
        {



            // Requests a code for the "send_star_coin" purpose for VContext.User.username2; on
            // failure the toast uses the Info style if the message contains 失败 or 错误, and Success
            // otherwise.
            var codephone = await Http.PostAsync(ApiUri.VCodePhone, new PhoneCodeRequest<string, string>("send_star_coin", VContext.User.username2).ToJson(Newtonsoft.Json.Formatting.None), "application/json", 10000, VContext.AuthorizationHeader);
            var codephones = codephone.Json<ApiResult>();
            if (!codephones.IsSuccess)
            {
                VToastBox.Show(this, codephones.msg, ToastState: codephones.msg.Contains("失败") | codephones.msg.Contains("错误") ? VToastState.Info : VToastState.Success);
                return;
            }




            // A new window is created for each request, and its OK and resend controls are wired
            // to this page; those handlers reach it through winCode, so the field is assigned
            // before ShowDialog.
            winCode = new winIMVerificationCode();

            winCode.Owner = MainWindow.iMWindow;
            winCode.igroupId = groupId;
            // These values are copied for display; GiveStarCoin reads iGiveCoin from this page,
            // not from the window.
            winCode.iGiveCoin = iGiveCoin;
            winCode.strsurfaceName = surfaceName;
            winCode.okBtn.Click += SendCoin_Click;
            winCode.lblReSend.MouseLeftButtonDown += ReSendCode_MouseLeftButtonDown;
            winCode.ShowDialog();
        }
        /// <summary>
        /// 重新发送验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ReSendCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Locks the resend label and hides any old code error while the countdown runs.
            winCode.lblReSend.IsEnabled = false;
            winCode.lblReSend.Opacity = 0.5;
            winCode.lblCodeError.Visibility = Visibility.Hidden;
            int ms = 60;
            // Every 1000 tick decrements ms before formatting, so the label reads "59s后重试" down to
            // "0s后重试", and the next tick stops the timer and restores "重新发送".
            VTimer.Timer(1000, t =>
            {
                if (ms <= 0)
                {
                    t.StopX();
                    winCode.lblReSend.Text = "重新发送";
                    winCode.lblReSend.IsEnabled = true;
                    winCode.lblReSend.Opacity = 1;
                    return;
                }

                winCode.lblReSend.Text = string.Format("{0}s后重试", --ms);
            });

            // The new code request runs right after the countdown starts; a failure toast does not
            // reset the countdown.
            var codephone = await Http.PostAsync(ApiUri.VCodePhone, new PhoneCodeRequest<string, string>("send_star_coin", VContext.User.username2).ToJson(Newtonsoft.Json.Formatting.None), "application/json", 10000, VContext.AuthorizationHeader);
            var codephones = codephone.Json<ApiResult>();
            if (!codephones.IsSuccess)
            {
                VToastBox.Show(this, codephones.msg, ToastState: codephones.msg.Contains("失败") | codephones.msg.Contains("错误") ? VToastState.Info : VToastState.Success);
                return;
            }
        }
        /// <summary>
        /// 进行星币赠送
        /// </summary>
        /// <param name="code">验证码</param>
        public async void GiveStarCoin(string code)
        {

            // Taken before the call, this timestamp becomes both the chat entry's time and the
            // conversation's sort key.
            string sendcointime = GetTimeStamp();
            HttpBaseResponse sendcoin = new HttpBaseResponse();
            // A null result or any nonzero status shows lblCodeError and keeps the code window
            // open, so the user can try again.
            var sendstarCoin = await CloudPhoneBLL.SendStarCoins(groupId, code, iGiveCoin, sendcoin);
            if (sendstarCoin != null)
            {
                if (sendstarCoin.status != 0)
                {
                    winCode.lblCodeError.Visibility = Visibility.Visible;

                }
                else
                {
                    // On status 0 it closes the code window, records the gift, restores the main
                    // layout as imgback does, and updates the conversation preview.
                    var localwenJians = new localwenJian();
                    winCode.lblCodeError.Visibility = Visibility.Hidden;
                    winCode.Close();
                    //发送一条记录
                    fasong(sendcointime, groupId + ".coins", false, groupId);
                    MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Visible;
                    MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 1, 0);
                    MainWindow.iMWindow.bdSearch.Visibility = Visibility.Visible;
                    MainWindow.iMWindow.spback.Visibility = Visibility.Collapsed;

                    spcoin.Visibility = Visibility.Collapsed;
                    splist.Visibility = Visibility.Visible;
                    spchat.Visibility = Visibility.Visible;
                    txtGiveCoin.Clear();


                    //修改主页
                    var mainmessage = list.Where(c => c.Id == groupId).FirstOrDefault();
                    mainmessage.Time = GetTime(sendcointime);
                    mainmessage.timestamp = sendcointime;
                    mainmessage.Msg = "[星币]";


                    list = list.OrderByDescending(o => o.timestamp).ToList();
                    ListFriendList.ItemsSource = null;
                    ListFriendList.ItemsSource = list;


                    // The server's message id and msgType go into the local record so
                    // CreatIMChatText can show it under the "<groupId>.coins" key used by the
                    // earlier record.
                    localwenJians.msgType = sendstarCoin.msgType;
                    localwenJians.msgId = sendstarCoin.id;
                    localwenJians.fileName = groupId + ".coins";
                    CreatIMChatText(localwenJians, groupId + ".coins", true);
                }
            }
            else
            {
                winCode.lblCodeError.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 点击确认按键,关闭弹框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendCoin_Click(object sender, RoutedEventArgs e)
        {
            // Disables OK so a second click cannot start another gift while GiveStarCoin is
            // pending.
            winCode.okBtn.IsEnabled = false;

            // Joins the six boxes in order, for example 1,2,3,4,5,6 gives "123456"; empty boxes
            // add nothing, so the code can be shorter than six characters.
            var code = winCode.txtCode1.Text.Trim() + winCode.txtCode2.Text.Trim() + winCode.txtCode3.Text.Trim() + winCode.txtCode4.Text.Trim() + winCode.txtCode5.Text.Trim() + winCode.txtCode6.Text.Trim();

            GiveStarCoin(code);

        }

        #endregion
        //页面返回事件
        private void imgback(object sender, MouseButtonEventArgs e)
        {
            // Leaving the coin panel discards the typed amount and restores the layout that
            // btnSendCoin_Click changed.
            txtGiveCoin.Clear();
            //主界面控制
            MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Visible;
            MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 1, 0);
            MainWindow.iMWindow.bdSearch.Visibility = Visibility.Visible;
            MainWindow.iMWindow.spback.Visibility = Visibility.Collapsed;

            splist.Visibility = Visibility.Visible;
            spchat.Visibility = Visibility.Visible;
            spcoin.Visibility = Visibility.Collapsed;
        }


        #region 发送文件

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnSendFile_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same friend check as coin giving: 0 opens the file source selector, 3 opens
            // the friend-check dialog.
            var friend = await CloudPhoneBLL.FindWhetherFriend(receiver);
            if (friend == 0)
            {
                // Stored in win so the three source handlers can close the selector before opening
                // their own dialog.
                win = new winIMSendFileSelector();
                win.Owner = MainWindow.iMWindow;
                win.groupId = groupId;
                win.btnLocal.Click += btnLocal_ClickAsync;
                win.btnCloudPhone.Click += btnCloudPhone_Click;
                win.btnDisk.Click += btnDisk_Click;
                win.ShowDialog();
            }


            if (friend == 3)
            {
                checkFriend = new winIMCheckFriend();
                checkFriend.Owner = MainWindow.iMWindow;
                checkFriend.lbFriendName.Text = surfaceName;
                checkFriend.btnSendYanZheng.Click += btnSendYanZheng_Click;
                checkFriend.ShowDialog();
            }
        }
        /// <summary>
        /// 从网盘发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCloudPhone_Click(object sender, RoutedEventArgs e)
        {
            // cloudPhoneFile is read later by btnSendCloudPhone_Click and OnUploadResult, so it
            // must be this dialog.
            win.Close();
            cloudPhoneFile = new winIMSendCloudPhoneFile();
            cloudPhoneFile.igroupId = groupId;
            cloudPhoneFile.Owner = MainWindow.iMWindow;
            cloudPhoneFile.btnSend.Click += btnSendCloudPhone_Click;
            cloudPhoneFile.ShowDialog();
        }
        /// <summary>
        /// 从云盘发送文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSendCloudPhone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The query is lazy, so Count, the loop and ToListByCopy each read the IsSelected
                // flags at the time they run.
                var selectedFile = cloudPhoneFile.FakeSource.Where(x => x.IsSelected);
                if (selectedFile != null)
                {
                    // More than nine selected files gives a warning and sends nothing; with zero
                    // selected files, the batch message is still sent with an empty list.
                    if (selectedFile.Count() > 9)
                    {
                        VToastBox.ShowWarning("只支持同时上传9个文件");
                        return;
                    }
                    foreach (var lb in selectedFile)
                    {
                        // Each file gets its own local entry and its own timestamp.
                        string timestap = GetTimeStamp();
                        fasong(timestap, lb.name, false, groupId);
                    }
                    string time = GetTimeStamp();
                    // The whole batch goes out as one fileListMsg carrying groupId, a fresh
                    // timestamp and a copied list of the selected items.
                    VWindow.WebSocket.Send(new ListResult2<UploadArgs>
                    {
                        type = "im",
                        msgType = "fileListMsg",
                        sn = "RK3923C1201900135",
                        instructions = new UploadArgs
                        {
                            timestamp = time,
                            id = groupId,
                            list = selectedFile.ToListByCopy<FileListItem>()
                        }
                    }.Json(Newtonsoft.Json.Formatting.None));
                }
            }
            catch (Exception er)
            {
                // Any exception is logged by its message and the user sees a generic failure
                // toast.
                VLoggin.Log2(er.Message);
                VToastBox.ShowError("发送失败");
            }

        }
        /// <summary>
        /// 推送发送文件后的消息
        /// </summary>
        /// <param name="data"></param>
        public void OnUploadResult(string data)
        {
            // Parses the pushed result on the UI thread; a nonzero status is logged with the raw
            // data and nothing else changes, so the cloud file dialog stays open.
            this.Dispatcher.Invoke((Action)delegate ()
            {
                var result = data.Json<UploadResult<UploadFileData>>();
                if (result.status != 0)
                {
                    VLoggin.Log(new WebsocketUploadException(data));
                    return;
                }
                // Copies the server's file details into a local record, shows it under
                // result.timestamp, then closes the cloud file dialog.
                var localwenJians = new localwenJian();
                localwenJians.fileCompany = result.data.fileCompany;
                localwenJians.fileName = result.data.fileName;
                localwenJians.fileSize = result.data.fileSize.ToString();
                localwenJians.fileUrl = result.data.fileUrl;
                localwenJians.msgId = result.data.id;
                localwenJians.msgType = result.data.msgType;
                localwenJians.thumbnail = result.data.thumbnail;
                localwenJians.videoTime = result.data.videoTime;
                CreatIMChatText(localwenJians, result.timestamp, true);
                cloudPhoneFile.Close();
            });

        }
        /// <summary> 
        /// 从硬盘发送文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDisk_Click(object sender, RoutedEventArgs e)
        {
            // diskFile is read by btnSend_Click after the dialog closes, so it must be this
            // instance.
            win.Close();
            diskFile = new winIMSendDiskFile();
            diskFile.igroupId = groupId;
            diskFile.Owner = MainWindow.iMWindow;
            diskFile.btnSend.Click += btnSend_Click;
            diskFile.ShowDialog();
        }

        /// <summary>
        /// 点击发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog closes first, but its FakeSource and igroupId are still read below.
                diskFile.Close();

                // Local time as "yyyy-MM-dd-HH-mm-ss" plus a dash and the unpadded millisecond, so
                // 5 ms gives the suffix "-5"; it is passed to CloudFileUpload.
                string Current = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "-" + DateTime.Now.Millisecond.ToString();

                var list2 = (from x in diskFile.FakeSource where x.IsSelected select x);
                var sendDiskUrl = "";
                foreach (var z in list2)
                {
                    // Builds a semicolon-terminated path list, for example two files give "a;b;",
                    // and adds a local entry for each path.
                    sendDiskUrl = sendDiskUrl + z.location + ";";
                    string timestap = GetTimeStamp();
                    fasong(timestap, z.location, false, groupId);
                }
                var fileP = await CloudPhoneBLL.CloudFileUpload(sendDiskUrl, diskFile.igroupId, Current);
                if (fileP != null)
                {
                    string[] disk;
                    // Splitting "a;b;" gives three parts with an empty last one, which is why the
                    // loop stops at Length - 1; fileP[i] is paired with disk[i] by position.
                    disk = sendDiskUrl.Split(';');
                    for (int i = 0; i < disk.Length - 1; i++)
                    {
                        CreatIMChatText(fileP[i], disk[i], true);

                        //修改主页
                        var mainmessage = list.Where(c => c.Id == groupId).FirstOrDefault();
                        // The shown time comes from the server's ctime, but the sort key is a
                        // fresh local timestamp.
                        mainmessage.Time = GetTime(fileP[i].ctime.ToString());
                        mainmessage.timestamp = GetTimeStamp();
                        mainmessage.Msg = ToFileName(fileP[i].msgType.Value);


                        list = list.OrderByDescending(o => o.timestamp).ToList();
                        ListFriendList.ItemsSource = null;
                        ListFriendList.ItemsSource = list;
                    }
                }
                else
                {
                    // A null upload result only shows a toast; the local entries added in the loop
                    // stay in the chat view.
                    VToastBox.ShowError("发送失败");
                }
            }
            catch (Exception er)
            {
                // Exceptions here are only logged, with no toast.
                VLoggin.Log2(er.Message);
            }

        }

        /// <summary>
        /// Maps a message type to the bracketed preview used in the conversation list: 3 image, 5
        /// video, 8 audio, 6 document, 7 sticker, and any other value gives the generic file label.
        /// </summary>
        public string ToFileName(int msgType)
        {
            switch (msgType)
            {
                case 3:
                    return "[图片]";
                case 5:
                    return "[视频]";
                case 8:
                    return "[音频]";
                case 6:
                    return "[文档]";
                case 7:
                    return "[表情]";
                default:
                    return "[文件]";
            }
        }
        #endregion

    }
}
