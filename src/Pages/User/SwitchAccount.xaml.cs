/*
 * Lists the locally stored accounts, marks the signed-in one, and lets the user pick another
 * account to switch to or sign out. On load each row gets a masked number and a visibility flag;
 * clicking a row moves the check image through SelecedChange, which keeps it in cur for the OK
 * handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Models;
using System.Windows.Automation.Provider;
using System.Text.RegularExpressions;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// SwitchAccount.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchAccount : Window
    {
        ObservableCollection<UserModel> users = new ObservableCollection<UserModel>();
        public PersonalInfoModel Personal;
        public SwitchAccount()
        {
            InitializeComponent();
            this.Loaded += SwitchAccount_Loaded;
        }

        private void SwitchAccount_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var i in NativeConfig.Enumerables())
            {
                // username3 is only a display copy, so masking it leaves username2 intact for the
                // comparison with the signed-in user.
                i.username3 = i.username2;
                if (i.username2 == VContext.User.username2)
                {
                    //切换选择
                    i.tag = Visibility.Visible;
                }
                else
                {
                    i.tag = Visibility.Hidden;
                }
                // Masks the middle four digits of the first eleven-digit run, e.g. 12345678901
                // becomes 123****8901; text without such a run is left as it is.
                i.username3 = Regex.Replace(i.username3, "(\\d{3})\\d{4}(\\d{4})", "$1****$2");
                users.Add(i);
            }
            xList.ItemsSource = users;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a pick since opening, OK only closes the window; otherwise the window closes
            // first and the picked image's Tag, as text, goes to SwitchLogout.
            if (this.cur != null)
            {
                this.Close();
                VWindow.MainWindow.SwitchLogout(cur.Tag.ToString());
                return;
            }
            this.Close();
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            //执行切换账号退出
            VWindow.MainWindow.ForceLogout();
        }
        Image cur;
        private void SelecedChange(object sender, MouseButtonEventArgs e)
        {
            // On the first pick cur is still null, so the initial mark lives only in the model's
            // tag and is cleared there; after that the previously picked image is hidden directly.
            if(cur != null)
            {
                cur.Visibility = Visibility.Hidden;
            }
            else
            {
                var curUser = users.FirstOrDefault(x => ((Visibility)x.tag) == Visibility.Visible);
                if(curUser != null) curUser.tag = Visibility.Hidden;
            }
            // Each row Grid carries its check Image in Tag; that image is shown and kept as the
            // selection.
            var ls = ((sender as Grid).Tag as Image);
            ls.Visibility = Visibility.Visible;
            this.cur = ls;
        }

        private void btnCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Button).Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void btnCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Button).Cursor = System.Windows.Input.Cursors.Arrow;

        }
    }
}
