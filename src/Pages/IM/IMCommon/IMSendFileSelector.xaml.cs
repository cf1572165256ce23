/*
 * A picker window that reports how the user wants to send files. IsLocal stays null when the
 * window is closed, becomes false for the disk option, or becomes true with FileNames holding up
 * to nine local paths of at most 300 MB each. Callers read both properties after the window has
 * closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;
using pelriLin.Windows;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMSendFileSelector.xaml 的交互逻辑
    /// </summary>
    public partial class IMSendFileSelector : Window
    {
        public IMSendFileSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null, false or true as set by the three buttons. If the window is closed any other way
        /// it keeps its default of null.
        /// </summary>
        public bool? IsLocal { get; private set; }
        /// <summary>
        /// Assigned only on the local path; otherwise it remains null.
        /// </summary>
        public string[] FileNames { get; private set; }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs from a left-button-down handler, so the button is pressed as DragMove requires.
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.IsLocal = null;
            this.Close();
        }

        private void btnDisk_Click(object sender, RoutedEventArgs e)
        {
            this.IsLocal = false;
            this.Close();
        }

        private void btnLocal_Click(object sender, RoutedEventArgs e)
        {
            // A null result returns early, so the window stays open and IsLocal is unchanged.
            var fs = DataExtend.OpenFileDialogByPostfixMulT("*", true);
            if (fs == null)
                return;
            // The count is checked before any file size. Ten or more paths are rejected as a
            // whole, and exactly nine pass.
            if (fs.Length > 9)
            {
                VDialogBox.Show(this, "最多只能选择9个文件", "提示", MessageBoxButton.OK, "好的");
                return;
            }
            foreach (var item in fs)
            {
                var iFile = new System.IO.FileInfo(item);
                // The limit is 300 × 1024 × 1024 = 314,572,800 bytes. The first larger file ends
                // the method, and neither property is set.
                if (iFile.Length > 300 * 1024 * 1024)
                {
                    VDialogBox.Show(this, "发送的文件大小不能大于300MB", "提示", MessageBoxButton.OK, "好的");
                    return;
                }
            }

            // Both results are set before Close so they can be read once the window has closed.
            this.IsLocal = true;
            this.FileNames = fs;
            this.Close();
        }
    }
}
