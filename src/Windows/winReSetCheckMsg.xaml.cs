/*
 * A notice that the named cloud phone is being reset to factory settings and cannot be used
 * meanwhile. PhoneName must be set before Loaded builds the text, and OK simply closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace pelriLin.Windows
{
    /// <summary>
    /// winResetCheckMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winReSetCheckMsg : Window
    {
        public string PhoneName { get; set; }
        public winReSetCheckMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TbMsg.Text = PhoneName + " 云手机正在恢复出厂设置，期间不可进行操作。";
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
