/*
 * Code-behind for a card that shows one cloud phone's state and greys out or restricts its action
 * buttons. Dependency properties carry the bound name, validity text and colour strings, while
 * plain properties hold the record's status codes. UserControl_Loaded picks an expired or busy
 * state from OverTiem, areaStatus, backupStatus and snapRecoveryStatus, greys the card through
 * SetIsEnabled and shows xgif with a message. Loading lets a caller toggle that busy state later,
 * and SetIsEnabled reads the stored RebootOrReSet to decide whether xgif is shown. Both paths end
 * in Settings, which re-disables the action groups that authPhone or phoneAuthStatus forbid, so
 * those limits survive re-enabling.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using pelriLin.Business;
using pelriLin.Windows;

namespace pelriLin.Controls
{
    /// <summary>
    /// PhoneItem.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneItem : UserControl
    {
        /// <summary>
        /// Bound display name, defaulting to an empty string.
        /// </summary>
        public static readonly DependencyProperty PhoneNameProperty = DependencyProperty.Register("PhoneName", typeof(string), typeof(PhoneItem), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty ValidDaysProperty = DependencyProperty.Register("ValidDays", typeof(string), typeof(PhoneItem), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Colours are held as hex strings rather than brushes, and both default to "#999999".
        /// </summary>
        public static readonly DependencyProperty ValidTimeColorProperty = DependencyProperty.Register("ValidTimeColor", typeof(string), typeof(PhoneItem), new FrameworkPropertyMetadata("#999999"));

        public static readonly DependencyProperty ValidTimeStringColorProperty = DependencyProperty.Register("ValidTimeStringColor", typeof(string), typeof(PhoneItem), new FrameworkPropertyMetadata("#999999"));

        public PhoneItem()
        {
            InitializeComponent();
        }

        public string SN { get; set; }

        public string IP { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// When true, UserControl_Loaded treats the card as expired and skips every other status
        /// check.
        /// </summary>
        public bool OverTiem { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// A value of 1 makes Settings disable the rename, reset and restart groups and set the
        /// authorised label.
        /// </summary>
        public int phoneAuthStatus { get; set; }

        /// <summary>
        /// A value of 1 is checked before phoneAuthStatus everywhere, so it wins when both are 1
        /// and disables the rewen, rename and reset groups.
        /// </summary>
        public int authPhone { get; set; }

        /// <summary>
        /// A value of 1 or 2 clears the auth-state label, and any other value shows the shared
        /// text.
        /// </summary>
        public int screenShareStatus { get; set; }

        public long userCardId { get; set; }
        public string roomExtranetIp { get; set; }
        public int areaId { get; set; }

        public string areaName { get; set; }
        /// <summary>
        /// Nullable status codes read only at load: areaStatus 2 or 3, backupStatus 2 and
        /// snapRecoveryStatus 2 each put the card into a busy state, checked in that order.
        /// </summary>
        public int? areaStatus { get; set; }
        public int? backupStatus { get; set; }
        public int? snapRecoveryStatus { get; set; }

        public string PhoneName
        {
            get { return (string)GetValue(PhoneNameProperty); }
            set { SetValue(PhoneNameProperty, value); }
        }

        public string ValidDays
        {
            get { return (string)GetValue(ValidDaysProperty); }
            set { SetValue(ValidDaysProperty, value); }
        }

        public string ValidTimeColor
        {
            get { return (string)GetValue(ValidTimeColorProperty); }
            set { SetValue(ValidTimeColorProperty, value); }
        }

        public string ValidTimeStringColor
        {
            get { return (string)GetValue(ValidTimeStringColorProperty); }
            set { SetValue(ValidTimeStringColorProperty, value); }
        }
        /// <summary>
        /// A value of -1 means no operation is running, and any value of 0 or more makes
        /// SetIsEnabled show xgif.
        /// </summary>
        public int RebootOrReSet = -1;
        /// <summary>
        /// Mirrors the flag last passed to Loading.
        /// </summary>
        public bool DontOpFlag = false;
        /// <summary>
        /// Passing true greys the card and hides the operate button, and false restores it. A blank
        /// Msg leaves the previous lbReMsg text in place.
        /// </summary>
        public void Loading(bool flag, string Msg = "", int rebootOrReSet = -1)
        {
            // Must be stored before SetIsEnabled runs, because that method reads it to show or
            // hide xgif. For example, Loading(true, "...", 0) shows the animation, while
            // Loading(false) hides it again.
            RebootOrReSet = rebootOrReSet;
            this.DontOpFlag = flag;
            SetIsEnabled(!flag);
            if (!string.IsNullOrWhiteSpace(Msg))
            {
                this.lbReMsg.Content = Msg;
            }
            // SetIsEnabled has already ended in Settings, so these branches re-set the same label
            // and, for authPhone, disable the same buttons directly.
            if (authPhone == 1)
            {
                this.lbPhoneAuthState.Content = "获取的云手机";
                btnRewen.IsEnabled = false;
                btnUpdateName.IsEnabled = false;
                btnReset.IsEnabled = false;
                return;
            }
            if (phoneAuthStatus == 1)
            {
                this.lbPhoneAuthState.Content = "已授权";
                return;
            }
            if (screenShareStatus == 1 || screenShareStatus == 2)
            {
                this.lbPhoneAuthState.Content = null;
                return;
            }
            else
            {
                this.lbPhoneAuthState.Content = "已分享";
            }
        }


        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRewen_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Each card creates its own upload window instance when the control is constructed.
        /// </summary>
        public winUploadFile winUploadFile = new winUploadFile();
        /// <summary>
        /// Toggles the card between its enabled look (transparent root, light blue xb, operate
        /// button visible) and its greyed look (light grey root and xb, operate button hidden).
        /// </summary>
        private void SetIsEnabled(bool isEnabled)
        {
            if (RebootOrReSet > -1)
            {
                xgif.Visibility = Visibility.Visible;
            }
            else
            {
                xgif.Visibility = Visibility.Hidden;
            }


            if (!isEnabled)
            {
                btnOperate.Visibility = Visibility.Hidden;
                root.Background = CommonEx.Brush("#F4F4F4");
                xb.Background = CommonEx.Brush("#E1E1E1");
            }
            else
            {
                btnOperate.Visibility = Visibility.Visible;
                root.Background = CommonEx.Brush("Transparent");
                xb.Background = CommonEx.Brush("#E7EDFE");
            }

            // Each action button sits in its own StackPanel, and both the panel and its children
            // are toggled. If a button is moved out of a StackPanel in XAML, the as-cast yields
            // null and this line throws.
            foreach (var item in (btnUpdateName.Parent as StackPanel).Children)
            {
                ((UIElement)item).IsEnabled = isEnabled;
            }
            (btnUpdateName.Parent as StackPanel).IsEnabled = isEnabled;
            foreach (var item in (btnUpload.Parent as StackPanel).Children)
            {
                ((UIElement)item).IsEnabled = isEnabled;
            }
            (btnUpload.Parent as StackPanel).IsEnabled = isEnabled;
            foreach (var item in (btnReset.Parent as StackPanel).Children)
            {
                ((UIElement)item).IsEnabled = isEnabled;
            }
            (btnReset.Parent as StackPanel).IsEnabled = isEnabled;
            foreach (var item in (btnRestart.Parent as StackPanel).Children)
            {
                ((UIElement)item).IsEnabled = isEnabled;
            }
            (btnRestart.Parent as StackPanel).IsEnabled = isEnabled;
            // Every child of the operate Grid must be a FrameworkElement. xgif is skipped so it
            // stays enabled and keeps receiving the mouse clicks used to cancel a site switch.
            foreach (FrameworkElement item in (btnOperate.Parent as Grid).Children)
            {
                if (item.Name == "xgif")
                    continue;
                item.IsEnabled = isEnabled;

            }
            xb.IsEnabled = isEnabled;
            // Runs last so the authorisation limits are reapplied after a blanket enable.
            Settings();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            xgif.IsVisibleChanged += Xgif_IsVisibleChanged;
            // SetIsEnabled(false) hides btnOperate, so the button is made visible again afterwards
            // to keep it shown on an expired card.
            if (OverTiem)
            {
                this.SetIsEnabled(false);
                lbValidStr.Text = "已过期 ";
                btnOperate.Visibility = Visibility.Visible;
            }
            else
            {
                if (this.areaStatus == 2 || this.areaStatus == 3)
                {
                    this.SetIsEnabled(false);
                    // Set explicitly because SetIsEnabled hides xgif while RebootOrReSet is still
                    // -1.
                    xgif.Visibility = Visibility.Visible;
                    // Status 2 means a site switch is in progress and adds a click-to-cancel on
                    // xgif. Status 3 only shows the restoring message.
                    if (this.areaStatus == 2)
                    {
                        lbReMsg.Content = "站点切换中...";

                        xgif.MouseLeftButtonDown += async (s, c) =>
                        {
                            if (VDialogBox.Show("是否取消站点切换？", "提示", System.Windows.MessageBoxButton.OKCancel))
                            {
                                // If IsSuccess is false, nothing is shown and the card keeps its
                                // busy state.
                                var result = await VLogic.AreaSiteSwitchSuspend(userCardId);
                                if (result.IsSuccess)
                                {
                                    // The list is reloaded only when the current page is the
                                    // cloud-phone List.
                                    if (VWindow.GetCurenntPage<Pages.CloudPhone.List>() is Pages.CloudPhone.List ls)
                                    {
                                        ls.ReLoad();
                                    }
                                }
                            }
                        };
                    }
                    else
                        lbReMsg.Content = "站点还原中...";
                }
                else if (this.backupStatus == 2)
                {
                    this.SetIsEnabled(false);
                    xgif.Visibility = Visibility.Visible;
                    lbReMsg.Content = "正在备份...";
                }
                else if(this.snapRecoveryStatus == 2)
                {
                    this.SetIsEnabled(false);
                    xgif.Visibility = Visibility.Visible;
                    lbReMsg.Content = "正在还原...";
                }
                
            }
            // Also runs on the idle path, where SetIsEnabled is never called, so the auth label is
            // always set.
            Settings();
        }
        /// <summary>
        /// Only ever disables groups or sets the label and never re-enables anything, so
        /// re-enabling depends on SetIsEnabled running first. The upload group is never touched
        /// here.
        /// </summary>
        private void Settings()
        {
            if (authPhone == 1)
            {
                this.lbPhoneAuthState.Content = "获取的云手机";

                foreach (var item in (btnRewen.Parent as StackPanel).Children)
                {
                    ((UIElement)item).IsEnabled = false;
                }
                (btnRewen.Parent as StackPanel).IsEnabled = false;
                foreach (var item in (btnUpdateName.Parent as StackPanel).Children)
                {
                    ((UIElement)item).IsEnabled = false;
                }
                (btnUpdateName.Parent as StackPanel).IsEnabled = false;

                foreach (var item in (btnReset.Parent as StackPanel).Children)
                {
                    ((UIElement)item).IsEnabled = false;
                }
                (btnReset.Parent as StackPanel).IsEnabled = false;

                return;
            }

            if (phoneAuthStatus == 1)
            {
                this.lbPhoneAuthState.Content = "已授权";
                foreach (var item in (btnUpdateName.Parent as StackPanel).Children)
                {
                    ((UIElement)item).IsEnabled = false;
                }
                (btnUpdateName.Parent as StackPanel).IsEnabled = false;
                foreach (var item in (btnReset.Parent as StackPanel).Children)
                {
                    ((UIElement)item).IsEnabled = false;
                }
                (btnReset.Parent as StackPanel).IsEnabled = false;
                foreach (var item in (btnRestart.Parent as StackPanel).Children)
                {
                    ((UIElement)item).IsEnabled = false;
                }
                (btnRestart.Parent as StackPanel).IsEnabled = false;
                return;
            }
            // Reached only when neither authPhone nor phoneAuthStatus is 1.
            if (screenShareStatus == 1 || screenShareStatus == 2)
            {
                this.lbPhoneAuthState.Content = null;
            }
            else
            {
                this.lbPhoneAuthState.Content = "已分享";
            }
        }

        private void Xgif_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// UI.GetTag must return a Label for the panel, otherwise the lb.Tag line throws. The Tag
        /// string "1" or "0" is changed only while the panel is enabled.
        /// </summary>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var sp = sender as StackPanel;
            var lb = UI.GetTag(sp) as Label;
            if (sp.IsEnabled)
            {
                lb.Tag = "1";
            }
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var sp = sender as StackPanel;
            var lb = UI.GetTag(sp) as Label;
            if (sp.IsEnabled)
            {
                lb.Tag = "0";
            }
        }

        /// <summary>
        /// SetIsEnabled disables xb, so these hover handlers fire only on an enabled card and
        /// cannot overwrite the grey background.
        /// </summary>
        private void xb_MouseEnter(object sender, MouseEventArgs e)
        {
            xb.Background = CommonEx.Brush("#DBE3FB");
        }

        private void xb_MouseLeave(object sender, MouseEventArgs e)
        {
            xb.Background = CommonEx.Brush("#E7EDFE");
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new shadow is created on every enter and removed on leave.
            this.Effect = new DropShadowEffect()
            {
                BlurRadius = 8,
                Color = CommonEx.Color("#3666F2"),
                Opacity = 0.09,
                ShadowDepth = 3,
                Direction = -90
            };
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Effect = null;
        }
        /// <summary>
        /// Lets a click anywhere on the panel act as a click on its button. The first child must be
        /// a Button, otherwise the cast gives null and the call throws.
        /// </summary>
        private void SPClick_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (((sender as StackPanel).Children[0]) as Button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
