/*
 * Confirms and deletes the selected rows of a cloud-disk file list. The caller sets
 * DocumentMentList and delOption, and Loaded picks the prompt from delOption. OK deletes each row
 * whose checkbox is ticked, one at a time. Rows that succeed are removed from the caller's list,
 * and failures are counted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// 删除文件或文件夹
    /// </summary>
    public partial class DeleteFileWindow : Window
    {
        /// <summary>
        /// File-文件 FolderAndFile-文件夹及其中文件
        /// </summary>
        public enum DeleteOption
        {
            File,
            FolderAndFile
        }

        public DeleteFileWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列表项，删除其中已选择的项
        /// </summary>
        public List<DoucmentItem> DocumentMentList { get; set; }

        public DeleteOption delOption { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMsg.Text = delOption == DeleteOption.FolderAndFile ?
                "确定删除所选文件夹？文件夹中的文件将一并删除。" :
                "确定删除所选文件？";
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = false;
            // The ToList snapshot is required because the loop removes items from
            // DocumentMentList. Enumerating the lazy query over a list that changes underneath it
            // would throw.
            var selected = DocumentMentList.Where(x => x.m_isSelected).ToList();
            int fail = 0;
            foreach (var item in selected)
            {
                // Each row is deleted by its location path. Rows that fail stay in the list.
                if (await CloudPhoneBLL.DeleteCloundFile(item.location, new HttpBaseResponse()))
                {
                    DocumentMentList.Remove(item);
                }
                else
                {
                    fail++;
                }
            }
            if (fail == 0)
            {
                VToastBox.ShowSuccess("删除成功");
            }
            else
            {
                VToastBox.ShowError(fail + "个文件删除失败");
            }
            // The window closes whether or not deletions failed. With three failures the toast
            // reads "3个文件删除失败".
            Close();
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
