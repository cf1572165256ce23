/*
 * Plain text chat bubble. The constructor only stores the message and wires the selector, and all
 * layout waits for Loaded. Sent messages (SendOrReceive 0) align right on a #E0E5F5 background
 * with gToux1 collapsed; others align left on white with gToux2 collapsed. The text and avatar are
 * filled in after that. Selection and menu commands are forwarded through IMMessageSelected and
 * IMMenuCommand, as in the other IMMessageBase bubbles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMTextMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMTextMessage : UserControl, IMMessageBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this lookup happens for each
        /// instance before InitializeComponent.
        /// </summary>
        public IMMainWindow iMMainWindow = VWindow.Get<IMMainWindow>();
        public IMTextMessage()
        {
            InitializeComponent();
        }

        public IMTextMessage(IMMessageData message) : this()
        {
            this.IMMessage = message;
            // Layout is deferred to Loaded. Loaded can fire again when the control re-enters the
            // visual tree, and the handler then re-applies everything, including the avatar fetch.
            this.Loaded += IMTextMessage_Loaded;

            xRdo.Checked += (s, e) => { IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(true, this.IMMessage)); };
            xRdo.Unchecked += (s, e) => { IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(false, this.IMMessage)); };
        }

        private async void IMTextMessage_Loaded(object sender, RoutedEventArgs e)
        {
            if (IMMessage.SendOrReceive == 0)
            {
                gRoot.Margin = new Thickness(0, 0, 20, 0);
                xMessage.HorizontalAlignment = gRoot.HorizontalAlignment = HorizontalAlignment.Right;
                xMessageBubbleBox.Placement = Controls.BubbleBox.BubbleBoxPlacement.RightTop;
                xMessageBubbleBox.Margin = new Thickness(0, 0, 8, 0);
                bor.Background = CommonEx.Brush("#E0E5F5");
                // CornerRadius runs top-left, top-right, bottom-right, bottom-left. The sent
                // bubble therefore has a square top-right corner, and the received one a square
                // top-left corner.
                bor.CornerRadius = new CornerRadius(8, 0, 8, 8);
                gToux1.Width = 0;
            }
            else
            {
                gRoot.Margin = new Thickness(20, 0, 0, 0);
                xMessage.HorizontalAlignment = gRoot.HorizontalAlignment = HorizontalAlignment.Left;
                xMessageBubbleBox.Placement = Controls.BubbleBox.BubbleBoxPlacement.LeftTop;
                xMessageBubbleBox.Margin = new Thickness(8, 0, 0, 0);
                bor.CornerRadius = new CornerRadius(0, 8, 8, 8);
                bor.Background = CommonEx.Brush("#FFFFFF");
                gToux2.Width = 0;
            }
                
            xMessage.Text = IMMessage.content;
            if (IMMessage.SendOrReceive == 0)
                xTouxiang2.Source = await IMImage.GetTouxiang();
            else
                xTouxiang.Source = await IMImage.GetHeadPhoto(IMMessage.headImgUrl);
        }

        public void ShowTimestamp()
        {
            xTimestamp.Text = IMHandler.GetTime3(IMMessage.createTime);
            xTimestamp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only received messages (SendOrReceive 1) move: left margin 37 with the selector and 20
        /// without. Sent bubbles keep their right margin. A value other than 0 and 1 gets the left
        /// layout on Loaded but is never shifted here.
        /// </summary>
        public void IsShowSelector(bool isShow)
        {
            if (isShow)
            {
                xRdo.Visibility = Visibility.Visible;
                if (IMMessage.SendOrReceive == 1)
                    gRoot.Margin = new Thickness(37, 0, 0, 0);
            }
            else
            {
                xRdo.Visibility = Visibility.Collapsed;
                xRdo.IsChecked = false;
                if (IMMessage.SendOrReceive == 1)
                    gRoot.Margin = new Thickness(20, 0, 0, 0);
            }
        }

        public void IsEnabledSelector(bool isEnabled)
            => this.xRdo.IsEnabled = isEnabled;

        public event EventHandler<IMMessageArgs> IMMenuCommand;
        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;

        /// <summary>
        /// The URL is stored before reloading, so a later Loaded also uses the new value.
        /// </summary>
        public async void SetTouxiang(string headUrl)
        {
            this.IMMessage.headImgUrl = headUrl;
            if (IMMessage.SendOrReceive == 0)
                xTouxiang2.Source = await IMImage.GetTouxiang();
            else
                xTouxiang.Source = await IMImage.GetHeadPhoto(IMMessage.headImgUrl);
        }

        /// <summary>
        /// Recomputed from createTime on every read.
        /// </summary>
        public DateTime Time => IMHandler.GetDateTime2(IMMessage.createTime);
        public bool IsSelected => this.xRdo.IsChecked.Value;

        public ICommand MenuItemCommand
        {
            get
            {
                // Each read creates a new command. The parameter's ToString must name an
                // IMCommandMode member, or Enum.Parse throws.
                return new IMCommand(x =>
                {
                    IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), IMMessage));
                });
            }
        }

        public IMMessageData IMMessage { get; }
    }
}
