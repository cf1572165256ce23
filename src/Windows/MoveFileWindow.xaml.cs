/*
 * Lets the user pick a destination folder in a folder tree that loads one level at a time, then
 * moves either the single ChooseItem or every selected entry of DocumentMentList there.
 * Window_Loaded and Expander_Click call GetFileList. GetFileList fetches a listing through
 * CloudPhoneBLL, keeps only entries of type 1 in fileList and turns them into VTreeViewItem nodes.
 * These nodes become either the root collection or the children of the expanded node. Selecting a
 * node stores its Tag in currentPath, and okBtn_Click hands that path to MoveFile or
 * MoveFileBatch. Moved items are removed from DocumentMentList and the window then closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;

namespace pelriLin.Windows
{
    /// <summary>
    /// MoveFileWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MoveFileWindow : Window
    {
        /// <summary>
        /// Rebuilt on every GetFileList call and read by getDepts, so it holds only the level
        /// loaded last.
        /// </summary>
        ObservableCollection<CloundFileObj> fileList;//父菜单数据源
        /// <summary>
        /// Root nodes bound to the tree; replaced only when the root level is loaded.
        /// </summary>
        ObservableCollection<VTreeViewItem> data; //递归的菜单数据源
        List<VTreeViewItem> dpRoot = new List<VTreeViewItem>();
        /// <summary>
        /// Destination used by the OK button; it stays "/" until a node is selected or expanded, so
        /// confirming without a choice targets "/".
        /// </summary>
        private string currentPath = "/";
        public MoveFileWindow()
        {
            InitializeComponent();
        }
        public DoucmentItem ChooseItem { get; set; }
        public List<DoucmentItem> DocumentMentList { get; set; }//批量选择数据源
        /// <summary>
        /// 点击进入
        /// </summary>
        /// <param name="v"></param>
        void GoForward(VTreeViewItem v)
        {
            // Expanding a node also makes it the destination, before its children have loaded.
            currentPath = v.Tag.ToString();
            GetFileList(currentPath, 0, v);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must exist before GetFileList runs, since that method clears and fills it.
            fileList = new ObservableCollection<CloundFileObj>();

            GetFileList("/", 0);
        }


        private string strlocation { get; set; }

        /// <summary>
        /// 父类
        /// </summary>
        /// <returns></returns>
        public List<VTreeViewItem> getDepts(VTreeViewItem v = null)
        {
            // Ids are i + 1, so they start at 1 and restart on every level, and 0 is the
            // ItemParent of root nodes; for example three folders loaded under a node with ItemId
            // 2 get ids 1, 2 and 3, each with ItemParent 2.
            List<VTreeViewItem> items = new List<VTreeViewItem>();
            for (int i = 0; i < fileList.Count; i++)
            {
                VTreeViewItem item = new VTreeViewItem()
                {
                    ItemId = i + 1,
                    ItemName = fileList[i].name,
                    ItemParent = v != null ? v.ItemId : 0,
                    Parent = v,
                    Tag = fileList[i].location
                };
                items.Add(item);
            }
            return items;

        }
        /// <summary>
        /// 迭代归类子菜单
        /// </summary>
        /// <param name="parentid">父菜单id</param>
        /// <param name="parent">父菜单数据源</param>
        /// <param name="nodes">子菜单数据</param>
        /// <returns></returns>
        public ObservableCollection<VTreeViewItem> getTrees(int parentid, VTreeViewItem parent, IEnumerable<VTreeViewItem> nodes)
        {
            // Groups a flat list recursively by ItemParent: nodes whose ItemParent equals parentid
            // become the children, and the other nodes are searched for their children; with A (id
            // 1, parent 0) and B (id 2, parent 1), getTrees(0, null, nodes) returns A with B as
            // its only child.
            var results = nodes.Where(x => x.ItemParent == parentid);
            var others = nodes.Where(x => x.ItemParent != parentid);
            foreach (var item in results)
            {
                item.Parent = parent;
                item.Children = getTrees(item.ItemId, item, others);
            }
            // The query is enumerated again here and yields the same node objects whose Parent and
            // Children the loop has just set.
            return new ObservableCollection<VTreeViewItem>(results);
        }

        /// <summary>
        /// async void, so callers cannot await it; the tree changes whenever the listing arrives.
        /// </summary>
        private async void GetFileList(string path, int mediaTypes, VTreeViewItem vitem = null)
        {
            List<CloundFileObj> files = await CloudPhoneBLL.GetCloundFileList(path, mediaTypes);
            fileList.Clear();
            // On an empty listing fileList stays empty and neither the tree nor the node's
            // children are changed.
            if (files.Count > 0)
            {
                foreach (var item in files)
                {
                    // Entries of any other type are left out of the tree.
                    if (item.type == 1)
                    {
                        fileList.Add(item);
                    }
                }

                if (vitem == null)
                {
                    data = getDepts().AddRange();
                }
                else
                {
                    vitem.Children = getDepts(vitem).AddRange();
                }

                // Reassigned even after a child load; in that case it is the same root collection
                // that is already bound.
                treeView.ItemsSource = data;
            }
        }

        /// <summary>
        /// Handles every selected item of DocumentMentList, comparing each item's parent folder
        /// with destPath before asking CloudPhoneBLL to move it.
        /// </summary>
        private void MoveFileBatch(string destPath)
        {
            try
            {
                List<DoucmentItem> itemFiles = new List<DoucmentItem>();
                // Set when an item was skipped as already in place, so a batch that moved nothing
                // for that reason shows no failure toast.
                bool unchanged = false;
                foreach (DoucmentItem item in DocumentMentList)
                {
                    if (item.m_isSelected)
                    {


                        // Type 1 entries get two extra checks: the item may not be moved onto its
                        // own location, and the entry at "/我的云盘" is skipped without a message.
                        if (item.type == 1)
                        {
                            // The parent folder is the text before the last '/', so "/docs/a.txt"
                            // gives "/docs"; a location without '/' makes Substring throw, and the
                            // catch below handles it.
                            string oldPath = item.location.Substring(0, item.location.LastIndexOf("/"));
                            if (item.location == destPath)
                            {
                                VToastBox.ShowInvalid("文件位置无更改");
                                unchanged = true;
                                continue;
                            }
                            if (oldPath != destPath)
                            {
                                if (item.location != "/我的云盘")
                                {
                                    bool rss = CloudPhoneBLL.MoveCloundFile(item.location, destPath);
                                    if (rss)
                                    {
                                        itemFiles.Add(item);
                                    }
                                }
                            }
                            else
                            {
                                VToastBox.ShowInvalid("文件夹位置无更改");
                                unchanged = true;
                                continue;
                            }
                        }
                        else
                        {
                            string oldPath = item.location.Substring(0, item.location.LastIndexOf("/"));
                            if (oldPath != destPath)
                            {
                                bool rs = CloudPhoneBLL.MoveCloundFile(item.location, destPath);
                                if (rs)
                                {
                                    itemFiles.Add(item);
                                }
                            }
                            else
                            {
                                VToastBox.ShowInvalid("文件位置无更改");
                                unchanged = true;
                                continue;
                            }
                        }
                    }
                }
                // Removal waits until after the loop because removing from DocumentMentList while
                // enumerating it would throw.
                if (itemFiles.Count > 0)
                {
                    foreach (DoucmentItem itenTem in itemFiles)
                    {
                        DocumentMentList.Remove(itenTem);
                    }
                    VToastBox.ShowSuccess("移动操作成功");
                }
                else if (!unchanged)
                {
                    VToastBox.ShowError("移动操作失败");
                }
            }
            catch
            {
                // Any exception ends the batch at that item and shows only this toast; removals
                // from DocumentMentList happen only after a completed loop.
                VToastBox.ShowError("移动失败");
            }
          
           

        }

        /// <summary>
        /// Single-item version of the batch checks, applied to ChooseItem; it returns true only
        /// when CloudPhoneBLL reports success, and the caller removes the item from the list on
        /// that result.
        /// </summary>
        private bool MoveFile(string destPath)
        {
            bool rs = false;
            string oldPath = ChooseItem.location.Substring(0, ChooseItem.location.LastIndexOf("/"));
            if (ChooseItem.location == destPath)
            {
                VToastBox.ShowInvalid("文件位置无更改");
                return false;
            }
            if (oldPath != destPath)
            {
                // The "/我的云盘" entry is never moved and gets no message.
                if (ChooseItem.location == "/我的云盘")
                {
                    return false;
                }
                rs = CloudPhoneBLL.MoveCloundFile(ChooseItem.location, destPath);
                if (!rs)
                {
                    VToastBox.ShowError("移动操作失败");
                }
            }
            else
            {
                VToastBox.ShowInvalid("文件位置无更改");
                return false;
            }
            return rs;

        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stays disabled until TreeView_SelectedItemChanged fires again, which blocks repeated
            // clicks.
            okBtn.IsEnabled = false;
            // Captured now so that later selection changes cannot alter the destination of this
            // move.
            string destpaht = currentPath;
            if (treeView.SelectedItem != null)
            {

                (treeView.SelectedItem as VTreeViewItem).IsChecked = true;
            }

            // A null ChooseItem means the window was opened for the selection in DocumentMentList.
            if (ChooseItem == null)//批量操作
            {
                // The worker thread only waits; the loading indicator and the move both run on the
                // UI thread through Dispatcher.Invoke, and the one-second sleep leaves the UI
                // thread free to draw the indicator before the synchronous move blocks it.
                Task task = new Task(() =>
               {
                   this.Dispatcher.Invoke(new Action(() => {
                       VLoding2.Loading(true, "正在移动中...");
                   }));
                   System.Threading.Thread.Sleep(1000);
                   this.Dispatcher.Invoke(new Action(() =>
                   {
                       MoveFileBatch(destpaht);
                       VLoding2.Loading(false);
                       this.Close();
                   }));

               });
                task.Start();
            }
            else
            {
                Task task = new Task(() =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        VLoding2.Loading(true, "正在移动中...");
                    }));
                    System.Threading.Thread.Sleep(1000);
                    this.Dispatcher.Invoke(new Action(() =>
                    {

                        // On success the item is removed and the toast shown here; MoveFile
                        // already shows the failure messages.
                        if (MoveFile(destpaht))
                        {
                            DocumentMentList.Remove(ChooseItem);
                            VToastBox.ShowSuccess("移动操作成功");
                        }
                        VLoding2.Loading(false);

                        this.Close();
                    }));
                });
                task.Start();

            }
            return;


        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        private void closeImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Any new selection re-enables the OK button that okBtn_Click disabled.
            okBtn.IsEnabled = true;
            // Queued at Background priority so SelectedItem is read after the selection change has
            // finished processing.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        new NoArgDelegate(() =>
                        {
                            VTreeViewItem item = treeView.SelectedItem as VTreeViewItem;
                            if (item != null)
                            {
                                // Tag holds the listing's location set in getDepts, so this is the
                                // folder path passed to the move calls.
                                currentPath = item.Tag;
                            }
                        }));


        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void treeViewItem_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void Expander_Click(object sender, RoutedEventArgs e)
        {

            // The toggle's DataContext is the bound node; any other sender is ignored.
            VTreeViewItem clickVTreeView = (sender as System.Windows.Controls.Primitives.ToggleButton).DataContext as VTreeViewItem;
            if (clickVTreeView != null)
            {
                GoForward(clickVTreeView);
            }
        }

        #region Callback
        /// <summary>
        /// A concrete delegate type is needed because Dispatcher.BeginInvoke takes a Delegate
        /// rather than a lambda.
        /// </summary>
        private delegate void NoArgDelegate();
        #endregion

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
