/*
 * A notice that a phone is being reset to factory settings; it returns no result. Either the
 * button or the close image just closes it, so it can be opened with Show or with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// winReSetShowMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winReSetShowMsg : Window
    {
        public string PhoneName { get; set; }
        public winReSetShowMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The phone name goes into both named Runs. For a phone called A the text reads "A
            // 正在恢复出厂设置，A 期间不可进行操作。".
            trPhoneName.Text = trPhoneNameX.Text = PhoneName;
        }
        private void Close_Click(object sender, MouseButtonEventArgs e)
        {

            this.Close();
        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp

            DragMove();
        }
        private void btn_Close(object sender, RoutedEventArgs e)
        {

            this.Close();
        }
    }
}
