/*
 * A folder-tree node for binding. Only Children and IsChecked raise PropertyChanged, so the other
 * properties should be set before the node is shown.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace pelriLin.Controls
{
    /// <summary>
    /// 目录树节点（云盘移动文件时的文件夹树）
    /// </summary>
    public class VTreeViewItem : INotifyPropertyChanged
    {
        private ObservableCollection<VTreeViewItem> children = new ObservableCollection<VTreeViewItem>();
        private bool isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ItemId { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// 父节点的 ItemId；根节点为0
        /// </summary>
        public int ItemParent { get; set; }

        /// <summary>
        /// Parent and ItemParent are set separately, and nothing here keeps them in step.
        /// </summary>
        public VTreeViewItem Parent { get; set; }

        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string Tag { get; set; }

        public ObservableCollection<VTreeViewItem> Children
        {
            get { return children; }
            set
            {
                children = value;
                // Notifies only when the whole collection is replaced; the ObservableCollection
                // itself reports nodes being added or removed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Children)));
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                // Raised on every set, even when the value has not changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
    }
}
