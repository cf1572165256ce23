/*
 * Runs a star-coin exchange as soon as the page loads, then replaces itself in the main frame with
 * a success or error page. If the code is not blank, it sends a GET to the activation endpoint.
 * Otherwise it posts the serialized purchase info to the spend endpoint. The constructors that
 * take purchase info chain with an empty code, so the constructor used decides which path runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Pages.CloudPhone;
using pelriLin.Pages.Wallet;

namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// wait.xaml 的交互逻辑
    /// </summary>
    public partial class wait : Page
    {
        public BuyJosnInfo info;
        public string num;
        BuyMPDetails Deta_;
        public string acode = "";
        public wait(string code)
        {
            InitializeComponent();
            this.acode = code;
            // The request runs from Loaded, so it starts only once the page is shown in the frame.
            Loaded += wait_Loaded;
        }

        public wait(BuyJosnInfo _info, string _num) : this("")
        {
            this.info = _info;
            this.num = _num;
        }
        public wait(BuyJosnInfo _info, string _num, BuyMPDetails Detal) : this("")
        {
            this.info = _info;
            this.num = _num;
            this.Deta_ = Detal;
        }
        async void wait_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(acode))
                {
                    var dataStr = (await Http.GetAsync(ApiUri.StarcoinActivation + "?code=" + acode, "application/json", VContext.AuthorizationHeader));
                    System.Threading.Thread.Sleep(2);
                    var jRes = JsonExtends.Json<ApiResult>(dataStr);
                    int count;
                    // The result payload is read as a count for the success page; if it is not an
                    // integer, TryParse leaves count at 0.
                    int.TryParse(jRes.As(), out count);
                    if (!jRes.IsSuccess)
                    {
                        VWindow.MainWindow.xMainFrame.Navigate(new error());
                    }
                    else
                    {
                        VWindow.MainWindow.xMainFrame.Navigate(new success(count));
                    }

                }
                else
                {
                    UI.SetUrl(url1, "Pages/StarCoins/buy.xaml");
                    UI.SetUrl(lbl, "Pages/StarCoins/buy.xaml");
                    lbl.Content = "兑换云手机";
                    dhz.Content = "正在兑换中…";
                    string text;
                    // Posts info as unindented JSON with a 10000 timeout argument and the
                    // authorization header; num is not sent and is only passed on to the success
                    // page.
                    text = (await Http.PostAsync(ApiUri.StarcoinSpend +"", JsonExtends.Json(info, Newtonsoft.Json.Formatting.None), "application/json", 10000, VContext.AuthorizationHeader));
                    System.Threading.Thread.Sleep(2);
                    var jRes = JsonExtends.Json<ApiResult>(text);
                    if (!jRes.IsSuccess)
                    {
                        VWindow.MainWindow.xMainFrame.Navigate(new error(""));
                    }
                    else
                    {
                        VWindow.MainWindow.xMainFrame.Navigate(new success(this.num));
                    }
                }

            }
            catch (Exception ex)
            {
                // The error page follows the path taken: the parameterless one after activation,
                // or the one-string overload, which links back to the buy page, after spending;
                // the exception is then thrown again from the handler.
                if (string.IsNullOrWhiteSpace(acode))
                {
                    VWindow.MainWindow.xMainFrame.Navigate(new error(""));
                }
                else
                {
                    VWindow.MainWindow.xMainFrame.Navigate(new error());
                }
                throw ex;
            }
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
    /// <summary>
    /// Request body for the spend call; Newtonsoft.Json uses these property names as the JSON keys.
    /// </summary>
    public class BuyJosnInfo
    {
        public string id { get; set; }
        public string buyType { get; set; }
        public string mealType { get; set; }
        public string phoneType { get; set; }
        public string sn { get; set; }
    }
}
