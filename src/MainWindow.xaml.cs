/*
 * Hosts the main shell. It runs the login flow before the window is shown, loads the signed-in
 * user's data into the header, sidebar and profile popup, and then selects the phone list menu.
 * The sidebar's selection state lives in xCurrentBorder and MenuIsSelectedGrid.
 * Border_MouseLeftButtonDown styles the chosen item and navigates, and the SelectedMenu* methods
 * let other code drive that same path. Two timers report data and refresh the red dots each
 * minute, and check the websocket every three seconds while logged in. Sign out, forced logout and
 * account switching tear down the session and either return to GoLogin or re-run LoadData.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using pelriLin.Windows;
using pelriLin.tools;
using Microsoft.Win32;
using System.Threading.Tasks;
using pelriLin.Common;
using pelriLin.Models;
using Newtonsoft.Json;
using System.Management;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Diagnostics;
using pelriLin.Pages.CloudPhone;
using pelriLin.Pages.Main;
using pelriLin.Pages;
using System.Windows.Documents;
using pelriLin.Pages.User;
using pelriLin.Pages.CustomerNotice;
using pelriLin.Pages.IM.IMClass;
using Newtonsoft.Json.Linq;
using pelriLin.Pages.IM;
using pelriLin.Business;
using System.Windows.Input;
using System.Security.Cryptography;

namespace pelriLin
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The sidebar Border currently styled as selected, or null when none is. Only
        /// Border_MouseLeftButtonDown assigns a border here. Callers that reset the selection set
        /// it back to null themselves, after calling CurrentBorderLeave.
        /// </summary>
        Border xCurrentBorder;                                          //记录菜单被选中
        /// <summary>
        /// The group header Grid that MenuIsSelected(true) has styled as holding the current
        /// selection. MenuIsSelected(false) sets it back to null.
        /// </summary>
        Grid? MenuIsSelectedGrid;                                       //记录组菜单是否展开
        public static IMWindow iMWindow;                                //旧版聊天窗口

        /// <summary>
        /// Wires the Loaded handler, the close confirmation and both timers. The login dialog
        /// itself runs from OnInitialized.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();



            //避免刚开始因为有些元素引用未实例化的情况
            this.Loaded += MainWindow_Loaded;

            // A prompt appears only while the window is visible. On OK, Shutdown(true) skips
            // VWindow.CloseWindows because this window is already closing. GoLogin hides the
            // window, so while it is hidden the close goes through without asking.
            Closing += (s, a) => {
                if (this.IsVisible && VDialogBox.Show(this, "确定退出双子星云手机系统?", "系统提示", MessageBoxButton.OKCancel))
                    Shutdown(true);
                else
                    a.Cancel = true;
            };
            // Fires every 60000 ms, which is one minute. Reporting and the red-dot refresh run
            // only while VContext.IsLogin is true, so they stop as soon as a logout clears that
            // flag.
            VTimer.Timer(60000, (testc) =>
            {
                if (VContext.IsLogin)
                {
                    VContext.DataReporting.Report();
                    VWindow.MainWindow.Announce();
                }
            });

            // Fires every 3000 ms. It reconnects a closed websocket for a logged-in user, and each
            // reconnect also pulls offline IM messages so nothing sent while disconnected is
            // missed.
            VTimer.Timer(3000, (testc) => {
                if (VContext.IsLogin)
                    if (!VWindow.WebSocket.IsOpen)
                    {
                        //登陆时IsLogin已经改为true，但是websocket可能还没有登陆成功，需要在登陆成功的回调中单独连接！
                        VWindow.WebSocket.Connect(VWindow.WebSocket.WSServer);
                        //连接websocket时将离线消息获取
                        IMHandler.IMOffLineMsg();
                    }
            });

        }


        /// <summary>
        /// With isInitialized true, GoLogin neither hides the window nor loads data.
        /// MainWindow_Loaded does the loading for this first pass.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // LoginWindow is shown with ShowDialog before GoLogin's first await. The modal login
            // therefore finishes, or the app shuts down, before this method returns.
            GoLogin(true);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }


        /// <summary>
        /// Runs once the visual tree exists. It seeds the IM badge and loads the user's data for
        /// the first login.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ResetIMHandler();
            await LoadData();
        }

        /// <summary>
        /// 重置聊天消息处理并刷新未读数
        /// </summary>
        private async void ResetIMHandler()
        {
            // Seeds the unread badge with the pending friend-request count. Content and Tag both
            // get the same string, because the IM handlers parse the count back out of Tag.
            var d = await FindNewFriendCount();
            xUnReadMarker.Content = d.ToString();
            xUnReadMarker.Tag = d.ToString();
            IMHandler imHandler = SR<IMHandler>.Instace;
            imHandler.ResetHandler();
            // Unsubscribing before subscribing keeps a single handler attached. ResetIMHandler
            // runs again after every GoLogin re-login on the same singleton handler.
            imHandler.OnIMMessageReturnResult -= IMHandler_OnIMMessageReturnResult;
            imHandler.OnIMMessage -= IMHandler_OnIMMessage;
            imHandler.OnIMMessageReturnResult += IMHandler_OnIMMessageReturnResult;
            imHandler.OnIMMessage += IMHandler_OnIMMessage;
        }

        /// <summary>
        /// Counts only results whose type is "applyAddFriend"; every other result type is ignored.
        /// </summary>
        private void IMHandler_OnIMMessageReturnResult(object sender, ApiResult<IMMessageReturnData> e)
        {
            if (e.type != "applyAddFriend")
            {
                return;
            }
            // The event may be raised off the UI thread, so the badge update is marshalled onto
            // this window's dispatcher.
            Dispatcher.Invoke(() => {
                var imWindow = VWindow.Get<IMMainWindow>();
                // && binds tighter than ||. The test reads: no IM window, or (window not loaded
                // and Tag is not "…"). The badge is left alone while the IM window is loaded.
                if (imWindow == null || !imWindow.IsLoaded && xUnReadMarker.Tag.ToString() != "…")
                {
                    // An unparseable Tag leaves i at 0, so the count restarts at 1. For example,
                    // Tag "99" shows "100" and stores 100. The next event finds i = 100, shows "…"
                    // and keeps Tag at 100.
                    int.TryParse(xUnReadMarker.Tag.ToString(), out int i);
                    xUnReadMarker.Content = i <= 99 ? (++i).ToString() : "…";
                    xUnReadMarker.Tag = i;
                }
            });
        }

        /// <summary>
        /// Applies the same badge counting to every incoming IM message, with the same rule of
        /// counting only while the IM window is absent or not loaded.
        /// </summary>
        private void IMHandler_OnIMMessage(object sender, IMMessage e)
        {
            Dispatcher.Invoke(() => {
                var imWindow = VWindow.Get<IMMainWindow>();
                if (imWindow == null || !imWindow.IsLoaded && xUnReadMarker.Tag.ToString() != "…")
                {
                    int.TryParse(xUnReadMarker.Tag.ToString(), out int i);
                    xUnReadMarker.Content = i <= 99 ? (++i).ToString() : "…";
                    xUnReadMarker.Tag = i;
                }
            });
        }

        //获取新好友申请数量
        internal static async ValueTask<int> FindNewFriendCount()
        {
            ApiResult res = await VLogic.FindNewFriendCount();
            if (res.IsSuccess)
            {
                if (res.data != null)
                    return res.As<int>("data.applyCount");
            }
            return 0;
        }


        /// <summary>
        /// 跳转到登录页面
        /// </summary>
        /// <param name="isInitialized">是否初始化加载时调用</param>
        private async void GoLogin(bool isInitialized = false, bool isForceLogout = false)
        {
            // Re-enables the window in case an earlier flow left it disabled.
            IsEnabled = true;

            if (!isInitialized)
                Hide();

            if (!VContext.IsLogin)
            {
                //进入输入账号页面
                LoginWindow l = new LoginWindow();
                l.ShowDialog();
                // LoginTime is stamped as soon as the dialog closes, before checking whether login
                // actually succeeded.
                VContext.LoginTime = CommonEx.MillisecondTimestampUTC1970;
                //退出系统
                if (!VContext.IsLogin)
                {
                    // The user closed the login dialog without logging in. Shutdown(false) closes
                    // every other window and exits with code 0.
                    Shutdown(false);
                    return;
                }
                else//记录登录历史
                {//login=1 1电脑端 2手机端 3网页
                    // Records the desktop visit. The id returned into UserVisitId is sent back
                    // with type 2 by ForceLogout. Failures here are only logged, so login proceeds
                    // regardless.
                    try
                    {
                        VContext.DataReporting.Report(new { phone = VContext.User.username, time = CommonEx.MillisecondTimestampUTC1970, methods = VDRVisitType._10 });
                        ApiResult aaa = (await Http.PostAsync(ApiUri.OperationVisitDetailed, new { phone = VContext.User.username2, time = CommonEx.MillisecondTimestampUTC1970, type = 3, mac = CommonEx.GetMacAddress(), login = 1 }.ToJson(), "application/json", 1000 * 10, VContext.AuthorizationHeader)).Json<ApiResult>();
                        if (aaa.IsSuccess)
                        {
                            VContext.UserVisitId = aaa.As<string>("data");
                        }
                    }
                    catch (Exception e)
                    {
                        VLoggin.Log(e);
                    }

                }
            }


            //只初始化时加载
            if (!isInitialized)
            {
                Show();
                ResetIMHandler();
                await LoadData();
            }

        }



        /// <summary>
        /// 退出系统
        /// </summary>
        static void Shutdown(bool isMainWindowClose = false)
        {
            if (!isMainWindowClose)
                VWindow.CloseWindows();
            Application.Current.Shutdown(0);
        }







        //获取问题反馈和问题单,问题单账号密码
        async Task GetQuestionIp()
        {
            var res = (await Http.GetAsync(ApiUri.ServiceIP, "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
            if (res.IsSuccess)
            {
                VContext.ticketSystemIp = res.As<string>("data.ticketSystemIp");
                VContext.ticketServicePass = res.As<string>("data.ticketServicePass");
            }
        }



        /// <summary>
        /// Reloads everything shown for the current user. It runs after the first login, after
        /// re-login and after an account switch.
        /// </summary>
        async Task LoadData()
        {
            // Clears the transfer list, then loads the one saved under this user's username2.
            // SwitchLogout saves under the old name before switching, so each account keeps its
            // own list.
            HttpFileTransfer.Current.Clear();

            HttpFileTransfer.Current.Load(VContext.User.username2);
            await SetTitleName();
            await SetTouxiang(VContext.User.username2);
            // MyInformation and Announce are async void. They run on in the background while
            // LoadData carries on without waiting for them.
            MyInformation();
            Announce();
            await GetQuestionIp();
            // Unstyles the previous selection and forgets it. Otherwise the "same border" guard in
            // Border_MouseLeftButtonDown would ignore the phone-list selection below.
            CurrentBorderLeave(null);
            xCurrentBorder = null;
            VWindow.MainWindow.SelectedMenu(xPhoneList);
            // The coupon dialog is modal, so the activity popup only starts after the user closes
            // it. Without coupons the activity popup starts immediately.
            if (VContext.User.couponList != null && VContext.User.couponList.Count > 0)
            {
                showDiscount();
                ActivityPopup();
            }
            else
            {
                ActivityPopup();
            }
            // Shows the coupon-template entry only when VLogic.IsCouponTemplet reports true;
            // otherwise the entry is collapsed.
            xgIsCouponTemplet.Visibility = await VLogic.IsCouponTemplet() ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Shows the image of the first banner activity in a mask layer named "PromotionPopup".
        /// ForceLogout and SwitchLogout close that layer by the same name.
        /// </summary>
        async void ActivityPopup()
        {
            try
            {
                var res = (await Http.GetAsync($"{ApiUri.BannerActivityShow}", "application/json", VContext.AuthorizationHeader)).Json<ApiResult<ActivityE>>();
                if (res.IsSuccess)
                {
                    var pr = res.As();
                    // Returns without showing anything when there are no activities, the download
                    // is empty, or the decoded image has zero width.
                    if (pr.activity.Count == 0)
                        return;
                    // Trim('/') strips leading and trailing slashes from the stored path before
                    // the file-server address is built.
                    var ros = await Http.DownloadStream(ApiUri.GetFileServer(pr.activity[0].fdfsUrlOne.Trim('/')) ?? "", null, VContext.AuthorizationHeader);

                    if (ros == null || ros.Length == 0)
                        return;
                    var imgSource = ros.AsPng();
                    if (imgSource.Width == 0)
                        return;
                    VMaskLayer.Show("PromotionPopup",
                                    new PromotionPopup(pr, imgSource));
                }
            }
            catch (LogoutException) { throw; }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }
        /// <summary>
        /// Owned by the main window and modal, so LoadData's next step waits for it to close.
        /// </summary>
        void showDiscount()
        {
            winDiscountCoupon win = new winDiscountCoupon();
            win.Owner = VWindow.MainWindow;
            win.ShowDialog();
        }
        /// <summary>
        /// 设置窗口切换账号
        /// </summary>
        public void SetSwitchAccount()
        {
            // An ellipse with radius 20 centred at (20,20) exactly covers the 40×40 avatar,
            // clipping it to a circle.
            GeometryGroup g1 = new GeometryGroup() { FillRule = FillRule.Nonzero };
            g1.Children.Add(new EllipseGeometry()
            {
                RadiusX = 20,
                RadiusY = 20,
                Center = new Point(20, 20),
            });
            foreach (var x in NativeConfig.Enumerables())
            {
                Grid dm = new Grid() { Height = 65 };
                Border bd1 = new Border()
                {
                    BorderBrush = CommonEx.Brush("#000000"),
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    Opacity = 0.1,
                    Margin = new Thickness(15, 0, 15, 0)
                };
                StackPanel sp = new StackPanel()
                {
                    Orientation = Orientation.Horizontal
                };

                Image img = new Image()
                {
                    Source = new BitmapImage(new Uri("Images\\TopIcon\\touxiang_xiao_icon.png", UriKind.Relative)),
                    Stretch = Stretch.Fill,
                    Clip = g1,
                    Width = 40,
                    Height = 40,
                    Margin = new Thickness(25, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Masks 11 consecutive digits. For example, "12345678901" becomes "123****8901".
                // Names without such a run are shown unchanged.
                Label lbl = new Label()
                {
                    Content = Regex.Replace(x.username2, @"(\d{3})\d{4}(\d{4})", "$1****$2"),
                    FontSize = 14,
                    Foreground = x.username2 == VContext.User.username2 ? CommonEx.Brush("#3666F2") : CommonEx.Brush("#2B303B"),
                    Margin = new Thickness(10, 0, 0, 0),
                    Tag = x.username2,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                sp.Children.Add(img);
                sp.Children.Add(lbl);
                if (x.username2 == VContext.User.username2)
                {
                    Image img2 = new Image()
                    {
                        Source = new BitmapImage(new Uri("Images\\xuanzezhanghao_icon.png", UriKind.Relative)),
                        Width = 17,
                        Height = 17,
                        Margin = new Thickness(60, 0, 15, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                    };
                    sp.Children.Add(img2);
                }

                dm.Children.Add(bd1);
                dm.Children.Add(sp);
                dm.MouseLeftButtonUp += Grid_MouseLeftButtonUp;
                dm.Tag = lbl;
            }
        }
        /// <summary>
        /// 设置头像
        /// </summary>
        /// <param name="phone">手机号</param>
        public async Task SetTouxiang(string phone)
        {
            imgTouxiang.Source = await GetTouxiangI();
            xTouxiang.Source = await GetTouxiangI();
        }

        //获取头像
        static async ValueTask<ImageSource?> GetTouxiangI()
        {
            var ros = await Http.DownloadStream(ApiUri.UserHeadImg + "?phone=" + VContext.User.username2);
            if (ros.Length == 0)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
            }
            return ros.AsJpeg();
        }
        /// <summary>
        /// 设置名字
        /// </summary>
        /// <param name="name">名字</param>
        public async Task SetTitleName(string? name = null)
        {
            if (name != null)
                lblName.Content = xUserName.Text = name;
            else
            {
                var res = await Http.GetAsync<ApiResult<DataEx<PersonalInfoModel>>>(ApiUri.UserInfo,
                                            "application/json",
                                            VContext.AuthorizationHeader);
                if (res.IsSuccess)
                {
                    lblName.Content = xUserName.Text = res.As().info.surfaceName;
                }
                else
                {
                    lblName.Content = xUserName.Text = VContext.User.username2;
                }
            }

        }
        /// <summary>
        /// 设置左侧边
        ///  公告数量>0||通知数量>0||（活动信息未读>0||活动信息已读!="") 设置通知红点
        /// 公告数量>0||通知数量>0 设置公告红点
        /// （活动信息未读>0||活动信息已读!=""）设置资讯红点
        /// </summary>
        public async void Announce()
        {
            try
            {
                // Returns early while no Authorization value is set. The minute timer can fire
                // before login completes.
                if (VContext.AuthorizationHeader["Authorization"] == "")
                    return;
                var isShow1 = false;
                var isShow2 = false;
                var isShow3 = false;
                var isShow4 = false;
                // The four requests run one after another. Announcements and notices count when
                // their data is above 0.
                var res1 = (await Http.GetAsync(ApiUri.AnnounceCountpc, "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
                isShow1 = res1 != null && res1.IsSuccess && res1.As<int>("data") > 0;

                var r2 = (await Http.GetAsync(ApiUri.NoticeMessageGetUnread, "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
                isShow2 = r2 != null && r2.IsSuccess && r2.As<int>("data") > 0;
                // The activity list is queried with read=0 and again with read=1. Each counts only
                // when the response's read field is the string "true".
                var res3 = await Http.PostAsync<ApiResult<DataEx<ActivityModel>>>(ApiUri.ActivityGetInfos,
                                                                                new { page = 1, limit = 1, read = 0 }.ToJson(),
                                                                                "application/json",
                                                                                1000 * 10,
                                                                                VContext.AuthorizationHeader);

                isShow3 = res3 != null && res3.IsSuccess && res3.As().read == "true";
                var res4 = await Http.PostAsync<ApiResult<DataEx<ActivityModel>>>(ApiUri.ActivityGetInfos,
                                                                                new { page = 1, limit = 1, read = 1 }.ToJson(),
                                                                                "application/json",
                                                                                1000 * 10,
                                                                                VContext.AuthorizationHeader);

                isShow4 = res4 != null && res4.IsSuccess && res4.As().read == "true";


                //有按钮显示红点{通知||公告}||资讯
                wdxx.Visibility = isShow1 || isShow2 || isShow3 || isShow4 ? Visibility.Visible : Visibility.Hidden;
                wdgg.Visibility = isShow1 || isShow2 ? Visibility.Visible : Visibility.Hidden;
                wdzx.Visibility = isShow3 || isShow4 ? Visibility.Visible : Visibility.Hidden;
            }
            catch (LogoutException) { throw; }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        /// <summary>
        /// 订单记录选中
        /// </summary>
        /// <param name="border"></param>
        /// <param name="g"></param>
        public void SelectedMenuOrder(Border border, int g)
        {
            if (xCurrentBorder != null && xCurrentBorder != border)
            {
                UI.SetIs(xCurrentBorder, false);
                Border_MouseLeave(xCurrentBorder, null);
            }
            Border_MouseLeftButtonDown(border, null);
            UINav.Navigate(new Order(g), "订单记录");
        }
        /// <summary>
        /// 设置选中菜单
        /// </summary>
        /// <param name="border"></param>
        public void SelectedMenuNew(Border border, int g, string name = "")
        {
            if (xCurrentBorder != null && xCurrentBorder != border)
            {
                UI.SetIs(xCurrentBorder, false);
                Border_MouseLeave(xCurrentBorder, null);
            }
            Border_MouseLeftButtonDown(border, null);
            if (g == 1)
            {
                UINav.Navigate(
                    new Buy(g) { phoneName = name },
                    new List<Run>
                    {
                        UINav.RunText("云手机列表", new Pages.CloudPhone.List()),
                        UINav.RunText("续费云手机"),
                    }
               );
            }


        }
        /// <summary>
        /// 设置选中菜单
        /// </summary>
        /// <param name="border"></param>
        /// <param name="page"></param>
        public void SelectedMenu(Border border, Page page)
        {
            if (xCurrentBorder != null && xCurrentBorder != border)
            {
                UI.SetIs(xCurrentBorder, false);
                Border_MouseLeave(xCurrentBorder, null);
            }
            Border_MouseLeftButtonDown(border, null);
            UINav.Navigate(page, UI.GetTag(border) as string);
        }
        /// <summary>
        /// Selects the border only. Any navigation comes from the border's own name, tag or url in
        /// Border_MouseLeftButtonDown.
        /// </summary>
        public void SelectedMenu(Border border)
        {
            Border_MouseLeftButtonDown(border, null);
        }

        /// <summary>
        /// 向左拖动窗口
        /// 窗口随鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Drags only when the press lands on the grid itself, so clicks on child controls keep
            // working.
            if (e.Source == sender)
            {
                DragMove();
            }
        }
        /// <summary>
        /// 退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgGuanbi_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (VDialogBox.Show(this, "确定退出双子星云手机系统?", "系统提示", MessageBoxButton.OKCancel))
                Shutdown();
            e.Handled = true;
        }

        /// <summary>
        /// Same confirm-then-exit as the close button, for callers outside this window.
        /// </summary>
        public void Exit()
        {
            if (VDialogBox.Show(this, "确定退出双子星云手机系统?", "系统提示", MessageBoxButton.OKCancel))
                Shutdown();
        }
        /// <summary>
        /// Order matters. Closing the socket and clearing IsLogin stops the timers from
        /// reconnecting and reporting. Other windows close, the frame returns to the index page,
        /// and GoLogin then hides this window and shows the login dialog.
        /// </summary>
        public void Signout()
        {
            if (VDialogBox.Show(this, "确定退出登录?", "退出登录", MessageBoxButton.OKCancel))
            {
                VWindow.WebSocket.Close();
                VContext.IsLogin = false;
                VWindow.CloseWindows(new List<Window> { this });
                xMainFrame.Navigate(new Uri("Pages/Index.xaml", UriKind.Relative)); GoLogin();
            }
        }
        public async void ForceLogout()
        {


            // A hidden main window means the login dialog is already up, so a repeat forced logout
            // is ignored.
            if (!VWindow.MainWindow.IsVisible) return;
            try
            {
                // Reports the logout as a type 2 visit carrying the UserVisitId saved at login. A
                // failure is logged and does not stop the logout.
                var aaa = await Http.PostAsync(ApiUri.OperationVisitDetailed, new { phone = VContext.User.username2, time = CommonEx.MillisecondTimestampUTC1970, userid = VContext.UserVisitId, type = 2 }.ToJson(), "application/json", 1000 * 10, VContext.AuthorizationHeader);

            }
            catch (Exception e) { VLoggin.Log(e); }

            // Same teardown as Signout, but without confirmation. It also closes the promotion
            // layer that ActivityPopup may have opened.
            VMaskLayer.Close("PromotionPopup");
            VWindow.WebSocket.Close();
            VContext.IsLogin = false;
            VWindow.CloseWindows(new List<Window> { this });
            xMainFrame.Navigate(new Uri("Pages/Index.xaml", UriKind.Relative));
            GoLogin(false, true);
        }
        public async void SwitchLogout(string name)
        {
            // Choosing the account already signed in does nothing.
            if (VContext.User.username2 == name) return;
            HttpFileTransfer.Current.Save(VContext.User.username2);
            try
            {
                VLoding2.Loading();
                // Logs in again with the stored account's password, AES-encrypted as the login API
                // expects. No server session is ended first.
                UserModel s = NativeConfig.Get(name);
                string psd = VAES.AesEncrypt(s.password2, "PLACEHOLDER_KEY!", null, CipherMode.ECB, PaddingMode.PKCS7);
                var res = await Http.PostAsync<ApiResult<UserModel>>(ApiUri.UserLogin,
                                                                     new
                                                                     {
                                                                         phone = s.username2 ?? "",
                                                                         psd = psd ?? "",
                                                                         mac = CommonEx.GetMacAddress(),
                                                                         type = CommonEx.GetSystemType(),
                                                                         op = "3",
                                                                         ip = CommonEx.GetIp()
                                                                     }.ToJson(),
                                                                     "application/json",
                                                                     1000 * 10);
                if (res.IsSuccess)
                {
                    // The server's user object replaces VContext.User. The local credential fields
                    // and login method are then copied back from the stored entry, and that
                    // account is persisted as current.
                    VWindow.WebSocket.Close();
                    VContext.User = res.As();
                    VContext.User.password = psd;
                    VContext.User.password2 = s.password2;
                    VContext.User.username2 = s.username2;
                    VContext.User.status = s.status;
                    VContext.User.LoginMethod = s.LoginMethod;
                    VContext.LoginMethod = s.LoginMethod;
                    NativeConfig.SetUser(s.username2);
                    NativeConfig.Save();
                }
                else
                {
                    // On a failed login the previous user stays signed in. Only the loader is
                    // hidden and an error toast shown.
                    VLoding2.Loading(false);
                    VToastBox.Show(this, "切换账号失败 -> " + res.msg, 170, 40, 2000, VToastState.Error);
                    return;
                }
                // Returns the frame to the index page and closes the old user's promotion layer
                // before reloading everything for the new user.
                xMainFrame.Navigate(new Uri("Pages/Index.xaml", UriKind.Relative));
                VMaskLayer.Close("PromotionPopup");
                await LoadData();
                VLoding2.Loading(false);
                VToastBox.Show(this, "登录账号成功切换到" + Regex.Replace(s.username2, @"(\d{3})\d{4}(\d{4})", "$1****$2"), 60, 170, 2000, VToastState.Success);
                xPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                VToastBox.Show(this, "切换账号失败", 60, 170, 2000, VToastState.Error);
                VLoding2.Loading(false);
                throw ex;
            }
            VLoding2.Loading(false);
        }

        private void imgZuixiaohua_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Only unselected items (attached Is flag false) get the hover background. It is white at
        /// 0.1 opacity on the inner Border.
        /// </summary>
        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Border b = sender as Border;
            b.Cursor = Cursors.Hand;
            if (!UI.GetIs(b))
            {
                // The handlers here share one layout: the outer Border's Child is a Border whose
                // Child is a StackPanel with a TextBlock first. Any other layout gives nulls here.
                var childrenBorder = b.Child as Border;
                var brush = CommonEx.Brush<SolidColorBrush>("#FFFFFF");
                brush.Opacity = 0.1;
                childrenBorder.Background = brush;
            }
        }

        /// <summary>
        /// Restores the unselected look: 0.7-opacity white text and a transparent background. It is
        /// also called directly to unstyle the previous item after its Is flag is cleared.
        /// </summary>
        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Border b = sender as Border;
            b.Cursor = Cursors.Arrow;
            if (!UI.GetIs(b))
            {

                var childrenBorder = b.Child as Border;
                var sp = childrenBorder.Child as StackPanel;
                var textBlock = sp.Children[0] as TextBlock;

                textBlock.Foreground = CommonEx.Brush("#FFFFFF");
                textBlock.Opacity = 0.7;
                if (b.Tag != null && !string.IsNullOrWhiteSpace(b.Tag.ToString()))
                {
                    var temp = b.Tag.ToString().Split('|');
                }
                childrenBorder.Background = CommonEx.Brush("Transparent");
            }
        }
        /// <summary>
        /// Unstyles the current item but keeps xCurrentBorder. Callers clear the field themselves
        /// when the selection should be forgotten.
        /// </summary>
        private void CurrentBorderLeave(System.Windows.Input.MouseButtonEventArgs? e)
        {
            if (xCurrentBorder != null)
            {
                UI.SetIs(xCurrentBorder, false);
                Border_MouseLeave(xCurrentBorder, e);
            }
        }
        /// <summary>
        /// Central selection path for both clicks and SelectedMenu* calls. It restyles the old and
        /// new items and then navigates. The finally block resets the top buttons and the sign-in
        /// style, even on early return.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs? e)
        {
            try
            {
                var b = sender as Border;
                //如果选中和当前选中是一样，什么都不做
                if (xCurrentBorder == b)
                    return;
                // 如果上一个组菜单展开
                if (MenuIsSelectedGrid != null && b.Parent != MenuIsSelectedGrid.Parent)
                    MenuIsSelected(false, MenuIsSelectedGrid);
                // The same-border case has already returned. For a border not yet flagged this
                // sets the flag true, which makes the hover handlers leave its selected style
                // alone.
                UI.SetIs(b, !UI.GetIs(b));
                if (xCurrentBorder != null && xCurrentBorder != b)
                {
                    UI.SetIs(xCurrentBorder, false);
                    Border_MouseLeave(xCurrentBorder, e);
                }
                xCurrentBorder = b;
                var childrenBorder = xCurrentBorder.Child as Border;
                var sp = childrenBorder.Child as StackPanel;
                var textBlock = sp.Children[0] as TextBlock;
                //图标和文本
                childrenBorder.Background = new SolidColorBrush(Colors.White) { Opacity = 0.9 };
                textBlock.Foreground = CommonEx.Brush("#3666F2");
                if (b.Tag != null && !string.IsNullOrWhiteSpace(b.Tag.ToString()))
                {
                    var temp = b.Tag.ToString().Split('|');
                }
                //判断是哪个Page活动
                if (b.Name == "bdBuyAndRenew")
                {
                    UINav.Navigate(new Buy(2), UI.GetTag(b).ToString());
                    return;

                }
                if (b.Name == "bdOrderList")
                {
                    UINav.Navigate(new Order(1), UI.GetTag(b).ToString());
                    return;
                }

                if (UI.GetTag(b) != null)
                {
                    UINav.Navigate(new Uri(UI.GetUrl(b), UriKind.Relative), UI.GetTag(b).ToString());
                    return;
                }

                xMainFrame.Navigate(new Uri(UI.GetUrl(b), UriKind.Relative));

            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                return;
            }
            finally
            {
                this.ImgMethod(true);
            }
        }

        private void btnXiala_Click(object sender, RoutedEventArgs e)
        {
        }

        private void xPopup_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the profile popup. Moving the mouse out of it closes it again.
        /// </summary>
        private void imgXiala_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            xPopup.IsOpen = true;
        }

        private void xPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            xPopup.IsOpen = false;
        }

        private void PersonalInfoPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            xPopup.IsOpen = true;
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Signout();
        }
        /// <summary>
        /// 联系客服
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imglianxi_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            CurrentBorderLeave(null);
            xCurrentBorder = null;
            xMainFrame.Navigate(new VIndex(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative), "客服中心"));
            this.ImgMethod(imglianxi);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        /// <summary>
        /// 点击帮助中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void imgBangzu_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            //开启浏览器访问
            ApiResult res = (await Http.GetAsync(ApiUri.WebHelp, "application/json", null)).Json<ApiResult>();
            if (res.IsSuccess)
            {
                string url = res.As().ToString().TrimEnd('/') + "/help";

                Process.Start(url.Contains("http://") || url.Contains("https://") ? url : "http://" + url);
            }
            this.ImgMethod(false);

        }
        /// <summary>
        /// 切换账号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var g = sender as Grid;
            if (VWindow.WebSocket != null)
                VWindow.WebSocket.Close();

            if (g.Tag.ToString() == "Login")
            {
                ForceLogout();
                return;
            }
            var t = g.Tag as Label;
            SwitchLogout(t.Tag.ToString());
        }


        /// <summary>
        /// Only one IM window exists at a time. The button is disabled while the window is built,
        /// and closing the window unchecks the button.
        /// </summary>
        private void imgIMWindow_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (VWindow.Get<IMMainWindow>() != null)
            {
                return;
            }
            (sender as CheckBox).IsEnabled = false;
            var target = sender as CheckBox;

            IMMainWindow imWindow = new IMMainWindow();
            CommonEx.CenterOwner(this, imWindow);
            imWindow.Closing += (object s, System.ComponentModel.CancelEventArgs c) => {
                imgIM.IsChecked = false;
            };
            imWindow.Show();
            // Resets the badge, both Content and the parsed Tag. While this window is loaded the
            // IM handlers stop counting.
            xUnReadMarker.Content = "0";
            xUnReadMarker.Tag = "0";
            target.IsEnabled = true;
            this.ImgMethod(imgIM);
        }

        /// <summary>
        /// Fetches the customer info, caches its qqUrl in VContext, opens it through the shell,
        /// then unchecks the top buttons.
        /// </summary>
        private async void imgQiYeQQ_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var res = await VLogic.CustomerInfo();
            VContext.qqUrl = res.As().qqUrl;
            WindowsShell.Start(res.As().qqUrl);
            this.ImgMethod(false);
        }

        /// <summary>
        /// ImgMethod(false) unchecks the top buttons without touching the sign-in style. The
        /// sign-in item is then styled as selected. Tag "True" is the marker QiandaoLeave checks
        /// before undoing it.
        /// </summary>
        private void imgQiandao_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CurrentBorderLeave(e);
            xCurrentBorder = null;
            UINav.Navigate(new IndexSignin(), "签到");
            this.ImgMethod(false);
            xlblQiandao.Foreground = CommonEx.Brush("#FFFFFF");
            ximgQiandao.Visibility = Visibility.Visible;
            xsvgQiandao.Visibility = Visibility.Hidden;
            imgQiandao.Tag = "True";
        }

        /// <summary>
        /// Fills the profile popup from the user-info API and shows the incomplete-profile hint. It
        /// then sets the password entry's visibility and checks for a newer client version.
        /// </summary>
        public async void MyInformation()
        {
            //1.读取用户接口基本信息
            var result = await Http.GetAsync<ApiResult<DataEx<PersonalInfoModel>>>(ApiUri.UserInfo,
                                                                                       "application/json",
                                                                                       VContext.AuthorizationHeader);
            //2.显示用户基本信息，获取用户信息失败或信息未完善时显示提示
            if (!result.IsSuccess)
            {
                mywws.Visibility = Visibility.Visible;
            }
            else
            {
                var user = result.As().info;
                // workAddr is split on spaces. A single part is checked as is, otherwise the
                // second part is checked. For example, "A " splits to ["A",""], so the hint shows.
                string[] workAddrs = (user.workAddr ?? "").Split(' ');
                mywws.Visibility = Visibility.Collapsed;
                //有一项信息未完善就显示提示
                if (string.IsNullOrWhiteSpace(user.surfaceName))
                {
                    mywws.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrWhiteSpace(user.sex?.Trim()))
                {
                    mywws.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrWhiteSpace(workAddrs.Length == 1 ? workAddrs[0] : workAddrs[1]))
                {
                    mywws.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrWhiteSpace(user.workAddr) || user.workAddr == "待完善")
                {
                    mywws.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrWhiteSpace(user.education) || user.education == "待完善")
                {
                    mywws.Visibility = Visibility.Visible;
                }
                else if (string.IsNullOrWhiteSpace(user.job) || user.job == "待完善")
                {
                    mywws.Visibility = Visibility.Visible;
                }

                xPhone.Text = user.phone;
                if (string.IsNullOrWhiteSpace(user.email))
                {
                    // The "未设置" text doubles as the no-email marker that Grid_Eamil_Click tests.
                    xEmail.Text = "未设置";
                    xEmail.Foreground = CommonEx.Brush("#F04646");
                }
                else
                {
                    xEmail.Foreground = CommonEx.Brush("#333333");
                    xEmail.Text = user.email;
                }
            }
            //3.判断登录方式是否隐藏修改密码
            switch (VContext.LoginMethod)
            {
                case LoginMethod._01:
                case LoginMethod._02:
                case LoginMethod._03:
                    if (VContext.User.status == "2")
                        xPasswod.Visibility = Visibility.Visible;
                    break;
                default:
                    xPasswod.Visibility = Visibility.Collapsed;
                    break;
            }


            //4.有新版本图片显示
            var serverupdate = await Http.GetAsync<ApiResult<UpgradeVerisonInfo>>(ApiUri.GetUpgradeVerison,
                                                                  "application/json",
                                                                  VContext.AuthorizationHeader);
            if (serverupdate != null)
            {
                var item = serverupdate.As();
                if (item != null)
                {
                    // Strips v/V from both ends before parsing. For example, "v1.2.3" gives 1.2.3,
                    // which is compared with this assembly's version.
                    System.Version srcVer = new System.Version(item.newVersion.Trim('v').Trim('V'));
                    if (srcVer.CompareTo(Application.ResourceAssembly.GetName().Version) > 0)
                    {
                        myxinbanben.Visibility = Visibility.Visible;
                        xCornerMarkerBorder2.Visibility = Visibility.Visible;
                        // A newer version marked necessary opens the upgrade dialog modally with
                        // both flags true.
                        if (item.necessary)//是否强制更新
                        {
                            UpgradeInfo upgradeInfo = new UpgradeInfo(true, true);
                            upgradeInfo.Owner = this;
                            upgradeInfo.ShowDialog();
                        }

                    }

                }
            }
        }

        private async void TextBlock_GengHuanTouXiang_Click(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "*.jpg;*.png";
            openFileDialog.Filter = "图片|*.jpg;*.png";
            if (openFileDialog.ShowDialog() == true)
            {
                FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                // Files over 1048576 bytes (1 MiB) are rejected before any upload.
                if (fileInfo.Length > 1048576)
                {
                    VToastBox.Show("上传失败,上传图像超出1m大小!");
                    return;
                }
                try
                {
                    VLoding.Loading();
                    xPopup.IsOpen = false;
                    var apiResult = (await Http.File(ApiUri.UserHeadImg, openFileDialog.FileName, "fileName", VContext.AuthorizationHeader)).Json<ApiResult>();
                    VLoding.Loading(false);
                    if (apiResult.IsSuccess)
                    {
                        VToastBox.Show(apiResult.msg);
                        //删除聊天头像缓存
                        IMImage.DeleteTouxiang();
                        await SetTouxiang(VContext.User.username2);
                        var imWindow = VWindow.Get<IMMainWindow>();
                        if (imWindow != null) imWindow.SetTouxiang();
                    }
                    else VToastBox.Show(apiResult.msg);
                }
                catch (Exception ex)
                {
                    VLoding.Loading(false);
                    throw ex;
                }


            }
        }

        private void Grid_GeRenXinxi_Click(object sender, MouseButtonEventArgs e)
        {
            VDialogPage.ShowDialog(new PersonalInfo(), "个人信息", null);
        }

        private void Grid_ShoouJiHao_Click(object sender, MouseButtonEventArgs e)
        {
            // Opens the phone-change page with the current number, mode 0.
            VDialogPage.ShowDialog(new MessagePage(xPhone.Text ?? "", "更换手机号", 0), "绑定手机号", null);
        }

        private void Grid_Eamil_Click(object sender, MouseButtonEventArgs e)
        {
            // With no email set the user binds one. Otherwise the change page opens with the
            // current address, mode 1.
            if (xEmail.Text == "未设置")
            {
                VDialogPage.ShowDialog(new UpdateEmail(), "绑定邮箱", null);
            }
            else
            {
                VDialogPage.ShowDialog(new MessagePage(xEmail.Text ?? "", "更换邮箱", 1), "绑定邮箱", null);
            }
        }
        /// <summary>
        /// 根据登录方式切换重置密码
        /// UpdatePhone3设置账号密码
        /// ResetPasswordPage验证码设置密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Passwod_Click(object sender, MouseButtonEventArgs e)
        {
            switch (VContext.LoginMethod)
            {
                case LoginMethod._00:
                    VDialogPage.ShowDialog(new ResetPasswordPage(), "重置密码", null);
                    break;
                case LoginMethod._01:
                case LoginMethod._02:
                case LoginMethod._03:
                    if (VContext.User.status == "2")
                        VDialogPage.ShowDialog(new UpdatePhone3(), "设置密码", null);
                    else
                        VDialogPage.ShowDialog(new ResetPasswordPage(), "重置密码", null);
                    break;
                default: break;

            }





        }

        /// <summary>
        /// Changing account from this entry goes through the full forced-logout path back to the
        /// login dialog.
        /// </summary>
        private void Grid_QieHuan_Click(object sender, MouseButtonEventArgs e)
        {
            ForceLogout();
        }

        private void Grid_BanbenGnegxin_Click(object sender, MouseButtonEventArgs e)
        {
            // The first flag is true when MyInformation found a newer version. The second is
            // false, unlike the forced dialog's (true, true).
            UpgradeInfo upgradeInfo = new UpgradeInfo(myxinbanben.Visibility == Visibility.Visible, false);
            upgradeInfo.Owner = this;
            upgradeInfo.ShowDialog();
        }

        private void Grid_UnUser_Click(object sender, MouseButtonEventArgs e)
        {
            VDialogPage.ShowDialog(new UnUser(), "注销账号", null);
        }

        /// <summary>
        /// Header grid children are [0] the background Border, [1] the icon, [2] the text and [3]
        /// the arrow. Height 35 means collapsed to the header. An unset Height is NaN, which is not
        /// 35, so the first click collapses the group.
        /// </summary>
        private void Grid_MenuExpandCollapse_Click(object sender, MouseButtonEventArgs e)
        {
            var g = sender as Grid;
            var sp = g.Parent as StackPanel;
            var image = g.Children[3] as Image;
            var textBlock = g.Children[2] as TextBlock;
            var image2 = g.Children[1] as Image;
            if (sp.Height != 35)
            {
                //临时记录高度
                UI.SetTag(sp, sp.ActualHeight);
                HeightAnimation(sp, 35);
                RotateAnimation(image, 180, 0);
                //如果组菜单展开和是当前选中的
                if (xCurrentBorder != null && xCurrentBorder.Parent == sp)
                {
                    RotateAnimation(image, 0, 180);
                    MenuIsSelected(true, g);
                }
            }
            else
            {
                //如果组菜单还是展开，需要关闭
                if (MenuIsSelectedGrid != null && xCurrentBorder != null && xCurrentBorder.Parent == sp)
                {
                    MenuIsSelected(false, MenuIsSelectedGrid);
                }
                object h = UI.GetTag(sp);
                // Without a stored height, the expanded height is the sum of each child's Height
                // plus its top and bottom margins. The tag holds a double in both cases, as the
                // cast requires.
                if (h == null)
                    //计算所有的高作为展开高度
                    h = sp.Children.Cast<System.Windows.FrameworkElement>().Sum(x => x.Height + x.Margin.Top + x.Margin.Bottom);
                HeightAnimation(sp, (double)h);
                RotateAnimation(image, 0, 180);

            }
        }
        /// <summary>
        /// Styles the group header as selected (white 0.8, blue text) or not (black 0.1, white
        /// text). Each image's Source is swapped with the path kept in its Tag, so calls must
        /// alternate true and false or the icons swap out of step.
        /// </summary>
        private void MenuIsSelected(bool isSelected, Grid g)
        {

            Image image = g.Children[3] as Image;
            TextBlock tb = g.Children[2] as TextBlock;
            Image img = g.Children[1] as Image;
            Border brl = g.Children[0] as Border;
            //图标和文本
            brl.Background = new SolidColorBrush()
            {
                Color =
                  isSelected ?
                  Colors.White :
                  Colors.Black,
                Opacity =
                  isSelected ?
                  0.8 :
                  0.1,
            };
            tb.Foreground = isSelected ? CommonEx.Brush("#3666F2") : CommonEx.Brush("#FFFFFF");
            //切换内外图片
            var temp = image.Source.ToString();
            image.Source = CommonEx.GetImageAbs(image.Tag.ToString());
            image.Tag = temp;
            var temp2 = img.Source.ToString();
            img.Source = CommonEx.GetImageAbs(img.Tag.ToString());
            img.Tag = temp2;

            if (isSelected == false)
            {
                RotateAnimation(image, 180, 0);
                MenuIsSelectedGrid = null;
            }
            else
            {
                MenuIsSelectedGrid = g;
            }
        }

        /// <summary>
        /// Animates from angle1 to angle2 over 200 ms. The element's RenderTransform must be a
        /// RotateTransform for the property path to resolve.
        /// </summary>
        private void RotateAnimation(UIElement element, double angle1, double angle2)
        {
            DoubleAnimationUsingKeyFrames x = new DoubleAnimationUsingKeyFrames();
            x.KeyFrames.Add(new LinearDoubleKeyFrame(angle1, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            x.KeyFrames.Add(new LinearDoubleKeyFrame(angle2, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 200))));
            Storyboard sx = new Storyboard();
            Storyboard.SetTarget(x, element);
            Storyboard.SetTargetProperty(x, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
            sx.Children.Add(x);
            sx.Begin();
        }
        /// <summary>
        /// Animates Height from its current value to the target over 300 ms.
        /// </summary>
        private void HeightAnimation(FrameworkElement element, double height)
        {
            DoubleAnimationUsingKeyFrames x = new DoubleAnimationUsingKeyFrames();
            x.KeyFrames.Add(new LinearDoubleKeyFrame(element.Height, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0))));
            x.KeyFrames.Add(new LinearDoubleKeyFrame(height, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 300))));
            Storyboard sx = new Storyboard();
            Storyboard.SetTarget(x, element);
            Storyboard.SetTargetProperty(x, new PropertyPath("Height"));
            sx.Children.Add(x);
            sx.Begin();
        }

        private void xMainFrame_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Refresh navigations are cancelled so the current page is not reloaded in the frame.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Refresh)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 客服中心/工单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void imgKefu_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // The window is created before the address is fetched. Its Unloaded handler unchecks
            // the button and reactivates this window. On failure only the toast appears.
            WinCustomer win = new WinCustomer();
            win.Unloaded += Customer_Unloaded;
            win.Owner = this;
            HttpBaseResponse Msg = new HttpBaseResponse();
            var ismsg = await CloudPhoneBLL.GetCusUrl(Msg);

            if (ismsg)
            {
                this.ImgMethod(false);
                win.CusUrl = Msg.data;
                win.ShowDialog();
            }
            else
            {
                VToastBox.Show(this, Msg.msg);
            }
        }

        /// <summary>
        /// 重置顶部按钮的选中状态（聊天窗口打开时保留聊天按钮）
        /// </summary>
        /// <param name="isNavigate">主框架已切换页面，同时取消签到的选中样式</param>
        public void ImgMethod(bool isNavigate)
        {
            // The IM button stays checked while the IM window exists. isNavigate also clears the
            // sign-in style, because the frame has moved to another page.
            foreach (var item in new[] { imgKefu, imgIM, imgQiYeQQ, imglianxi, imgBangzu })
                if (item != imgIM || VWindow.Get<IMMainWindow>() == null)
                    item.IsChecked = false;
            if (isNavigate)
                QiandaoLeave();
        }

        /// <summary>
        /// 只保留当前点击的顶部按钮为选中
        /// </summary>
        public void ImgMethod(CheckBox checkBox)
        {
            // Keeps only checkBox checked, with the same IM exception. Only the customer-centre
            // button also clears the sign-in style, since it replaces the frame content.
            foreach (var item in new[] { imgKefu, imgIM, imgQiYeQQ, imglianxi, imgBangzu })
                if (item != checkBox && (item != imgIM || VWindow.Get<IMMainWindow>() == null))
                    item.IsChecked = false;
            if (checkBox == imglianxi)
                QiandaoLeave();
        }

        /// <summary>
        /// 取消签到的选中样式
        /// </summary>
        private void QiandaoLeave()
        {
            // Does nothing unless the sign-in item was marked selected with Tag "True".
            if (imgQiandao.Tag?.ToString() != "True")
                return;
            ximgQiandao.Visibility = Visibility.Hidden;
            xsvgQiandao.Visibility = Visibility.Visible;
            imgQiandao.Tag = "False";
        }

        private void Customer_Unloaded(object sender, RoutedEventArgs e)
        {
            imgKefu.IsChecked = false;
            Activate();
        }

        /// <summary>
        /// 退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgGuanbi_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (VDialogBox.Show(this, "确定退出双子星云手机系统?", "系统提示", MessageBoxButton.OKCancel))
                Shutdown();
            e.Handled = true;
        }
    }
}
