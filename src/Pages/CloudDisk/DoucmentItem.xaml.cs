/*
 * File-list row control that binds to itself and keeps most of its state in its child controls.
 * Selection lives in the checkbox, name and time live in text blocks, and the icon is built from a
 * path string. The remaining properties carry server metadata for the file, which the delete and
 * rename dialogs read through location, FileName and m_isSelected.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace pelriLin.Controls
{
    /// <summary>
    /// 云盘文件列表行
    /// </summary>
    public partial class DoucmentItem : UserControl
    {
        public DoucmentItem()
        {
            InitializeComponent();
            // DataContext is the control itself so its XAML can bind to its own properties.
            DataContext = this;
        }

        /// <summary>
        /// 是否选中（与行内复选框一致）
        /// </summary>
        public bool m_isSelected
        {
            // Reads the checkbox directly, so a null (indeterminate) state counts as not selected.
            get { return ckbox.IsChecked == true; }
            set { ckbox.IsChecked = value; }
        }

        /// <summary>
        /// 文件图标路径
        /// </summary>
        public string BgDocumentItem
        {
            get { return bgDocumentItem; }
            set
            {
                bgDocumentItem = value;
                try
                {
                    // The path may be relative or absolute. An empty value clears the image.
                    imgIcon.Source = string.IsNullOrEmpty(value) ? null : new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute));
                }
                catch (Exception)
                {
                    // A malformed path or an image that cannot load leaves the row without an icon
                    // instead of letting the setter throw.
                    imgIcon.Source = null;
                }
            }
        }
        private string bgDocumentItem;

        public string FileName
        {
            get { return txtFileName.Text; }
            set { txtFileName.Text = value; }
        }

        public string CreateTime
        {
            get { return txtCreateTime.Text; }
            set { txtCreateTime.Text = value; }
        }

        public int mimetype { get; set; }
        public string href { get; set; }
        public string father_href { get; set; }
        public string getetag { get; set; }
        public string getlastmodified { get; set; }
        public string quota_available_bytes { get; set; }
        public string nodeid { get; set; }
        public string parentid { get; set; }
        /// <summary>
        /// 0-文件 1-目录
        /// </summary>
        public int type { get; set; }
        public string location { get; set; }
        public string quota_used_bytes { get; set; }
        public string getcontentlength { get; set; }
    }
}
