/*
 * Shows one file message. An own message (SendOrReceive 0) sits on the right and uploads itself,
 * and any other message sits on the left and downloads when clicked. The constructor picks the
 * side, a shortened file name and an icon for the extension. The Loaded handler loads the avatar
 * and, for own messages, calls Upload, which acts on IMMessage.Status after the shared IMHandler's
 * upload: 2 shows the retry panel, 0 removes the spinner. Download uses IMFile.GetFile2, and the
 * shell opens any non-empty path it returns. The retry handlers reset the panels and call the same
 * upload or download path again.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMFileMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMFileMessage : UserControl, IMMessageBase
    {
        /// <summary>
        /// Click handlers are attached here so that both constructors get them. The name and text
        /// blocks on both sides all share one download handler.
        /// </summary>
        public IMFileMessage()
        {
            InitializeComponent();
            //启动下载
            xFileName1.MouseLeftButtonDown += IMFileMessage_MouseLeftButtonDown;
            xFileName2.MouseLeftButtonDown += IMFileMessage_MouseLeftButtonDown;
            gRecvText.MouseLeftButtonDown += IMFileMessage_MouseLeftButtonDown;
            gSendText.MouseLeftButtonDown += IMFileMessage_MouseLeftButtonDown;
        }

        /// <summary>
        /// A click is ignored while either retry panel (gRecv or gSend) is showing or Status is
        /// non-zero, so only a settled message starts a download. An empty or whitespace path means
        /// failure, and Download has already switched on the error controls.
        /// </summary>
        private async void IMFileMessage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //启动下载
            if (gRecv.Visibility == Visibility.Visible || gSend.Visibility == Visibility.Visible || IMMessage.Status != 0)
            {
                //属性着灰
                return;
            }

            string path = await Download();

            if (!string.IsNullOrWhiteSpace(path))
            {
                WindowsShell.Start(path);
            }
        }

        public IMFileMessage(IMMessageData message) : this()
        {
            //头像
            if (message.SendOrReceive == 0)
            {
                //我
                gRoot.Margin = new Thickness(0, 0, 20, 0);
                gRoot.HorizontalAlignment = HorizontalAlignment.Right;
                xMessageBubbleBox.Placement = BubbleBox.BubbleBoxPlacement.RightTop;
                //显示文件名
                xFileName2.Text = message.fileName.Length > 25 ? System.IO.Path.GetFileNameWithoutExtension(message.fileName).Substring(0, Math.Min(23, System.IO.Path.GetFileNameWithoutExtension(message.fileName).Length)) + "..." + System.IO.Path.GetExtension(message.fileName) : message.fileName;
                // The name assigned above is cut only when longer than 25 characters. For example,
                // "quarterly_financial_report_final.xlsx" (37 characters) keeps the first 23
                // characters of its stem and becomes "quarterly_financial_rep....xlsx". A name of
                // 25 or fewer characters is shown whole.
                gSendText.Visibility = Visibility.Visible;

                xMessageBubbleBox.Margin = new Thickness(0, 0, 8, 0);
                // The extension is lower-cased so that ".PDF" or ".Docx" match the lower-case
                // cases in GetIcon.
                xIcon2.Background = new ImageBrush(GetIcon(System.IO.Path.GetExtension(message.fileName).ToLower()));
                // The unused error column and the left avatar column are collapsed for own
                // messages. The received branch collapses xError1 and gToux2 instead.
                xError2.Width = gToux1.Width = new GridLength(0);

            }
            else
            {
                //他
                gRoot.Margin = new Thickness(20, 0, 0, 0);
                gRoot.HorizontalAlignment = HorizontalAlignment.Left;
                xMessageBubbleBox.Placement = BubbleBox.BubbleBoxPlacement.LeftTop;
                //显示文件名
                xFileName1.Text = message.fileName.Length > 25 ? System.IO.Path.GetFileNameWithoutExtension(message.fileName).Substring(0, Math.Min(23, System.IO.Path.GetFileNameWithoutExtension(message.fileName).Length)) + "..." + System.IO.Path.GetExtension(message.fileName) : message.fileName;
                gRecvText.Visibility = Visibility.Visible;

                xIcon1.Background = new ImageBrush(GetIcon(System.IO.Path.GetExtension(message.fileName).ToLower()));
                xError1.Width = gToux2.Width = new GridLength(0);
            }

            // Repeats the placement already set in each branch and picks the bubble colour by
            // side.
            xMessageBubbleBox.Placement = (message.SendOrReceive == 0 ? BubbleBox.BubbleBoxPlacement.RightTop : BubbleBox.BubbleBoxPlacement.LeftTop);
            xMessageBubbleBox.Background = message.SendOrReceive == 0 ? CommonEx.Brush("#E0E5F5") : CommonEx.Brush("#FFFFFF");

            IMMessage = message;
            Loaded += IMTextMessage_Loaded;
            xRdo.Checked += (s, e) =>
            {
                IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(true, IMMessage));
            };

            xRdo.Unchecked += (s, e) =>
            {
                IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(false, IMMessage));
            };
        }
        /// <summary>
        /// Expects a lower-case extension that includes its dot. .doc/.docx, .ppt/.pptx and
        /// .xls/.xlsx share one icon per pair, and an empty or unlisted extension gets the default
        /// icon.
        /// </summary>
        private BitmapSource GetIcon(string t)
        {
            switch (t)
            {
                case ".txt":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_txt_icon.png");
                case ".doc":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_word_icon.png");
                case ".docx":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_word_icon.png");
                case ".ppt":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_ppt_icon.png");
                case ".pptx":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_ppt_icon.png");
                case ".xls":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_excel_icon.png");
                case ".xlsx":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_excel_icon.png");
                case ".pdf":
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_pdf_icon.png");
                default:
                    return CommonEx.GetResourceImage("/Resource/Images/wenjian_im_weizhi_icon.png");
            }
        }

        /// <summary>
        /// Upload is started only for own messages and only after the avatar fetch. It is async
        /// void and is not awaited here.
        /// </summary>
        private async void IMTextMessage_Loaded(object sender, RoutedEventArgs e)
        {
            //头像
            if (IMMessage.SendOrReceive == 0)
            {
                //我
                xTouxiang2.Source = await IMImage.GetTouxiang();

                //启动上传
                Upload();
            }
            else
            {
                //他
                xTouxiang.Source = await IMImage.GetHeadPhoto(IMMessage.headImgUrl);
            }
        }

        /// <summary>
        /// gRecv must be collapsed before the shared click handler runs, or its guard returns at
        /// once. The spinner is shown again here because a failed download collapsed it.
        /// </summary>
        private void TextBlock_RestDownload_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            gRecv.Visibility = Visibility.Collapsed;

            gError2.Visibility = Visibility.Collapsed;

            if (xLoading1 != null && xLoading1.Visibility == Visibility.Collapsed)
            {
                xLoading1.Visibility = Visibility.Visible;
            }

            IMFileMessage_MouseLeftButtonDown(sender, e);
        }
        /// <summary>
        /// 下载
        /// </summary>
        private async ValueTask<string> Download()
        {
            // GetFile2 is given a callback that makes the spinner visible. When and whether it is
            // called is up to GetFile2.
            string path = await IMFile.GetFile2(IMMessage.fileUrl, IMMessage.fileName, () => xLoading1.Visibility = Visibility.Visible);
            //如果下载失败
            if (string.IsNullOrWhiteSpace(path))
            {
                gError2.Visibility = Visibility.Visible;

                xLoading1.Visibility = Visibility.Collapsed;

                gRecv.Visibility = Visibility.Visible;
            }
            else
            {
                gError2.Visibility = Visibility.Collapsed;

                // On success the spinner is removed from gRecvText rather than collapsed, so it no
                // longer appears in that panel.
                gRecvText.Children.Remove(xLoading1);
            }
            return path;
        }
        /// <summary>
        /// 上传
        /// </summary>
        private async void Upload()
        {
            // The three checks run in order after the await, so the Status left by UploadFile
            // picks the outcome. If Status is already 0 on entry, nothing is uploaded and only the
            // spinner is removed. A Status outside 0 to 2 leaves the UI as it was.
            if (IMMessage.Status == 1)
            {
                xLoading2.Visibility = Visibility.Visible;
                await iMHandler.UploadFile(IMMessage);
            }
            if (IMMessage.Status == 2)
            {
                gError1.Visibility = Visibility.Visible;

                xLoading2.Visibility = Visibility.Collapsed;

                gSend.Visibility = Visibility.Visible;
            }
            if (IMMessage.Status == 0)
            {
                gError1.Visibility = Visibility.Collapsed;

                gSendText.Children.Remove(xLoading2);
            }
        }

        private void TextBlock_RestSend_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Status must be set back to 1, or Upload would skip UploadFile and only react to the
            // old failure value.
            IMMessage.Status = 1;

            gSend.Visibility = Visibility.Collapsed;
            gError1.Visibility = Visibility.Collapsed;

            if (xLoading2 != null && xLoading2.Visibility == Visibility.Collapsed)
            {
                xLoading2.Visibility = Visibility.Visible;
            }
            Upload();
        }

        /// <summary>
        /// 显示时间
        /// </summary>
        public void ShowTimestamp()
        {
            xTimestamp.Text = IMHandler.GetTime3(IMMessage.createTime);
            xTimestamp.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 显示选择器
        /// </summary>
        public void IsShowSelector(bool isShow)
        {
            // The rules match the customer message control: received messages shift right by 17 to
            // fit the selector, and hiding the selector clears the check.
            if (isShow)
            {
                xRdo.Visibility = Visibility.Visible;
                if (IMMessage.SendOrReceive == 1)
                {
                    gRoot.Margin = new Thickness(37, 0, 0, 0);
                }
            }
            else
            {
                xRdo.Visibility = Visibility.Collapsed;
                xRdo.IsChecked = false;
                if (IMMessage.SendOrReceive == 1)
                {
                    gRoot.Margin = new Thickness(20, 0, 0, 0);
                }
            }
        }
        /// <summary>
        /// 选择器是否有效,当转发时要求不能勾选
        /// </summary>
        public void IsEnabledSelector(bool isEnabled)
        {
            xRdo.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Stores the URL first, then reloads the avatar for the side this message is on.
        /// </summary>
        public async void SetTouxiang(string headUrl)
        {
            IMMessage.headImgUrl = headUrl;
            if (IMMessage.SendOrReceive == 0)
            {
                //我
                xTouxiang2.Source = await IMImage.GetTouxiang();
            }
            else
            {
                //他
                xTouxiang.Source = await IMImage.GetHeadPhoto(IMMessage.headImgUrl);
            }
        }

        public DateTime Time
        {
            get
            {
                return IMHandler.GetDateTime2(IMMessage.createTime);
            }
        }
        /// <summary>
        /// 是否已选中
        /// </summary>
        public bool IsSelected => xRdo.IsChecked.Value;
        /// <summary>
        ///消息体对象
        /// </summary>
        public IMMessageData IMMessage { get; }
        /// <summary>
        /// 右键命令
        /// </summary>
        public ICommand MenuItemCommand => new IMCommand(x => IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), IMMessage)));
        /// <summary>
        /// 右键命令
        /// </summary>
        public event EventHandler<IMMessageArgs> IMMenuCommand;

        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;

        /// <summary>
        /// Resolves SR&lt;IMHandler&gt;.Instace on every access, with no field caching it.
        /// </summary>
        IMHandler iMHandler => SR< IMHandler>.Instace;
    }
}
