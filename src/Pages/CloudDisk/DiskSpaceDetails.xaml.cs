/*
 * Fetches the cloud disk capacity details once when the page loads, then fills the page with them.
 * It shows total and remaining space, a usage bar and a percentage label sized from the used
 * percentage, an optional countdown for gifted space, and a list of capacity records. When no
 * details come back, an empty-state panel replaces the list. The page's button only raises
 * ToDiskRenewEvent, so the host that subscribes decides what renewal does.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// DiskSpaceDetails.xaml 的交互逻辑
    /// </summary>
    public partial class DiskSpaceDetails : Page
    {
        public int DiskSpacefilter {
            get;set;
        }

        public delegate void DiskRenewHandler(object sender, RoutedEventArgs args);

        /// <summary>
        /// Raised by Button_Click with the click's own sender and args; when nothing has
        /// subscribed, the click does nothing.
        /// </summary>
        public event DiskRenewHandler ToDiskRenewEvent;
        public DiskSpaceDetails()
        {
            InitializeComponent();
        }

        private void ImgGoBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDiskSpaceObjs();
        }


        /// <summary>
        /// Runs on the UI thread from Page_Loaded, with the loading indicator shown only while the
        /// request is awaited. If obj is null, capacitys stays an empty list, so the empty-state
        /// branch at the end still runs safely.
        /// </summary>
        private async void LoadDiskSpaceObjs()
        {
            VLoding.Loading(true);
            DiskVolumObj obj = await CloudPhoneBLL.GetCapacityDetails();
            VLoding.Loading(false);
            double relative = 0;
            List<CapacityObj> capacitys = new List<CapacityObj>();
            if (obj != null) {
                lbTotalSpace.Content = obj.inTotal;
                lbSpaceLeft.Content = "剩余" + obj.surplus;
                relative = obj.relative.ToDouble();
                // Above 75% used, the remaining-space border is aligned left rather than keeping
                // its default alignment.
                if (relative > 75) {
                    bdLeftSpace.HorizontalAlignment = HorizontalAlignment.Left;
                }
                if (relative == 100)
                {
                    bdUsed.Width = bdTotal.Width;
                }
                else {
                    // The bar is 5.5 units wide per percentage point, with the percentage rounded
                    // up and a floor of 15. For example, 2.1% becomes 3 × 5.5 = 16.5, while 1%
                    // gives 5.5 and is raised to 15. At exactly 100% the bar copies bdTotal's
                    // width instead.
                    bdUsed.Width = Math.Ceiling(relative) * 5.5 < 15 ? 15 : Math.Ceiling(relative) * 5.5;
                }

                lbDetailsRelative.Content = relative.ToString() + "%";
                // The percentage label is placed with the same 5.5-per-point scale but without the
                // 15 floor, so at 1% it sits at 5.5.
                bdRelative.Margin = new Thickness(Math.Ceiling(relative) * 5.5, 8, 0, 0);
                if (obj.cloudPhoneGive.ToInt32() > 0)
                {
                    int giveDays = obj.giveDays;
                    int giveHours = obj.giveHours;
                    int giveMins = obj.giveMins;
                    lbFreeSpace.Content = obj.cloudPhoneGive + "GB";
                    // These are separate ifs, not else-ifs, so later matches overwrite earlier
                    // ones. For example, 0 days, 0 hours and 5 minutes first gives "剩0小时5分钟" and
                    // is then replaced by "剩5分钟". Three days or fewer turns the label red; more
                    // than three days keeps the default colour.
                    if (giveDays > 0 && giveDays <= 3)
                    {
                        lbExpireTime.Content = "剩" + giveDays.ToString() + "天" + giveHours.ToString() + "小时";
                        lbExpireTime.Foreground = CommonEx.Brush<SolidColorBrush>("#F04646");
                    }
                    if (giveDays > 3)
                    {
                        lbExpireTime.Content = "剩" + giveDays.ToString() + "天" + giveHours.ToString() + "小时";
                    }
                    if (giveDays == 0)
                    {
                        lbExpireTime.Content = "剩" + giveHours.ToString() + "小时" + giveMins.ToString() + "分钟";
                        lbExpireTime.Foreground = CommonEx.Brush<SolidColorBrush>("#F04646");
                    }
                    if (giveDays == 0 && giveHours == 0)
                    {
                        lbExpireTime.Content = "剩" + giveMins.ToString() + "分钟";
                        lbExpireTime.Foreground = CommonEx.Brush<SolidColorBrush>("#F04646");
                    }
                    if (giveDays == 0 && giveHours == 0 && giveMins == 0)
                    {
                        lbExpireTime.Content = "已过期";
                        lbExpireTime.Foreground = CommonEx.Brush<SolidColorBrush>("#F04646");
                    }
                }
                else {
                    spfreeSpace.Visibility = Visibility.Collapsed;
                }
                capacitys = obj.capacity;
            }
            if (capacitys.Count == 0)
            {
                spNullDetail.Visibility = Visibility.Visible;
                bdredord.Visibility = Visibility.Collapsed;
                // ItemsSource is set to null in both branches, so a list bound by an earlier load
                // is always detached before the new state is shown.
                xKuoRongDataRecord.ItemsSource = null;
            }
            else {
                spNullDetail.Visibility = Visibility.Collapsed;
                bdredord.Visibility = Visibility.Visible;
                xKuoRongDataRecord.ItemsSource = null;
                xKuoRongDataRecord.ItemsSource = capacitys;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ToDiskRenewEvent != null) {
                ToDiskRenewEvent(sender,e);
            }
        }
    }
}
