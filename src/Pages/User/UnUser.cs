/*
 * Account cancellation prompt shown in a dialog window. When it loads, it reports a visit with the
 * current user name, the millisecond UTC timestamp and visit type _2. It then finds its host
 * window through UI.GetTag. Cancel closes that window, and OK closes it and opens the UnUserPhone
 * dialog.
 */
using System.Windows;
using System.Windows.Controls;
using pelriLin.Windows;
using pelriLin.Business;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// UnUser.xaml 的交互逻辑
    /// </summary>
    public partial class UnUser : Page
    {
        /// <summary>
        /// Set in the Loaded handler, so the buttons depend on the page having loaded.
        /// </summary>
        Window pwindow;

        public UnUser()
        {
            InitializeComponent();
            Loaded += UnUser_Loaded;
        }

        private void UnUser_Loaded(object sender, RoutedEventArgs e)
        {
            VContext.DataReporting.Report(new
            {
                userName = VContext.User.username,
                timestamp = CommonEx.MillisecondTimestampUTC1970,
                visitType = VDRVisitType._2
            }, null, true);
            pwindow = UI.GetTag(this) as Window;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pwindow.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            pwindow.Close();
            // The next step opens as a new dialog after this one closes.
            VDialogPage.ShowDialog(new UnUserPhone(), "注销账号", null, Visibility.Visible);
        }
    }
}
