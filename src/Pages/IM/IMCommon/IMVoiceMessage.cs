/*
 * Shows one voice message as a bubble that is always laid out on the left like a received message,
 * with the sender's avatar fetched once the control loads. A radio selector reports selection
 * changes through IMMessageSelected and shifts the bubble when it is shown or hidden. The context
 * menu command turns its parameter into an IMCommandMode for IMMenuCommand. The message lives in
 * IMMessage, which only the constructor taking it assigns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMVoiceMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMVoiceMessage : UserControl, IMMessageBase
    {
        public IMVoiceMessage()
        {
            InitializeComponent();
        }
        public IMVoiceMessage(IMMessageData message) : this()
        {
            // Every voice message gets the left layout with a 20 px gap, whatever its
            // SendOrReceive value.
            this.gRoot.Margin = new Thickness(20, 0, 0, 0);
            this.gRoot.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            this.IMMessage = message;
            // The avatar is fetched only after the control loads, using the URL held on the
            // message at that time.
            this.Loaded += IMTextMessage_Loaded;
            //定义选中和关闭的事件
            this.xRdo.Checked += (s
                 , e) => this.IMMessageSelected?.Invoke(this
                 , new IMMessageSelectedArgs(true, this.IMMessage));
            this.xRdo.Unchecked += (s
                , e) => this.IMMessageSelected?.Invoke(this
                , new IMMessageSelectedArgs(false, this.IMMessage));

        }

        private async void IMTextMessage_Loaded(object sender, RoutedEventArgs e)
        {
            //获取接受头像
            this.xTouxiang.Source = await IMImage.GetHeadPhoto(this.IMMessage.headImgUrl);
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
                this.xRdo.Visibility = System.Windows.Visibility.Visible;

                // The gap widens from 20 to 37 px while the selector is visible. Hiding restores
                // 20 and unchecks the selector, which raises Unchecked and reports deselection.
                this.gRoot.Margin = new Thickness(37, 0, 0, 0);
            }
            else
            {
                this.xRdo.Visibility = System.Windows.Visibility.Collapsed;
                this.xRdo.IsChecked = false;
                this.gRoot.Margin = new Thickness(20, 0, 0, 0);
            }
        }

        public void IsEnabledSelector(bool isEnabled)
        {
            this.xRdo.IsEnabled = isEnabled;
        }
        /// <summary>
        /// 设置头像
        /// </summary>
        /// <param name="headUrl">头像url</param>
        public async void SetTouxiang(string headUrl)
        {
            //更新头像
            this.IMMessage.headImgUrl = headUrl;
            // The URL is stored on the message before fetching, so a later Loaded reads the same
            // URL.
            this.xTouxiang.Source = await IMImage.GetHeadPhoto(this.IMMessage.headImgUrl);
        }

        public ICommand MenuItemCommand
        {
            get
            {
                // A fresh IMCommand is built on each get. The parameter's text must name or number
                // an IMCommandMode member, or Enum.Parse throws.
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
        /// Recomputed from createTime through IMHandler.GetDateTime2 on each read.
        /// </summary>
        public DateTime Time => IMHandler.GetDateTime2(this.IMMessage.createTime);

        public bool IsSelected => this.xRdo.IsChecked.Value;

        public IMMessageData IMMessage { get; } = null;
    }
}
