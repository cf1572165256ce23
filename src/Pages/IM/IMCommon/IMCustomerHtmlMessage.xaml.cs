/*
 * Shows one customer-content chat message as a bubble whose side, colour and avatar depend on
 * IMMessage.SendOrReceive: 0 puts it on the right, and any other value puts it on the left. The
 * message constructor stores the data, leaves layout to the Loaded handler, and turns xRdo check
 * changes into IMMessageSelected events. The mouse-up handler opens a modal window with the
 * content's title, the formatted time and the message body. Context-menu parameters are parsed
 * into IMCommandMode values and raised through IMMenuCommand with the message attached.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Controls;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMCustomerHtmlMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMCustomerHtmlMessage : UserControl, IMMessageBase
    {
        /// <summary>
        /// Resolved once when the control is built, and used as the Owner of the details dialog so
        /// that it opens modally over that window.
        /// </summary>
        public IMMainWindow iMMainWindow = VWindow.Get<IMMainWindow>();

        /// <summary>
        /// 右键命令
        /// </summary>
        public event EventHandler<IMMessageArgs> IMMenuCommand;

        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;

        /// <summary>
        /// Only builds the visual tree. The Loaded handler and the selector events are attached by
        /// the message constructor alone, and every member that reads IMMessage needs that
        /// constructor.
        /// </summary>
        public IMCustomerHtmlMessage()
        {
            InitializeComponent();
        }

        public IMCustomerHtmlMessage(IMMessageData message) : this()
        {
            IMMessage = message;
            // Side, margins, colours, avatar and text are all applied in the Loaded handler rather
            // than in the constructor.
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
        /// The avatar fetch is awaited before the title and description are assigned, so the text
        /// appears only after the image task completes.
        /// </summary>
        private async void IMTextMessage_Loaded(object sender, RoutedEventArgs e)
        {
            //头像
            if (IMMessage.SendOrReceive == 0)
            {
                //我
                gRoot.Margin = new Thickness(0, 0, 20, 0);
                xMessage.HorizontalAlignment = gRoot.HorizontalAlignment = HorizontalAlignment.Right;
                xMessageBubbleBox.Placement = BubbleBox.BubbleBoxPlacement.RightTop;
                xMessageBubbleBox.Margin = new Thickness(0, 0, 8, 0);
                xMessageBubbleBox.Background = CommonEx.Brush("#E0E5F5");
                // For own messages the left avatar column is shrunk to zero, and in the other
                // branch gToux2 is shrunk instead, so only one avatar slot takes space.
                gToux1.Width = 0;

                xTouxiang2.Source = await IMImage.GetTouxiang();
            }
            else
            {
                //他
                gRoot.Margin = new Thickness(20, 0, 0, 0);
                xMessage.HorizontalAlignment = gRoot.HorizontalAlignment = HorizontalAlignment.Left;
                xMessageBubbleBox.Placement = BubbleBox.BubbleBoxPlacement.LeftTop;
                xMessageBubbleBox.Margin = new Thickness(8, 0, 0, 0);
                xMessageBubbleBox.Background = CommonEx.Brush("#FFFFFF");
                gToux2.Width = 0;

                xTouxiang.Source = await IMImage.GetHeadPhoto(IMMessage.headImgUrl);
            }
            xMessage.Text = IMMessage.customerContent.title;
            xDesc.Text = IMMessage.customerContent.messageDescribe;

        }

        private void CustomerMsg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IMCustomerContent customerContent = IMMessage.customerContent;
            // The dialog receives Time formatted with DateTime.ToString() under the current
            // culture, not the GetTime3 text shown by ShowTimestamp.
            new winIMCustomer(customerContent.title, Time.ToString(), customerContent.messageBody) { Owner = iMMainWindow }.ShowDialog();
        }
        /// <summary>
        /// 右键命令
        /// </summary>
        public ICommand MenuItemCommand => new IMCommand(x => IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), IMMessage)));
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
            // For received messages the left margin grows from 20 to 37 to make room for the
            // selector. Hiding the selector also clears IsChecked, which raises
            // IMMessageSelected(false) if it was checked.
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
        /// The new URL is stored before the fetch, so the received branch loads it. The own branch
        /// ignores the URL and reloads the local avatar.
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
    }
}
