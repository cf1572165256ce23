/*
 * Runs a WeChat or QQ QR-code login in a window with an embedded browser. The constructor stores
 * the mode (1 for the WeChat endpoints, 2 for the QQ ones), and the Loaded handler hooks the
 * browser events and calls WxLoad. WxLoad requests a login page, shows its uri and starts a
 * thread-pool loop that polls the server for a scan result. The loop posts each result to the
 * login endpoint and, depending on the returned status, opens a phone-binding dialog, stores the
 * user in VContext and NativeConfig, or shows a toast. The loop shares the jianTing and jiantingQQ
 * flags with the close handlers, which clear them to stop polling.
 */
using Common;
using System;
using System.Windows;
using pelriLin.Common;
using pelriLin.Windows;
using System.Reflection;
using pelriLin.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using System.IO;
using System.Web;
using System.Windows.Controls;
using pelriLin.Pages;
using pelriLin.Pages.User;
using System.Security.Cryptography;
using mshtml;
using System.Windows.Navigation;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// WeixinLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WeixinLogin : Window
    {
        /// <summary>
        /// Login mode from the constructor; WxLoad acts only on 1 and 2, so any other value leaves
        /// the browser empty and starts no polling.
        /// </summary>
        private int Mes;
        public WeixinLogin(int mes)
        {
            InitializeComponent();
            this.Mes = mes;
            // Mode 2, the QQ flow, gets a taller window; other modes keep their existing height.
            if (mes == 2)
            {
                this.Height = 500;
            }
            // WxLoad waits for Loaded so that the navigation handlers attached in load are in
            // place before the first page is requested.
            this.Loaded += load;
        }
        /// <summary>
        /// Hides the page's scrollbars by setting overflow to hidden on the root element; it is
        /// called after every completed navigation, so each new page is clipped to the window.
        /// </summary>
        private void OnHiddenScroll()
        {
            HTMLDocument htmlDocument = MyChrom.Document as HTMLDocument;
            htmlDocument.documentElement.style.overflow = "hidden";
        }
        private void load(object sender, RoutedEventArgs e)
        {
            // Both handlers reapply the silent setting, and Navigated also hides scrolling, so
            // every page the QR flow loads is treated the same way.
            MyChrom.Navigated += MyChrom_Navigated;
            MyChrom.Navigating += MyChrom_Navigating;
            GlassHelper.ExtendGlassFrame(this, new Thickness(6));
            WxLoad(this.Mes);
        }
        /// <summary>
        /// Keep-polling flags for the WeChat and QQ loops; the background loop reads them, and they
        /// are cleared either by the loop itself or by the close handlers on the UI thread.
        /// </summary>
        private bool jianTing = true;
        private bool jiantingQQ = true;
        /// <summary>
        /// Login-page and polling endpoints used by the QQ branch of WxLoad.
        /// </summary>
        private string ss = ApiUri.QQLoginPage;
        private string s1 = ApiUri.QQjianT;
        private void MyChrom_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            SetWebBrowserSilent(MyChrom, true);
        }
        private void MyChrom_Navigated(object sender, NavigationEventArgs e)
        {
            SetWebBrowserSilent(MyChrom, true);
            OnHiddenScroll();
        }
        /// <summary>
        /// Uses reflection to reach the WPF WebBrowser's private _axIWebBrowser2 COM object and set
        /// its Silent property, which stops the browser from showing script error dialogs. If the
        /// field or the object is missing, nothing changes, and any exception is logged instead of
        /// thrown.
        /// </summary>
        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            try
            {
                var fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fi != null)
                {
                    var browser = fi.GetValue(webBrowser);
                    if (browser != null)
                    {
                        browser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { silent });
                    }
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }
        /// <summary>
        /// Both branches follow the same path: request a login page, navigate to its uri, keep its
        /// sessionId, then start a Task whose loop polls for a scan result and posts it to the
        /// login endpoint. They differ in the endpoints, the login fields sent, the
        /// authorizationType and LoginMethod recorded, and what happens when the polled sessionId
        /// does not match. Exceptions inside the started Task go to its own catch; the outer catch
        /// here only sees failures before Read.Start.
        /// </summary>
        private async void WxLoad(int get)
        {
            try
            {
                if (get == 1)
                {
                    // The flag is re-armed only when nobody is logged in; if a user already is,
                    // the loop's first pass clears the flag, so at most one poll runs.
                    if (!VContext.IsLogin)
                    {
                        jianTing = true;
                    }
                    // The await resumes on the UI thread, so navigating MyChrom below needs no
                    // Dispatcher call.
                    ApiResult<WxModel> model = await Http.PostAsync<ApiResult<WxModel>>(ApiUri.wxLoginPage, null, "application/json", 10000);
                    if (model.IsSuccess)
                    {
                        WxModel wxModel = model.As();
                        if (wxModel != null)
                        {
                            this.MyChrom.Navigate(wxModel.uri);
                            string session = wxModel.sessionId;
                            // The loop runs on a thread-pool thread and uses blocking Http.Post
                            // calls, so every window change and every VContext write inside it is
                            // marshalled through Dispatcher.Invoke.
                            Task Read = new Task(async () =>
                            {
                                try
                                {
                                    while (jianTing)
                                    {
                                        // Once another path has logged in, this pass becomes the
                                        // last one, though its poll and login request still run.
                                        if (VContext.IsLogin)
                                        {
                                            jianTing = false;
                                        }
                                        ApiResult<ResuWx> WeixinModel = Http.Post<ApiResult<ResuWx>>(ApiUri.WxjianT, null, "application/json", 30);
                                        if (WeixinModel.IsSuccess)
                                        {
                                            ResuWx resu = WeixinModel.As();
                                            resu.authorizationType = "1";
                                            // Fields forwarded to the login endpoint for WeChat;
                                            // this post happens before the session check below, so
                                            // it is sent even for a result that is then ignored.
                                            var WxRes = Http.Post<ApiResult<UserModel>>(ApiUri.wxLogin, new { uid = resu.uid, openId = resu.openId,
                                        unionid = resu.unionid, accessToken = resu.accessToken, name = resu.name, gender = resu.gender,
                                        authorizationType = "1", iconurl = resu.iconurl, client = "3" }.ToJson(), "application/json", 30);
                                            // Only a result for the session of the QR page being
                                            // shown is acted on; any other result is skipped and
                                            // polling continues.
                                            if (session == resu.sessionId)
                                            {
                                                // Status "3" hides this window and asks for a phone
                                                // number through a modal ResetPasswordPhone owned by
                                                // the login window.
                                                if (WxRes.status == "3")
                                                {
                                                    jianTing = false;
                                                    // Invoke returns the Task of the async lambda, and
                                                    // awaiting it holds the loop until the dialog closes
                                                    // and UpdateInfo finishes.
                                                    await Dispatcher.Invoke(async () =>
                                                    {
                                                        this.Hide();
                                                        ResetPasswordPhone resetpassword = new ResetPasswordPhone(1, resu, "绑定手机号") { Owner = VWindow.Get<LoginWindow>() };
                                                        resetpassword.ShowDialog();
                                                        // Login is marked only if the dialog's static
                                                        // bangdingPh flag is set; a failing profile update
                                                        // is ignored, and the window closes either way.
                                                        if (ResetPasswordPhone.bangdingPh)
                                                        {
                                                            VContext.IsLogin = true;
                                                            try
                                                            {
                                                                await UpdateInfo(resu.name, resu.iconurl);
                                                            }
                                                            catch
                                                            {

                                                            }
                                                        }
                                                        this.Close();


                                                    });
                                                }
                                                else if (WxRes.status == "0" || WxRes.status == "2")
                                                {
                                                    // Statuses "0" and "2" complete the login: the user
                                                    // from the response becomes VContext.User and is
                                                    // persisted.
                                                    jianTing = false;
                                                    this.Dispatcher.Invoke(() =>
                                                    {
                                                        this.Close();
                                                        VContext.User = WxRes.As();
                                                        // If the response carries no password2, it is filled
                                                        // by AES-decrypting password.
                                                        if (string.IsNullOrWhiteSpace(VContext.User.password2))
                                                            VContext.User.password2 = pelriLin.Common.VAES.AesDecrypt(VContext.User.password);
                                                        VContext.IsLogin = true;
                                                        VContext.LoginMethod = LoginMethod.WeChart;
                                                        VContext.User.status = WxRes.status;
                                                        // Adds the user, selects it by username2 and writes
                                                        // the configuration, in that order.
                                                        NativeConfig.Add(VContext.User);
                                                        NativeConfig.SetUser(VContext.User.username2);
                                                        NativeConfig.Save();
                                                    });

                                                }
                                                else
                                                {
                                                    this.Dispatcher.Invoke(() =>
                                                    {
                                                        // Any other status shows the server message as a
                                                        // toast, styled as an error when WxRes.State returns
                                                        // true for the two given words and as normal
                                                        // otherwise.
                                                        VToastBox.Show(this, WxRes.msg, 60, 170, 2000, WxRes.State("错误", "失败") ? VToastState.Error : VToastState.Normal);
                                                    });
                                                    // The loop stops after showing a failure while its
                                                    // flag is still set; if a close handler has already
                                                    // cleared the flag, the while test ends the loop
                                                    // anyway.
                                                    if (jianTing)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any exception in the loop, including from the polling or
                                    // login posts, ends polling, resets IsLogin, shows a busy
                                    // dialog and forces the main window to log out.
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        VContext.IsLogin = false;
                                        VDialogBox.Show("系统繁忙，请稍后再试");
                                        VWindow.MainWindow.ForceLogout();
                                    });
                                }

                            });
                            Read.Start();
                        }
                    }
                }
                if (get == 2)
                {
                    if (!VContext.IsLogin)
                    {
                        jiantingQQ = true;
                    }
                    // QQ branch: same flow as WeChat, but it uses the ss and s1 endpoints and
                    // records LoginMethod.QQ.
                    ApiResult<WxModel> model = await Http.PostAsync<ApiResult<WxModel>>(ss, null, "application/json", 10000);
                    if (model.IsSuccess)
                    {
                        WxModel wxModel = model.As();
                        if (wxModel != null)
                        {
                            this.MyChrom.Navigate(wxModel.uri);
                            string session = wxModel.sessionId;
                            Task Read = new Task(async () =>
                            {
                                try
                                {
                                    while (jiantingQQ)
                                    {
                                        if (VContext.IsLogin)
                                        {
                                            jiantingQQ = false;
                                        }
                                        ApiResult<ResuWx> WeixinModel = Http.Post<ApiResult<ResuWx>>(s1, null, "application/json", 30);
                                        if (WeixinModel.IsSuccess)
                                        {
                                            ResuWx resu = WeixinModel.As();
                                            resu.authorizationType = "2";
                                            // The QQ login body sends sessionId but no uid or
                                            // unionid, and uses authorizationType "2".
                                            var WxRes = Http.Post<ApiResult<UserModel>>(ApiUri.wxLogin, new { gender = resu.gender, openId = resu.openId, name = resu.name, iconurl = resu.iconurl, sessionId = resu.sessionId, client = "3", authorizationType = "2", accessToken = resu.accessToken }.ToJson(), "application/json", 30);
                                            // Here a result for a different session ends the loop
                                            // instead of waiting for the matching one.
                                            if (session != resu.sessionId)
                                            {
                                                break;
                                            }
                                            if (WxRes.status == "3")
                                            {
                                                jiantingQQ = false;
                                                await Dispatcher.Invoke(async () =>
                                                {
                                                    this.Hide();

                                                    ResetPasswordPhone resetpassword = new ResetPasswordPhone(1, resu, "绑定手机号") { Owner = VWindow.Get<LoginWindow>() };
                                                    resetpassword.ShowDialog();
                                                    if (ResetPasswordPhone.bangdingPh)
                                                    {
                                                        VContext.IsLogin = true;
                                                        try
                                                        {
                                                            await UpdateInfo(resu.name, resu.iconurl);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                    }
                                                    this.Close();
                                                });
                                            }
                                            else if (WxRes.status == "0" || WxRes.status == "2")
                                            {
                                                jiantingQQ = false;
                                                this.Dispatcher.Invoke(() =>
                                                {
                                                    this.Close();
                                                    VContext.User = WxRes.As();
                                                    VContext.IsLogin = true;
                                                    VContext.LoginMethod = LoginMethod.QQ;
                                                    if (string.IsNullOrWhiteSpace(VContext.User.password2))
                                                        VContext.User.password2 = pelriLin.Common.VAES.AesDecrypt(VContext.User.password);
                                                    VContext.User.status = WxRes.status;
                                                    NativeConfig.Add(VContext.User);
                                                    NativeConfig.SetUser(VContext.User.username2);
                                                    NativeConfig.Save();
                                                });

                                            }
                                            else
                                            {
                                                this.Dispatcher.Invoke(() =>
                                                {
                                                    VToastBox.Show(this, WxRes.msg, 60, 170, 2000, WxRes.State("错误", "失败") ? VToastState.Error : VToastState.Normal);
                                                });
                                                if (jiantingQQ)
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                }
                                catch (Exception)
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        VContext.IsLogin = false;
                                        VDialogBox.Show("系统繁忙，请稍后再试");
                                        VWindow.MainWindow.ForceLogout();
                                    });
                                }
                            });
                            Read.Start();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Failures before polling starts, such as the login-page request, land here: login
                // is reset, the error message is shown and the main window logs out.
                this.Dispatcher.Invoke(() =>
                {
                    VContext.IsLogin = false;
                    VDialogBox.Show(err.Message);
                    VWindow.MainWindow.ForceLogout();
                });
            }
        }
        /// <summary>
        /// Both close handlers clear both flags, so the running loop stops at its next check; a
        /// poll already in flight still completes.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            jianTing = false;
            jiantingQQ = false;
            this.Close();
        }
        private void WXLogin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            jianTing = false;
            jiantingQQ = false;
            this.Close();

        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so it is called only then.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// Sets the profile nickname with the other profile fields fixed, then downloads the image
        /// at url into a temp file and uploads it as the avatar.
        /// </summary>
        private async Task UpdateInfo(string nickname, string url)
        {
            var entity = new { nickname = nickname, address = "", contacts = "", birthday = "", gender = "男" };
            await Http.PutAsync(ApiUri.UserInfo, entity.Json(), "application/json", VContext.AuthorizationHeader);
            {
                var path = Path.Combine(Path.GetTempPath(), "CloudPhoneImage.png");
                using (var stream = await Http.DownloadStream(url))
                {
                    // An empty or missing download returns before the upload, so the profile text
                    // is updated but the avatar is not.
                    if (stream == null || stream.Length == 0)
                        return;
                    using (var fileStream = new FileStream(path, FileMode.Create))
                    {
                        (stream as MemoryStream).WriteTo(fileStream);
                    }
                }
                // Uploads the saved file to the head-image endpoint with the authorization header.
                await Http.File(ApiUri.UserHeadImg, path, "fileName", VContext.AuthorizationHeader);


            }
        }
    }
    /// <summary>
    /// Response of the login-page request: uri is shown in the browser, and sessionId is compared
    /// with each polled result.
    /// </summary>
    public class WxModel
    {
        /// <summary>
        /// 每次登录信息
        /// </summary>
        public string sessionId { get; set; }
        /// <summary>
        /// 微信登录跳转链接
        /// </summary>
        public string uri { get; set; }
    }
}
