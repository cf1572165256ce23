using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Windows {
    /// <summary>
    /// VDialogBox2.xaml 的交互逻辑
    /// </summary>
    public partial class VDialogBox2 : Window {
        private VDialogBox2() {
            InitializeComponent();
        }


        private bool VDialogResult { get; set; }
        private MessageBoxButton VMessageBoxButton { get; set; }

        public static bool Show(Window owner, string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel) {
            var dvb = new VDialogBox2();
            dvb.lblContent.Text = msg;
            dvb.lblTitle.Content = title;
            dvb.Owner = owner;
            dvb.VMessageBoxButton = button;

            switch (button) {
                case MessageBoxButton.OK:
                    dvb.btnCancel.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNo:
                    dvb.btnCancel.Content = "否";
                    dvb.btnOK.Content = "是";
                    break;
            }

            dvb.ShowDialog();
            return dvb.VDialogResult;
        }

        public static bool Show(Page owner, string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel) {
            return Show(Window.GetWindow(owner), msg, title, button);
        }

        public static bool Show(UserControl owner, string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel) {
            return Show(Window.GetWindow(owner), msg, title, button);
        }

        public static bool Show(string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel) {
            return Show(Application.Current.MainWindow, msg, title, button);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.VDialogResult = false;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            this.VDialogResult = true;
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }
    }
}
