/*
 * Shows the details of one access grant, looked up by AuthRecordID. AuthType decides the layout: 0
 * means a grant by code, any other value means a grant to an account. On Loaded, the labels and
 * the copy button are first switched to match the type, then the record is fetched without
 * waiting, and the fields are filled in when the reply arrives. If no record comes back, the
 * server's message is shown as a toast instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vClientManage.Common;
using pelriLin.tools;

namespace pelriLin.Windows
{
    /// <summary>
    /// winSetAuth.xaml 的交互逻辑
    /// </summary>
    public partial class winSetAuth : Window
    {
        public long AuthRecordID { get; set; }
        public int AuthType { get; set; }
        public winSetAuth()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Of the two caption labels, the one for the other grant type gets a width of 0 and the
        /// other is set to NaN, so exactly one caption takes up room in the row.
        /// </summary>
        private void ShowByAuthType()
        {
            if (AuthType == 0)
            {
                //授权手机
                lbAuthCodeStr.Width = double.NaN;
                // A Width of NaN means auto-size in WPF, so the code caption fits its text while
                // the account caption collapses to nothing.
                lbAuthUserStr.Width = 0;
                btnCopy.Visibility = Visibility.Visible;
            }
            else
            {
                //授权账户
                lbAuthCodeStr.Width = 0;
                lbAuthUserStr.Width = double.NaN;
                // Hidden keeps the button's space in the row, unlike Collapsed; only a code can be
                // copied.
                btnCopy.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// The method is async void and is started without being awaited, so Loaded returns before
        /// the labels are filled.
        /// </summary>
        private async void ShowAuthInfo()
        {
            HttpBaseResponse Msg = new HttpBaseResponse();
            // Msg is passed in so that the call can report its error text, which the else branch
            // shows when null comes back.
            AuthRecord authRecord = await CloudPhoneBLL.GetAuthRecordDetails(AuthRecordID, Msg);
            if (authRecord != null)
            {
                if (AuthType == 0)
                {
                    lbAuthType.Content = "授权码";
                    lbAuthCode.Content = authRecord.authCode;
                }
                else
                {
                    lbAuthType.Content = "账号授权";
                    lbAuthCode.Content = authRecord.subUser;
                }
                // Any value other than 0 counts as "可控制" (can control), and the same rule applies
                // to the status value on the next line.
                lbAuthority.Content = authRecord.authority == 0 ? "不可控制" : "可控制";
                lbAuthStatus.Content = authRecord.authStatus == 0 ? "未使用" : "使用中";
                lbExceptTime.Content = authRecord.exceptTime;
            }
            else
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowByAuthType();
            // The layout is set first, synchronously, so the right caption is already in place
            // before the slower detail request fills the values.
            ShowAuthInfo();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // The copy button is visible only for grants by code, so what is copied is the
            // authCode shown in lbAuthCode.
            Clipboard.SetDataObject(lbAuthCode.Content.ToString());
            VToastBox.Show(this, "已复制到剪贴板", 60, 170, 2000, VToastState.Success);
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            DragMove();
        }

        private void OkBtn_Clic(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
