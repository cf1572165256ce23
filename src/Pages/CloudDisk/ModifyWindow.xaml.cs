/*
 * Renames one cloud-disk file or folder at Path. Loaded preselects the current name. OK skips the
 * request when the name is unchanged, validates it, and calls CloudPhoneBLL.ModifyCloundFile. On
 * success it updates the matching row in DocumentMentList, so the list shows the new name and
 * location without reloading. Option only changes the title.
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
    /// 重命名文件或文件夹
    /// </summary>
    public partial class ModifyWindow : Window
    {
        /// <summary>
        /// MyDoc-文件 MyDocFile-文件夹
        /// </summary>
        public enum ModifyOption
        {
            MyDoc,
            MyDocFile
        }

        public ModifyWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 被修改项的云盘路径
        /// </summary>
        public string Path { get; set; }

        public string FileName { get; set; }

        public ModifyOption Option { get; set; }

        /// <summary>
        /// 已选择的列表项
        /// </summary>
        public List<DoucmentItem> DocumentMentList { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtTitle.Text = Option == ModifyOption.MyDocFile ? "重命名文件夹" : "重命名文件";
            txtName.Text = FileName;
            txtName.Focus();
            txtName.SelectAll();
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            // The comparison is made after trimming. Adding only surrounding spaces therefore
            // counts as unchanged and closes the window without a request.
            if (name == FileName)
            {
                Close();
                return;
            }
            if (!CloudPhoneBLL.IsValidCloundName(name))
            {
                VToastBox.Show(this, "名称不能为空或包含 \\ / : * ? \" < > |", 60, 170);
                return;
            }
            btnOk.IsEnabled = false;
            HttpBaseResponse Msg = new HttpBaseResponse();
            bool rs = await CloudPhoneBLL.ModifyCloundFile(Path, name, Msg);
            btnOk.IsEnabled = true;
            if (!rs)
            {
                VToastBox.Show(this, string.IsNullOrEmpty(Msg.msg) ? "重命名失败" : Msg.msg, 60, 170);
                return;
            }
            // The row is found by its old location. If the list is null or has no such row, only
            // the server copy is renamed.
            var item = DocumentMentList?.FirstOrDefault(x => x.location == Path);
            if (item != null)
            {
                item.FileName = name;
                // The new location keeps the parent prefix including its trailing slash. For
                // example, Path "/a/b.txt" with name "c.txt" passes "/a/" and "c.txt" to
                // CombineCloundPath. With no slash, LastIndexOf gives -1 and the prefix is empty.
                item.location = CloudPhoneBLL.CombineCloundPath(Path.Substring(0, Path.LastIndexOf('/') + 1), name);
            }
            VToastBox.ShowSuccess("重命名成功");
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
