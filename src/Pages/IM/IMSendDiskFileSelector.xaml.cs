/*
 * Dialog for browsing the cloud disk folder by folder and choosing up to nine files. Each
 * navigation reloads the listing from the server. A stack keeps the parent folders so Back can
 * return, and a dictionary keyed by location keeps selections across folders. After the window
 * closes, the caller reads FileNames, which only Send sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMSendDiskFileSelector.xaml 的交互逻辑：选择要发送的云盘文件（最多 9 个）
    /// </summary>
    public partial class IMSendDiskFileSelector : Window
    {
        /// <summary>
        /// Parent folders pushed on each double-click into a folder. It is empty at the root, which
        /// hides Back.
        /// </summary>
        private readonly Stack<string> locations = new Stack<string>();
        /// <summary>
        /// Keyed by location, so a file seen again after navigating shows as selected and is never
        /// counted twice.
        /// </summary>
        private readonly Dictionary<string, CloundFileObj> selected = new Dictionary<string, CloundFileObj>();

        public IMSendDiskFileSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 视频开关，"1" 表示不能发送视频
        /// </summary>
        public string configValue { get; set; }

        /// <summary>
        /// 选中文件的云盘路径；取消为 null
        /// </summary>
        public IEnumerable<string> FileNames { get; private set; }

        /// <summary>
        /// Each LoadData call increments this counter. After the await, a call drops its result if
        /// a newer call has started, so the last folder opened is the one shown. For example, open
        /// A (version 1) then B (version 2): if A's reply arrives after B's, A's is discarded.
        /// </summary>
        private int loadVersion;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadData("");
        }

        private async void LoadData(string location)
        {
            var version = ++loadVersion;
            xLocation.Text = location;
            xBack.Visibility = locations.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            var result = (await Http.GetAsync(ApiUri.GetCloundList + "?location=" + Uri.EscapeDataString(location) + "&mediatypes=0", "application/json", VContext.CloundAuthorizationHeader)).Json<ApiResult<List<CloundFileObj>>>();
            if (version != loadVersion)
                return;
            if (!result.IsSuccess)
            {
                VToastBox.Show(this, result.msg);
                return;
            }
            // A null payload counts as an empty list. When configValue is "1", entries with type 0
            // and mimetype 2 are left out.
            var files = (result.As() ?? new List<CloundFileObj>())
                .Where(x => !(configValue == "1" && x.type == 0 && x.mimetype == 2)).ToList();
            foreach (var file in files)
            {
                file.name2 = file.type == 1 ? "[文件夹] " + file.name : file.name;
                // Restores the check marks for files already chosen in an earlier visit to this
                // folder.
                file.IsSelected = selected.ContainsKey(file.location);
            }
            xNoneFile.Visibility = files.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            xList.ItemsSource = files;
        }

        private void xList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (xList.SelectedItem is CloundFileObj file && file.type == 1)
            {
                locations.Push(xLocation.Text);
                LoadData(file.location);
            }
        }

        private void Back_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (locations.Count > 0)
            {
                LoadData(locations.Pop());
            }
        }

        private void File_Click(object sender, RoutedEventArgs e)
        {
            var file = (sender as FrameworkElement).DataContext as CloundFileObj;
            // IsSelected already holds the new check state here. Folders (type 1) cannot be
            // chosen, so their check is undone.
            if (file.type == 1)
            {
                file.IsSelected = false;
                return;
            }
            if (file.IsSelected)
            {
                // Up to nine entries are accepted; checking a tenth undoes that check and shows a
                // warning.
                if (selected.Count >= 9)
                {
                    file.IsSelected = false;
                    VToastBox.Show(this, "最多可选择9个！", 60, 170, 2000, VToastState.Warning);
                    return;
                }
                selected[file.location] = file;
            }
            else
            {
                selected.Remove(file.location);
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            if (selected.Count == 0)
            {
                VToastBox.Show(this, "请选择文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            // Copied into a list so that later changes to selected do not alter the result. Cancel
            // and the close button leave FileNames null.
            FileNames = selected.Keys.ToList();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
