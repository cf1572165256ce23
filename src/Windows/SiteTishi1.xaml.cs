/*
 * Same prompt pattern as SiteTishi, without the alternate wording: ShowMsg is copied into lbMsg on
 * load. The static OK flag records whether btnOK closed the window (true) or the close image or
 * cancel button did (false).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// SiteTishi1.xaml 的交互逻辑
    /// </summary>
    public partial class SiteTishi1 : Window
    {
        /// <summary>
        /// Shared across instances and reset by the constructor, so it reflects only the latest
        /// prompt.
        /// </summary>
        public static bool OK = false;
        public SiteTishi1()
        {
            InitializeComponent();
            OK = false;
        }
        public void hei(int dd)
        {
            ds.Height = dd;
        }
        #region 需要传入的数据

        /// <summary>
        /// 展示内容
        /// </summary>
        public string ShowMsg { get; set; }
        public string ShowMsg0 { get; set; }
        public string ShowMsg2 { get; set; }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //展示的文案
            lbMsg.Text = ShowMsg;
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }


        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            OK = false;
            this.Close();
        }
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            OK = true;
            this.Close();
        }
    }
}
