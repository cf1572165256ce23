/*
 * Shows one image chat bubble. The message constructor aligns the bubble by direction and forwards
 * the selector's check and uncheck to IMMessageSelected. On the first Loaded event the control
 * fetches the avatar, uploads a pending outgoing file through the shared IMHandler, resolves a
 * local file with GetPath, and shows either the image or an error marker. Clicking the bubble
 * opens the resolved file. The remaining members fulfil IMMessageBase, so the chat list can show
 * timestamps, toggle multi-select and receive menu commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMImageMessage.xaml 的交互逻辑：图片消息
    /// </summary>
    public partial class IMImageMessage : UserControl, IMMessageBase
    {
        /// <summary>
        /// Stays null until a local file is resolved, and clicks do nothing while it is null.
        /// </summary>
        private string path;

        /// <summary>
        /// Leaves IMMessage null; members that read IMMessage need the other constructor.
        /// </summary>
        public IMImageMessage()
        {
            InitializeComponent();
        }

        public IMImageMessage(IMMessageData message) : this()
        {
            // 0 is a sent message: right-aligned with a 20-pixel right margin. Received messages
            // go left with a 20-pixel left margin.
            if (message.SendOrReceive == 0)
            {
                gRoot.Margin = new Thickness(0, 0, 20, 0);
                gRoot.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                gRoot.Margin = new Thickness(20, 0, 0, 0);
                gRoot.HorizontalAlignment = HorizontalAlignment.Left;
            }
            this.IMMessage = message;
            this.Loaded += Message_Loaded;
            this.xRdo.Checked += (s, e) => this.IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(true, this.IMMessage));
            this.xRdo.Unchecked += (s, e) => this.IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(false, this.IMMessage));
        }

        private async void Message_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed first, so the loading below runs once even if the control is loaded
            // again.
            this.Loaded -= Message_Loaded;
            if (this.IMMessage.SendOrReceive == 0)
            {
                this.xTouxiang2.Source = await IMImage.GetTouxiang();
                //未上传的先上传
                if (this.IMMessage.Status == 1)
                {
                    // The status check below runs after this await, so it sees the status this
                    // upload leaves behind.
                    await iMHandler.UploadFile(this.IMMessage);
                }
            }
            else
            {
                this.xTouxiang.Source = await IMImage.GetHeadPhoto(this.IMMessage.headImgUrl);
            }
            // Status 2 shows the error marker and skips fetching the file.
            if (this.IMMessage.Status == 2)
            {
                //上传失败
                this.xImgError.Visibility = Visibility.Visible;
                return;
            }
            var path = await GetPath();
            // A null path is also shown as an error, and path stays null, so clicks stay inert.
            if (path == null)
            {
                this.xImgError.Visibility = Visibility.Visible;
                return;
            }
            this.path = path;
            this.xImage.Source = CommonEx.Image(path);
            // NaN is WPF's Auto size, so the box fits the loaded image instead of its placeholder
            // size.
            this.xRoot.Width = double.NaN;
            this.xRoot.Height = double.NaN;
            this.xRoot.Background = CommonEx.Brush("Transparent");
        }

        private void xRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (path != null)
            {
                WindowsShell.Start(path);
            }
        }

        public void ShowTimestamp()
        {
            this.xTimestamp.Text = IMHandler.GetTime3(this.IMMessage.createTime);
            this.xTimestamp.Visibility = Visibility.Visible;
        }

        public void IsShowSelector(bool isShow)
        {
            this.xRdo.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
            if (!isShow)
            {
                // Unchecking raises Unchecked, so hiding the selector also reports a deselection
                // through IMMessageSelected.
                this.xRdo.IsChecked = false;
            }
            // Only received messages shift: the left margin grows from 20 to 37 while the selector
            // shows. Sent messages keep their right margin.
            if (this.IMMessage.SendOrReceive == 1)
            {
                this.gRoot.Margin = new Thickness(isShow ? 37 : 20, 0, 0, 0);
            }
        }

        public void IsEnabledSelector(bool isEnabled)
        {
            this.xRdo.IsEnabled = isEnabled;
        }

        public async void SetTouxiang(string headUrl)
        {
            // The URL is stored for both directions, but sent messages show the user's own avatar
            // from GetTouxiang.
            this.IMMessage.headImgUrl = headUrl;
            if (this.IMMessage.SendOrReceive == 0)
                this.xTouxiang2.Source = await IMImage.GetTouxiang();
            else
                this.xTouxiang.Source = await IMImage.GetHeadPhoto(this.IMMessage.headImgUrl);
        }

        /// <summary>
        /// A new command is built on each read; the parameter's text is parsed by name, so "Delete"
        /// becomes IMCommandMode.Delete, and a name that matches no member throws from Enum.Parse.
        /// </summary>
        public ICommand MenuItemCommand => new IMCommand(x => this.IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), this.IMMessage)));
        public event EventHandler<IMMessageArgs> IMMenuCommand;
        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;
        /// <summary>
        /// Read again on every access from SR&lt;IMHandler&gt;.Instace, not stored in this control.
        /// </summary>
        private IMHandler iMHandler => SR<IMHandler>.Instace;
        public DateTime Time => IMHandler.GetDateTime2(this.IMMessage.createTime);
        public bool IsSelected => this.xRdo.IsChecked.Value;
        public IMMessageData IMMessage { get; }

        /// <summary>
        /// 图片的本地路径(下载后缓存)
        /// </summary>
        protected virtual System.Threading.Tasks.ValueTask<string> GetPath()
        {
            // Virtual so that IMGifMessage can take its file from the GIF location instead.
            return IMImage.GetImagePath(this.IMMessage.fileUrl, this.IMMessage.fileName);
        }
    }
}
