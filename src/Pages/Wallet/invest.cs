/*
 * Runs the recharge page. On load it fetches the recharge rules, writes each amount into radio
 * buttons m1, m2 and so on, then checks m1. Choosing an amount fills txtAmount, and a radio whose
 * Tag is "0" makes the box editable instead; text changes re-run whichever payment method is
 * checked. ZF_Checked creates an order, by rule id or by typed amount. For WeChat it builds a QR
 * image from hex strings; for Alipay it passes the pay URL to Process.Start. Both paths then poll
 * the order result with VTimer.Timer(2000, ...), through a single shared timer field that each new
 * order and page unload stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Api;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.Wallet
{
    /// <summary>
    /// MoneyRules
    /// </summary>
    public class MoneyRules
    {
        /// <summary>
        /// Rule id; stored on the radio through UI.SetTag and sent when ordering by rule.
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Amount shown as "¥{recharge}" and also used as the radio's Tag, which is copied into
        /// txtAmount.
        /// </summary>
        public int recharge { get; set; }
        /// <summary>
        /// 推荐状态,0-非推荐,1-推荐
        /// </summary>
        public int recommendStatus { get; set; }
    }

    /// <summary>
    /// MoneyOrder
    /// </summary>
    public class MoneyOrder
    {
        /// <summary>
        /// 云手机名称
        /// </summary>
        public string diskName { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string totalAmount { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string priceCoins { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// 购买类型，0-新购，1-续费
        /// </summary>
        public string buyVipType { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public string totalCoins { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
        public string ctime { get; set; }
        /// <summary>
        /// Order number used both to request payment and to poll the payment result.
        /// </summary>
        public string myOrderNum { get; set; }
    } 
    
    /// <summary>
    /// 订单支付结果查询
    /// </summary>
    public class PayResult
    {
        /// <summary>
        /// "0" means unpaid and keeps the poll running; any other value ends it.
        /// </summary>
        public string payResult { get; set; }
        public string time { get; set; }
        /// <summary>
        /// "-1" or "1" is labelled as Alipay on the success page; any other value as WeChat.
        /// </summary>
        public string payType { get; set; }
        public string StarCoin { get; set; }
        public string price { get; set; }
    }

    /// <summary>
    /// invest.xaml 的交互逻辑
    /// </summary>
    public partial class invest : Page
    {
        /// <summary>
        /// 选择金额
        /// </summary>
        private RadioButton rdoMoney = null;
        /// <summary>
        /// The one active result poll; replaced on each new order and stopped on unload.
        /// </summary>
        private DispatcherTimer timer = null;

        public invest()
        {
            InitializeComponent();

            this.Loaded += Invest_Loaded;
            this.Unloaded += Invest_Unloaded;
        }

        #region Unloaded
        /// <summary>
        /// Stops polling when the page is left, so no result check navigates away from another
        /// page.
        /// </summary>
        private void Invest_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                CommonEx.StopX(timer);
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// On failure only a toast is shown, and the radios keep their XAML content.
        /// </summary>
        private async void Invest_Loaded(object sender, RoutedEventArgs e)
        {
            var api_response = await Http.GetAsync(ApiUri.MoneyRules, "application/json", VContext.AuthorizationHeader);
            var api_result = api_response.Json<ApiResult<List<MoneyRules>>>();
            if (!api_result.IsSuccess)
            {
                VToastBox.Show(api_result.msg, 60, 170, 2000);
                return;
            }

            var ls = api_result.As();

            for (int i = 0; i < ls.Count; i++)
            {
                // Requires radios named m1 through mN for N rules. This local shadows the rdoMoney
                // field, which is set only by RadioButton_Checked.
                var rdoMoney = this.FindName($"m{i+1}") as RadioButton;
                rdoMoney.Content = $"¥{ls[i].recharge}";
                rdoMoney.Tag = $"{ls[i].recharge}";
                // The rule id goes into the attached tag because Tag already holds the amount;
                // ZF_Checked reads it back.
                UI.SetTag(rdoMoney, ls[i].id);
            }
            // Raises RadioButton_Checked if m1 was not already checked, which fills txtAmount and,
            // through TextChanged, re-runs the checked payment method.
            m1.IsChecked = true;
        }
        #endregion

        /// <summary>
        /// 页面跳转
        /// </summary>
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as System.Windows.DependencyObject), UriKind.Relative));
        }

        #region 充值金额和支付方式选择事件
        /// <summary>
        /// 选择什么充金额
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Preset amounts are read-only; the box is cleared first so stale custom input never
            // stays.
            txtAmount.Text = "";
            txtAmount.IsReadOnly = true;
            var objRdo = sender as RadioButton;
            rdoMoney = objRdo;
            // Tag "0" marks the custom-amount option: the box becomes editable and starts at "0",
            // which TextChanged skips, so no order is created yet.
            if (objRdo.Tag.ToString() != "0")
            {
                txtAmount.Text = objRdo.Tag.ToString();
            }
            else
            {
                txtAmount.IsReadOnly = false;
                txtAmount.Text = "0";
            }
        }

        #region 键盘预览输入事件
        /// <summary>
        /// 输入框存在客户输入的情况
        /// </summary>
        private void txtAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows only digits, at most 4 characters and no leading zero. For example, "999"
            // accepts one more digit to become "9999", and further input is blocked.
            var re = new Regex("[^0-9]+"); //正则表达式：匹配非数字字符
            (sender as TextBox).BorderBrush = new SolidColorBrush(Color.FromArgb(255, 08, 134, 245));
            bool isHandle = false;
            if (re.IsMatch(e.Text))
            {
                isHandle = true; //如果不匹配则不允许输入
            }
            else if (txtAmount.Text.Length + 1 > 4)
            {
                isHandle = true; //超出4位数则不允许输入
            }
            else if(txtAmount.Text.Length == 0 && e.Text == "0")
            {
                isHandle = true;

            }
            else if (txtAmount.SelectionStart == 0 && e.Text == "0")
            {
                isHandle = true;  //第一位不都可输入0
            }
            else if (txtAmount.Text.Length == 1 && txtAmount.Text == "0")
            {
                // A lone "0" is the placeholder: it is cleared and the keystroke is not handled,
                // so typing "5" turns "0" into "5".
                txtAmount.Text = "";
            }
            e.Handled = isHandle;
        }
        #endregion

        /// <summary>
        /// Skips the placeholder "0"; any other change re-creates the order for the checked payment
        /// method.
        /// </summary>
        private void txtAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtAmount.Text.Length == 1 && txtAmount.Text == "0")
                return;
            NewQRCodeImg();
        }

        /// <summary>
        /// Enter re-creates the order for the current amount.
        /// </summary>
        private void txtAmount_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                NewQRCodeImg();
            }
        }

        /// <summary>
        /// WeChat takes priority; the early return stops Alipay from also being run. The null event
        /// args are not read by ZF_Checked.
        /// </summary>
        private void NewQRCodeImg()
        {
            if (wx != null)
            {
                if (wx.IsChecked.HasValue)
                {
                    if (wx.IsChecked.Value)
                    {
                        ZF_Checked(wx, null);
                        return;
                    }
                }
            }
            if (zfb != null)
            {
                if (zfb.IsChecked.HasValue)
                {
                    if (zfb.IsChecked.Value)
                    {
                        ZF_Checked(zfb, null);
                    }
                }

            }
        }

        #endregion

        #region 订单生成

        /// <summary>
        /// 选择支付方式展示二维码
        /// </summary>
        private async void ZF_Checked(object sender, RoutedEventArgs e)
        {
            // No order is created for empty text, "0", or before any amount radio has been chosen.
            if (string.IsNullOrWhiteSpace(txtAmount.Text) || txtAmount.Text == "0" || rdoMoney == null)
                return;

            var rdo = sender as RadioButton;
            // The payment radio's Tag holds a relative image URI for the payment icon.
            codeImg1.Source = new BitmapImage(new Uri(rdo.Tag.ToString(), UriKind.Relative));
            codeValue.Content = txtAmount.Text;

            if (wx != null) //微信 
            {
                if (wx.IsChecked.HasValue)
                {
                    if (wx.IsChecked.Value)
                    {
                        // WeChat shows the code grid but keeps the QR image hidden until the
                        // payment request returns it.
                        gGridCode.Visibility = Visibility.Visible;
                        codeImg2.Visibility = Visibility.Hidden;   //二维码暂时隐藏，待支付时显示
                    }
                }
            }
            if (zfb != null)//支付宝
            {
                if (zfb.IsChecked.HasValue)
                {
                    if (zfb.IsChecked.Value)
                    {
                        // Alipay hides the code grid because payment continues outside this
                        // window.
                        gGridCode.Visibility = Visibility.Hidden;
                    }
                }
            }

            var json_string = "";
            // The radio named "m0" orders by the typed amount; any other radio orders by the rule
            // id kept in its attached tag.
            if (rdoMoney.Name == "m0")
            {
                json_string = new MoneyOrderByAmount<int, string>(0, txtAmount.Text).Json<MoneyOrderByAmount<int, string>>(Newtonsoft.Json.Formatting.None);
            }
            else
            {
                json_string = new MoneyOrderByRule<int, int>(Convert.ToInt32(UI.GetTag(rdoMoney)), 0).Json<MoneyOrderByRule<int, int>>(Newtonsoft.Json.Formatting.None);
            }

            var api_response_1 = await Http.PostAsync(ApiUri.MoneyOrderCreate, json_string, "application/json", 10000, VContext.AuthorizationHeader);
            var api_result_1 = api_response_1.Json<ApiResult<MoneyOrder>>();
            if (!api_result_1.IsSuccess)
            {
                VToastBox.Show(this, $"订单{api_result_1.msg}", 60, 170, 2000); //订单
                return;
            }

            // Stops the previous order's poll before requesting payment, so an old order cannot
            // trigger navigation after a new one is created.
            if (timer != null)
            {
                CommonEx.StopX(timer);
            }

            if (rdo.Name == "wx")
            {
                // Doubled braces in the interpolated string produce the literal JSON body
                // {"myOrderNum":"..."}.
                var api_response_2 = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, $"{{\"myOrderNum\":\"{api_result_1.As().myOrderNum}\"}}", "application/json", 10000, VContext.AuthorizationHeader);
                if (!api_response_2.IsSuccess)
                {
                    VToastBox.Show(api_response_2.msg, 60, 170, 2000);
                    return;
                }

                codeImg2.Visibility = Visibility.Visible;   //拿到二维码 才显示出来

                // Each array element is one byte written in base 16, for example "ff" becomes 255.
                // Convert.ToByte throws on a non-hex element.
                var str = api_response_2.As();
                byte intbyte = 0;
                var tt = new MemoryStream();
                for (int i = 0; i < str.Length; i++)
                {
                    intbyte = Convert.ToByte(str[i], 16);
                    tt.WriteByte(intbyte);
                }
                // Rewinds the stream so the bitmap decodes from the first byte rather than from
                // the end.
                tt.Seek(0, SeekOrigin.Begin);
                var sss = new BitmapImage();
                // OnLoad makes the image read the whole stream at EndInit, so the image does not
                // depend on the stream afterwards.
                sss.CacheOption = BitmapCacheOption.OnLoad;
                sss.BeginInit();
                sss.StreamSource = tt;
                sss.EndInit();

                codeImg2.Source = sss;
                CheckPayResult(api_result_1.As().myOrderNum);
            }
            else if (rdo.Name == "zfb")
            {
                // Payment happens outside the app, so this page only learns the result through
                // polling.
                System.Diagnostics.Process.Start(ApiUri.MoneyAlipayPay + $"?myOrderNum={api_result_1.As().myOrderNum}");
                CheckPayResult(api_result_1.As().myOrderNum);
            }
        }
        #endregion

        #region 订单支付结果查询
        /// <summary>
        /// 订单支付支付结果查询
        /// </summary>
        private void CheckPayResult(string myOrderNum)
        {
            // Ensures at most one poll runs: the existing timer is stopped before a new one
            // starts.
            if (timer != null)
            {
                CommonEx.StopX(timer);
            }

            // The callback receives its own timer as t; each tick queries the order result once.
            timer = VTimer.Timer(2000, async t =>
            {
                try
                {
                    // After success or failure the captured order number is cleared, so any
                    // further tick returns at once.
                    if (myOrderNum == "")
                        return;

                    // Stores the ticking timer in the field so that Unloaded or the next order can
                    // stop it.
                    timer = t;
                    if (string.IsNullOrWhiteSpace(myOrderNum))
                        return;

                    var api_response = await Http.GetAsync(ApiUri.MoneyOrderResult + $"?myOrderNum={myOrderNum}", "application/json", VContext.AuthorizationHeader);
                    // An empty response is skipped and retried on the next tick.
                    if (string.IsNullOrWhiteSpace(api_response)) return;

                    var api_result = api_response.Json<ApiResult<PayResult>>();
                    if (!api_result.IsSuccess) return;

                    var ls = api_result.As();
                    //0-未支付，1-支付成功等待回调（用于订单支付成功，等待查询方可跳转页面）
                    if (ls.payResult == "0")
                        return;

                    // Clears the order number before stopping, so a tick already running cannot
                    // navigate a second time.
                    myOrderNum = "";
                    //停止检查
                    CommonEx.StopX(t);
                    // Passes the paid price and a payment label to the success page.
                    VWindow.MainWindow.xMainFrame.Navigate(new success(ls.price, ls.payType == "-1"|| ls.payType == "1" ? "支付宝支付" : "微信支付"));
                }
                catch (Common.LogoutException ex)
                {
                    // Every failure clears the order number and stops polling before rethrowing,
                    // so a failing request is not repeated on every tick.
                    myOrderNum = "";
                    CommonEx.StopX(t);
                    throw (ex);
                }
                catch (Exception ex)
                {
                    myOrderNum = "";
                    CommonEx.StopX(t);
                    throw (ex);
                }

            });
        }
        #endregion
    }
}
