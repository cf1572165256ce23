/*
 * Shows the outcome of a purchase on a result page: the amount, the payment method and a success
 * or failure layout chosen from a status code. Status 0 shows success and above 0 shows failure
 * with a way back to the StarDisk page. Below 0 hides the summary and checks the order with the
 * server through CheckStarPay. That check retries timed-out requests, and if the page is unloaded
 * it leaves the order in pendingStarPayOrder for Page_Loaded to resume. Page_Loaded also fetches
 * the slogan text and the group number used by the join button.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using System.Net.Http;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    class StarDiskRuleBuyDetails
    {
        public int useStatus { get; set; }
        public string diskName2 { get; set; }
        public string diskName { get; set; }
        public string validTime { get; set; }
        public string userCardId { get; set; }
        public string exceptTime { get; set; }
        public List<MealInfoList> mealInfoList { get; set; }
    }
    class MealInfoList
    {
        public string id { get; set; }
        public string diskSize { get; set; }
        public string rmbMoney { get; set; }
        public string totalAmount { get; set; }
        public string totalStar { get; set; }
    }
    /// <summary>
    /// StarDiskPayResult.xaml 的交互逻辑
    /// </summary>
    public partial class StarDiskPayResult : Page
    {
        /// <summary>
        /// Limits retries to timed-out checks only, so one page makes at most six server checks:
        /// the first plus five retries.
        /// </summary>
        private const int MaxStarPayRetries = 5;
        private int starPayRetries;
        /// <summary>
        /// Set only when a retry comes due while the page is unloaded. Page_Loaded reads it, clears
        /// it and restarts the check.
        /// </summary>
        private string pendingStarPayOrder;
        public StarDiskPayResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// q is shown as the amount and f as the method label. myOrderNum is used only when status
        /// is below 0.
        /// </summary>
        public StarDiskPayResult(int status, decimal q,string f, string myOrderNum=null)
            : this()
        {
            je.Content = q;
            fs.Content = $"支付方式：{f}";
            // Exact string comparison, so any other label, including null, shows dw2 instead of
            // dw.
            if(f != "星币支付")
            {
                dw2.Visibility = Visibility.Visible;
                dw.Visibility = Visibility.Hidden;
            }
            if (status == 0)
            {
                desc.Content = "支付成功";
                dd.Content = "查看订单";
                img.Source = new BitmapImage(new Uri($"../../Images/Wallet/zhifuchenggong_pic.png", UriKind.Relative));
            }
            else if (status > 0)
            {
                desc.Content = "支付失败";
                img.Source = new BitmapImage(new Uri("../../Images/Wallet/zhifushibai_pic.png", UriKind.Relative));
                dd.Content = "使用其它方式支付";
                dd.Width = 172;
                UI.SetUrl(dd, "Pages/CloudPhone/StarDisk.xaml");
            }
            else
            {
                // These stay hidden until CheckStarPay shows them. On failure sp1 stays hidden.
                sp1.Visibility = Visibility.Hidden;
                sp2.Visibility = Visibility.Hidden;
                dd.Visibility = Visibility.Hidden;
                CheckStarPay(myOrderNum);
            }
        }
        private async void CheckStarPay(string myOrderNum)
        {
            // A retry waits here and again in the catch below, so retries start about two seconds
            // apart plus request time.
            await Task.Delay(1000);
            try
            {
                // The order number is sent as a JSON body with a 10000 timeout value. A timeout
                // surfaces as TaskCanceledException. A response that is not a success falls
                // through to the failure display.
                var rs = JsonExtends.Json<ApiResult>(await Http.PostAsync(ApiUri.CPhoneStarcoin, JsonExtends.Json(new { myOrderNum }, Formatting.None), "application/json", 10000, VContext.AuthorizationHeader));
                if (rs.IsSuccess)
                {
                    desc.Content = "支付成功";
                    dd.Content = "查看订单";
                    img.Source = new BitmapImage(new Uri($"../../Images/Wallet/zhifuchenggong_pic.png", UriKind.Relative));

                    sp1.Visibility = Visibility.Visible;
                    sp2.Visibility = Visibility.Visible;
                    dd.Visibility = Visibility.Visible;
                    return;
                }
            }
            catch (TaskCanceledException)
            {
                // Once five retries are used, the timeout falls out of this block and the failure
                // display runs.
                if (starPayRetries < MaxStarPayRetries)
                {
                    starPayRetries++;
                    await Task.Delay(1000);
                    // If the page was unloaded during the wait, the check is parked instead of
                    // updating controls. Page_Loaded resumes it when the page loads again.
                    if (!IsLoaded)
                    {
                        pendingStarPayOrder = myOrderNum;
                        return;
                    }
                    // Not awaited: the new check runs on its own, and this call returns without
                    // showing failure.
                    CheckStarPay(myOrderNum);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any other error is logged and not retried.
                VLoggin.Log(ex);
            }

            // Reached on a non-success response, a non-timeout error, or a timeout after retries
            // run out.
            desc.Content = "支付失败";
            img.Source = new BitmapImage(new Uri("../../Images/Wallet/zhifushibai_pic.png", UriKind.Relative));
            dd.Content = "使用其它方式支付";
            dd.Width = 172;
            sp2.Visibility = Visibility.Visible;
            dd.Visibility = Visibility.Visible;
            UI.SetUrl(dd, "Pages/CloudPhone/StarDisk.xaml");
        }
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainFrame.Navigate(CommonEx.GetRelativeUri(sender as FrameworkElement));
        }

        private void dd_Click(object sender, RoutedEventArgs e)
        {
            // The branch is chosen from the file name of the button's URL. Only Order.xaml opens
            // the order list. Anything else, including the StarDisk URL set on failure, opens a
            // new StarDisk page.
            if (System.IO.Path.GetFileName(UI.GetUrl(sender as FrameworkElement)) == "Order.xaml")//查看订单
            {
                VWindow.MainWindow.SelectedMenuOrder(VWindow.MainWindow.bdOrderList, 3);
            }
            else
            {
                UINav.Navigate(new StarDisk(), "云手机扩容");
            }
        }

        private void btnJoinQQ_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag holds the number fetched in Page_Loaded. Until that request succeeds, clicks do
            // nothing.
            if (btn.Tag != null)
            {
                // The client counts as installed if either of the two app names is found.
                bool isInstall = CommonEx.IsAppInstall("腾讯QQ") || CommonEx.IsAppInstall("TiM");
                if (!isInstall)
                {
                    VToastBox.Show("未安装QQ,请先安装QQ", 60, 170, 2000);
                    return;
                }
                if (isInstall)
                {
                    WindowsShell.Start(CommonEx.Tencent(btn.Tag.ToString()));
                }
            }
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The parked check is resumed before the slogan request, so it does not wait on that
            // request.
            if (pendingStarPayOrder != null)
            {
                var orderNum = pendingStarPayOrder;
                pendingStarPayOrder = null;
                CheckStarPay(orderNum);
            }
            // When the slogan field is null, the fixed fallback text is shown. The tag is set even
            // if the number field is missing.
            var slogan = await Http.GetAsync<ApiResult>(ApiUri.GetSlogan, "application/json", VContext.AuthorizationHeader);
            if (slogan.IsSuccess)
            {
                btnJoinQQ.Tag = slogan.As<String>("qqNumber");
                if (slogan.As<String>("slogan") != null)
                {
                    lbltext.Content = slogan.As<String>("slogan");
                }
                else
                {
                    lbltext.Content = "点击上面“加入QQ群”按钮，可免费领取星币（兑换时长）";
                }
            }
        }
    }
}
