/*
 * Shows one video message as a chat bubble, placed on the right for sent messages and on the left
 * otherwise. On load it fetches the avatar. A sent message goes through Upload, which uploads
 * while Status is 1 and then shows either a failure icon or the preview depending on the status. A
 * received message goes straight to PreviewImage. PreviewImage swaps the placeholder for the
 * thumbnail or a failure icon, and a click opens the video path through the shell. The selector
 * radio and the menu command report the held IMMessage through the control's two events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMVideoMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMVideoMessage : UserControl, IMMessageBase
    {
        public IMVideoMessage()
        {
            InitializeComponent();
        }
        public IMVideoMessage(IMMessageData message) : this()
        {
            // SendOrReceive 0 marks a sent message, which is right-aligned with a 20 px gap. Any
            // other value is laid out as received, on the left.
            if (message.SendOrReceive == 0)
            {
                gRoot.Margin = new Thickness(0, 0, 20, 0);
                gRoot.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else
            {
                gRoot.Margin = new Thickness(20, 0, 0, 0);
                gRoot.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            this.IMMessage = message;
            this.Loaded += IMVideoMessage_Loaded;
            // Checking or unchecking the selector reports this message to IMMessageSelected
            // listeners with true or false.
            this.xRdo.Checked += (s
                , e) => this.IMMessageSelected?.Invoke(this
                , new IMMessageSelectedArgs(true, this.IMMessage));
            this.xRdo.Unchecked += (s
                , e) => this.IMMessageSelected?.Invoke(this
                , new IMMessageSelectedArgs(false, this.IMMessage));
        }

        private async void IMVideoMessage_Loaded(object sender, RoutedEventArgs e)
        {
            // The fixed 150 by 150 box holds the placeholder until PreviewImage either keeps that
            // size for the failure icon or switches it to auto size.
            this.xgrid.Width = 150;
            this.xgrid.Height = 150;
            if (this.IMMessage.SendOrReceive == 0)
            {
                //获取发送头像
                this.xTouxiang2.Source = await IMImage.GetTouxiang();
                // Sent messages reach PreviewImage only through Upload, once the status is 0.
                // Received ones preview straight away.
                this.Upload();
            }
            else
            {
                //获取接受头像
                this.xTouxiang.Source = await IMImage.GetHeadPhoto(this.IMMessage.headImgUrl);
                //设置预览图
                this.PreviewImage();
            }
        }

        private async void Upload()
        {
            //判断是否已经上传
            if (this.IMMessage.Status == 1)
            {
                // Status 1 triggers the upload, and the current placeholder child is made visible
                // while UploadFile is awaited.
                this.xRoot.Child.Visibility = System.Windows.Visibility.Visible;
                await iMHandler.UploadFile(this.IMMessage);
            }
            // These are separate ifs, so the status is read again after the awaited upload. A
            // status of 2 shows the failure icon and error mark, 0 shows the preview, and any
            // other value leaves the view unchanged.
            if (this.IMMessage.Status == 2)
            {
                //上传失败
                this.xgrid.IsEnabled = false;
                this.xRoot.Background = CommonEx.Brush("#E4E4E4");
                this.xRoot.Child = new Image() { 
                    Width = 74, 
                    Height = 74,
                    Stretch = Stretch.Fill,
                    Source= new BitmapImage(new Uri("/Resource/images/shibai_im_icon.png", UriKind.RelativeOrAbsolute))
                };
                this.xImgError.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            if (this.IMMessage.Status == 0)
            {
                //已上传成功，设置预览图
                PreviewImage();
                return;
            }
        }
        /// <summary>
        /// 预览图
        /// </summary>
        private async void PreviewImage()
        {
            // The callback lets IMImage reveal the current placeholder child while it works. The
            // result is null when no preview could be obtained.
            var preview = await IMImage.GetPreviewImage(this.IMMessage.thumbnail, System.IO.Path.GetFileName(this.IMMessage.thumbnail), () =>
            {
                this.xRoot.Child.Visibility = System.Windows.Visibility.Visible;
            }, 1);
            // The placeholder is dropped only after the await, so it stays up until the preview
            // request finishes.
            this.xRoot.Child = null;
            if (preview == null)
            {
                //下载预览图失败
                this.xgrid.IsEnabled = false;
                this.xRoot.Background = CommonEx.Brush("#E4E4E4");
                this.xRoot.Child = new Image()
                {
                    Width = 74,
                    Height = 74,
                    Stretch = Stretch.Fill,
                    Source = new BitmapImage(new Uri("/Resource/images/shibai_im_icon.png", UriKind.RelativeOrAbsolute))
                };
                // The error mark is shown only for sent messages, and received ones get the gray
                // icon alone.
                if (this.IMMessage.SendOrReceive == 0)
                    this.xImgError.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            // NaN restores auto sizing, so the box fits the preview instead of the 150 by 150 set
            // on load.
            this.xgrid.Width = double.NaN;
            this.xgrid.Height = double.NaN;
            this.xRoot.Background = CommonEx.Brush("Transparent");

            //若使用网络图片，需要缓存，否则放大缩小时，会重新加载。
            this.xRoot.Child = new Image() { Source = preview, Stretch = Stretch.Uniform };
            this.lblTime.Content = this.IMMessage.fileTime;
            this.xVideoTime.Visibility = System.Windows.Visibility.Visible;
            this.xImgBofang.Source = new BitmapImage(new Uri("/Resource/images/bofang_ke_icon.png", UriKind.RelativeOrAbsolute));
        }

        private async void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The path comes from GetVideoPath for the message's file URL and name, and
            // WindowsShell.Start opens it.
            WindowsShell.Start(await IMImage.GetVideoPath(this.IMMessage.fileUrl, this.IMMessage.fileName));
        }

        public void ShowTimestamp()
        {
            this.xTimestamp.Text = IMHandler.GetTime3(this.IMMessage.createTime);
            this.xTimestamp.Visibility = System.Windows.Visibility.Visible;
        }

        public void IsShowSelector(bool isShow)
        {
            if (isShow)
            {
                // Received messages shift from a 20 to a 37 px left gap to make room for the
                // selector, while sent messages keep their right-side margin.
                this.xRdo.Visibility = System.Windows.Visibility.Visible;
                //接收文件
                if (this.IMMessage.SendOrReceive == 1)
                    this.gRoot.Margin = new Thickness(37, 0, 0, 0);
            }
            else
            {
                this.xRdo.Visibility = System.Windows.Visibility.Collapsed;
                // Unchecking while hiding raises Unchecked, so a selected message is reported as
                // deselected before the selector disappears.
                this.xRdo.IsChecked = false;
                //接收文件
                if (this.IMMessage.SendOrReceive == 1)
                    this.gRoot.Margin = new Thickness(20, 0, 0, 0);
            }
        }

        public void IsEnabledSelector(bool isEnabled)
        {
            this.xRdo.IsEnabled = isEnabled;
        }

        public async void SetTouxiang(string headUrl)
        {
            // The new URL is stored on the message first. Sent messages ignore it and reload the
            // user's own avatar from GetTouxiang.
            this.IMMessage.headImgUrl = headUrl;
            //更新头像
            if (this.IMMessage.SendOrReceive == 0)
            {
                //发送文件
                this.xTouxiang2.Source = await IMImage.GetTouxiang();
            }
            else
            {
                //接收文件
                this.xTouxiang.Source = await IMImage.GetHeadPhoto(this.IMMessage.headImgUrl);
            }
        }

        public ICommand MenuItemCommand
        {
            get
            {
                // Each get builds a new IMCommand. The parameter's text must parse as an
                // IMCommandMode name or value, or Enum.Parse throws.
                return new IMCommand(
                    x =>
                     {
                         this.IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), this.IMMessage));
                     });
            }
        }
        public event EventHandler<IMMessageArgs> IMMenuCommand;
        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;
        /// <summary>
        /// Read from SR&lt;IMHandler&gt;.Instace on every access, and nothing is cached in this
        /// control.
        /// </summary>
        private IMHandler iMHandler { get => SR<IMHandler>.Instace; }
        public DateTime Time => IMHandler.GetDateTime2(this.IMMessage.createTime);

        public bool IsSelected => this.xRdo.IsChecked.Value;

        /// <summary>
        /// Only the message constructor assigns this, and only that constructor subscribes Loaded
        /// and the selector events, so the parameterless constructor yields an inert control.
        /// </summary>
        public IMMessageData IMMessage { get; } = null;
    }
}
