/*
 * Message box that can be created only through the static Show overloads, which fill lblContent
 * with plain text or Run inlines and then call ShowBox. ShowBox sets the owner and title and
 * adapts the buttons to the MessageBoxButton value and any override texts. It then shows the
 * window modally and returns true only when the OK button closed it. The Page and UserControl
 * overloads first resolve their containing window, and the overloads without an owner use
 * Application.Current.MainWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace pelriLin.Windows {
    /// <summary>
    /// VDialogBox2.xaml 的交互逻辑（对话框 VDialogBox）
    /// </summary>
    public partial class VDialogBox : Window {
        /// <summary>
        /// Private so that instances come only from the Show overloads.
        /// </summary>
        private VDialogBox() {
            InitializeComponent();
        }


        /// <summary>
        /// Starts false, so closing the dialog any way other than btnOK returns false.
        /// </summary>
        private bool VDialogResult { get; set; }
        private MessageBoxButton VMessageBoxButton { get; set; }

        public static bool Show(Window owner, string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel, params string[] buttonTexts) {
            var dvb = new VDialogBox();
            dvb.lblContent.Text = msg;
            return dvb.ShowBox(owner, title, button, buttonTexts);
        }

        public static bool Show(Run[] content, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel, params string[] buttonTexts) {
            var dvb = new VDialogBox();
            dvb.lblContent.Inlines.AddRange(content);
            return dvb.ShowBox(Application.Current.MainWindow, title, button, buttonTexts);
        }

        /// <summary>
        /// buttonTexts 依次替换确定、取消按钮的文字
        /// </summary>
        private bool ShowBox(Window owner, string title, MessageBoxButton button, string[] buttonTexts) {
            var dvb = this;
            dvb.lblTitle.Content = title;
            try {
                dvb.Owner = owner;
            }
            catch (InvalidOperationException) {
                // 尚未显示过的窗口不能作为所有者
            }
            // Only OK and YesNo change the buttons; any other value keeps the layout from the
            // XAML.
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

            // Overrides are applied last, so they win over the YesNo labels; Show("msg", "title",
            // "保存", "放弃") labels OK with "保存" and cancel with "放弃".
            if (buttonTexts != null && buttonTexts.Length > 0)
                dvb.btnOK.Content = buttonTexts[0];
            if (buttonTexts != null && buttonTexts.Length > 1)
                dvb.btnCancel.Content = buttonTexts[1];

            // Blocks until one of the click handlers closes the window.
            dvb.ShowDialog();
            return dvb.VDialogResult;
        }

        public static bool Show(Page owner, string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel, params string[] buttonTexts) {
            // Window.GetWindow returns null for a page that is not hosted in a window, which
            // leaves the dialog without an owner.
            return Show(Window.GetWindow(owner), msg, title, button, buttonTexts);
        }

        public static bool Show(UserControl owner, string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel, params string[] buttonTexts) {
            return Show(Window.GetWindow(owner), msg, title, button, buttonTexts);
        }

        public static bool Show(string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel, params string[] buttonTexts) {
            return Show(Application.Current.MainWindow, msg, title, button, buttonTexts);
        }

        public static bool Show(string msg, string title, params string[] buttonTexts) {
            return Show(Application.Current.MainWindow, msg, title, MessageBoxButton.OKCancel, buttonTexts);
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
