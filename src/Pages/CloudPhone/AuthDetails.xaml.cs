/*
 * Shows one cloud phone authorization record and lets the user copy its code or account, or revoke
 * it. When the page loads, ShowAuthInfo fetches the record by AuthDetailID and fills the labels.
 * AuthType, which the caller sets before navigation, decides whether the code or the sub-account
 * is shown. The fetched phone name is kept in PhoneName and reused by the revoke dialog, so that
 * dialog can only name the phone after loading has finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Windows;
using pelriLin.tools;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// AuthDetails.xaml 的交互逻辑
    /// </summary>
    public partial class AuthDetails : Page
    {
        /// <summary>
        /// This must be set before the page loads, because ShowAuthInfo and the revoke call both
        /// send it to CloudPhoneBLL.
        /// </summary>
        public long AuthDetailID { get; set; }//授权详情 ID
        public int AuthType { get; set; }//授权类型 0=授权码/1=账号授权
        public string PhoneName { get; set; }//名称

        public event ConnectHandler ToSuccessEvent;
        public delegate void ConnectHandler(object sender, RoutedEventArgs args);
        public AuthDetails()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 信息展示
        /// </summary>
        private async void ShowAuthInfo()
        {
            HttpBaseResponse Msg = new HttpBaseResponse();
            // On failure data is null and Msg carries the server message that the warning toast
            // below shows.
            AuthRecord data = await CloudPhoneBLL.GetAuthRecordDetails(AuthDetailID, Msg);
            if (data != null)
            {
                PhoneName = data.phoneName;
                if (AuthType == 0)
                {
                    lbAuthType.Content = "授权码:";
                    lbAuthNum.Content = data.authCode;
                    spCodeStatus.Visibility = Visibility.Visible;
                }
                else
                {
                    lbAuthType.Content = "授权账号:";
                    lbAuthNum.Content = data.subUser;
                    spCodeStatus.Visibility = Visibility.Collapsed;
                }
                lbAuthority.Content = data.authority == 0 ? "不可控制" : "可控制";
                lbAuthStatus.Content = data.authStatus == 0 ? "未使用" : "使用中";
                lbExceptTime.Content = data.exceptTime;
                lbPhoneName.Content = data.phoneName;
                // validTime is read as minutes. Under 60 it shows minutes, and 60 through 1440
                // shows hours and minutes, so 90 gives 1小时30分钟 and 1440 gives 24小时0分钟. Above 1440
                // it rounds up to whole days, so 1441 gives 2天 and 2880 gives 2天. Zero or a
                // negative value shows the expired text.
                int day = data.validTime;
                string days = "";
                string day2 = "";
                if (day <= 0)
                {
                    days = "已过期";
                    lbAuthDays.Content = days;
                }
                else if (day >= 60 && day <= 60 * 24)
                {
                    days = (day / 60).ToString() + "小时" + (day % 60).ToString() + "分钟";
                    lbAuthDays.Content = days;
                }
                else if (day < 60)
                {
                    lbAuthDays.Content = day.ToString() + "分";
                    lbAuthDays.Content = lbAuthDays.Content;
                }
                else
                {
                    day2 = (day % 1440 == 0 ? day / (60 * 24) : day / (60 * 24) + 1).ToString() + "天";
                    lbAuthDays.Content = day2;
                }
            }
            else
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
            }
        }
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copies whatever the label shows, which is the code or the sub-account depending on
            // AuthType; the image handler below does the same.
            Clipboard.SetDataObject(lbAuthNum.Content.ToString());
            VToastBox.Show(this, "已复制到剪贴板", 60, 170, 2000, VToastState.Success);
        }

        /// <summary>
        /// 取消授权
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The middle Run highlights the phone name in blue. Cancelling the dialog leaves the
            // authorization untouched.
            if (!VDialogBox.Show(new Run[] { new Run { Text = "确定取消 " }, new Run { Text = PhoneName, Foreground = CommonEx.Brush("#3666F2") }, new Run { Text = " 云手机的授权？?" } }, "系统消息", MessageBoxButton.OKCancel))
                return;
            HttpBaseResponse Msg = new HttpBaseResponse();
            if (!await CloudPhoneBLL.RevokeAuth(AuthDetailID, Msg))
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
            }
            else
            {
                VToastBox.Show(this, "取消授权成功", 60, 170, 2000, VToastState.Success);
                // After a successful revoke, the app-level navigator returns to the previous page
                // and leaves this one.
                UINav.GoBack(null);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ShowAuthInfo();
        }

        /// <summary>
        /// 授权码复制到剪贴板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgCopy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetDataObject(lbAuthNum.Content.ToString());
            VToastBox.Show(this, "已复制到剪贴板", 60, 170, 2000, VToastState.Success);
        }


    }
}
