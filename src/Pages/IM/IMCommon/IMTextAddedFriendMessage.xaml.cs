/*
 * Notice line in the chat for a friend request or an accepted request. The message type picks
 * which of two text blocks becomes visible and receives surfaceName. It implements the same
 * IMMessageBase members as the bubbles, but shows no avatar image, so SetTouxiang only records the
 * URL.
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
    /// IMTextAddedFriendMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMTextAddedFriendMessage : UserControl, IMMessageBase
    {
        public IMTextAddedFriendMessage()
        {
            InitializeComponent();
        }

        public IMTextAddedFriendMessage(IMMessageData message) : this()
        {
            // Only the exact type applyAddFriend shows the request text; any other type, including
            // null, is shown as an accepted request.
            if (message.type== "applyAddFriend")// 申请信息
            {
                xNikoname2.Text = message.surfaceName;
                xApplyText.Visibility = Visibility.Visible;
            }
            else                                // 通过信息
            {
                xNikoname1.Text = message.surfaceName;
                xAddedText.Visibility = Visibility.Visible;
            }

            this.IMMessage = message;

            // Filled from timestamp here with its XAML visibility unchanged. ShowTimestamp later
            // overwrites it with the createTime format and makes it visible.
            xTimestamp.Text = IMHandler.GetTime(message.timestamp);

            xRdo.Checked += (s, e) => { IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(true, this.IMMessage)); };
            xRdo.Unchecked += (s, e) => { IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(false, this.IMMessage)); };
        }

        public void ShowTimestamp()
        {
            xTimestamp.Text = IMHandler.GetTime3(IMMessage.createTime);
            xTimestamp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// No margin changes here. Hiding unchecks the box, which raises Unchecked if it was
        /// checked.
        /// </summary>
        public void IsShowSelector(bool isShow)
        {
            if (isShow)
                xRdo.Visibility = Visibility.Visible;
            else
            {
                xRdo.Visibility = Visibility.Collapsed;
                xRdo.IsChecked = false;
            }
        }

        public void IsEnabledSelector(bool isEnabled)
            => this.xRdo.IsEnabled = isEnabled;

        public event EventHandler<IMMessageArgs> IMMenuCommand;
        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;

        /// <summary>
        /// Nothing is reloaded because this notice has no avatar element.
        /// </summary>
        public void SetTouxiang(string headUrl)
        {
            this.IMMessage.headImgUrl = headUrl;
        }

        public ICommand MenuItemCommand
        {
            get
            {
                // Parses the parameter text into IMCommandMode, throwing on an unknown name, and
                // raises IMMenuCommand with this message.
                return new IMCommand(x =>
                {
                    IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), IMMessage));
                });
            }
        }

        public DateTime Time => IMHandler.GetDateTime2(IMMessage.createTime);
        public bool IsSelected => this.xRdo.IsChecked.Value;
        public IMMessageData IMMessage { get; }
    }
}
