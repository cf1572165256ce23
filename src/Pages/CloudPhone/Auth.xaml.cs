/*
 * Runs a cloud-phone authorization page with four panels: g0 is shown when no phone can be
 * authorized, g1 is the form that grants an authorization, g2 redeems an authorization code, and
 * g3 lists past authorizations. The radio buttons switch panels, and each switch reloads the data
 * that panel shows from CloudPhoneBLL. LoadPhoneObjs fills phoneObjs, the list behind
 * cmbChoosePhone, and SetRadio_Checked reads it to choose between g0 and g1. Every input change
 * goes through CheckFormat, which enables btnOK only once the form is complete, and btnAuth_Click
 * sends the grant and then moves to the records panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// Auth.xaml 的交互逻辑
    /// </summary>
    public partial class Auth : Page
    {
        /// <summary>
        /// Starts empty, so SetRadio_Checked shows the empty panel g0 until LoadPhoneObjs has
        /// replaced this list with the filtered phones.
        /// </summary>
        List<CloudPhoneObj> phoneObjs = new List<CloudPhoneObj>();
        public Auth()
        {
            InitializeComponent();
            txtNameStr.TextChanged += txtNameStr_TextChanged;
        }
        /// <summary>
        /// Lets a host page react when Button_Click is pressed; the sender and args of that click
        /// are passed through unchanged.
        /// </summary>
        public delegate void ConnectHandler(object sender, RoutedEventArgs args);//声明委托
        public event ConnectHandler ToReportEvent;

        /// <summary>
        /// Shows the loading overlay during the fetch and hides it on both success and failure;
        /// CheckFormat runs after the try, so btnOK is reevaluated whichever branch ran.
        /// </summary>
        async void LoadPhoneObjs()
        {
            try
            {
                VLoding.Loading(true);
                var res = await CloudPhoneBLL.GetCloudPhoneObjs();
                phoneObjs = res;
                VLoding.Loading(false);
                if (phoneObjs.Count > 0)
                {
                    g0.Visibility = Visibility.Collapsed;
                    g1.Visibility = Visibility.Visible;
                    g2.Visibility = Visibility.Collapsed;
                    g3.Visibility = Visibility.Collapsed;

                    // Keeps only phones with at least 60*24 of validTime, authPhone 0,
                    // phoneAuthStatus "0" and screenShareStatus 1 or 2; this filter runs after the
                    // Count check above, which is why the count is tested again below.
                    phoneObjs = phoneObjs.Where(i => i.validTime >= 60 * 24 && i.authPhone.ToInt32() == 0 && i.phoneAuthStatus == "0" && (i.screenShareStatus == 1 || i.screenShareStatus == 2)).ToList();
                    // The label counts whole days rounded down and shows 1 when under a day; for
                    // example, a validTime of 4000 gives 4000 / 1440 = 2 and "(剩2天)", and an
                    // overdue phone gets "(已过期)" instead.
                    phoneObjs.ForEach(x => { x.diskName2 = x.overdue ? x.diskName + " (已过期)" : string.Format("{0} (剩{1}天)", x.diskName, x.validTime / (60 * 24) == 0 ? 1 : (x.validTime % (60 * 24)) > 0 ? (x.validTime / (60 * 24)) : (x.validTime / (60 * 24))); });
                    cmbChoosePhone.DisplayName = "diskName2";
                    cmbChoosePhone.DisplayValue = "id";
                    cmbChoosePhone.DataSource = phoneObjs;
                    cmbChoosePhone.SelectedIndex = 0;
                }
                // This is not an else: if the filter above removed every phone, this check
                // switches back from g1 to the empty panel g0.
                if (phoneObjs.Count <= 0)
                {
                    g0.Visibility = Visibility.Visible;
                    g1.Visibility = Visibility.Collapsed;
                    g2.Visibility = Visibility.Collapsed;
                    g3.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                VLoding.Loading(false);
                VToastBox.ShowWarning(ex.Message);
            }
            CheckFormat();
        }
        /// <summary>
        /// LoadPhoneObjs is async and is not awaited, so the phone list fills in after Loaded
        /// returns.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            SetRadio.IsChecked = true;
            LoadPhoneObjs();
            rdoGm.IsChecked = true;
            // Calling the handler directly hides the account row even when rdoGm was already
            // checked, because setting IsChecked to a value it already has raises no Checked
            // event.
            rdoGm_Checked(rdoGm, null);
        }
        private void xAutoReport_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the header shows 1 for the first row.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
        private void SetRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while InitializeComponent is still running and later-named elements
            // are still null, so the panel switch waits until these three exist.
            if (spGetAuto != null && spSetAuto != null && spAutoReport != null)
            {
                g0.Visibility = Visibility.Collapsed;
                g1.Visibility = Visibility.Visible;
                g2.Visibility = Visibility.Collapsed;
                g3.Visibility = Visibility.Collapsed;

                if (phoneObjs.Count <= 0)
                {
                    g1.Visibility = Visibility.Collapsed;
                    g0.Visibility = Visibility.Visible;
                }
            }
        }
        private void GetRadio_Checked(object sender, RoutedEventArgs e)
        {
            g0.Visibility = Visibility.Collapsed;
            g1.Visibility = Visibility.Collapsed;
            g2.Visibility = Visibility.Visible;
            g3.Visibility = Visibility.Collapsed;
            
            ReflushphoneAuthList();
        }
        private void ReportRadio_Checked(object sender, RoutedEventArgs e)
        {
            g0.Visibility = Visibility.Collapsed;
            g1.Visibility = Visibility.Collapsed;
            g2.Visibility = Visibility.Collapsed;
            g3.Visibility = Visibility.Visible;
            ReflushAuthRecordList();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ToReportEvent != null)
            {
                ToReportEvent(sender, e);
            }
        }
        /// <summary>
        /// The record comes from the DataContext of the clicked row button. The list is reloaded
        /// whether or not the user confirmed, and whether or not the revoke succeeded.
        /// </summary>
        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var record = (sender as Button).DataContext as AuthRecord;
            if (VDialogBox.Show(new Run[] { new Run { Text = "确定取消 " }, new Run { Text = record.phoneName, Foreground = CommonEx.Brush("#3666F2") }, new Run { Text = " 云手机的授权？?" } }, "系统消息", MessageBoxButton.OKCancel, null))
            {
                HttpBaseResponse Msg = new HttpBaseResponse();
                var flag = await CloudPhoneBLL.RevokeAuth(record.id, Msg);
                if (!flag)
                {
                    // RevokeAuth writes its error text into Msg, and that text is what the toast
                    // shows.
                    VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                }
            }
            ReflushAuthRecordList();
        }
        /// <summary>
        /// rdoGm mode hides the account input, so CheckFormat then stops requiring txtAccount.
        /// </summary>
        private void rdoGm_Checked(object sender, RoutedEventArgs e)
        {
            if (line != null)
            {
                line.Visibility = Visibility.Collapsed;
            }
            if (spAuthAccount != null)
            {
                spAuthAccount.Visibility = Visibility.Collapsed;
            }
            CheckFormat();
        }
        private void rdoXf_Checked(object sender, RoutedEventArgs e)
        {
            if (line != null)
            {
                line.Visibility = Visibility.Visible;
            }
            if (spAuthAccount != null)
            {
                spAuthAccount.Visibility = Visibility.Visible;
            }
            CheckFormat();
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckFormat();
        }
        /// <summary>
        /// Setting Text inside this handler raises TextChanged again, so each correction is checked
        /// once more against the shortened text. Select then puts the caret back at the end.
        /// </summary>
        private void txtNameStr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that CommonEx.IsNumberF0 rejects loses its last character, on the assumption
            // that this character was the one just typed; a single character is cleared.
            if (!CommonEx.IsNumberF0(txtNameStr.Text))
            {
                if (txtNameStr.Text.Length == 0)
                {
                    e.Handled = true;
                }
                else if (txtNameStr.Text.Length == 1)
                {
                    txtNameStr.Text = "";
                    e.Handled = true;
                    txtNameStr.Select(txtNameStr.Text.Length, 0);
                }
                else if (txtNameStr.Text.Length > 1)
                {
                    txtNameStr.Text = txtNameStr.Text.Substring(0, txtNameStr.Text.Length - 1);
                    e.Handled = true;
                    txtNameStr.Select(txtNameStr.Text.Length, 0);
                }
            }
            else
            {
                if (cmbChoosePhone.SelectedItem is CloudPhoneObj obj)
                {
                    // The day count may not exceed the selected phone's whole days. For a phone
                    // with validTime 10080 (7 days), typing "8" clears the box and warns, and "12"
                    // is cut back to "1".
                    if (int.Parse(txtNameStr.Text) > obj.validTime / (60 * 24))
                    {
                        if (txtNameStr.Text.Length == 1)
                        {
                            txtNameStr.Text = "";
                            e.Handled = true;
                            txtNameStr.Select(txtNameStr.Text.Length, 0);
                            VToastBox.ShowWarning("授权天数不可超过云手机的有效期");
                        }
                        else if (txtNameStr.Text.Length > 1)
                        {
                            txtNameStr.Text = txtNameStr.Text.Substring(0, txtNameStr.Text.Length - 1);
                            e.Handled = true;
                            txtNameStr.Select(txtNameStr.Text.Length, 0);
                        }
                    }
                    else
                    {
                        CheckFormat();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the combo's text as two runs, the grey phone name followed by a smaller blue
        /// remaining-time label that uses the same day rule as LoadPhoneObjs.
        /// </summary>
        private void cmbChoosePhone_Selected(object sender, Controls.VComboBoxSelectedArgs e)
        {
            CheckFormat();
            var vcb = sender as Controls.VComboBox;
            var obj = e.Value as CloudPhoneObj;
            var strVT = obj.overdue ? " (已过期)" : string.Format("{0} (剩{1}天)", "", obj.validTime / (60 * 24) == 0 ? 1 : (obj.validTime % (60 * 24)) > 0 ? (obj.validTime / (60 * 24)) : (obj.validTime / (60 * 24)));
            vcb.Inlines.Clear();
            var str = obj.diskName;
            vcb.Inlines.Add(new Run(str) { Foreground = CommonEx.Brush("#333333") });
            vcb.Inlines.Add(new Run(strVT) { Foreground = CommonEx.Brush("#3666F2"), FontSize = 12 });
        }
        /// <summary>
        /// Returns early before the page is loaded, when the controls are not yet ready. Any
        /// exception is swallowed, which leaves btnOK as it was.
        /// </summary>
        private void CheckFormat()
        {
            if (!IsLoaded)
            {
                return;
            }
            try
            {
                bool flag = false;
                if (cmbChoosePhone.SelectedItem is CloudPhoneObj sn)
                {
                    if (rdoGm.IsChecked == true)
                    {
                        flag = sn != null && sn.id > 0 && txtNameStr.Text.Trim().Length > 0;
                    }
                    else
                    {
                        // In account mode the account text must also be non-blank.
                        flag = sn != null && sn.id > 0 && txtNameStr.Text.Trim().Length > 0 && txtAccount.Text.Trim().Length > 0;
                    }
                }
                if (flag)
                {
                    // The control checkbox must also be ticked; if IsChecked is null, the cast
                    // throws and the catch leaves the button unchanged.
                    flag = (bool)cxbControl.IsChecked;
                }
                btnOK.IsEnabled = flag;
            }
            catch (Exception)
            {
            }
        }
        private void txtCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space does not raise PreviewTextInput in WPF, so it is blocked here at key level
            // instead.
            if (e.Key == Key.Space)
                e.Handled = true;
        }
        private void txtCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
        private async void btnAuth_Click(object sender, RoutedEventArgs e)
        {
            string sn = "";
            long? phoneid = null;
            HttpBaseResponse Msg = new HttpBaseResponse();
            string account = "";
            // days has already been limited by txtNameStr_TextChanged to the selected phone's
            // whole remaining days.
            int days = txtNameStr.Text.Trim().ToInt32();
            // The account is sent only in rdoXf mode; otherwise an empty string goes to SetAuth.
            if (rdoXf.IsChecked == true)
            {
                account = txtAccount.Text.Trim();
            }
            int isControl = cxbControl.IsChecked == true ? 1 : 0;
            if (cmbChoosePhone.SelectedItem is CloudPhoneObj sne)
            {
                sn = sne.sn;
                phoneid = sne.id;
            }
            VLoding.Loading(true);
            SetAuthPhoneMsg flag = await CloudPhoneBLL.SetAuth(account, sn, days, isControl, Msg, phoneid);
            VLoding.Loading(false);
            // A null result means the call failed and Msg holds the error text; a result whose id
            // is not above 0 leaves the page unchanged.
            if (flag == null)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
            }
            else
            {
                if (flag.id > 0)
                {
                    if (flag.showMsg)
                    {
                        ReportRadio.IsChecked = true;
                        // The direct call reloads the records even when ReportRadio was already
                        // checked and raised no Checked event.
                        ReportRadio_Checked(ReportRadio, e);
                    }
                    else
                    {
                        ReportRadio.IsChecked = true;
                        ReportRadio_Checked(ReportRadio, e);
                    }
                }
            }
        }
        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            btnGetAuth.IsEnabled = txtGetAuth.Text.Trim().Length > 0;
        }
        /// <summary>
        /// Redeems the code typed in txtGetAuth; the list is refreshed only when the success dialog
        /// returns true.
        /// </summary>
        private async void btnGetAuthPhone_Click(object sender, RoutedEventArgs e)
        {
            var sn = txtGetAuth.Text.Trim();
            HttpBaseResponse Msg = new HttpBaseResponse();
            var flag = await CloudPhoneBLL.GetAuthPhone(sn, Msg);
            if (flag == null)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
            }
            else
            {
                if (VDialogBox.Show((Window)VWindow.MainWindow, "成功通过授权码获得一台云手机，可在云手机列表中查看。", "", MessageBoxButton.OK, new[] { "好的" }) == true)
                {
                    ReflushphoneAuthList();
                }
            }
        }
        /// <summary>
        /// The list fetched from GetAuthList replaces the initial empty one; when it is empty,
        /// spPhonelist is shown as the empty-state placeholder.
        /// </summary>
        private async void ReflushphoneAuthList()
        {
            List<AuthRecord> obj = new List<AuthRecord>();

            HttpBaseResponse customParams = new HttpBaseResponse();
            obj = await CloudPhoneBLL.GetAuthList(customParams);
            if (obj.Count <= 0)
            {
                spPhonelist.Visibility = Visibility.Visible;
            }
            else
            {
                spPhonelist.Visibility = Visibility.Collapsed;
                foreach (var item in obj)
                {
                    // The server's phoneType is overwritten in place with a display label: "VIP"
                    // becomes 星动 and any other value becomes 星曜.
                    if (item.phoneType == "VIP")
                    {
                        item.phoneType = "星动";
                    }
                    else
                    {
                        item.phoneType = "星曜";
                    }
                }
            }
            // Items are ordered newest first by ctime.
            xDataRecord.ItemsSource = obj.OrderByDescending(i => i.ctime).ToList();
        }
        /// <summary>
        /// Same flow as ReflushphoneAuthList but wrapped in the loading overlay. The grid stays
        /// visible even when empty, and spEmpty is laid over it instead.
        /// </summary>
        private async void ReflushAuthRecordList()
        {
            List<AuthRecord> obj = new List<AuthRecord>();

            HttpBaseResponse customParams = new HttpBaseResponse();
            VLoding.Loading(true);
            obj = await CloudPhoneBLL.GetAuthRecords(customParams);
            if (obj.Count <= 0)
            {
                xAutoReport.Visibility = Visibility.Visible;
                spEmpty.Visibility = Visibility.Visible;
            }
            else
            {
                xAutoReport.Visibility = Visibility.Visible;
                spEmpty.Visibility = Visibility.Collapsed;
                foreach (var item in obj)
                {
                    if (item.phoneType == "VIP")
                    {
                        item.phoneType = "星动";
                    }
                    else
                    {
                        item.phoneType = "星曜";
                    }
                }
            }
            xAutoReport.ItemsSource = obj.OrderByDescending(i => i.ctime).ToList();
            VLoding.Loading(false);
        }

        private void cxbControl_Checked(object sender, RoutedEventArgs e)
        {
            CheckFormat();
        }

        private void cxbControl_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckFormat();
        }

        private void XDataRecord_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void txtAccount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any character other than 0 to 9 sets Handled and is rejected, so the account can
            // only be typed as digits.
            var reg = new Regex("[^0-9]+");
            e.Handled = reg.IsMatch(e.Text);
        }

        private void txtGetAuth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only ASCII letters and digits can be typed into the code box.
            var reg = new Regex("[^0-9A-Za-z]+");
            e.Handled = reg.IsMatch(e.Text);
        }

        private void btnbuyPhone_Click(object sender, RoutedEventArgs e)
        {
            // Switches the main window to the buy-and-renew menu entry, passing 2 and an empty
            // string.
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2, "");
        }
    }

    /// <summary>
    /// Plain holder of five auto-implemented string properties with no behavior of its own.
    /// </summary>
    public class TestClass
    {
        public string a { get; set; }
        public string b { get; set; }
        public string c { get; set; }
        public string d { get; set; }
        public string e { get; set; }
    }
}
