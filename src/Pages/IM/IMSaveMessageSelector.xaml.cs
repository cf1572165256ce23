/*
 * Small window that asks where messages should be saved. After it closes, callers read IsLocal:
 * null when closed with the close button, false for the disk option, true for a local folder, and
 * in that last case Folder holds the chosen path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMSaveMessageSelector.xaml 的交互逻辑
    /// </summary>
    public partial class IMSaveMessageSelector : Window
    {
        public bool? IsLocal { get; private set; } = null;
        public string Folder { get; private set; } = null;

        public IMSaveMessageSelector()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            IsLocal = null;
            Close();
        }

        private void btnDisk_Click(object sender, RoutedEventArgs e)
        {
            IsLocal = false;
            Close();
        }

        /// <summary>
        /// Cancelling the folder browser keeps this window open and leaves both properties
        /// unchanged.
        /// </summary>
        private void btnLocal_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Folder = dialog.SelectedPath;
                IsLocal = true;
                this.Close();
            }
        }
    }
}
