/*
 * Keeps the progress value as text and copies it onto pbSize whenever it parses as a number;
 * pictureId is plain storage.
 */
using System.Windows.Controls;

namespace pelriLin.Controls
{
    /// <summary>
    /// 反馈图片（上传进度、预览、删除）
    /// </summary>
    public partial class FeedBackImage : UserControl
    {
        private string size = "0";

        public FeedBackImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 上传进度（0-360）
        /// </summary>
        public string Size
        {
            get { return size; }
            set
            {
                size = value;
                double v;
                // Text that does not parse is still stored but leaves pbSize at its last value:
                // "90" sets the bar to 90, while "abc" changes nothing.
                if (double.TryParse(value, out v))
                {
                    pbSize.Value = v;
                }
            }
        }

        /// <summary>
        /// 上传后服务端返回的图片ID（或地址）
        /// </summary>
        public string pictureId { get; set; }
    }
}
