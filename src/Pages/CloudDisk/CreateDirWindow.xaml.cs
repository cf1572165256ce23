/*
 * Dialog that creates a folder named by the user under Path. It checks the name locally before
 * calling CloudPhoneBLL.CreateCloundDirectory, and it exposes IsSuccess so the caller can refresh
 * after the dialog closes.
 */
using System.Windows;
using System.Windows.Input;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// 新建文件夹
    /// </summary>
    public partial class CreateDirWindow : Window
    {
        public CreateDirWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => txtDirName.Focus();
        }

        /// <summary>
        /// 父目录
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 是否创建成功
        /// </summary>
        public bool IsSuccess { get; private set; }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The name is trimmed before validation, so "  a  " is created as "a".
            string name = txtDirName.Text.Trim();
            if (!CloudPhoneBLL.IsValidCloundName(name))
            {
                VToastBox.Show(this, "文件夹名称不能为空或包含 \\ / : * ? \" < > |", 60, 170);
                return;
            }
            // The button is disabled during the request so repeated clicks cannot send duplicate
            // creates. It is re-enabled afterwards so the user can retry after a failure.
            btnOk.IsEnabled = false;
            HttpBaseResponse Msg = new HttpBaseResponse();
            IsSuccess = await CloudPhoneBLL.CreateCloundDirectory(Path, name, Msg);
            btnOk.IsEnabled = true;
            if (IsSuccess)
            {
                Close();
            }
            else
            {
                // Falls back to a generic message when the server response carries no text.
                VToastBox.Show(this, string.IsNullOrEmpty(Msg.msg) ? "新建文件夹失败" : Msg.msg, 60, 170);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
