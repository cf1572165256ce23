/*
 * Represents one file in the upload list together with its chunk position. The control is its own
 * DataContext, so XAML binds these properties directly. Progress arrives as text: uploadProgress
 * moves circleProgressBar, while upRinfo carries a separate progress value that raises change
 * notifications.
 */
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.tools;

namespace pelriLin.Controls
{
    /// <summary>
    /// 上传到云手机的一个文件(上传列表的一行)
    /// </summary>
    public partial class UploadItem : UserControl
    {
        private string _uploadProgress;

        public UploadItem()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// 云手机名称
        /// </summary>
        public string DiskName { get; set; }
        public string CardSN { get; set; }
        public string filename { get; set; }
        public string fileSize { get; set; }
        public string filePath { get; set; }
        public string md5 { get; set; }
        public string createTime { get; set; }
        public string fileStatus { get; set; }
        public string analysisStatus { get; set; }
        public string analysisStr { get; set; }
        /// <summary>
        /// 0 上传中 1 失败
        /// </summary>
        public string upload_status { get; set; }
        /// <summary>
        /// 云手机id
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 上传记录id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 当前块(从1开始)
        /// </summary>
        public int schunk { get; set; }
        /// <summary>
        /// 总块数
        /// </summary>
        public int schunks { get; set; }
        public long totalSize { get; set; }
        /// <summary>
        /// 0 上传 1 暂停 2 失败
        /// </summary>
        public int flag { get; set; }
        public bool shanchu { get; set; }
        /// <summary>
        /// 当前块的内容
        /// </summary>
        public byte[] bytes { get; set; }
        /// <summary>
        /// Get-only and created with the item, so the same UpRecordInfo instance lives as long as
        /// the item and bindings to it never lose their source.
        /// </summary>
        public UpRecordInfo upRinfo { get; } = new UpRecordInfo();

        /// <summary>
        /// 进度(百分比)
        /// </summary>
        public string uploadProgress
        {
            get { return _uploadProgress; }
            set
            {
                _uploadProgress = value;
                // The parse result is ignored, and text that does not parse leaves v at 0: "42.5"
                // sets the bar to 42.5, but "" resets it to 0.
                double.TryParse(value, out double v);
                circleProgressBar.Value = v;
            }
        }
    }
}
