/*
 * Chat bubble for a star-coin gift message. It lays itself out as sent or received from
 * SendOrReceive, shows the coin amount, and lets a click try to claim the coins. The message's
 * recordId doubles as state: a positive value is claimable, -1 is shown as claimed and -2 as
 * expired. A claim attempt writes the new value to the in-memory message and, through
 * IMHandler.UpdateNativeMessageRecordId, to the stored record. Avatars load on Loaded, and the
 * radio button reports selection through IMMessageSelected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Pages.IM.IMClass;
using pelriLin.Windows;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// IMStarCoinMessage.xaml 的交互逻辑
    /// </summary>
    public partial class IMStarCoinMessage : UserControl, IMMessageBase
    {
        public IMStarCoinMessage()
        {
            InitializeComponent();
            // Registered for every instance. The handler acts only on giveStarNoteMsg messages
            // whose recordId is still positive.
            this.MouseLeftButtonDown += IMStarCoinMessage_MouseLeftButtonDown;
        }

        private async void IMStarCoinMessage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A settled gift has recordId -1 or -2, so further clicks on it skip the request.
            if (IMMessage.type == "giveStarNoteMsg" && IMMessage.recordId > 0)
            {
                var api = await VLogic.GetUserStaCoin(IMMessage.coinsNum, IMMessage.recordId);
                if (api.status == "300")                //重复领取
                {
                    // Sets xlqbg to half opacity, changes the xlqis label and persists -1 through
                    // the message id.
                    if (IMMessage.recordId != -1)
                    {
                        IMHandler h = SR<IMHandler>.Instace;
                        IMMessage.recordId = -1;
                        xlqbg.Opacity = 0.5;
                        xlqis.Text = "已领取";
                        await h.UpdateNativeMessageRecordId(IMMessage.id.Value, IMMessage.recordId);
                    }
                }
                else if (api.IsSuccess || api.status == "200")  //领取成功
                {
                    IMHandler h = SR<IMHandler>.Instace;
                    // IsSuccess maps to -1 and a status of 200 without IsSuccess maps to -2. These
                    // are the same values the constructor later reads back to choose the xlqis
                    // label.
                    IMMessage.recordId = api.IsSuccess ? -1 : -2;
                    xlqbg.Opacity = 0.5;
                    xlqis.Text = api.IsSuccess ? "已领取" : "已过期";
                    await h.UpdateNativeMessageRecordId(IMMessage.id.Value, IMMessage.recordId);
                    VToastBox.Show(VWindow.Get<IMMainWindow>(), api.IsSuccess ? "领取星币成功!" : "领取已过期!", 60, 170, 2000, api.IsSuccess ? VToastState.Success : VToastState.Warning);
                }
                else
                {
                    // Any other status leaves recordId positive, so the user can click again.
                    VToastBox.Show(VWindow.Get<IMMainWindow>(), "领取失败，请稍后重试!", 60, 170, 2000, VToastState.Warning);
                }
            }
        }

        /// <summary>
        /// Sent messages (SendOrReceive 0) align right with a 20-pixel right margin and name the
        /// recipient, preferring a non-blank remarkName over surfaceName. All others align left and
        /// show the claim state from recordId.
        /// </summary>
        public IMStarCoinMessage(IMMessageData message):this()
        {
            if (message.SendOrReceive == 0)
            {
                gRoot.Margin = new Thickness(0, 0, 20, 0);
                gRoot.HorizontalAlignment = HorizontalAlignment.Right;
                xMessageBubbleBox.Placement = Controls.BubbleBox.BubbleBoxPlacement.RightTop;
                xNickname.Text ="赠送给"+ (!string.IsNullOrWhiteSpace(message.remarkName)? message.remarkName: message.surfaceName);
            }
            else
            {
                gRoot.Margin = new Thickness(20, 0, 0, 0);
                gRoot.HorizontalAlignment = HorizontalAlignment.Left;
                xMessageBubbleBox.Placement = Controls.BubbleBox.BubbleBoxPlacement.LeftTop;
                xNickname.Text = "赠送给你";
                // A recordId of 0, or a negative value other than -1 and -2, matches no branch and
                // keeps the XAML defaults.
                if (message.recordId > 0)
                {
                    xlqbg.Opacity = 1;
                    xlqis.Text = "领取";
                }
                else if (message.recordId == -1)
                {
                    xlqbg.Opacity = 0.5;
                    xlqis.Text = "已领取";
                }
                else if (message.recordId == -2)
                {
                    xlqbg.Opacity = 0.5;
                    xlqis.Text = "已过期";
                }
            }
            xStarCoin.Text = message.coinsNum + "星币";

            // Set after the layout code, which reads message directly; the handlers and the other
            // members use IMMessage.
            this.IMMessage = message;

            // The avatar images are fetched asynchronously once the control has loaded.
            this.Loaded += IMStarCoinMessage_Loaded;

            // Checking or unchecking the radio button reports the change, together with this
            // message, to IMMessageSelected listeners.
            xRdo.Checked += (s, e) => { IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(true, this.IMMessage)); };
            xRdo.Unchecked += (s, e) => { IMMessageSelected?.Invoke(this, new IMMessageSelectedArgs(false, this.IMMessage)); };
        }

        private async void IMStarCoinMessage_Loaded(object sender, RoutedEventArgs e)
        {
            // Sent messages fill xTouxiang2 from GetTouxiang, which takes no URL; received ones
            // fill xTouxiang from headImgUrl.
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
        /// Showing the selector sets a 37-pixel left margin on either side. Hiding it unchecks the
        /// box, which raises Unchecked if it was checked, and restores the margin the constructor
        /// chose for the side.
        /// </summary>
        public void IsShowSelector(bool isShow)
        {
            if (isShow)
            {
                xRdo.Visibility = Visibility.Visible;
                gRoot.Margin = new Thickness(37, 0, 0, 0);
            }
            else
            {
                xRdo.Visibility = Visibility.Collapsed;
                xRdo.IsChecked = false;
                gRoot.Margin = IMMessage.SendOrReceive == 0 ? new Thickness(0, 0, 20, 0) : new Thickness(20, 0, 0, 0);
            }
        }

        public void IsEnabledSelector(bool isEnabled)
            => this.xRdo.IsEnabled = isEnabled;

        public event EventHandler<IMMessageArgs> IMMenuCommand;
        public event EventHandler<IMMessageSelectedArgs> IMMessageSelected;

        /// <summary>
        /// The URL is stored first so later avatar loads on Loaded use it too.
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
        /// Each read builds a new IMCommand. The parameter's ToString must name an IMCommandMode
        /// member, or Enum.Parse throws. The parsed mode and this message are then raised through
        /// IMMenuCommand.
        /// </summary>
        public ICommand MenuItemCommand
        {
            get
            {
                return new IMCommand(x =>
                {
                    IMMenuCommand?.Invoke(this, new IMMessageArgs((IMCommandMode)Enum.Parse(typeof(IMCommandMode), x.ToString()), IMMessage));
                });
            }
        }

        /// <summary>
        /// Recomputed from createTime on every read.
        /// </summary>
        public DateTime Time => IMHandler.GetDateTime2(IMMessage.createTime);
        public bool IsSelected => this.xRdo.IsChecked.Value;
        public IMMessageData IMMessage { get; }
    }
}
