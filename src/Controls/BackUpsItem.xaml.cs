/*
 * Holds the fields of one backup-list entry, and the control is its own DataContext, so XAML
 * bindings read these properties directly.
 */
using System.Windows.Controls;

namespace pelriLin.Controls
{
    /// <summary>
    /// 数据备份列表的一台云手机(或一条备份记录)
    /// </summary>
    public partial class BackUpsItem : UserControl
    {
        public BackUpsItem()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string SN { get; set; }
        /// <summary>
        /// 云手机名称
        /// </summary>
        public string DiskName { get; set; }
        public string UserName { get; set; }
        public long CardID { get; set; }
        /// <summary>
        /// 显示的名称(备份记录时为备份时间)
        /// </summary>
        public string PhoneName { get { return lbPhoneName.Content as string; } set { lbPhoneName.Content = value; } }
        public int AuthPhone { get; set; }
    }
}
