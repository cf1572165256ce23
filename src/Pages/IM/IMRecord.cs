using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using vClientManage.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;
using System.Windows.Ink;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IM消息界面
    /// </summary>
    public partial class IMRecord : Page
    {
        private async void LoadCloudPhoneList()
        {
            listphone.Clear();
            var reslut = JsonExtends.Json<ApiResult<DiskInfoList<CloudPhoneObj>>>(await Http.GetAsync(ApiUri.CPhoneListGet, "application/json", VContext.AuthorizationHeader));
            if (!reslut.IsSuccess)
            {
                VToastBox.Show(reslut.msg);
                return;
            }
            List<CloudPhoneObj> newList = reslut.As().diskInfo;
            if (newList != null && newList.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift items still to be visited; phones
                // with validTime of zero or less are dropped and the rest become list rows, in
                // reverse order of the server list.
                for (var i = newList.Count - 1; i >= 0; i--)
                {
                    if (newList[i].validTime <= 0)
                    {
                        newList.RemoveAt(i);
                    }else
                    {
                        IMCloudPhoneListxaml iMCloudPhoneListxaml = new IMCloudPhoneListxaml();
                        iMCloudPhoneListxaml.diskName = newList[i].diskName;
                        iMCloudPhoneListxaml.sn = newList[i].sn;
                        iMCloudPhoneListxaml.MouseLeftButtonUp += Cloudphonelist_MouseLeftButtonUp;
                        listphone.Add(iMCloudPhoneListxaml);
                        Thread.Sleep(10);
                    }
                }
                // Clearing ItemsSource first forces the list to rebind, since listphone is the
                // same instance each time.
                winIMSave.xList.ItemsSource = null; 
                winIMSave.xList.ItemsSource = listphone;
            }
            return;
        }
        private void Cloudphonelist_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only msgType 3, 5 and 6 are collected for saving; other selected messages are
            // skipped silently. The save list is copied into the request so later clears of
            // savephone do not touch it.
            lisend.Clear();
            savephone.Clear();
            foreach (CheckBox item in listChe)
            {
                IMChatTextControl b = item.Tag as IMChatTextControl;
                if (b.msgType == 3 || b.msgType == 5 || b.msgType == 6)
                {
                    SaveListResult saveListResult = new SaveListResult();
                    saveListResult.path = b.fileUrl;
                    saveListResult.fileType = Tofiletype(b.msgType);
                    saveListResult.fileName = b.contentMes;
                    saveListResult.length = b.filesize.ToInt32();

                    savephone.Add(saveListResult);

                }

            }
            // One savefileMsg is sent per click on a phone row, addressed by that phone's sn.
            VWindow.WebSocket.Send(JsonExtends.Json(new IMfileListMsg<iminstructions>
            {
                type = "im",
                msgType = "savefileMsg",
                sn = (sender as IMCloudPhoneListxaml).sn,
                instructions = new iminstructions
                {
                    list = savephone.ToListByCopy()
                },
                timestamp = GetTimeStamp()
            }, Formatting.None));
        }

        /// <summary>
        /// Maps 3 to jpg, 5 to audio, 6 to doc; any other value, including null, gives other.
        /// </summary>
        public string Tofiletype(int? msgType)
        {
     
           
                switch (msgType)

                {
                    case 3:
                        return "jpg";
                    case 5:
                        return "audio";
                    case 6:
                        return "doc";
                    default:
                        return "other";
                }
            
        }

        private void saveToCloudPhone(object sender, RoutedEventArgs e)
        {
            // The selector closes and the multi-select bar is reset before the phone window opens.
            // LoadCloudPhoneList is not awaited, so the modal window shows at once and its list
            // fills when the request returns.
            winIMDialogSaveSelector.Close();
            //获取云机列表
            imgGuanbi_MouseLeftButtonDown(null, null);
            winIMSave = new winIMCloudPhoneSave();
            winIMSave.Owner = VWindow.MainWindow;
            LoadCloudPhoneList();
            winIMSave.ShowDialog();
        }
        #region //删除
        private async void btndel_ClickAsync(object sender, RoutedEventArgs e)
        {
            imgGuanbi_MouseLeftButtonDown(null, null);
            List<int> arr1 = new List<int>();
            foreach (CheckBox che in listChe)
            {
                // A message the server has not yet confirmed has no id to delete by and is left out.
                if ((che.Tag as IMChatTextControl).id != null)
                {
                    arr1.Add((che.Tag as IMChatTextControl).id.Value);
                }
            }
            int[] arrIDs = arr1.ToArray();
            var w = new SiteTishi1() { ShowMsg = "是否删除所选信息？", Owner = VWindow.MainWindow };
             w.ShowDialog();

            // SiteTishi1.OK is a static result read after the modal dialog closes.
            if (SiteTishi1.OK)
            {
                // Local rows are removed only when the server reports status 0, so a failed delete
                // leaves the view unchanged.
                if ((await CloudPhoneBLL.DelMsgByIds(arrIDs)).status == 0)
                {
                    foreach (int i in arr1)
                    {
                        IMChatTextControl cc = listIMChat.Where(c => c.id == i).FirstOrDefault();
                        listIMChat.Remove(cc);
                    }
                    sp.ItemsSource = null;
                    sp.ItemsSource = listIMChat;
                    // lianxuHuadong is kept equal to the message count after a delete.
                    lianxuHuadong = listIMChat.Count;
                    // Scrolls to the newest message only when more than two remain.
                    if (sp.Items.Count>2)
                    {
                        sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
                    }
                }
            }
        }

        private void btndel_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region//转发信息
        /// <summary>
        /// 转发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnTransmit_ClickAsync(object sender, RoutedEventArgs e)
        {
            imgGuanbi_MouseLeftButtonDown(null, null);
            // lisend and lizhuan are cleared, but zhuanfaMes is only cleared on the rejection
            // path, so pending forwards from earlier attempts stay for ack matching.
            lisend.Clear();
            lizhuan.Clear();
            foreach (CheckBox che in listChe)
            {
                IMChatTextControl b = che.Tag as IMChatTextControl;
                // A single selected message of type 1 or 4 cancels the whole forward; requests
                // already built in lisend are kept until the next attempt clears them.
                if (b.msgType == 1 || b.msgType == 4)
                {
                    zhuanfaMes.Clear();
                    new SiteTishi()
                    {
                        ShowMsg = "只能转发文字和文件信息",
                        Owner = MainWindow.iMWindow,
                        btnBack ={ Visibility = Visibility.Hidden },
                        btnOK ={ Content = "好的" }
                    }.ShowDialog(); return;
                }
                else
                {
                    sendMes s = new sendMes();
                    s.type = "im";
                    s.msgType = "forwardMsg";
                    // The forward request carries only the message id; the server supplies the
                    // content.
                    s.content = b.id.ToString();
                    s.timestamp = GetTimeStamp();
                    b.createUserId = b.userId; 
                    lisend.Add(s);
                    // ctime is overwritten with the request timestamp so the server's ack can be
                    // matched back to this message.
                    b.ctime = s.timestamp;
                    zhuanfaMes.Add(b);
                }
            }
            zhuanfa = new winIMZhuanFaMsg();
            zhuanfa.xList.ItemsSource = null;
            // The friend list must finish loading before it is bound and the empty-state panel
            // chosen.
            await IMAllFriendList();
            zhuanfa.xList.ItemsSource = listzhuanfa;
            if (listzhuanfa.Count == 0)
            {
                zhuanfa.spwuhy.Visibility = Visibility.Visible;
                zhuanfa.spfriendList.Visibility = Visibility.Hidden;
            }
            else
            {
                zhuanfa.spwuhy.Visibility = Visibility.Hidden;
                zhuanfa.spfriendList.Visibility = Visibility.Visible;
            }
            zhuanfa.txtSearchFriend.PreviewKeyUp += previewKeyDownAsync;
            zhuanfa.xList.MouseEnter += mouseEnter;
            zhuanfa.xList.MouseLeave += mouseLeave;
            zhuanfa.clos.MouseLeftButtonDown += new MouseButtonEventHandler(Closezhuanfa);
            zhuanfa.Owner = VWindow.MainWindow;
            zhuanfa.ShowDialog();
            
        }

        private void Closezhuanfa(object sender, MouseButtonEventArgs e)
        {
            zhuanfa.Close();
            zhuanfa = null;
        }
        /// <summary>
        /// 查询好友列表
        /// </summary>
        /// <returns></returns>
        private async Task IMAllFriendList()
        {
            VLoding.Loading(true);
            // An empty name fetches all friends. A null result shows the empty panel; an empty
            // array leaves it to the caller's count check.
            selectFriendListByName[] data = await CloudPhoneBLL.SelectFriendListByName("");
            VLoding.Loading(false);

            listzhuanfa.Clear();
            if (data != null)
            {
                foreach (selectFriendListByName item in data)
                {
                    IMSearchFriendList imf = new IMSearchFriendList
                    {
                        headU = item.headImgUrl,
                        FriendName = item.surfaceName,
                        Id = item.groupId,
                        username = item.username,
                        number = item.phoneNumber,
                        userId = item.userId,
                        ImgSource = await IMImage.GetHeadPhoto(item.headImgUrl)
                };

                    imf.MouseLeftButtonUp += ImFMouseLeftButtonUpAsync;
                    listzhuanfa.Add(imf);
                    Thread.Sleep(10);
                }
                zhuanfa.xList.ItemsSource = null;
                zhuanfa.xList.ItemsSource = listzhuanfa;
            }
            else
            {
                zhuanfa.spfriendList.Visibility = Visibility.Hidden;
                zhuanfa.spwuhy.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// 转发信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImFMouseLeftButtonUpAsync(object sender, MouseButtonEventArgs e)
        {
            // Stores the target's id, name and head image so the ack handler can find or create
            // its recent-list entry, then sends every built request to that friend.
            IMSearchFriendList s = sender as IMSearchFriendList;
            ZhuanfaheadUrl = s.headU;
            ZhuanfasurfaceName = s.FriendName;
            zhuanfaID = s.Id;
            friendId = s.userId;
            foreach (sendMes ll in lisend)
            {
                ll.groupId = s.Id.ToString();
                ll.receiver = s.username;
                VWindow.WebSocket.Send(JsonExtends.Json(ll, Formatting.None));
            }
            zhuanfa.Close();
            zhuanfa = null;
        }


        private void mouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void mouseEnter(object sender, MouseEventArgs e)
        {

        }
        /// <summary>
        /// 搜索转发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void previewKeyDownAsync(object sender, KeyEventArgs e)
        {
            zhuanfa.spFriendNum.Visibility = Visibility.Visible;
            //搜索好友名称
            int g = listzhuanfa.Count(t => t.FriendName.Contains(zhuanfa.txtSearchFriend.Text));
            zhuanfa.lbFriendNum.Content = "好友（" + g + "）";
            if (g == 0)
            {
                zhuanfa.spwuhy.Visibility = Visibility.Visible;
                zhuanfa.spfriendList.Visibility = Visibility.Hidden;
                return;
            }
            zhuanfa.spwuhy.Visibility = Visibility.Hidden;
            zhuanfa.spfriendList.Visibility = Visibility.Visible;
            var y = listzhuanfa.Where(t => t.FriendName.Contains(zhuanfa.txtSearchFriend.Text));
            zhuanfa.xList.ItemsSource = null;
            zhuanfa.xList.ItemsSource = y;
        }
        #endregion
        private void btnTransmit_Click(object sender, RoutedEventArgs e)
        {
            
        }
      
        #region 单点收发消息
        /// <summary>
        /// 接收到单点文字
        /// </summary>
        /// <param name="data"></param>
        private async Task WebReceiveAsync(string data)
        {
            // Handles one server reply on the chat socket. status 0 with a timestamp is the ack
            // for a forward this page sent; status 0 without one is an incoming message; status 3
            // asks for friend verification.
            receMes<WebAllFriendInfo> resultIm = JsonExtends.Json<receMes<WebAllFriendInfo>>(data);
            if (resultIm != null)
            {
                if (resultIm.status == 0)
                {
                    WebAllFriendInfo ims = resultIm.data;
                    if (ims.timestamp != null)
                    {
                        groupId = zhuanfaID;
                        IMFriendRecordList r = list.Where(c => c.Id == zhuanfaID).FirstOrDefault();
                        if (r != null)
                        {
                            // A forward ack is matched to its pending message by timestamp, since
                            // the ctime of each forwarded message was set to the timestamp of its
                            // outgoing request. Two forwards built in the same millisecond-free
                            // timestamp would share a key and FirstOrDefault takes the first.
                            IMChatTextControl c = zhuanfaMes.Where(m => m.ctime == ims.timestamp).FirstOrDefault();
                            if (c != null)
                            {
                                zhuanfaMes.Remove(c);
                                r.Time = GetTime(ims.timestamp);
                                r.timestamp = ims.timestamp;
                                if (c.msgType == 0)
                                {
                                    // Previews longer than 12 characters are cut to 10 plus "...",
                                    // so a 13-character text shows 10 characters and the ellipsis;
                                    // texts of 12 or fewer show whole.
                                    r.Msg = c.contentMes.Length > 12 ? (c.contentMes.Substring(0, 10) + "...") : c.contentMes;
                                }
                                else
                                {
                                    r.Msg = this.ToFileName((int)c.msgType);
                                }
                                // Once acknowledged, the message takes the server id and the
                                // target group, and userId/createUserId are set to 1 so it renders
                                // as sent by this user before it is saved locally.
                                c.id = ims.id;
                                c.groupId = zhuanfaID;
                                c.userId = 1;
                                c.createUserId = 1;
                                c.myPho = myImgData;
                                c.oterPho = myImgData;
                                c.showHidn();
                                c.showCAsync(1);
                                ChatIm.save(c, c.groupId);
                                // Re-sorts by timestamp so the conversation just forwarded to
                                // moves to the top of the recent list; ItemsSource is reset to
                                // null first so the ListBox rebuilds from the new List instance.
                                list = list.OrderByDescending(o => o.timestamp).ToList();
                                ListFriendList.ItemsSource = null;
                                ListFriendList.ItemsSource = list;
                            }
                            // Opens the target conversation on every ack for an existing entry,
                            // even when no pending message matched.
                            iMFriendList_MouseLeftButtonUp(r, null);

                        }
                        else
                        {
                            // The friend has no entry in the recent list yet, so one is built from
                            // the name and head image stored when the friend was picked and
                            // inserted at position 0.
                            lif = new IMFriendRecordList();
                            lif.Id = zhuanfaID.Value;
                            lif.FriendName = this.ZhuanfasurfaceName;
                            lif.nicheng = this.ZhuanfasurfaceName;
                            lif.MouseEnter += new MouseEventHandler(iMFriendRecordList_MouseEnter);
                            lif.MouseLeave += new MouseEventHandler(iMFriendRecordList_MouseLeave);
                            lif.MouseLeftButtonUp += new MouseButtonEventHandler(iMFriendList_MouseLeftButtonUp);
                            lif.btndelRecord.MouseLeftButtonUp += new MouseButtonEventHandler(btndelRecord_MouseLeftButtonUp);
                            lif.ImgSource = await IMImage.GetHeadPhoto(ZhuanfaheadUrl);
                            // Here c may be null, so the preview lines below are set only when a
                            // pending message matches.
                            var c = zhuanfaMes.Where(m => m.ctime == ims.timestamp).FirstOrDefault();
                            lif.Time = GetTime(ims.timestamp);
                            if (c != null && c.msgType == 0)
                            {
                                lif.Msg = c.contentMes.Length > 12 ? (c.contentMes.Substring(0, 10) + "...") : c.contentMes;
                            }
                            else if (c != null)
                            {
                                lif.Msg = this.ToFileName((int)c.msgType);
                            }
                            list.Insert(0, this.lif);
                            ListFriendList.ItemsSource = null;
                            ListFriendList.ItemsSource = list;
                            if (c != null)
                            {
                                zhuanfaMes.Remove(c);
                                c.id = ims.id;
                                c.groupId = zhuanfaID;
                                ChatIm.save(c, c.groupId);
                                iMFriendList_MouseLeftButtonUp(lif, null);
                            }
                        }
                    }
                    else
                    {
                        // Incoming messages are processed first and then acknowledged with
                        // replyMsg carrying the message id.
                        await webreceiveAsync(ims);
                        VWindow.WebSocket.Send(JsonExtends.Json(new ImReplyMessage<string, string, int>("im", "replyMsg", ims.id), Formatting.None));
                    }
                }
                if (resultIm.status == 3)
                {
                    // status 3 opens the verification dialog for the friend last picked as forward
                    // target.
                    checkFriend = new winIMCheckFriend();
                    checkFriend.Owner = MainWindow.iMWindow;
                    checkFriend.lbFriendName.Text = ZhuanfasurfaceName;
                    checkFriend.btnSendYanZheng.Click += btnSendYanZheng_Click;
                    checkFriend.ShowDialog();
                }
            }
        }

        #endregion

        private void imRecord_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {        

        }

        private void scr_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            

        }

#if false // 与 IMRecord.xaml.cs 的界面布局重复，编译那一份（其控件有文字，多选栏不在弹出框内）
        /// <summary>
        /// 界面布局
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += Page_Loaded;

            Grid root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition());

            //会话列表
            splist = new StackPanel();
            bdlist = new Border();
            ListFriendList = new ListBox();
            ListFriendList.SelectionChanged += imRecord_SelectionChanged;
            bdlist.Child = ListFriendList;
            splist.Children.Add(bdlist);
            root.Children.Add(splist);

            //聊天区域
            spchat = new StackPanel();
            Grid.SetColumn(spchat, 1);
            gWujilu = new Grid();
            spchat.Children.Add(gWujilu);
            g1 = new Grid();
            scr = new ScrollViewer();
            sp = new ListBox();
            sp.MouseWheel += listPhoneList_PreviewMouseWheel;
            sp.PreviewMouseWheel += listPhoneList_PreviewMouseWheel;
            scr.Content = sp;
            g1.Children.Add(scr);
            spchat.Children.Add(g1);

            //发送栏
            this.sendMes = new StackPanel();
            btnSendCoin = new Button();
            btnSendCoin.Click += btnSendCoin_Click;
            this.sendMes.Children.Add(btnSendCoin);
            btnSendFile = new Button();
            btnSendFile.Click += btnSendFile_Click;
            this.sendMes.Children.Add(btnSendFile);
            txtMsg = new TextBox();
            this.sendMes.Children.Add(txtMsg);
            btnSendMsg = new Button();
            btnSendMsg.Click += btnSendMsg_Click;
            tp = new ToolTip();
            btnSendMsg.ToolTip = tp;
            this.sendMes.Children.Add(btnSendMsg);
            spchat.Children.Add(this.sendMes);

            //多选操作
            pop3 = new Popup();
            duoxuan = new StackPanel();
            btnSave = new Button();
            btnSave.Click += btnSave_Click;
            duoxuan.Children.Add(btnSave);
            btnTransmit = new Button();
            btnTransmit.Click += btnTransmit_ClickAsync;
            duoxuan.Children.Add(btnTransmit);
            btndel = new Button();
            btndel.Click += btndel_ClickAsync;
            duoxuan.Children.Add(btndel);
            imgGuanbi = new Image();
            imgGuanbi.MouseLeftButtonDown += imgGuanbi_MouseLeftButtonDown;
            duoxuan.Children.Add(imgGuanbi);
            pop3.Child = duoxuan;
            spchat.Children.Add(pop3);
            root.Children.Add(spchat);

            //赠送金币
            spcoin = new StackPanel();
            Grid.SetColumn(spcoin, 1);
            bd = new Border();
            StackPanel coinPanel = new StackPanel();
            txtGiveCoin = new TextBox();
            txtGiveCoin.TextChanged += txtGiveCoin_TextChanged;
            txtGiveCoin.PreviewTextInput += txtGiveCoin_PreviewTextInput;
            coinPanel.Children.Add(txtGiveCoin);
            clearImage = new Image();
            clearImage.MouseLeftButtonDown += ClearImage_MouseLeftButtonDown;
            coinPanel.Children.Add(clearImage);
            lbCoin = new Label();
            coinPanel.Children.Add(lbCoin);
            lbChaochu = new Label();
            coinPanel.Children.Add(lbChaochu);
            btnGiveCoin = new Button();
            btnGiveCoin.Click += btnGiveCoin_Click;
            coinPanel.Children.Add(btnGiveCoin);
            bd.Child = coinPanel;
            spcoin.Children.Add(bd);
            root.Children.Add(spcoin);

            Content = root;
        }
#endif
    }
}
