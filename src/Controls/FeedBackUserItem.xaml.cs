/*
 * Holds the fields of one user message and exposes itself to btnSendQQ, so a click handler can
 * read them.
 */
using System.Windows.Controls;

namespace pelriLin.Controls
{
    /// <summary>
    /// 工单对话中用户的一条消息
    /// </summary>
    public partial class FeedBackUserItem : UserControl
    {
        public FeedBackUserItem()
        {
            InitializeComponent();
            // 发送QQ按钮的 DataContext 即本条消息
            btnSendQQ.DataContext = this;
        }

        /// <summary>
        /// Plain auto-properties without change notification, so set them before anything reads the
        /// values.
        /// </summary>
        public string ctime { get; set; }
        public string client_type { get; set; }
        public string question_type { get; set; }
        public string disk_name { get; set; }
        public string ticket_contact_account { get; set; }
        public string content { get; set; }
    }
}
