/*
 * Code-behind for the instant-messaging page that lists conversations and reacts to chat events
 * pushed over the shared websocket. The constructor builds the layout in code and starts
 * IMRecordList without awaiting it. IMRecordList fetches every contact through CloudPhoneBLL,
 * builds one IMFriendRecordList row per contact, sorts the rows newest first and opens the top
 * one. Page_Loaded registers the websocket handlers; each incoming message is parsed, handed to
 * webreceiveAsync, and only then acknowledged with a replyMsg carrying its id. The list field is
 * the shared source for ListFriendList: showCAsync, the delete handler and the loader all change
 * it and rebind the control afterwards, while GetTime and the head-photo helpers turn timestamps
 * and images into display text and cached files.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using vClientManage.Common;
using pelriLin.Controls;
using pelriLin.Pages.IM.IMClass;
using pelriLin.tools;
using pelriLin.Windows;
namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMRecord.xaml 的交互逻辑
    /// </summary>
    public partial class IMRecord : Page
    {
        /// <summary>
        /// Win32 SetForegroundWindow imported from user32; it returns false when Windows refuses to
        /// bring the window to the front.
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Holds the unread count of the first contact in the server's order, set by IMRecordList
        /// before the rows are re-sorted by time.
        /// </summary>
        int Uread;
        private vClientManage.Common.findUserMsgById<vClientManage.Common.findUserMsg<vClientManage.Common.findUser<vClientManage.Common.find>>> userMsg { get; set; }
        /// <summary>
        /// Set true by showCAsync when it has to create a new conversation row, and false when a
        /// row for groupId already exists.
        /// </summary>
        private bool crea = false;
        /// <summary>
        /// Invoked once by Page_Loaded after the websocket handlers are registered, then set to
        /// null, so a callback assigned before a load runs on that load only.
        /// </summary>
        public Action OnLoading;
        public int? igroupId = 0;
        /// <summary>
        /// Rows bound to ListFriendList. A plain List&lt;T&gt; raises no change notifications, so
        /// every change is followed by setting ItemsSource to null and then back to list.
        /// IMRecordList also replaces this instance with a sorted copy.
        /// </summary>
        public List<IMFriendRecordList> list = new List<IMFriendRecordList>();
        private List<AllFriendInfo> allFriendInfo = new List<AllFriendInfo>();//云机所有联系人
        /// <summary>
        /// Row most recently created by showCAsync for a conversation that was not in the list yet.
        /// </summary>
        private IMFriendRecordList lif;
        /// <summary>
        /// Static, so it is shared by every instance; objImage_DownloadCompleted uses it as the
        /// file name under the profile folder.
        /// </summary>
        public static string ImgUrl;
        /// <summary>
        /// Folder name under the current directory where SavePhoto looks for cached head photos.
        /// </summary>
        string picPath = "UserP";
        string savePath = null;
        /// <summary>
        /// Confirmation dialog opened by btndelRecord_MouseLeftButtonUp; btndelRecord_Click closes
        /// it only after the server reports success.
        /// </summary>
        winIMDelRecord delRecord;
        /// <summary>
        /// Id of the conversation awaiting deletion; set before the dialog opens and read by
        /// btndelRecord_Click after confirmation.
        /// </summary>
        int idelRecordid = 0;
        /// <summary>
        /// Reset to listIMChat.Count just after that list is cleared, which puts it at 0 when the
        /// last conversation is deleted.
        /// </summary>
        public int lianxuHuadong = 0;
        private List<IMChatTextControl> listIMChat = new List<IMChatTextControl>();
        private List<IMChatTextControl> SinglelistIMChat = new List<IMChatTextControl>();
        private List<CheckBox> listChe = new List<CheckBox>();
        string receiver = "";
        /// <summary>
        /// Conversation id read by showCAsync to find or create a row; callers set it before
        /// calling, and it must not be null when a new row is created, because the (int) cast
        /// throws on null.
        /// </summary>
        public int? groupId = 0;
        private System.Timers.Timer msgTimer = new System.Timers.Timer();
        private DispatcherTimer popTimer = new DispatcherTimer();
        public string strsurfaceName = "";
        public sendMes send = new sendMes();
        private List<sendMes> lisend = new List<sendMes>();
        private List<IMChatTextControl> lizhuan = new List<IMChatTextControl>();
        private List<IMChatTextControl> zhuanfaMes = new List<IMChatTextControl>();

        #region Websocket初始化
        /// <summary>
        /// Asks the server for pending offline messages, then maps each server event name to its
        /// handler. Page_Loaded calls this on every load of the page.
        /// </summary>
        public void InitWebSocket()
        {
            VWindow.WebSocket.Send(new { TYPE = "im", CLIENTTYPE = "offLineMsg" }.Json());
            VWindow.WebSocket.RegisterMessageEvent("chatMsg", OnchatMsg);
            VWindow.WebSocket.RegisterMessageEvent("fileMsg", OnfileMsg);
            VWindow.WebSocket.RegisterMessageEvent("forwardMsg", OnforwardMsg);
            VWindow.WebSocket.RegisterMessageEvent("offLineMsg", OnoffLineMsg);
            VWindow.WebSocket.RegisterMessageEvent("starCoinMsg", OnstarCoinMsg);
            VWindow.WebSocket.RegisterMessageEvent("voiceMsg", OnvoiceMsg);
            VWindow.WebSocket.RegisterMessageEvent("applyAddFriend", OnapplyAddFriend);
            VWindow.WebSocket.RegisterMessageEvent("applyFriend", applyFriend);
            VWindow.WebSocket.RegisterMessageEvent("chatMsgReturn", chatMsgReturnResult);
            VWindow.WebSocket.RegisterMessageEvent("forwardMsgReturn", OnforwardMsgResultAsync);
            VWindow.WebSocket.RegisterMessageEvent("imUploadResult", OnUploadResult);
            VWindow.WebSocket.RegisterMessageEvent("imDownloadResult", IMDownloadResult);
        }
        #endregion

        #region 初试化
        public IMRecord()
        {
            // The controls must exist before IMRecordList runs, because the loader shows, hides
            // and rebinds them.
            this.InitializeComponent();
            // Async void and not awaited, so the constructor returns while contacts are still
            // loading. The IMWindow null check inside makes the load a no-op when there is no IM
            // window yet.
            this.IMRecordList();
        }
        #endregion

        #region 转发消息数据
        private void OnforwardMsgResultAsync(string data)
        {
            Dispatcher.Invoke(async () =>
            {
            });
        }
        #endregion

        #region Websocket触发事件

        /// <summary>
        /// Handles a friend-related notice. Only a payload with status 0 and non-null data is
        /// acknowledged and stored; anything else is dropped without a reply.
        /// </summary>
        private void applyFriend(string obj)
        {
            var data = obj.Json<receMes<newHaoyou>>();
            if (data != null && data.status == 0)
            {
                var newhaoyou = data.data;
                if (newhaoyou != null)
                {
                    // Acknowledgement goes out before the UI-thread work, so the notice is
                    // confirmed even if storing it fails.
                    VWindow.WebSocket.Send(new { TYPE = "im", CLIENTTYPE = "replyMsg", id = newhaoyou.id }.Json());
                    this.Dispatcher.Invoke(() =>
                    {
                        // Builds a chat entry with msgType 100 carrying the notice text and time,
                        // and saves it through ChatIm.save under the notice's group id instead of
                        // showing it directly.
                        IMChatTextControl iMChatTextControl = new IMChatTextControl();
                        iMChatTextControl.msgType = 100;
                        iMChatTextControl.id = newhaoyou.id;
                        iMChatTextControl.groupId = DataExtend.ToInt32(newhaoyou.groupId);
                        iMChatTextControl.contentMes = newhaoyou.content;
                        iMChatTextControl.times = newhaoyou.timestamp;
                        iMChatTextControl.userId = 1;
                        iMChatTextControl.createUserId = 1;
                        ChatIm.save(iMChatTextControl, iMChatTextControl.groupId, false);
                    });
                }
            }
        }

        /// <summary>
        /// Handles a friend-application count from the server; each valid notice is acknowledged
        /// with its id.
        /// </summary>
        public void OnapplyAddFriend(string obj)
        {
            var data = obj.Json<receMes<newFriendApply>>();
            if (data != null && data.status == 0)
            {
                var newf = data.data;
                if (newf != null)
                {
                    VWindow.WebSocket.Send(new { TYPE = "im", CLIENTTYPE = "replyMsg", id = newf.id }.Json());
                    // The badge is updated only for a positive count. A count of 0 leaves any
                    // badge already shown on screen as it is.
                    if (newf.newFriendCount > 0)
                    {
                        this.Dispatcher.Invoke(() =>
                         {
                             // The IM window may be closed when the notice arrives; the badge
                             // update is skipped then.
                             if (MainWindow.iMWindow != null)
                             {
                                 MainWindow.iMWindow.gNewFriendApply.Visibility = Visibility.Visible;
                                 MainWindow.iMWindow.lbNewFriendApplyNum.Content = newf.newFriendCount;
                             }
                         });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Chooses between the empty-state panel (gWujilu) and the list/chat layout, based on
        /// whether list already holds rows.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            splist.Visibility = Visibility.Visible;
            spchat.Visibility = Visibility.Visible;
            spcoin.Visibility = Visibility.Hidden;
            gWujilu.Visibility = Visibility.Hidden;
            g1.Visibility = Visibility.Hidden;
            gWujilu.Visibility = Visibility.Visible;

            bdlist.BorderThickness = new Thickness(0, 0, 0, 0);
            // An empty list switches the IM window header to the "通讯记录" label and hides its search
            // box.
            if (list.Count == 0)
            {
                gWujilu.Visibility = Visibility.Visible;

                MainWindow.iMWindow.bdsousuo.Visibility = Visibility.Visible;
                MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 0, 0);
                MainWindow.iMWindow.bdSearch.Visibility = Visibility.Hidden;
                MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Visible;
                MainWindow.iMWindow.lbimfriend.Content = "通讯记录";
            }
            else
            {
                gWujilu.Visibility = Visibility.Hidden;

                MainWindow.iMWindow.bdSearch.Visibility = Visibility.Visible;
                MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Hidden;
                MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 1, 0);
                bdlist.BorderThickness = new Thickness(0, 0, 1, 0);
                spchat.Visibility = Visibility.Visible;
                splist.Visibility = Visibility.Visible;
                g1.Visibility = Visibility.Visible;
                sp.Visibility = Visibility.Visible;
                // Resetting to null first forces the ListBox to read list again, because
                // reassigning the same List<T> reference would not refresh it.
                ListFriendList.ItemsSource = null;
                ListFriendList.ItemsSource = list;
            }
            MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Visible;
            MainWindow.iMWindow.spback.Visibility = Visibility.Hidden;
            // Handlers are registered on load rather than in the constructor, so events are only
            // routed once the page is shown.
            InitWebSocket();
            OnLoading?.Invoke();
            OnLoading = null;
            InitTimer();
        }
        /// <summary>
        /// Opens the conversation whose id is the groupId field, not a parameter, creating a row
        /// for it first if none exists. num != 0 marks it with one unread message, and neF == 6 is
        /// copied to the row's nf field.
        /// </summary>
        public async Task showCAsync(string headUrl, string surfaceName, int num = 0, int neF = 0)
        {
            IMFriendRecordList existing = list.Where(c => c.Id == groupId).FirstOrDefault();
            if (existing != null)
            {
                crea = false;
                if (neF == 6)
                {
                    existing.nf = neF;
                }
                if (num != 0)
                {
                    existing.unReadNum = 1;
                    existing.MarkerNum = "1";
                }
                // Passing null event args reuses the click handler to open the chat
                // programmatically; the handler must tolerate a null second argument.
                iMFriendList_MouseLeftButtonUp(existing, null);
            }
            else
            {
                spchat.Visibility = Visibility.Visible;
                gWujilu.Visibility = Visibility.Hidden;
                g1.Visibility = Visibility.Visible;
                crea = true;
                lif = new IMFriendRecordList();
                if (num != 0)
                {
                    lif.unReadNum = 1;
                    lif.MarkerNum = "1";

                }
                if (neF == 6)
                {
                    lif.nf = neF;
                }
                lif.MouseEnter += iMFriendRecordList_MouseEnter;
                lif.MouseLeave += iMFriendRecordList_MouseLeave;
                lif.MouseLeftButtonUp += iMFriendList_MouseLeftButtonUp;
                lif.btndelRecord.MouseLeftButtonUp += btndelRecord_MouseLeftButtonUp;
                // Throws InvalidOperationException when groupId is null, since a nullable int is
                // cast directly.
                lif.Id = (int)groupId;
                // Head photo is awaited before the row is added, so the row appears only after the
                // image lookup finishes.
                lif.ImgSource = await IMImage.GetHeadPhoto(headUrl);
                // Names longer than 10 characters are cut to 8 plus "...": a 12-character name is
                // shown as 11 characters. The full name stays in nicheng.
                lif.FriendName = surfaceName.Length > 10 ? surfaceName.Substring(0, 8) + "..." : surfaceName;
                lif.nicheng = surfaceName;
                // The new row is appended at the end rather than sorted by time, so it stays below
                // older conversations until IMRecordList runs again.
                list.Add(lif);
                ListFriendList.ItemsSource = null;
                ListFriendList.ItemsSource = list;
                iMFriendList_MouseLeftButtonUp(lif, null);
            }
        }

        #region 获取聊天记录
        #endregion

        /// <summary>
        /// 接收语音消息
        /// </summary>
        /// <param name="data"></param>
        public async void OnvoiceMsg(string data)
        {
            // Same flow as recevic: parse, process, then acknowledge.
            var json = data.Json<receMes<WebAllFriendInfo>>();
            if (json != null && json.status == 0)
            {
                var friendMsg = json.data;
                if (friendMsg != null)
                {
                    // The acknowledgement is sent only after webreceiveAsync completes. A failure
                    // while processing leaves the message unacknowledged.
                    await webreceiveAsync(friendMsg);
                    VWindow.WebSocket.Send(new { TYPE = "im", CLIENTTYPE = "replyMsg", id = friendMsg.id }.Json());
                }
            }
        }

        //接收星币
        public void OnstarCoinMsg(string data)
        {
            recevic(data);
        }
        /// <summary>
        /// 离线消息
        /// </summary>
        /// <param name="data"></param>
        private void OnoffLineMsg(string data) 
        {
            recevic(data);
        }
        /// <summary>
        /// 转发消息
        /// </summary>
        /// <param name="data"></param>
        public void OnforwardMsg(string data)
        {
            recevic(data);
        }
        /// <summary>
        /// 文件消息
        /// </summary>
        /// <param name="data"></param>
        public void OnfileMsg(string data)
        {
            recevic(data);
        }

        /// <summary>
        /// 收到消息
        /// </summary>
        /// <param name="data"></param>
        public void OnchatMsg(string data)
        {
            recevic(data);
        }
        /// <summary>
        /// 接收（文字、图片、视频、语音、文件、离线文字和图片、转发、星币）
        /// </summary>
        /// <param name="data"></param>
        public async void recevic(string data)
        {
            // Shared entry point for every incoming message type; the payload is parsed as
            // receMes<WebAllFriendInfo> whatever the event name was.
            var json = data.Json<receMes<WebAllFriendInfo>>();
            // A null parse result or a non-zero status drops the message without sending replyMsg.
            if (json != null && json.status == 0)
            {
                var friendMsg = json.data;
                if (friendMsg != null)
                {
                    await webreceiveAsync(friendMsg);
                    VWindow.WebSocket.Send(new { TYPE = "im", CLIENTTYPE = "replyMsg", id = friendMsg.id }.Json());
                }
            }
        }
        /// <summary>
        /// Result of a sent chat message, handled on the UI thread. Status 0 passes its timestamp
        /// and id to WebsUpdat with true; status 3 opens the friend check dialog. Any other status
        /// is ignored.
        /// </summary>
        private void chatMsgReturnResult(string data)
        {
            this.Dispatcher.Invoke(() =>
            {

                var datas = data.Json<receMes<receMes1>>();
                if (datas.status == 0)
                {
                    var row = datas.data;
                    WebsUpdat(row.timestamp, row.id, true);
                }
                if (datas.status == 3)
                {
                    // A new dialog is created for every status-3 result and shown modally, which
                    // blocks this handler until it closes.
                    checkFriend = new winIMCheckFriend();
                    checkFriend.Owner = MainWindow.iMWindow;
                    checkFriend.lbFriendName.Text = surfaceName;
                    checkFriend.btnSendYanZheng.Click += btnSendYanZheng_Click;
                    checkFriend.ShowDialog();
                }
            });
        }

        /// <summary>
        /// Result of saving a file to the cloud phone. Only status 0 closes winIMSave and shows the
        /// success toast; other statuses change nothing on screen.
        /// </summary>
        private void IMDownloadResult(string data)
        {
            var result = data.Json<SaveCloudResult<SaveCloudResult1>>();
            if (result.status == 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    winIMSave.Close();
                    var row = result.data;
                    VToastBox.ShowSuccess("已保存到云手机");
                });
            }
        }
        private void txtSearchFriend_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// 联系人列表
        /// </summary>
        private async void  IMRecordList()
        {
            // Without an IM window there is nowhere to show the header, so loading is skipped
            // entirely.
            if (MainWindow.iMWindow == null)
            {
                return;
            }
            if (allFriendInfo == null)
            {
                allFriendInfo = new List<AllFriendInfo>();
            }
            // Both collections are cleared and the ListBox unbound before the request, so a reload
            // never shows stale rows.
            allFriendInfo.Clear();
            list.Clear();
            ListFriendList.ItemsSource = null;
            // The loading indicator is turned off right after the request, before the rows and
            // head photos are built.
            VLoding.Loading(true);
           var allFriendInfo1 = await CloudPhoneBLL.GetAllFriendInfo("");
            allFriendInfo = allFriendInfo1;
            VLoding.Loading(false);
            // A null or empty result goes to the else branch, which shows the empty state and
            // clears the IM window's title.
            if (allFriendInfo != null && allFriendInfo.Count > 0)
            {
                spchat.Visibility = Visibility.Visible;
                g1.Visibility = Visibility.Visible;
                MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 1, 0);
                bdlist.BorderThickness = new Thickness(0, 0, 1, 0);
                MainWindow.iMWindow.bdsousuo.Visibility = Visibility.Visible;
                MainWindow.iMWindow.bdSearch.Visibility = Visibility.Visible;
                MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Hidden;
                MainWindow.iMWindow.spback.Visibility = Visibility.Hidden;
                gWujilu.Visibility = Visibility.Hidden;
                for (int i = 0; i < allFriendInfo.Count; i++)
                {
                    var info = allFriendInfo[i];
                    // list was cleared above, so a match here can only be a row built earlier in
                    // this same loop for a repeated id.
                    var existing = list.FirstOrDefault(x => x.Id == info.id);
                    IMFriendRecordList record;
                    if (existing != null)
                    {
                        record = existing;
                        record.nicheng = info.surfaceName;
                        record.unReadNum = info.msgUnReadNum;
                        record.timestamp = info.ctime;
                        // Display name longer than 10 characters becomes 8 characters plus "...".
                        record.FriendName = info.surfaceName.Length>10? info.surfaceName.Substring(0,8)+"...":info.surfaceName;
                        record.Time = GetTime(info.ctime);
                        // Preview longer than 12 characters becomes 10 characters plus "...": a
                        // 15-character message is shown as 13 characters.
                        record.Msg = info.content.Length > 12 ? info.content.Substring(0, 10) + "..." : info.content;
                        // Counts up to 99 are shown as digits; 100 or more becomes "...", so 120
                        // unread shows "...".
                        record.MarkerNum = info.msgUnReadNum <= 99 ? info.msgUnReadNum.ToString() : "...";
                        record.Id = info.id;
                    }
                    else
                    {
                        record = new IMFriendRecordList
                        {
                            nicheng = info.surfaceName,
                            unReadNum = info.msgUnReadNum,
                            timestamp = info.ctime,

                        };
                        record.FriendName = info.surfaceName.Length > 10 ? info.surfaceName.Substring(0, 8) + "..." : info.surfaceName;
                        record.Time = GetTime(info.ctime);
                        record.Msg = info.content.Length > 12 ? info.content.Substring(0, 10) + "..." : info.content;
                        record.MarkerNum = info.msgUnReadNum <= 99 ? info.msgUnReadNum.ToString() : "...";
                        record.Id = info.id;
                    }
                    // Head photos are awaited one contact at a time, so the list stays unbound
                    // until every photo lookup has finished.
                    record.ImgSource = await IMImage.GetHeadPhoto(info.headImgUrl);
                    record.MouseEnter += iMFriendRecordList_MouseEnter;
                    record.MouseLeave += iMFriendRecordList_MouseLeave;
                    record.MouseLeftButtonUp += iMFriendList_MouseLeftButtonUp;
                    record.btndelRecord.MouseLeftButtonUp += btndelRecord_MouseLeftButtonUp;
                    list.Add(record);
                    // i == 0 is the first contact in the server's order, not the newest row,
                    // because sorting happens after the loop.
                    if (i == 0)
                    {
                        Uread = info.msgUnReadNum;
                    }

                }
                // OrderByDescending builds a new list, so the field points to a different instance
                // from here on; the sort is stable, so equal timestamps keep their server order.
                list = list.OrderByDescending(o => o.timestamp).ToList();
                ListFriendList.ItemsSource = list;
                if (list.Count != 0)
                {
                    // Opens the newest conversation, using the click handler with null args as in
                    // showCAsync.
                    iMFriendList_MouseLeftButtonUp(list[0], null);
                }
            }
            else
            {
                g1.Visibility = Visibility.Hidden;
                MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0);
                MainWindow.iMWindow.bdsousuo.Visibility = Visibility.Visible;
                MainWindow.iMWindow.bdSearch.Visibility = Visibility.Hidden;
                MainWindow.iMWindow.lbimfriend.Content = "通讯记录";
                MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Visible;
                bdlist.BorderThickness = new Thickness(0, 0, 0, 0);
                gWujilu.Visibility = Visibility.Visible;
                MainWindow.iMWindow.lbsurfaceName.Content = "";
            }
        }

        /// <summary>
        /// 好友记录鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void iMFriendRecordList_MouseLeave(object sender, MouseEventArgs e)
        {
            // On leave, the unread corner marker comes back only when the row has unread messages;
            // the delete button is always hidden again.
            var item = sender as IMFriendRecordList;
            if (item.unReadNum != 0)
            {
                item.xCornerMarker.Visibility = Visibility.Visible;
            }
            item.btndelRecord.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// 好友记录鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void iMFriendRecordList_MouseEnter(object sender, MouseEventArgs e)
        {
            var item = sender as IMFriendRecordList;
            // On hover, the delete button takes the place of the unread marker.
            item.xCornerMarker.Visibility = Visibility.Hidden;
            item.btndelRecord.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 云手机文件列表
        /// </summary>
        List<IMCloudPhoneListxaml> listphone = new List<IMCloudPhoneListxaml>();
        /// <summary>
        /// 保存对话
        /// </summary>
        List<SaveListResult> savephone = new List<SaveListResult>();
        private List<IMSearchFriendList> listzhuanfa = new List<IMSearchFriendList>();
        /// <summary>
        /// 指定e文件的下载路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region 头像下载
        public void objImage_DownloadCompleted(object sender, EventArgs e)
        {
            // Encodes the downloaded image (sender must be a BitmapImage) as JPEG into the profile
            // folder under the name in ImgUrl; any exception is swallowed.
            try
            {
                string basicPath = "profile";
                string savePath = string.Format(@"{0}\{1}\", System.IO.Directory.GetCurrentDirectory(), basicPath);

                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                string fileName = ImgUrl;
                //遍历文件下面所有的头像，防止读取错误
                DirectoryInfo direInfo = new DirectoryInfo(savePath);
                var infoArray = direInfo.GetFiles();
                // An empty folder writes the file once. Otherwise the file is written once for
                // each existing file whose name differs from ImgUrl, so a folder holding only that
                // file leaves it untouched.
                if (infoArray.Length > 0)
                {
                    foreach (FileInfo info in infoArray)
                    {
                        //比较当前的文件名字和列表中的名字是否相同
                        if (info.Name != fileName)
                        {
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create((BitmapImage)sender));
                            using (FileStream fs = new FileStream(savePath + fileName, FileMode.Create))
                            {
                                encoder.Save(fs);
                            }
                        }
                    }
                }
                else
                {
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create((BitmapImage)sender));
                    using (FileStream fs = new FileStream(savePath + fileName, FileMode.Create))
                    {
                        encoder.Save(fs);
                    }
                }
            }
            catch (Exception)
            {


            }
        }
        #endregion
        #region sava头像图片
        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="istrImagePath"></param>
        public bool SavePhoto(string istrImagePath)
        {
            try
            {
                // istrImagePath is the head photo query that xiazaituoxiangAsync downloads and
                // saves as istrImagePath + ".png"; the check below looks for that file.
                // savePath is stored on the instance and is later used by xiazaituoxiangAsync, so
                // SavePhoto must run first to set it.
                savePath = string.Format(@"{0}\{1}\", System.IO.Directory.GetCurrentDirectory(), picPath);
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                //遍历文件下面所有的头像，防止读取错误
                DirectoryInfo direInfo = new DirectoryInfo(savePath);
                var infoArray = direInfo.GetFiles();
                // Only an exact file name match counts; a directory or file access exception also
                // ends in false.
                foreach (FileInfo info in infoArray)
                {
                    //比较当前的文件名字和列表中的名字是否相同
                    if (info.Name == (istrImagePath + ".png"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {

            }
            return false;
        }
        public async Task xiazaituoxiangAsync(string istrImagePath)
        {
            // Downloads the head photo with ApiUri.Headphoto and istrImagePath as the query
            // string, using the app's authorization header; the stream is cast to MemoryStream, so
            // any other stream type throws InvalidCastException.
            dowloadStre((MemoryStream)await Http.DownloadStream($"{ApiUri.Headphoto}?{istrImagePath}", null, VContext.AuthorizationHeader), savePath + istrImagePath + ".png");
        }


        #endregion
        /// <summary>
        /// Formats a Unix timestamp for the list. A date one calendar day back gives "昨日", older
        /// dates give yyyy/MM/dd, and today or later gives HH:mm.
        /// </summary>
        public static string GetTime(string timeStamp)
        {
            DateTime dtStart = DateTime.Now;
            var dt1 = "yyyy/MM/dd";
            if (timeStamp != null && timeStamp.Length > 10)
            {
                // Keeps the first 10 digits, the seconds, so a 13-digit millisecond stamp is
                // accepted as well as a 10-digit one.
                timeStamp = timeStamp.Substring(0, 10);
            }
            DateTime dtStart1 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0));
            // Appending seven zeros multiplies seconds by 10,000,000, which converts them to
            // DateTime ticks: "1700000000" becomes 17,000,000,000,000,000 ticks. A null stamp
            // parses as 0 and so yields the epoch.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            DateTime targetDt = dtStart1.Add(toNow);
            // Compares dates, not elapsed time, so a message late yesterday and a check early
            // today differ by exactly 1 day.
            var dayDiff = dtStart.Date - targetDt.Date;
            if (dayDiff.TotalDays == 1)
            {
                return "昨日";
            }
            else if (dayDiff.TotalDays > 1)
            {
                return targetDt.ToString(dt1);
            }
            else
            {
                return targetDt.Hour.ToString("00") + ":" + targetDt.Minute.ToString("00");
            }
        }
        /// <summary>
        /// 删除对话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btndelRecord_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Relies on the delete border's DataContext being its IMFriendRecordList row; the id
            // is kept in idelRecordid for btndelRecord_Click.
            var record = (sender as Border).DataContext as IMFriendRecordList;
            idelRecordid = record.Id;
            delRecord = new winIMDelRecord();
            delRecord.lbFriendName.Text = record.nicheng;
            // Every click creates a new dialog, so the OK handler is attached to a fresh instance
            // each time.
            delRecord.btnOK.Click += btndelRecord_Click;
            delRecord.Owner = MainWindow.iMWindow;
            delRecord.ShowDialog();
            // Marks the bubbling mouse-up as handled so the row's own MouseLeftButtonUp handler
            // does not also open the chat being deleted.
            e.Handled = true;
        }
        private async void btndelRecord_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes on screen unless the server confirms the delete; on failure the
            // dialog stays open.
            var deleted =await CloudPhoneBLL.DelFriendRecodeById(idelRecordid);
            if (deleted)
            {
                delRecord.Close();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Id == idelRecordid)
                    {
                        list.Remove(list[i]);
                        ListFriendList.ItemsSource = null;
                        ListFriendList.ItemsSource = list;
                        // After removal the first remaining row is opened: deleting the middle of
                        // three rows leaves two and opens the top one.
                        if (list.Count >= 1)
                        {
                            iMFriendList_MouseLeftButtonUp(list[0], null);
                        }
                        // Removing the last row switches the page to the empty state and resets
                        // the IM window header, matching the empty branch of IMRecordList.
                        if (list.Count == 0)
                        {
                            listIMChat.Clear();
                            bdlist.BorderThickness = new Thickness(0);
                            spchat.Visibility = Visibility.Visible;
                            MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0);
                            MainWindow.iMWindow.bdSearch.Visibility = Visibility.Hidden;
                            MainWindow.iMWindow.lbsurfaceName.Content = "";
                            MainWindow.iMWindow.lbimfriend.Content = "通讯记录";
                            MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Visible;
                            sp.ItemsSource = null;
                            sp.Visibility = Visibility.Hidden;
                            g1.Visibility = Visibility.Hidden;
                            gWujilu.Visibility = Visibility.Visible;
                            lianxuHuadong = listIMChat.Count;
                        }
                    }
                }
                // The local chat file is removed after the list is updated, and only when the
                // server delete succeeded.
                ChatIm.deleteChatFile(idelRecordid);
            }
        }
        #region 聊天
        #endregion
        #region 滚动条事件
        public int pages = 0;
        public bool finsh = false;
        #endregion
        #region 打开边滑出现，内容线性滚动
        private DispatcherTimer timer;
        int num = 0;
        #endregion
        #region 转发聊天记录
        winIMCheckFriend checkFriend;
        int? userId = null;
        public int iSendcoingroupId = 0;
        public int iTotalCoin = 0;
        public int iGiveCoin = 0;
        winIMVerificationCode winCode;
        #endregion
        #region 指定选择文件路径
        winIMSendFileSelector win;
        winIMSendCloudPhoneFile cloudPhoneFile;
        winIMSendDiskFile diskFile;
        #endregion
        #region 删除好友
        #endregion
        #region 消息提示时间
        DateTime dt2;
        #endregion
        #region 阅读计算
        public int ye = 0;
        public int gundong = 0;
        public int loc = 0;
        #endregion
        #region 保存到外层  四个方法
        #endregion
        #region 保存的时间轴状态改变
        IMChatTextControl SetMealTime;
        #endregion
        #region 重新发送聊天消息
        #endregion
        #region 保存消息
        winIMDialogSaveSelector winIMDialogSaveSelector;
        winIMCloudPhoneSave winIMSave;
        winIMZhuanFaMsg zhuanfa;
        #endregion
        #region 转发文件
        #endregion
        #region 聊天信息转发
        public int? zhuanfaID = null;
        public string ZhuanfaheadUrl;
        public string ZhuanfasurfaceName;
        #endregion
        #region 布局
        /// <summary>
        /// Controls created in code by InitializeComponent; the other methods reach the visual tree
        /// only through these fields.
        /// </summary>
        internal StackPanel splist;
        internal Border bdlist;
        internal ListBox ListFriendList;
        internal StackPanel spchat;
        internal Grid gWujilu;
        internal Grid g1;
        internal ScrollViewer scr;
        internal ListBox sp;
        internal StackPanel sendMes;
        internal Button btnSendCoin;
        internal Button btnSendFile;
        internal TextBox txtMsg;
        internal Button btnSendMsg;
        internal ToolTip tp;
        internal Popup pop3;
        internal StackPanel duoxuan;
        internal Button btnSave;
        internal Button btnTransmit;
        internal Button btndel;
        internal Image imgGuanbi;
        internal StackPanel spcoin;
        internal Border bd;
        internal TextBox txtGiveCoin;
        internal Image clearImage;
        internal Label lbCoin;
        internal Label lbChaochu;
        internal Button btnGiveCoin;

        /// <summary>
        /// Builds the page in code: a two-column grid with a 250-pixel conversation list and a chat
        /// column. The chat column stacks the message scroller, the multi-select action bar and the
        /// input bar in rows, and the coin panel occupies the same column, with visibility deciding
        /// which one shows. pop3 is the "不能发送空白信息" hint anchored to the send button. The method
        /// then attaches every control handler and Page_Loaded, so it must run before anything
        /// touches the fields.
        /// </summary>
        private void InitializeComponent()
        {
            Grid root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            root.ColumnDefinitions.Add(new ColumnDefinition());

            ListFriendList = new ListBox();
            bdlist = new Border { BorderBrush = Brushes.LightGray, Child = ListFriendList };
            splist = new StackPanel();
            splist.Children.Add(bdlist);
            Grid.SetColumn(splist, 0);
            root.Children.Add(splist);

            gWujilu = new Grid();

            sp = new ListBox();
            scr = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = sp };

            btnSave = new Button { Content = "保存" };
            btnTransmit = new Button { Content = "转发" };
            btndel = new Button { Content = "删除" };
            imgGuanbi = new Image { Width = 16, Height = 16, Source = new BitmapImage(new Uri("pack://application:,,,/Resource/Images/blank_icon.png")) };
            duoxuan = new StackPanel { Orientation = Orientation.Horizontal };
            duoxuan.Children.Add(btnSave);
            duoxuan.Children.Add(btnTransmit);
            duoxuan.Children.Add(btndel);
            duoxuan.Children.Add(imgGuanbi);

            btnSendCoin = new Button { Content = "星币" };
            btnSendFile = new Button { Content = "文件" };
            txtMsg = new TextBox { MinWidth = 300, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };
            tp = new ToolTip();
            btnSendMsg = new Button { Content = "发送", ToolTip = tp };
            sendMes = new StackPanel { Orientation = Orientation.Horizontal };
            sendMes.Children.Add(btnSendCoin);
            sendMes.Children.Add(btnSendFile);
            sendMes.Children.Add(txtMsg);
            sendMes.Children.Add(btnSendMsg);

            pop3 = new Popup { PlacementTarget = btnSendMsg, StaysOpen = false, Child = new TextBlock { Text = "不能发送空白信息", Background = Brushes.White } };

            g1 = new Grid();
            g1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            g1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(scr, 0);
            Grid.SetRow(duoxuan, 1);
            Grid.SetRow(sendMes, 2);
            g1.Children.Add(scr);
            g1.Children.Add(duoxuan);
            g1.Children.Add(sendMes);
            g1.Children.Add(pop3);

            spchat = new StackPanel();
            spchat.Children.Add(gWujilu);
            spchat.Children.Add(g1);
            Grid.SetColumn(spchat, 1);
            root.Children.Add(spchat);

            lbCoin = new Label();
            txtGiveCoin = new TextBox { MinWidth = 120 };
            clearImage = new Image { Width = 16, Height = 16, Source = new BitmapImage(new Uri("pack://application:,,,/Resource/Images/blank_icon.png")) };
            lbChaochu = new Label();
            StackPanel coinInput = new StackPanel { Orientation = Orientation.Horizontal };
            coinInput.Children.Add(lbCoin);
            coinInput.Children.Add(txtGiveCoin);
            coinInput.Children.Add(clearImage);
            coinInput.Children.Add(lbChaochu);
            bd = new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1), Child = coinInput };
            btnGiveCoin = new Button { Content = "赠送" };
            spcoin = new StackPanel();
            spcoin.Children.Add(bd);
            spcoin.Children.Add(btnGiveCoin);
            Grid.SetColumn(spcoin, 1);
            root.Children.Add(spcoin);

            Content = root;
            Loaded += Page_Loaded;

            ListFriendList.SelectionChanged += imRecord_SelectionChanged;
            sp.MouseWheel += listPhoneList_PreviewMouseWheel;
            sp.PreviewMouseWheel += listPhoneList_PreviewMouseWheel;
            btnSendCoin.Click += btnSendCoin_Click;
            btnSendFile.Click += btnSendFile_Click;
            btnSendMsg.Click += btnSendMsg_Click;
            btnSave.Click += btnSave_Click;
            btnTransmit.Click += btnTransmit_ClickAsync;
            btndel.Click += btndel_ClickAsync;
            imgGuanbi.MouseLeftButtonDown += imgGuanbi_MouseLeftButtonDown;
            txtGiveCoin.TextChanged += txtGiveCoin_TextChanged;
            txtGiveCoin.PreviewTextInput += txtGiveCoin_PreviewTextInput;
            clearImage.MouseLeftButtonDown += ClearImage_MouseLeftButtonDown;
            btnGiveCoin.Click += btnGiveCoin_Click;
        }
        #endregion
    }
}
