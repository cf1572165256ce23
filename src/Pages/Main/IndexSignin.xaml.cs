/*
 * Daily check-in page. On load it asks whether today is already signed in, sets the button, then
 * draws the current round's calendar. A click signs in, shows a popup with the streak and coins
 * earned, and redraws the calendar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.Main
{
    /// <summary>
    /// IndexSignin.xaml 的交互逻辑（每日签到领星币）
    /// </summary>
    public partial class IndexSignin : Page
    {
        public IndexSignin()
        {
            InitializeComponent();
            Loaded += IndexSignin_Loaded;
        }

        private async void IndexSignin_Loaded(object sender, RoutedEventArgs e)
        {
            // LogoutException is rethrown so it reaches the outer handler; any other error is
            // logged and the page stays as far as it got.
            try
            {
                //今日是否已签到
                var status = (await Http.GetAsync(ApiUri.SigninStatus, "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
                bool signed = status.IsSuccess && status.As<string>("data.status") == "1";
                // The button stays disabled when the status request fails as well as when today is
                // already signed in.
                btnSignin.IsEnabled = status.IsSuccess && !signed;
                btnSignin.Content = signed ? "今日已签到" : "签到";
                await LoadDays();
            }
            catch (LogoutException) { throw; }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        /// <summary>
        /// 显示本轮签到日历
        /// </summary>
        private async System.Threading.Tasks.Task LoadDays()
        {
            var res = (await Http.GetAsync(ApiUri.SigninQuery, "application/json", VContext.AuthorizationHeader)).Json<ApiResult>();
            if (!res.IsSuccess)
                return;
            xCount.Content = string.Format("已连续签到{0}天", res.As<int>("data.continuousDay"));
            xDays.Children.Clear();
            // The day list is accepted either under data.list or as data itself; any other shape
            // leaves the calendar empty.
            var days = res.data is JObject ? res.data["list"] as JArray : res.data as JArray;
            if (days == null)
                return;
            for (int i = 0; i < days.Count; i++)
            {
                var day = days[i];
                // Status "1" marks a signed day. Labels come from position, so the first array
                // entry is shown as day 1.
                bool signed = day["status"]?.ToString() == "1";
                xDays.Children.Add(new SigninDay
                {
                    Day = string.Format("第{0}天", i + 1),
                    Count = "+" + day["starCoin"],
                    Stauts = signed ? SigninDayStauts.XDaySiginet : SigninDayStauts.RDaySiginet,
                    DayForeground = CommonEx.Brush(signed ? "#3666F2" : "#BBBBBB"),
                    Margin = new Thickness(0, 0, 10, 10),
                    Width = 60,
                });
            }
        }

        private async void btnSignin_Click(object sender, RoutedEventArgs e)
        {
            // Disabled before the request so a second click cannot post twice; it is re-enabled
            // only when the request fails.
            btnSignin.IsEnabled = false;
            var res = (await Http.PostAsync(ApiUri.SigninClick, null, "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
            if (!res.IsSuccess)
            {
                btnSignin.IsEnabled = true;
                VToastBox.Show(this, res.msg, 60, 170, 2000, VToastState.Error);
                return;
            }
            btnSignin.Content = "今日已签到";
            new SigninPopup(VWindow.MainWindow, res.As<int>("data.continuousDay"), res.As<int>("data.starCoin")).ShowDialog();
            await LoadDays();
        }
    }
}
