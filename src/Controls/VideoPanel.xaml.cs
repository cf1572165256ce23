/*
 * Shows a cloud phone's video stream in a WPF control, backed by the native VideoDll library,
 * where each call is keyed by the serial number Sn. Connect initializes the library on an RGB32
 * software path or a Direct3D surface path, chosen by the WPF rendering tier. It then opens the
 * network stream, sends a login command and starts a heartbeat, after which native callbacks push
 * frames, failures and screen changes back into the control. A "disconnect" failure starts
 * TriggerReconnect, which retries Connect on a background task until it succeeds or Disconnect
 * sets isStopRender. A separate ping timer gathers latency statistics between Loaded and Unloaded,
 * and ReportNetwork posts them.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Controls
{
    public partial class VideoPanel : UserControl
    {
        /// <summary>
        /// Size of the current frame, shared by RenderD3D and RenderRgb. It starts at 0×0, so the
        /// first frame always counts as a size change.
        /// </summary>
        private Int32Rect showRect;

        /// <summary>
        /// 渲染错误回调
        /// </summary>
        /// <param name="error">错误代码</param>
        /// <param name="desc">错误描述</param>
        /// <param name="user">附带信息</param>
        private delegate void FailEventHandler(int error, string desc, IntPtr user);

        /// <summary>
        /// 屏幕回调
        /// </summary>
        /// <param name="screen">屏幕状态</param>
        /// <param name="user">附带信息</param>
        public delegate void ScreenEventHandler(int screen, IntPtr user);

        /// <summary>
        /// 心跳包定时器
        /// </summary>
        private DispatcherTimer heartBeatTimer;

        /// <summary>
        /// 基于D3D Native渲染回调
        /// </summary>
        /// <param name="surface"></param>
        private delegate void RenderEventHandler(IntPtr surface);

        /// <summary>
        /// 基于GDI32 Native内存位图指针
        /// </summary>
        /// <param name="width">视频宽度</param>
        /// <param name="height">视频高度</param>
        /// <param name="rgb">视频缓冲区指针</param>
        /// <param name="len">视频缓冲区长度</param>
        /// <param name="user">附带携带</param>
        private delegate void RenderRgbEventHandler(int width, int height, IntPtr rgb, int len, IntPtr user);

        /// <summary>
        /// 渲染事件回调
        /// </summary>
        private RenderEventHandler renderCallBack;

        /// <summary>
        /// 渲染事件回调
        /// </summary>
        private RenderRgbEventHandler renderRgbCallBack;

        /// <summary>
        /// 错误回调
        /// </summary>
        private FailEventHandler failCallBack;

        /// <summary>
        /// The four callback fields keep their delegates reachable while the native library holds
        /// pointers to them. A delegate referenced only by the call could be collected while native
        /// code still invokes it.
        /// </summary>
        private ScreenEventHandler screenCallBack;

        /// <summary>
        /// Counts attempts within one reconnect loop; it is reset each time the loop starts.
        /// </summary>
        private int reconnectCount;

        /// <summary>
        /// Set by Disconnect; it stops the reconnect loop and makes queued D3D frames and
        /// disconnect failures be ignored.
        /// </summary>
        private bool isStopRender;

        /// <summary>
        /// True while a reconnect is pending or running; TriggerReconnect checks it under
        /// reconnectLock, so only one reconnect loop runs at a time.
        /// </summary>
        private bool isConnection;

        private readonly object reconnectLock = new object();

        /// <summary>
        /// No CharSet is given, so the string arguments are marshalled as ANSI by default.
        /// </summary>
        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Init(string sn, int protoType, int width, int height, RenderEventHandler renderCallBack, FailEventHandler failEventHandler, ScreenEventHandler screenBack);

        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitRgb32(string sn, int protoType, int width, int height, RenderRgbEventHandler renderCallBack, FailEventHandler failEventHandler, ScreenEventHandler screenBack, IntPtr ptr);

        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ReadFromNet(string sn, string ip, int port);

        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SendData(string sn, IntPtr ptr, int len);

        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Heartbeat(string sn);

        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Close(string sn);

        [DllImport("VideoDll.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SetLogPath(string logPath);

        /// <summary>
        /// Samples latency every 10 seconds while the control is loaded; see pingTimer_Tick.
        /// </summary>
        DispatcherTimer pingTimer = new DispatcherTimer();

        /// <summary>
        /// These two values are sent unchanged in the network quality report.
        /// </summary>
        public int? networkType { get; set; } = 0;

        public int? telecomType { get; set; } = 0;

        /// <summary>
        /// 渲染等级 0 软解 1集显 2独显
        /// RGB方式软解
        /// D3D方式因GPU解码
        /// </summary>
        int RenderingTier = RenderCapability.Tier >> 16;
        /// <summary>
        /// 1 Tcp 2 Udp 3 kcp
        /// </summary>
        public int UseTcpOrUdp { get; set; } = 1;
        /// <summary>
        /// Requested stream size, passed to Init or InitRgb32 on each Connect; SetViodeWidthHeight
        /// changes it and reconnects.
        /// </summary>
        public int VideoWidth { get; set; } = 720;
        public int VideoHeight { get; set; } = 1280; 

        #region 私有函数与方法

        /// <summary>
        /// A 1×1 placeholder; RenderRgb replaces it with a bitmap of the first frame's size,
        /// because showRect starts at 0×0.
        /// </summary>
        private WriteableBitmap writeBmp = new WriteableBitmap(1, 1, 0, 0, PixelFormats.Bgr32, null);
        public VideoPanel()
        {
            InitializeComponent();
            // Input method editors are turned off for this control.
            InputMethod.SetIsInputMethodEnabled(this, false);
            Loaded += VideoPanel_Loaded;
            Unloaded += VideoPanel_Unloaded;
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string startTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        ///  pingTimes
        /// </summary>
        public int times { get; set; }
        /// <summary>
        /// penbadnum
        /// </summary>
        public long thresholdTimes { get; set; }
        /// <summary>
        /// penTimeout
        /// </summary>
        public int lostTimes { get; set; }
        /// <summary>
        /// pingTimeoutAvg
        /// </summary>
        public long timeAverage { get; set; }
        /// <summary>
        /// pingTimeoutMax
        /// </summary>
        public long timeHign { get; set; }
        /// <summary>
        /// gis
        /// </summary>
        public string gps { get; set; }

        /// <summary>
        /// 超过100ms总时间
        /// </summary>
        public long totaltimeoutTime { get; set; }


        /// <summary>
        /// Removing the handler before adding it keeps one subscription even when Loaded fires more
        /// than once.
        /// </summary>
        private void pingTimerStart()
        {
            pingTimer.Tick -= pingTimer_Tick;
            pingTimer.Tick += pingTimer_Tick;
            pingTimer.Interval = new TimeSpan(0, 0, 10);
            pingTimer.Start();
        }

        /// <summary>
        /// The average counts only samples over the threshold. With no such samples, timeAverage
        /// keeps its previous value, which is 0 at first. Because the method is async void, callers
        /// do not wait for the POST to finish and cannot observe its exceptions.
        /// </summary>
        async void ReportNetwork()
        {
            if (thresholdTimes > 0)
                this.timeAverage = totaltimeoutTime / thresholdTimes;
            await Http.PostAsync(ApiUri.NetworkQuality, new
            {
                userCardId = this.userCardId,
                cloudPhoneCode = this.Sn,
                ip = this.IP,
                startTime = this.startTime,
                endTime = this.endTime,
                times = this.times,
                thresholdTimes = this.thresholdTimes,
                lostTimes = this.lostTimes,
                networkType = this.networkType,
                telecomType = this.telecomType,
                timeAverage = this.timeAverage,
                timeHign = this.timeHign,
                gps = this.gps
            }.ToJson(Newtonsoft.Json.Formatting.None), "application/json", 10000, VContext.AuthorizationHeader);

        }

        /// <summary>
        /// Fixes the session end time, stops sampling and sends the statistics once per unload.
        /// </summary>
        private void VideoPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            endTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            pingTimer.Stop();
            ReportNetwork();

        }

        private void VideoPanel_Loaded(object sender, RoutedEventArgs e)
        {
            startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            pingTimerStart();
        }



        /// <summary>
        /// Each tick counts one sample. A round trip over 100 ms is added to the threshold count
        /// and total, and may raise the maximum; a result with no Buffer counts as lost. For
        /// example, samples of 150 ms and 250 ms give thresholdTimes 2, totaltimeoutTime 400 and
        /// timeHign 250, so ReportNetwork later averages 200. A null result only increments times.
        /// </summary>
        private async void pingTimer_Tick(object sender, EventArgs e)
        {
            var result = await CommonEx.PingTest(roomExtranetIp);
            times++;
            if (result != null)
            {
                if (result.RoundtripTime > 100)
                {
                    thresholdTimes++;
                    totaltimeoutTime += result.RoundtripTime;
                    if (result.RoundtripTime > timeHign)
                    {
                        timeHign = result.RoundtripTime;
                    }
                }

                if (result.Buffer == null)
                {
                    lostTimes++;
                }
               
            }
        }

        #endregion

        #region 属性与字段

        private DateTime StartRenderTime { get; set; }

        /// <summary>
        /// 0=不能发送控制 1 已有控制 2 控制发送者
        /// </summary>
        public int CanSend { get; set; }

        /// <summary>
        /// iP地址
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 云手机序列号
        /// </summary>
        public string Sn { get; set; }
        /// <summary>
        /// 用户卡编号
        /// </summary>
        public long userCardId { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }

        public string roomExtranetIp { get; set; }
        #endregion
        #region 公共方法
        /// <summary>
        /// CanSend first takes Flag and is then narrowed by the server's answer. For Flag 1, answer
        /// 0 gives 0 and answer 1 gives 1 with a toast. Answer 2 asks the user; a confirmed request
        /// that GetReAuthLim grants gives 0, while a refused or declined one gives 1. Any other
        /// answer leaves 1. For Flag 2, answer 0 gives 0 and anything else gives 2. Other Flag
        /// values are stored as they are.
        /// </summary>
        public async void LockSend(int Flag)
        {
            var Msg = new HttpBaseResponse();
            CanSend = Flag;
            if (Flag == 1)//发送
            {
                int authLim = await CloudPhoneBLL.GetAuthLim(this.Sn, Msg, this.userCardId);
                if (authLim == 0)
                {
                    CanSend = 0;//发送
                }
                else if (authLim == 1)
                {
                    CanSend = 1;
                    VToastBox.Show(Msg.msg, 60, 170, 2000);
                    
                }
                else if (authLim == 2)
                {
                    // Uses the winPushFlow window as the dialog owner when VWindow.Get returns
                    // one, and otherwise falls back to the main window.
                    var win = ((Window)VWindow.Get<winPushFlow>()?? VWindow.MainWindow);
                   
                    if (VDialogBox.Show(win, "当前云手机正在受控，是否请求获取云手机控制权？","提示",MessageBoxButton.OK, "好的"))
                    {
                        var res = new HttpBaseResponse();
                        if (await CloudPhoneBLL.GetReAuthLim(this.Sn, res, this.userCardId))
                        {
                            CanSend = 0;
                        }
                        else
                        {
                            CanSend = 1;
                            VToastBox.Show(res.msg, 60, 170, 2000);
                        }
                            

                    }
                    else
                    {
                        CanSend = 1;
                    }
                    
                }
            }
            else if (Flag == 2)//停止接收
            {
                if (await CloudPhoneBLL.GetAuthLim(this.Sn, Msg, this.userCardId) == 0)
                {
                    CanSend = 0;//发送
                }
                else
                {
                    CanSend = 2;
                }
            }
        }
        /// <summary>
        /// 增加音量
        /// </summary>
        public void AddVolume()
        {
            TriggerKeyDown(Key.VolumeUp);
        }

        /// <summary>
        /// 减少音量
        /// </summary>
        public void SubVolume()
        {
            TriggerKeyDown(Key.VolumeDown);
        }

        /// <summary>
        /// 调整码率
        /// </summary>
        /// <param name="bitRate">默认码率</param>
        public void ChangeBitRate(int bitRate)
        {
            // Commands are addressed by Sn, so nothing is sent before a serial number is set.
            if (this.Sn == null)
            {
                return;
            }
            CmdParam cmdParam = new CmdParam() { bitRate = bitRate };
            byte[] data = JsonCmd.ExecuteCommand(this.Sn, CmdType.ChangeBitRate, cmdParam);
            SendJsonCmd(data);
        }


        /// <summary>
        /// 将WPF中的按下事件发送给 云手机
        /// </summary>
        /// <param name="key"></param>
        public void TriggerKeyDown(Key key)
        {
            if (this.Sn == null)
            {
                return;
            }
            // The mapped code is parsed with Convert.ToInt32. A null code becomes 0, and a
            // non-numeric one throws FormatException.
            string code = AndroidKeyMap.GetKeyCode(key);
            CmdParam cmdParam = new CmdParam() { keyCode = Convert.ToInt32(code) };
            byte[] data = JsonCmd.ExecuteCommand(this.Sn, CmdType.KeyDownCmd, cmdParam);
            SendJsonCmd(data);
        }


        /// <summary>
        /// Works like TriggerKeyDown, but looks up the Android key code by name, as used by Back,
        /// Switch and BackHome.
        /// </summary>
        public void TriggerKeyDownByName(string key)
        {
            if (this.Sn == null)
            {
                return;
            }
            string code = AndroidKeyMap.GetKeyCode(key);
            CmdParam cmdParam = new CmdParam() { keyCode = Convert.ToInt32(code) };
            byte[] data = JsonCmd.ExecuteCommand(this.Sn, CmdType.KeyDownCmd, cmdParam);
            SendJsonCmd(data);
        }

        /// <summary>
        /// 后退
        /// </summary>
        public void Back()
        {
            TriggerKeyDownByName("Back");
        }

        /// <summary>
        /// 切后台
        /// </summary>
        public void Switch()
        {
            TriggerKeyDownByName("Switch");
        }

        /// <summary>
        /// 主页
        /// </summary>
        public void BackHome()
        {
            TriggerKeyDownByName("Home");
        }

    
        /// <summary>
        /// 执行鼠标操作
        /// </summary>
        public void ExecuteMouseCmd()
        {
        }


        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="data"></param>
        [HandleProcessCorruptedStateExceptions]
        public void SendJsonCmd(byte[] data)
        {
            // The command bytes are copied into unmanaged memory for the native SendData call and
            // freed after it returns. Because of HandleProcessCorruptedStateExceptions, even
            // native access violations reach the catch block and are only logged.
            try
            {
                IntPtr ptrCmd = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, ptrCmd, data.Length);
                SendData(Sn, ptrCmd, data.Length);
                Marshal.FreeHGlobal(ptrCmd);
            }
            catch (Exception err)
            {
                VLoggin.Log(err);
            }
        }


        public void Rotate(winPushFlow.ScreenDirection screenDirection)
        {
            // Both rotate transforms are kept at the same angle: 0 for vertical and -90 for any
            // other direction.
            if (screenDirection == winPushFlow.ScreenDirection.VERTICAL)
            {
                layOutRotate1.Angle = layOutRotate.Angle = 0;
                
            }
            else
            {
                layOutRotate1.Angle = layOutRotate.Angle = -90;
                
            }
            
                
        }

        /// <summary>
        /// 触发重新连接
        /// </summary>
        public  async void TriggerReconnect()
        {
            // Only the first caller passes this check; calls made while a reconnect is pending or
            // running return at once.
            lock (reconnectLock)
            {
                if (isConnection)
                {
                    return;
                }
                isConnection = true;
            }
            try
            {
                var sds = new HttpBaseResponse();
                // When the server reports vpnStatus 1, the protocol is forced to 0 before
                // reconnecting. A failure here is only written to the console, and the reconnect
                // still goes ahead.
                var htd = await CloudPhoneBLL.GetRbd((int)userCardId, sds, userCardId);
                if(htd.vpnStatus == 1)
                {
                    UseTcpOrUdp = 0;
                  
                }
           
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
          
     
            // The loop runs on a thread-pool task and sleeps between attempts, so the UI thread is
            // not blocked. CloseMobile uses Dispatcher.Invoke, so the task waits until the UI
            // thread has sent the command and closed the old connection.
            Task task = new Task(new Action(() =>
            {
                CloseHearBeatTimer();
                CloseMobile();
                reconnectCount = 0;
                isConnection = true;
                // The loop retries once a second without limit; it ends only when Connect succeeds
                // or Disconnect sets isStopRender.
                while (isConnection && !isStopRender)
                {
                    Console.WriteLine(string.Format("第{0}次重连 Begin", ++reconnectCount));
                    System.Threading.Thread.Sleep(1000);
                    if (Connect())
                    {
                        Console.WriteLine("重连成功");
                        isConnection = false;
                    }
                }
                isConnection = false;
            }));
            task.Start();
        }

        /// <summary>
        /// 处理失败的回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="user"></param>
        private void DealFailCallBack(int code, string desc, IntPtr user)
        {
            // The native library may call this off the UI thread. Only the "disconnect"
            // description starts a reconnect, and other errors are ignored.
            if (desc == "disconnect")
            {
                if (!isStopRender)
                {
                    Console.WriteLine("断网触发重连");
                    TriggerReconnect();
                }
            }
        }

        public event ScreenEventHandler screenEvent;
        /// <summary>
        /// Raises screenEvent on whatever thread the native library uses for the callback.
        /// </summary>
        private void DealScreenCallBack(int screen, IntPtr user)
        {
            screenEvent?.Invoke(screen, user);
        }

        /// <summary>
        /// The surface is handed to the UI thread, and isStopRender is checked when that work runs,
        /// so frames queued before Disconnect are dropped. The third SetBackBuffer argument enables
        /// software fallback only on tier 0. The dirty rectangle always covers the whole frame.
        /// </summary>
        private void RenderD3D(IntPtr surface)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isStopRender || surface == IntPtr.Zero)
                {
                    return;
                }
                d3dImage.Lock();
                d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface, RenderingTier == 0);
                if (showRect.Width != d3dImage.PixelWidth || showRect.Height != d3dImage.PixelHeight)
                {
                    showRect = new Int32Rect(0, 0, d3dImage.PixelWidth, d3dImage.PixelHeight);
                }
                d3dImage.AddDirtyRect(showRect);
                d3dImage.Unlock();
            }));
        }


        /// <summary>
        /// The native buffer is copied into a managed array before the callback returns, so the
        /// queued UI work never reads rgb afterwards. A frame whose width or height differs from
        /// showRect creates a new Bgr32 bitmap and rebinds imgRgb; a steady 720×1280 stream reuses
        /// one bitmap. Exceptions are logged and then rethrown to the native caller.
        /// </summary>
        private void RenderRgb(int width, int height, IntPtr rgb, int len, IntPtr user)
        {
            try
            {
                var buf = new Byte[len + 1];
                System.Runtime.InteropServices.Marshal.Copy(rgb, buf, 0, len);
    

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (showRect.Width != width || showRect.Height != height)
                    {
                        writeBmp = new WriteableBitmap(width, height, 0, 0, PixelFormats.Bgr32, null);
                        showRect = new Int32Rect(0, 0, writeBmp.PixelWidth, writeBmp.PixelHeight);
                        imgRgb.Source = writeBmp;
                    }
                    writeBmp.Lock();
                    Marshal.Copy(buf, 0, writeBmp.BackBuffer, len);
                    writeBmp.AddDirtyRect(showRect);
                    writeBmp.Unlock();
                }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                throw ex;
            }
  
        }

        /// <summary>
        /// 启动心跳包定时器
        /// </summary>
        private void OpenHearBeatTimer()
        {
            // One heartbeat is sent at once, and VTimer.Timer with 1000.0 then repeats it through
            // HeartBeatTimer_Elapsed.
            Heartbeat(this.Sn);
            this.heartBeatTimer = VTimer.Timer(1000.0d, HeartBeatTimer_Elapsed);
        }

        /// <summary>
        /// 关闭心跳包定时器
        /// </summary>
        private void CloseHearBeatTimer()
        {
            // Safe to call when no timer exists, as on the first reconnect before any Connect.
            this.heartBeatTimer?.Stop();
            this.heartBeatTimer = null;
        }

        /// <summary>
        /// 心跳包定时器
        /// </summary>
        /// <param name="e"></param>
        private void HeartBeatTimer_Elapsed(DispatcherTimer e)
        {
            Heartbeat(this.Sn);
        }


        /// <summary>
        /// 通知其他用户，本用户已经下线
        /// </summary>
        private void CloseMobile()
        {
            // Runs on the UI thread. It sends the Loggin command with this user's deviceId and
            // then closes the native session for Sn, so a reconnect or Disconnect starts from a
            // closed session.
            Dispatcher.Invoke(new Action(() =>
            {
                CmdParam cmdParam = new CmdParam();
                cmdParam.deviceId = userCardId.ToString();
                byte[] data = JsonCmd.ExecuteCommand(this.Sn, CmdType.Loggin, cmdParam);
                SendJsonCmd(data);
                Close(Sn);
                Console.WriteLine("-----关闭原来连接----");
            }));
        }

        /// <summary>
        /// 连接视频服务器并渲染
        /// </summary>
        public bool Connect()
        {
            // The callbacks are stored in fields before Init, so the delegates passed to native
            // code stay alive for the whole session.
            renderCallBack = RenderD3D;
            renderRgbCallBack = RenderRgb;
            failCallBack = DealFailCallBack;
            screenCallBack = DealScreenCallBack;
            
            try
            {
                System.Console.WriteLine($"RenderingTier {RenderingTier}");

                // Tier 0 means no hardware acceleration, so the RGB32 path with software decoding
                // is used; higher tiers hand D3D surfaces to RenderD3D. A negative code closes the
                // session and reports failure.
                int code = RenderingTier == 0 ? InitRgb32(Sn, UseTcpOrUdp, VideoWidth, VideoHeight, renderRgbCallBack, failCallBack, screenCallBack, IntPtr.Zero) :
                    Init(Sn, UseTcpOrUdp, VideoWidth, VideoHeight, renderCallBack, failCallBack, screenCallBack);
                if (code < 0)
                {
                    Close(Sn);
                    return false;
                }

                //DNS解析 域名解析为IP
                if (!IPAddress.TryParse(IP, out IPAddress address))
                {
                    // A host name is replaced by its first IPv4 address and written back to IP, so
                    // later reconnects skip DNS. If no IPv4 address exists, IP keeps the name.
                    IPAddress[] addresses = Dns.GetHostAddresses(IP);
                    foreach (var tAdd in addresses)
                    {
                        if (tAdd.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            IP = tAdd.ToString();
                            break;
                        }
                    }
                }
                // A result of 0 means the stream opened. Login, the heartbeat and StartRenderTime
                // are set only in that case. On any other result, the network statistics are
                // reported and the session is closed.
                if (ReadFromNet(Sn, IP, Port) == 0)
                {
                    CmdParam cmdParam = new CmdParam();
                    cmdParam.deviceId = userCardId.ToString();
                    byte[] data = JsonCmd.ExecuteCommand(this.Sn, CmdType.Loggin, cmdParam);
                    SendJsonCmd(data);
                    OpenHearBeatTimer();
                    StartRenderTime = DateTime.Now;
                    return true;
                }
                else
                {
                    ReportNetwork();
                    Close(Sn);
                    VLoggin.Log($"SN={Sn}   IP={IP}   Port={Port}");
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }

            return false;
        }

        /// <summary>
        /// 断开视频连接
        /// </summary>
        /// <param name="sn"></param>
        public void Disconnect(string sn)
        {
            // Logs behavior type 3 with the session start time from the last successful Connect.
            // isStopRender is set before the close commands are sent, so a "disconnect" failure
            // raised by the shutdown does not start a reconnect.
            VLogic.UserAddBehaviorInfo(userCardId.ToString(), sn, 3, StartRenderTime);
            isStopRender = true;
            CmdParam cmdParam = new CmdParam();
            byte[] data = JsonCmd.ExecuteCommand(this.Sn, CmdType.CloseServer, cmdParam);
            SendJsonCmd(data);
            CloseHearBeatTimer();
            CloseMobile();
            Console.WriteLine("断开连接成功\n");
        }

        /// <summary>
        /// 切换TCP连接
        /// </summary>
        public void UseTcp()
        {
            // These values go to the native library as protoType on the next Connect: UseTcp sets
            // 0, UseUdp 1 and UseKcp 2. Each then reconnects, unless a reconnect is already
            // running.
            UseTcpOrUdp = 0;
            TriggerReconnect();
        }

        public void UseUdp()
        {
            UseTcpOrUdp = 1;
            TriggerReconnect();
        }

        public void UseKcp()
        {
            UseTcpOrUdp = 2;
            TriggerReconnect();
        }

        /// <summary>
        /// 手动调整分辨率为 720P 1080P 4k 并重连
        /// </summary>
        public void SetViodeWidthHeight(int width = 0 ,int height =0)
        {
            // Only positive sizes are applied, and if both are non-positive nothing happens. For
            // example, (1080, 0) sets the width to 1080, keeps the height at 1280 and reconnects.
            if(width <= 0 && height <= 0)
            {
                return;
            }
            if(width > 0)
            {
                VideoWidth = width;
            }
            if (height > 0)
            {
                VideoHeight = height;
            }
            TriggerReconnect();
        }

        #endregion

    }

}
