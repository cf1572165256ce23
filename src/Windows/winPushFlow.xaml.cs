/*
 * Shows a remote cloud phone's video in a VideoPanel and forwards mouse, key and toolbar input to
 * it as JSON commands tagged with the phone's Sn. A caller fills IP, Port, Sn, userCardId and
 * related fields and then calls Connect. Connect configures the panel, restores the saved stream
 * quality and, while HasAuth is set, starts a pool-thread loop that reports the control state
 * every 8 seconds and hooks two socket messages. ComSeleChange tears down the current panel, polls
 * the server for another phone's address, builds a fresh panel and calls Connect again, spacing
 * connects at least five seconds apart. Closing the window runs CloseConnect, which disconnects,
 * cancels pending switch tasks and reports a zero control state while logged in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Pages.CloudDisk;
using pelriLin.tools;
using Point = System.Windows.Point;

namespace pelriLin.Windows
{
    /// <summary>
    /// winPushFlow.xaml 的交互逻辑
    /// </summary>
    public partial class winPushFlow : Window
    {
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Raised by CloseConnect after the panel is disconnected, so an owner can react to this
        /// window going away.
        /// </summary>
        public event ConnectHandler ToClose;

        public delegate void ConnectHandler(object sender, RoutedEventArgs args);

        public AreaSite CurrentAreaSite;
        public int switchTime;
        /// <summary>
        /// Set to true in WinPushFlow_ContentRendered once the window content has first been drawn.
        /// </summary>
        public bool relese = false;
        public string ID;
        /// <summary>
        /// 手机惯用名 不包括编号
        /// </summary>
        public string usename;

        /// <summary>
        /// When this is 1, Connect sets the panel's UseTcpOrUdp to 0; ComSeleChange refreshes it
        /// from the server result for the new phone.
        /// </summary>
        public int vpnStatus { get; set; }
        public string roomExtranetIp { get; set; }
        public string Sn { get; set; }
        public long userCardId { get; set; }
        public string IP { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// Copied into Title by loadVideo only if it is already set when loadVideo runs.
        /// </summary>
        public string MobileName { get; set; }

        /// <summary>
        /// Device coordinate of the latest left press; Timer_Elapsed resends it as a move when the
        /// press turns into a long touch.
        /// </summary>
        private PointF startPointF;
        /// <summary>
        /// Window position of the latest press, compared with the release position in
        /// videoPanel_MouseLeftButtonUp.
        /// </summary>
        private Point m_startPoint;
        private Point m_lastPoint;

        /// <summary>
        /// A 500 ms timer started on each left press; if no move or release stops it first,
        /// Timer_Elapsed marks the press as a long touch.
        /// </summary>
        System.Timers.Timer timer;
        /// <summary>
        /// Set by Timer_Elapsed; while true, every mouse move is sent, including the first one
        /// after the press.
        /// </summary>
        private bool isLongTounch = false;
        /// <summary>
        /// Cleared on each press; the first move after a plain press only sets this flag and sends
        /// nothing.
        /// </summary>
        private bool isStartMove = false;

        /// <summary>
        /// Chooses the axis mapping in ConvertToAndroidXY; VideoPanel_screenEvent keeps it in step
        /// with the device orientation.
        /// </summary>
        private ScreenDirection screenDirection;

        /// <summary>
        /// Portrait device resolution used for every touch coordinate; in horizontal mode
        /// ConvertToAndroidXY swaps the two.
        /// </summary>
        private const int MobileWidth = 720;
        private const int MobileHeight = 1280;

        VWebSocket ws;

        /// <summary>
        /// True stops the auth reporting loop; CloseConnect sets it and leaves it set, while
        /// ComSeleChange sets it and then clears it again.
        /// </summary>
        public bool BackFlag = false;
        /// <summary>
        /// Each Connect increments this and captures the new value, and a reporting loop runs only
        /// while the field still equals its captured value. ComSeleChange also increments it, so
        /// the old loop stops even though BackFlag is cleared again before the next Connect. It is
        /// volatile so the pool thread reads the latest value.
        /// </summary>
        private volatile int authLoopId;
        /// <summary>
        /// Reported by UploadAuthState: the loop sets it to 1 when the panel's CanSend is 0 and to
        /// 0 otherwise, and teardown paths reset it to 0.
        /// </summary>
        private int AuthUserState = 0;
        /// <summary>
        /// Connect passes it to LockSend, and a value of 2 skips the FileOCC call in CloseConnect.
        /// ComSeleChange derives it from the chosen phone item.
        /// </summary>
        public int OperationType { get; set; }//0:完全控制;1:只能看屏幕;2:可以拷贝云盘文件，不能控制
        /// <summary>
        /// Last orientation value received from the panel's screen event; 1 means vertical.
        /// </summary>
        public int sceen = 1;
        /// <summary>
        /// Name of the phone currently shown. Picking the same name again does nothing, and a
        /// failed switch retries with this name.
        /// </summary>
        public string sCru = "";

        public enum ScreenDirection
        {
            Vertical,
            Horizontal,
            /// <summary>
            /// An alias that shares the value of Vertical, so either name compares equal.
            /// </summary>
            VERTICAL = Vertical
        }
        /// <summary>
        /// True when no left press is active; mouse moves are sent only while it is false.
        /// </summary>
        private bool isRelaese = true;

        /// <summary>
        /// Portrait window size restored when the device turns vertical; AdjustWindow can shrink
        /// both values to fit the screen.
        /// </summary>
        private double windowWidth = 390;
        private double windowHeight = 696;

        /// <summary>
        /// Window size applied when the device reports a non-vertical orientation.
        /// </summary>
        int HorizontalWidth = 640;
        int HorizontalHeight = 420;

        /// <summary>
        /// A 3-second DispatcherTimer that stops itself on its first tick, replacing the loading
        /// animation with lbl, img and btJiazai.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer2;

        /// <summary>
        /// Starts true and is set to true again on every switch, so Connect always sets up the
        /// reporting loop and socket handlers.
        /// </summary>
        private bool HasAuth = true;

        public List<string> diskNameList = new List<string>(); 

        /// <summary>
        /// Candidate phones for ComSeleChange, matched by PhoneName against the name chosen in
        /// xPhoneList.
        /// </summary>
        public List<PhoneItem> phones = new List<PhoneItem>();

        /// <summary>
        /// 用于画图
        /// </summary>
        public VideoPanel videoPanel;
        /// <summary>
        /// 记录每次链接时间，用于防止客户链接过快时网络不连接
        /// </summary>
        DateTime ConnectDt1 = DateTime.Now.AddSeconds(-10);
        /// <summary>
        /// Cancelled by CloseConnect and passed to the delayed connect tasks built in
        /// ComSeleChange, so a task that has not started running when it is cancelled is cancelled
        /// instead of run. A task already sleeping is not interrupted, and chaofen covers that
        /// case.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();
        ManualResetEvent resetEvent = new ManualResetEvent(true);

        public winPushFlow()
        {
            // loadVideo runs here so a panel exists before any Connect call, because Connect
            // writes to videoPanel without a null check.
            InitializeComponent();
            loadVideo();
            ContentRendered += WinPushFlow_ContentRendered;
            Activated += WinPushFlow_Activated;
            // The handler recenters the window, which matters after an orientation change resizes
            // it.
            this.SizeChanged += WinPushFlow_SizeChanged;//屏幕DPI变化修改窗口位置
            this.CurrentAreaSite = new AreaSite();
            chaofen = false;
        }

        /// <summary>
        /// Recenters over the main window on every size change and clamps Top to 0 so the title bar
        /// stays on screen.
        /// </summary>
        private void WinPushFlow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CommonEx.CenterOwner(VWindow.MainWindow, this);
            if (Top < 0)
            {
                Top = 0;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        public void WinPushFlow_Activated(object sender, EventArgs e)
        {
        }

        public void WinPushFlow_ContentRendered(object sender, EventArgs e)
        {
            relese = true;
        }

        /// <summary>
        /// Reads the quality index that SaveConfig stored under the key Sn + "sharpness" and passes
        /// it to huazhi; if the key is absent, index 1 is selected. Only configuration read errors
        /// are caught and logged to the console.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                var seconds = System.Configuration.ConfigurationManager.AppSettings[Sn + "sharpness"];
                if (seconds != null)
                {

                    int sec = Convert.ToInt32(seconds);
                    huazhi(sec);
                }
                else
                {
                    huazhi(1);
                }


            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                Console.WriteLine("Error reading app settings");
            }
        }
        /// <summary>
        /// Writes "2" under this phone's sharpness key, so the next LoadConfig selects index 2,
        /// which xHuazhi_Selected maps to 400000.
        /// </summary>
        public void RecoverSharpness()
        {
            try
            {
                var key = Sn + "sharpness";
                var output = "2";
                // Opens the executable's own config file. Only changed entries are saved, and the
                // section is refreshed so the next AppSettings read in LoadConfig sees the new
                // value instead of a cached one.
                var configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                var appSettings = configFile.AppSettings.Settings;
                if (appSettings[key] == null)
                {
                    appSettings.Add(key, output);
                }
                else
                {
                    appSettings[key].Value = output;
                }
                configFile.Save(System.Configuration.ConfigurationSaveMode.Modified);
                System.Configuration.ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);

            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }
        /// <summary>
        /// Stores the chosen quality index per phone under Sn + "sharpness", adding the key on
        /// first use and overwriting it afterwards.
        /// </summary>
        private void SaveConfig(int huazhi)
        {
            try
            {
                string key = Sn + "sharpness";
                string output = huazhi.ToString();
                var configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                var appSettings = configFile.AppSettings.Settings;
                if (appSettings[key] == null)
                {
                    appSettings.Add(key, output);
                }
                else
                {
                    appSettings[key].Value = output;
                }
                configFile.Save(System.Configuration.ConfigurationSaveMode.Modified);
                System.Configuration.ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// Handler for the "recoveryAuth" socket message registered in Connect. It acts only when
        /// the message's sn matches this window's Sn: it locks the panel with mode 2 and resets the
        /// reported state to 0.
        /// </summary>
        public void OnAuthResult(string data)
        {
            SearchResult res = data.ToEntity<SearchResult>();
            if (res.sn == this.Sn)
            {
                if (videoPanel != null)
                {
                    videoPanel.LockSend(2);
                }
                this.AuthUserState = 0;
            }
        }

        /// <summary>
        /// 云盘文件被别人取消授权
        /// </summary>
        /// <param name="data"></param>
        public void OnRemoveResult(string data)
        {
            // Handler for "removeAuth". The payload is parsed dynamically and compared by
            // userCardId; on a match the dialog and Close run through the dispatcher, and Close in
            // turn leads to CloseConnect through Window_Closed.
            var res = data.ToEntity<dynamic>();
            if (res.userCardId == this.userCardId)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    VDialogBox.Show(this, "授权方已取消该台云手机的授权", "取消授权通知", MessageBoxButton.OK, new string[] { "好的" });
                    Close();
                }));
            }
        }

        /// <summary>
        /// Returns false without touching the panel when IP or Sn is missing, or when the panel
        /// fails to connect; mo = 1, used by ComSeleChange, suppresses the failure toast. On
        /// success it restores quality, fits the window and, while HasAuth holds, starts
        /// control-state reporting and subscribes to the socket messages.
        /// </summary>
        public bool Connect( int mo=0)
        {
            if (this.IP == null || this.Sn == null)
            {
                return false;
            }
            videoPanel.Port = this.Port;
            videoPanel.Sn = this.Sn;
            videoPanel.userCardId = this.userCardId;
            videoPanel.IP = this.IP;
            videoPanel.roomExtranetIp = this.roomExtranetIp;
            if(this.vpnStatus==1)
            {
                videoPanel.UseTcpOrUdp = 0;
            }
            // Subscribed on every call; ComSeleChange unsubscribes from the old panel before it is
            // discarded.
            videoPanel.screenEvent += VideoPanel_screenEvent;//横竖屏监听
            if (!videoPanel.Connect())
            {
                if(mo!=1)
                VToastBox.Show((Window)this, "网络异常，请稍后再试", 60, 170, 2000, VToastState.Warning);
                return false;
            }
            // The stored quality is applied only after the connection succeeds.
            LoadConfig();
            this.AdjustWindow();

            if (this.HasAuth)
            {
                this.videoPanel.LockSend(this.OperationType);
                // The new value is captured so this loop outlives neither a later Connect nor a
                // switch; see authLoopId.
                int loopId = ++authLoopId;
                ThreadPool.QueueUserWorkItem( s=>
                {
                    try
                    {
                        // Uploads the control state once every 8 seconds until BackFlag is set or
                        // another Connect or switch changes authLoopId. A null panel, as during a
                        // switch, ends the loop at once.
                        while (!BackFlag && loopId == authLoopId)
                        {
                            HttpBaseResponse Msg = new HttpBaseResponse();
                            if (this.videoPanel == null)
                            {
                                return;
                            }
                            this.AuthUserState = this.videoPanel.CanSend == 0 ? 1 : 0;
                            CloudPhoneBLL.UploadAuthState(Sn, AuthUserState, Msg, userCardId);
                            System.Threading.Thread.Sleep(8000);
                        }
                    }
                    catch (LogoutException err)
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            var app = System.Windows.Application.Current as App;
                            app.OFFLineException(err);
                        }));
                    }
                });
                try
                {
                    // Uses the application-wide socket. A failure here is shown as a toast and
                    // logged, but Connect still returns true.
                    ws = VWindow.WebSocket;
                    ws.RegisterMessageEvent("recoveryAuth", OnAuthResult);
                    ws.RegisterMessageEvent("removeAuth", OnRemoveResult);
                        
                }
                catch (Exception ex)
                {
                    VToastBox.Show(this,ex.Message, 60, 170, 2000, VToastState.None);
                    VLoggin.Log(ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Order matters: the panel is disconnected first, pending switch tasks are cancelled, the
        /// list is cleared and ToClose is raised. While HasAuth holds, BackFlag stops the reporting
        /// loop, the socket handlers are removed and a final zero state is uploaded on a pool
        /// thread, but only while logged in. Unless OperationType is 2, FileOCC is awaited last.
        /// </summary>
        public async void CloseConnect()
        {
            Thread.Sleep(100);
            if (this.videoPanel != null)
            {
                videoPanel.Disconnect(Sn);
                Console.WriteLine("sn 111={0}", Sn);
                VLoggin.Log("退出窗体释放SN=" + Sn);
            }
            tokenSource.Cancel();
            xPhoneList.DataSource = null;
            ToClose?.Invoke(this, new RoutedEventArgs());
            if (this.HasAuth)
            {
                this.BackFlag = true;
                AuthUserState = 0;
                if (ws != null)
                {
                    ws.RemoveMessageEvent("recoveryAuth");
                    ws.RemoveMessageEvent("removeAuth");
                    ws = null;
                }
                var Msg1 = new HttpBaseResponse();
                if (VContext.IsLogin)
                {
                    // A LogoutException here is swallowed, since the window is already closing.
                    ThreadPool.QueueUserWorkItem(s =>
                    {
                    try
                    {
                        CloudPhoneBLL.UploadAuthState(Sn, AuthUserState, Msg1, userCardId);
                    }
                    catch (LogoutException)
                    {
                    }
                    });
                }
            }

            //取消文件授权
            if (this.OperationType != 2)
            {
                await CloudPhoneBLL.FileOCC(new HttpBaseResponse());
            }
        }

        /// <summary>
        /// When the window is taller than the primary screen, the height is set to the screen
        /// height and the width to height divided by 16/9. For example, 900 gives 506.25, and
        /// windowHeight 900 and windowWidth 506 are kept for the next vertical restore.
        /// </summary>
        private void AdjustWindow()
        {
            //这儿：解决远程界面内容显示不全问题

            double iFullHeight = SystemParameters.FullPrimaryScreenHeight;
            double iFullWidth = SystemParameters.FullPrimaryScreenWidth;
            if (iFullHeight < this.Height)
            {
                this.Height = iFullHeight;
                double width1 = iFullHeight / 1.7777777777777777;
                this.Width = width1;
                windowHeight = (int)iFullHeight;
                windowWidth = (int)width1;
            }
        }

        /// <summary>
        /// 加载窗口调用方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the 3-second overlay timer once the window loads, so the loading animation
            // gives way to the reload controls.
            timer2 = new System.Windows.Threading.DispatcherTimer();
            timer2.Interval = new TimeSpan(0, 0, 3);
            timer2.Tick += new System.EventHandler(timer_Tick2);
            timer2.Start();
        }

        /// <summary>
        /// Always shows the chosen name in the combo box. A switch starts only after load and when
        /// the name differs from sCru, with the overlay hidden and its timer stopped so they do not
        /// cover the switch.
        /// </summary>
        private void xPhoneList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            var com = sender as VComboBox;
            var item = e.Value as string;
            com.Inlines.Clear();
            com.Inlines.Add(item);
            if (this.IsLoaded && this.sCru != item)
            {
                timer2.Stop();
                lbl.Visibility = Visibility.Collapsed;
                gif.Visibility = Visibility.Collapsed;
                img.Visibility = Visibility.Collapsed;
                btJiazai.Visibility = Visibility.Collapsed;
                ComSeleChange(item);
            }
        }

        /// <summary>
        /// Stops itself, so each Start produces exactly one swap from the animation to lbl, img and
        /// btJiazai.
        /// </summary>
        private void timer_Tick2(object sender, EventArgs e)
        {
            gif.Visibility = Visibility.Collapsed;

            lbl.Visibility = Visibility.Visible;
            img.Visibility = Visibility.Visible;
            btJiazai.Visibility = Visibility.Visible;
            timer2.Stop();
        }

        /// <summary>
        /// Rebuilds the four quality labels on each call and selects the given index; the list
        /// order must match the index switch in xHuazhi_Selected.
        /// </summary>
        public void huazhi(int index)
        {
            List<string> list1 = new List<string>();
            list1.Add("高清");
            list1.Add("标清");
            list1.Add("极速");
            list1.Add("自动");

            xHuazhi.DataSource = list1;
            xHuazhi.SelectedIndex = index;
        }

        private void xHuazhi_Selected(object sender, VComboBoxSelectedArgs e)
        {
            var com = sender as VComboBox;
            var item = e.Value as string;
            com.Inlines.Clear();
            com.Inlines.Add(item);

            // Maps index to bit rate: 0 gives 3072000, 1 gives 2243000, 2 gives 400000 and 3 gives
            // 200. Only these four indices reach SaveConfig; any other index returns without
            // saving.
            switch (xHuazhi.SelectedIndex)
            {
                case 3:
                    videoPanel.ChangeBitRate(200);
                    break;
                case 0://高清
                    videoPanel.ChangeBitRate(3072000);
                    break;
                case 1:
                    videoPanel.ChangeBitRate(2243000);
                    break;
                case 2://极速
                    videoPanel.ChangeBitRate(400000);
                    break;
                default:
                    return;
            }
            SaveConfig(xHuazhi.SelectedIndex);
        }

        private void ComName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// Builds a new VideoPanel, hooks its mouse and key events, places it in gVideoPanel and
        /// creates a fresh long-press timer. It runs from the constructor and again after each
        /// switch, once ComSeleChange has removed the previous panel and unhooked the previous
        /// timer.
        /// </summary>
        public void loadVideo()
        {
            videoPanel = new VideoPanel();
            videoPanel.Focusable = true;

            videoPanel.MouseMove += videoPanel_MouseMove;
            videoPanel.MouseLeftButtonDown += VideoPanel_MouseLeftButtonDown;
            videoPanel.MouseLeftButtonUp += videoPanel_MouseLeftButtonUp;
            videoPanel.MouseLeave += videoPanel_MouseLeave;
            videoPanel.MouseRightButtonDown += videoPanel_MouseRightButtonDown;

            videoPanel.KeyDown += videoPanel_KeyDown;
            gVideoPanel.Children.Add(videoPanel);

            timer = new System.Timers.Timer();
            // 500 ms is how long a press must be held without moving or releasing before it counts
            // as a long touch.
            timer.Interval = 500;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);

            if (this.videoPanel != null)
            {
                videoPanel.Focus();
            }
            if (MobileName != null)
            {
                this.Title = MobileName;
            }

        }

        /// <summary>
        /// A System.Timers.Timer without a synchronizing object raises this on a pool thread. The
        /// handler marks the long touch, stops the timer so it fires once per press, and sends a
        /// move at the press point.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            isLongTounch = true;
            CmdParam param = new CmdParam();
            param.Point = startPointF;
            timer.Stop();
            byte[] buffer = JsonCmd.ExecuteCommand(Sn, CmdType.MouseMove, param);
            if (videoPanel != null)
            {
                videoPanel.SendJsonCmd(buffer);
            }
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void AddVolumn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.AddVolume();
            }
        }

        private void SubVolumn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.SubVolume();
            }
        }
        private void comArticulation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 将鼠标位置转换为涉笔鼠标位置
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private PointF ConvertToAndroidXY(Point point, int width, int height)
        {
            // Maps the point by its fraction of the panel size. Vertical: a 360x640 panel clicked
            // at (180,320) gives (0.5*720, 0.5*1280) = (360,640). Horizontal uses the height on x
            // and the width on y, so a 640x360 panel clicked at (320,180) gives (640,360). With no
            // panel it returns (0,0).
            PointF p = new PointF();
            double x = 0;
            double y = 0;
            if (this.videoPanel != null)
            {
                double ViewWidth = this.videoPanel.ActualWidth;
                double ViewHeight = this.videoPanel.ActualHeight;
                if (screenDirection == ScreenDirection.Vertical)
                {
                    x = ((point.X * 1.0) / ViewWidth);
                    y = ((point.Y * 1.0) / ViewHeight);

                    p.X = (float)(x * width);
                    p.Y = (float)(y * height);
                }
                else
                {
                    x = ((point.X * 1.0) / ViewWidth);
                    y = ((point.Y * 1.0) / ViewHeight);

                    p.X = (float)(x * height);
                    p.Y = (float)(y * width);
                }
            }
            return p;
        }

        /// <summary>
        /// A click on the reload overlay first restarts loading. The press then resets the gesture
        /// flags and starts the long-press timer before the MouseDown command is sent.
        /// </summary>
        private async void VideoPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (btJiazai.Visibility == Visibility.Visible && img.Visibility == Visibility.Visible && gif.Visibility != Visibility.Visible && lbl.Visibility == Visibility.Visible)
            {
                this.btnJiazai_Click(null, null);
            }
            if (this.videoPanel != null)
            {
                 videoPanel.Focus();
            }
            timer.Start();
            isRelaese = false;
            isLongTounch = false;
            isStartMove = false;

            // The position is taken relative to the event source, matching the panel size used by
            // ConvertToAndroidXY.
            Point point = e.GetPosition(e.Source as IInputElement);

            m_startPoint = point;
            startPointF = ConvertToAndroidXY(point, MobileWidth, MobileHeight);
            CmdParam param = new CmdParam();
            param.Point = startPointF;
            byte[] buffer = JsonCmd.ExecuteCommand(Sn, CmdType.MouseDown, param);
            if (this.videoPanel != null)
            {
                // CanSend 1 means no MouseDown is sent: the user is asked to request control, and
                // a successful GetReAuthLim sets CanSend to 0 for later presses. CanSend 2 asks
                // the server; 0 grants control and the press is sent, anything else shows the
                // dialog and returns. Other values send directly.
                if (videoPanel.CanSend == 1)
                {
                    var Msg = new HttpBaseResponse();
                    var win = (Window)VWindow.Get<winPushFlow>() ?? VWindow.MainWindow;
                    if (VDialogBox.Show(win, "当前云手机正在受控，是否请求获取云手机控制权？", "提示", MessageBoxButton.OK, new string[] { "好的" }))
                    {
                        var bl = await CloudPhoneBLL.GetReAuthLim(Sn, Msg, userCardId);
                        if (bl)
                        {
                            this.videoPanel.CanSend = 0;
                        }
                        else
                        {
                            VToastBox.Show(Msg.msg, 60, 170, 2000, VToastState.None);
                        }

                    }
                    return;
                }
                else if (videoPanel.CanSend == 2)
                {
                    Window owner = (Window)VWindow.Get<winPushFlow>() ?? VWindow.MainWindow;
                    var Msg = new HttpBaseResponse();
                    var sg = await CloudPhoneBLL.GetAuthLim(Sn, Msg, userCardId);
                    if (sg == 0)
                    {
                        this.videoPanel.CanSend = 0;
                    }
                    else
                    {
                        this.videoPanel.CanSend = 2;
                        VDialogBox.Show(owner, "当前云手机正在受控，是否请求获取云手机控制权？", "提示", MessageBoxButton.OK, new string[] { "好的" });
                        return;
                    }
                }
                videoPanel.SendJsonCmd(buffer);
            }
            // Reached only when the press was not cut short by one of the control checks above.
            m_lastPoint = point;
        }

        /// <summary>
        /// Any move cancels a pending long touch. While a press is active, the first move after a
        /// plain press is swallowed by setting isStartMove, and later moves send MouseMove at the
        /// converted point. After a long touch every move is sent.
        /// </summary>
        private void videoPanel_MouseMove(object sender, MouseEventArgs e)
        {
            timer.Stop();
            CmdParam param = new CmdParam();
            if (isRelaese == false)
            {
                Point point = e.GetPosition(e.Source as IInputElement);
                param.Point = ConvertToAndroidXY(point, MobileWidth, MobileHeight);

                if (isStartMove == false && isLongTounch == false)
                {
                    isStartMove = true;
                    return;
                }

                byte[] buffer = JsonCmd.ExecuteCommand(Sn, CmdType.MouseMove, param);
                if (videoPanel != null)
                {
                    videoPanel.SendJsonCmd(buffer);
                }

                m_lastPoint = point;
            }
        }


        /// <summary>
        /// Ends the press and stops the long-press timer. Both branches send the same MouseUp at
        /// the release point, whether the press was a tap in place, a drag or a long touch.
        /// </summary>
        private void videoPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            timer.Stop();
            isRelaese = true;
            byte[] buffer;
            Point point = e.GetPosition(e.Source as IInputElement);
            CmdParam para = new CmdParam();
            para.Point = ConvertToAndroidXY(point, MobileWidth, MobileHeight);
            if (point.X == m_startPoint.X && point.Y == m_startPoint.Y && isLongTounch == false)
            {
                buffer = JsonCmd.ExecuteCommand(Sn, CmdType.MouseUp, para);
                if (videoPanel != null)
                {
                    videoPanel.SendJsonCmd(buffer);
                }
            }
            else
            {
                buffer = JsonCmd.ExecuteCommand(Sn, CmdType.MouseUp, para);
                if (videoPanel != null)
                {
                    videoPanel.SendJsonCmd(buffer);
                }
            }
        }

        /// <summary>
        /// Leaving the panel mid-press sends MouseUp at the exit point, so the device does not stay
        /// pressed after the pointer is gone.
        /// </summary>
        private void videoPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isRelaese == false)
            {
                isRelaese = true;
                timer.Stop();
                Point point = e.GetPosition(e.Source as IInputElement);
                PointF pointf = ConvertToAndroidXY(point, MobileWidth, MobileHeight);
                CmdParam para = new CmdParam();
                para.Point = pointf;

                byte[] buffer = JsonCmd.ExecuteCommand(Sn, CmdType.MouseUp, para);
                if (videoPanel != null)
                {
                    videoPanel.SendJsonCmd(buffer);
                }
            }
        }


        /// <summary>
        /// Opens the clipboard dialog modally for the current Sn, owned by this window.
        /// </summary>
        private void clipBoardImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            ClipBoradWindow window = new ClipBoradWindow();
            window.Owner = this;
            window.Sn = this.Sn;
            window.ShowDialog();
        }

        /// <summary>
        /// The panel's orientation event is marshalled onto the UI thread. Value 1 selects
        /// vertical, hides spTools and gives the tool column 30 pixels; any other value selects
        /// horizontal, shows spTools and collapses the column. The resize and Rotate are queued
        /// with BeginInvoke so they run after the current layout work, and SizeChanged then
        /// recenters.
        /// </summary>
        private void VideoPanel_screenEvent(int screen, IntPtr user)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                sceen = screen;
                if (screen == 1)
                {
                    screenDirection = ScreenDirection.Vertical;
                    spTools.Visibility = Visibility.Collapsed;
                    colTools.Width = new GridLength(30);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Width = this.windowWidth;
                        this.Height = this.windowHeight;
                        if (this.videoPanel != null)
                        {
                            videoPanel.Rotate(screenDirection);
                        }
                    }));
                    Console.WriteLine("----ScreenDirection.Vertical---- SN={0}--", Sn);
                }
                else
                {
                    this.screenDirection = ScreenDirection.Horizontal;
                    spTools.Visibility = Visibility.Visible;
                    colTools.Width = new GridLength(0);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Width = this.HorizontalWidth;
                        this.Height = this.HorizontalHeight;
                        if (this.videoPanel != null)
                        {
                            videoPanel.Rotate(screenDirection);
                        }
                    }));
                    Console.WriteLine("----ScreenDirection.Horizontal----SN={0}--", Sn);
                }
            }));

        }

        private void rotateImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        public void closeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closing raises Window_Closed, which tears down the connection through CloseConnect.
            this.Close();
        }

        private void minBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void switchImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.Switch();
            }
        }

        private void homeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.BackHome();
            }
        }

        private void backImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.Back();
            }
        }

        private void videoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.Focus();
                videoPanel.TriggerKeyDown(e.Key);
            }
        }

        /// <summary>
        /// A right click is sent as the device's back action.
        /// </summary>
        private void videoPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.videoPanel != null)
            {
                videoPanel.Back();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Set once the window has closed. ComSeleChange checks it after each await and inside the
        /// delayed connect, so a closed window is never reconnected.
        /// </summary>
        bool chaofen = false;

        private void Window_Closed(object sender, EventArgs e)
        {
            // Set before CloseConnect so that any switch still running sees the window as closed.
            chaofen = true;
            CloseConnect();
        }

        public event System.Windows.Controls.SelectionChangedEventHandler SeleChanged;
        /// <summary>
        /// Tears down the current phone, then connects to newPhoneName. Steps: stop reporting and
        /// socket handlers, unhook and disconnect the panel, discard it with its timer, reset
        /// gesture and auth state, look up the phone, fetch its object, poll for its address, build
        /// a new panel and schedule Connect. firs = 1 marks a fallback: on failure it closes the
        /// window, otherwise it retries once with sCru.
        /// </summary>
        private async void ComSeleChange(string newPhoneName, int firs = 0)
        {
            var token = tokenSource.Token;

            if (this.HasAuth)
            {
                // BackFlag is cleared again further down, so bumping authLoopId is what ends the
                // old reporting loop.
                this.BackFlag = true;
                authLoopId++;
                if (ws != null)
                {
                    ws.RemoveMessageEvent("recoveryAuth");
                    ws.RemoveMessageEvent("removeAuth");
                    ws = null;
                }

            }
            if (videoPanel != null)
            {
                videoPanel.screenEvent -= new VideoPanel.ScreenEventHandler(VideoPanel_screenEvent);
            }
            if (videoPanel != null)
            {
                videoPanel.Disconnect(Sn);
                VLoggin.Log("窗体内切换释放SN=" + Sn);
            }
            timer.Stop();
            // The handler is removed because loadVideo will create a new timer and hook the
            // handler there.
            timer.Elapsed -= new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            if (videoPanel != null)
            {
                gVideoPanel.Children.Remove(videoPanel);
            }

            // Between here and loadVideo no panel exists, and the null checks in the input
            // handlers skip their sends.
            videoPanel = null;

            this.BackFlag = false;
            this.isRelaese = true;
            this.isLongTounch = false;
            this.isStartMove = false;
            HasAuth = true;
            this.AuthUserState = 0;



            this.Dispatcher.Invoke(new System.Action(() =>
            {
                VLoding2.Loading(this, true, "正在切换云手机");
            }));
            PhoneItem phoneItem = null;

            for (int j = 0; j < phones.Count; j++)
            {
                if (phones[j].PhoneName == newPhoneName)
                {
                    phoneItem = phones[j];
                    break;
                }
            }
            // An unknown name ends the switch here.
            if (phoneItem == null)
            {
                return;
            }

            var Msg = new HttpBaseResponse();

            var PhoneObj = await CloudPhoneBLL.GetPhoneObj(DataExtend.ToInt32(phoneItem.userCardId), Msg);
            // The window may have closed while the request was awaited.
            if (chaofen)
            {
                VLoding2.Loading(false, "正在切换云手机");
                return;
            }

            var connectStart = DateTime.Now;
            if (PhoneObj == null)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    VLoding2.Loading(this, false, null);
                }));
                VToastBoxNew vwin = new VToastBoxNew();
                vwin.Show(vwin, this, "切换失败", 60, 170, 10, VToastState.Error);
                Thread.Sleep(100);//防止上一个链接没有释放的方法
                if (firs == 1)
                {

                    VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                    VToastBox.Show((Window)VWindow.MainWindow, "网络异常，请稍后再试", 60, 170, 2000, VToastState.Warning);
                    Close();
                }
                else
                {
                    VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                    ComSeleChange(sCru, 1);
                }
                return;
            }
            string sn1 = "", ip1 = "";
            var dt = DateTime.Now;
            var SecInt1 = 30000;

            Thread.Sleep(100);
            VLoding2.Loading(true, "正在切换云手机");
            // Polls GetRbd every 2 seconds for up to 30000 ms, so a server that keeps returning
            // null gets about 15 tries before the switch fails. A result fills in sn, exIp,
            // exPort, vpnStatus and roomExtranetIp for the new connection.
            while (true)
            {
                var result22 = await CloudPhoneBLL.GetRbd((int)PhoneObj.id, Msg, PhoneObj.id);
                if (chaofen)
                {
                    VLoding2.Loading(false, "正在切换云手机");
                    return;

                }
                if (result22 != null)
                {
                    var exPort = DataExtend.ToInt32(result22.exPort);
                    PhoneObj.sn = sn1 = result22.sn;
                    PhoneObj.exIp = ip1 = result22.exIp;
                    PhoneObj.exPort = result22.exPort;
                    this.vpnStatus = result22.vpnStatus;
                    this.roomExtranetIp = result22.roomExtranetIp;
                    VLoding2.Loading(false, "正在切换云手机");
                    break;
                }
                else if ((DateTime.Now - dt).TotalMilliseconds >= SecInt1)
                {
                    VLoding2.Loading(false, "正在切换云手机");
                    VToastBoxNew vwin = new VToastBoxNew();
                    vwin.Show(vwin, this, "切换失败", 60, 170, 10, VToastState.Error);
                    Thread.Sleep(100);
                    if (firs == 1)
                    {

                        VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                        VToastBox.Show((Window)VWindow.MainWindow, "网络异常，请稍后再试", 60, 170, 2000, VToastState.Warning);
                        Close();
                    }
                    else
                    {
                        VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                        ComSeleChange(sCru, 1);
                    }


                    return;
                }
                await Task.Delay(2000);
            }
            var dt2 = DateTime.Now;

            // A new panel is built only after the address is known, so the failure paths above
            // leave the window with no panel.
            loadVideo();

            int OperationType = 0;
            // authPhone 0 gives OperationType 0 when phoneAuthStatus is 0 and 1 otherwise; any
            // other authPhone gives 2.
            if (phoneItem.authPhone == 0)
            {
                OperationType = phoneItem.phoneAuthStatus == 0 ? 0 : 1;
            }
            else
            {
                OperationType = 2;
            }
            this.OperationType = OperationType;
            this.IP = PhoneObj.exIp;
            this.Port = DataExtend.ToInt32(PhoneObj.exPort);
            this.Sn = PhoneObj.sn;

            if (sceen == 1)
            {
                var length = PhoneObj.diskName.Length;
            }

            // Keeps connects at least 5 seconds apart. If the previous switch finished polling
            // 2000 ms before this one, MillSec is 2000 and the task sleeps 3000 ms; otherwise it
            // waits a fixed 1 second. ConnectDt1 starts 10 seconds before construction, so the
            // first switch normally takes the 1-second path.
            int WaitMillSec = 5000;//5秒钟后再链接
            int MillSec = DataExtend.ToInt32((dt2 - ConnectDt1).TotalMilliseconds);
            if (MillSec <= WaitMillSec)
            {

                // The wait runs on a pool thread so the UI stays responsive, while Connect and all
                // control updates go back through Dispatcher.Invoke.
                var ttt = new Task(() =>
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        VLoding2.Loading(true, "正在切换云手机");
                    }));
                    Thread.Sleep(WaitMillSec - MillSec);
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (chaofen)
                        {
                            VLoding2.Loading(this, false, null);
                            return;
                        }
                        var bl = Connect(1);
                        VLoding2.Loading(this, false, null);
                        if (bl)
                        {
                            VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 1, connectStart);
                            VToastBox.Show(this, "成功切换到" + Environment.NewLine + PhoneObj.diskName, 60, 170, 2000, VToastState.Success);
                            // sCru changes only after a successful connect, so it stays the
                            // fallback target until then.
                            sCru = PhoneObj.diskName;
                            timer2.Start();
                            xPhoneList.SelectedValue = PhoneObj.diskName;
                        }
                        else
                        {
                            VToastBoxNew vwin = new VToastBoxNew();
                            vwin.Show(vwin, this, "切换失败", 60, 170, 10, VToastState.Error);
                            if (firs == 1)
                            {

                                VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                                VToastBox.Show((Window)VWindow.MainWindow, "网络异常，请稍后再试", 60, 170, 2000, VToastState.Warning);
                                Close();
                            }
                            else
                            {
                                VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                                ComSeleChange(sCru, 1);
                            }

                        }
                    }));
                },token);
                ttt.Start();
            }
            else
            {
                var ttt = new Task(() =>
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        VLoding2.Loading(this, true, "正在切换云手机");
                    }));
                    Thread.Sleep(1000);
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        VLoding2.Loading(this, false, null);
                        if (chaofen)
                        {
                            return;
                        }
                        var bl = Connect(1);
                        if (bl)
                        {
                            VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 1, connectStart);
                            VToastBox.Show(this, "成功切换到" + Environment.NewLine + PhoneObj.diskName, 60, 170, 2000, VToastState.Success);
                            sCru = PhoneObj.diskName;
                        timer2.Start();
                            xPhoneList.SelectedValue = PhoneObj.diskName;
                        }
                        else
                        {
                            VToastBoxNew vwin = new VToastBoxNew();
                            vwin.Show(vwin, this, "切换失败", 60, 170, 10, VToastState.Error);
                            if (firs == 1)
                            {
                                VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                                VToastBox.Show((Window)VWindow.MainWindow, "网络异常，请稍后再试", 60, 170, 2000, VToastState.Warning);
                                Close();
                            }
                            else
                            {
                                VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                                ComSeleChange(sCru, 1);
                            }

                        }
                    }));
                },token);
                ttt.Start();
            }
            // The time recorded is when polling finished, not when the delayed connect actually
            // ran.
            this.ConnectDt1 = dt2;
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Popup_Closed0(object sender, EventArgs e)
        {
        }

        private void Popup_Closed1(object sender, EventArgs e)
        {
        }

        private void Popup_Closed2(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the loading animation, hides the reload controls and restarts the 3-second timer
        /// that swaps them back. VideoPanel_MouseLeftButtonDown calls this with null arguments.
        /// </summary>
        private void btnJiazai_Click(object sender, RoutedEventArgs e)
        {
            gif.Visibility = Visibility.Visible;
            lbl.Visibility = Visibility.Collapsed;
            img.Visibility = Visibility.Collapsed;
            btJiazai.Visibility = Visibility.Collapsed;
            this.timer2.Start();
        }
    }
}
