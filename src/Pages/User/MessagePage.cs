/*
 * Page shown in a dialog window with the currently bound phone number or email and a button that
 * switches to the matching update dialog. Mode F, set by the second constructor, picks the labels
 * and which dialog follows: 0 means phone and 1 means email. The host window is looked up with
 * UI.GetTag only when the page loads.
 */
using System.Windows;
using System.Windows.Controls;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// MessagePage.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePage : Page
    {
        /// <summary>
        /// Stays null until Loaded runs, and both button handlers call Close on it.
        /// </summary>
        Window window;
        int F;

        public MessagePage()
        {
            InitializeComponent();
            Loaded += MessagePage_Loaded;
        }

        private void MessagePage_Loaded(object sender, RoutedEventArgs e)
        {
            window = UI.GetTag(this) as Window;
        }

        /// <summary>
        /// For an f other than 0 or 1, the title and label keep their XAML defaults, but the
        /// message and button text are still set.
        /// </summary>
        public MessagePage(string message,string btn,int f) : this()
        {
            if (f == 0)
            {
                xTitle.Text = "绑定手机号";
                txt1.Text = "当前绑定手机号码：";
            }
            else if (f == 1)
            {
                xTitle.Text = "绑定邮箱";
                txt1.Text = "当前绑定邮箱：";
            }
            txt2.Text = message;
            btnOk.Content = btn;
            F = f;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            window.Close();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            window.Close();
            // When F is neither 0 nor 1, the click only closes the window.
            if (F == 0)
            {
                VDialogPage.ShowDialog(new UpdatePhone2(), "绑定手机号", null, Visibility.Visible);
            }
            else if (F == 1)
            {
                VDialogPage.ShowDialog(new UpdateEmail(), "绑定邮箱", null, Visibility.Visible);
            }
        }
    }
}
