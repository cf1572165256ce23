/*
 * Prompt window that leaves its answer in the static OK flag: the OK button sets it to true, the
 * close image and the cancel button set it to false, and the constructor resets it so a new prompt
 * never starts with an earlier answer. Callers set ShowMsg before the window loads, since
 * Window_Loaded copies it into lbMsg. They may also call loading to switch to the alternate
 * wording.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// SiteTishi.xaml 的交互逻辑
    /// </summary>
    public partial class SiteTishi : Window
    {
        /// <summary>
        /// Static, so it is shared by every instance and keeps only the answer of the prompt closed
        /// last.
        /// </summary>
        public static bool OK = false;
        public SiteTishi()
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

        /// <summary>
        /// Uses the named controls, so it works only after the constructor has run; it hides the
        /// back button and leaves OK as the only way to answer.
        /// </summary>
        public void loading(string ms0,string ms2)
        {
            lbMsg.Foreground =CommonEx.Brush("#3666F2");
            lbMsg0.Text = ms0;
            lbMsg2.Text = ms2;
            tishi.Content = "获取到云手机";
            btnBack.Visibility = Visibility.Hidden;
            btnOK.Content = "好的";
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            OK = true;
            this.Close();
        }


        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            OK = false;
            this.Close();
        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }
    }
}
