/*
 * Edits a friend's remark name. The caller sets surfaceName before showing the window, and on load
 * it fills the box and puts the caret at its end. Each typed chunk is filtered by a character
 * regex. Each text change shows or hides the clear icon and starts FindFailureTest, which sets the
 * hint label and enables or disables OK.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.tools;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMRemarkName.xaml 的交互逻辑
    /// </summary>
    public partial class winIMRemarkName : Window
    {
        public string surfaceName;

        /// <summary>
        /// No code in this class reads it.
        /// </summary>
        public string username;

        public winIMRemarkName()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtRemark.Text = surfaceName;
            txtRemark.SelectionStart = txtRemark.Text.Length;
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ClearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtRemark.Clear();
        }

        /// <summary>
        /// 添加失效测试
        /// </summary>
        private async void FindFailureTest(int time)
        {
            // The continuation resumes on the UI thread, so controls are touched directly and each
            // Dispatcher.Invoke runs inline. Runs started by quick typing are not cancelled and
            // may overlap; the last one to finish sets the label and button.
            await Task.Delay(time);
            btnOKRemark.IsEnabled = false;
            if (string.IsNullOrWhiteSpace(txtRemark.Text))
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                    lbMark.Content = "1-12字符，支持中文、字母、数字及'__'、'-'组合";
                }));
                btnOKRemark.IsEnabled = true;
                return;
            }
            else if (!Regex.IsMatch(txtRemark.Text, "^[\u4e00-\u9fa5a-zA-Z0-9_-]+$"))
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                    lbMark.Content = "不支持标点符号和特殊字符";
                }));
                return;
            }
            else if (txtRemark.Text.Length > 12)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbMark.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                    lbMark.Content = "1-12字符，支持中文、字母、数字及'__'、'-'组合";
                }));
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                lbMark.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                lbMark.Content = "1-12字符，支持中文、字母、数字及'__'、'-'组合";
            }));
            btnOKRemark.IsEnabled = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtRemark_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input is rejected when the chunk holds any other character. Pasted text skips
            // this event, so FindFailureTest repeats the check.
            Regex r = new Regex("^[\u4e00-\u9fa5a-zA-Z0-9_-]+$");
            e.Handled = !r.IsMatch(e.Text);
        }

        private void txtRemark_TextChanged(object sender, TextChangedEventArgs e)
        {
            clearImage.Visibility = txtRemark.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            FindFailureTest(10);
        }
    }
}
