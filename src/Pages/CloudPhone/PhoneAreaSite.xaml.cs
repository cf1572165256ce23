/*
 * Lets the user move one of their cloud phones to another area site. On load the page reports a
 * visit and fetches the user's phones. If there are none it shows an empty-state panel; otherwise
 * it fills the phone combo box and builds the site list. Each site's room IP is pinged at the same
 * time, the sites are sorted by round-trip time, and each becomes a colour-coded radio item. The
 * page remembers the chosen site and the chosen phone, and enables the OK button once both are
 * set. OK asks for confirmation and then starts the switch through the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelriLin;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;
using static pelriLin.Business.VDataReporting;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// PhoneAreaSite.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneAreaSite : Page
    {
        /// <summary>
        /// Radio item last checked by the user, or checked for them when a phone is picked. The OK
        /// handler reads its Uid (the area id as text) and its AreaName.
        /// </summary>
        private PhoneAreaSiteItem SelectAreaSite = null;
        /// <summary>
        /// Phone picked in the combo box. The OK handler needs its id and its current areaId, so OK
        /// must not be clicked before a phone is picked.
        /// </summary>
        private CloudPhoneObj SelectCloudPhoneObj = null;
        public PhoneAreaSite()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Every time the page is loaded it reports a visit and reloads the phone list; the site
        /// list is loaded from there.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            VContext.DataReporting.Report(new { username = VContext.User.username, timestamp = CommonEx.MillisecondTimestampUTC1970, visitType = VDRVisitType._17 }, null, true);
            cmbChoosePhone.SetIsOpenScrollViewer(xScrollViewer);
            ShowPhoneList();
        }

        /// <summary>
        /// Awaits the phone list. The site list is fetched only when at least one phone exists; an
        /// empty list shows the default panel and hides the site view.
        /// </summary>
        private async void ShowPhoneList()
        {
            List<CloudPhoneObj> phoneList = await CloudPhoneBLL.GetCloudPhoneObjs();
            if (phoneList.Count <= 0)
            {
                //没有真机  
                spBackUpDefault.Visibility = Visibility.Visible;
                AreaSiteView.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                // The diskName member is used both as the shown text and as the value of each
                // combo entry.
                cmbChoosePhone.DisplayName = "diskName";
                cmbChoosePhone.DisplayValue = "diskName";
                cmbChoosePhone.DataSource = phoneList;

                ShowAreaSiteList();
            }

        }

        /// <summary>
        /// Runs for mouse clicks and also from each item's Checked event, which passes null for the
        /// event args; the args are never read. The selection is always recorded, but OK is enabled
        /// only when a phone is also selected.
        /// </summary>
        private void SetMealItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is PhoneAreaSiteItem item)
            {
                SelectAreaSite = item;
                if(this.cmbChoosePhone.SelectedValue != null)
                {
                    this.btnOk.IsEnabled = true;
                }
            }

        }

        /// <summary>
        /// Sends the user to the main window's buy-and-renew menu so they can get a phone when they
        /// have none.
        /// </summary>
        private void btnbuyPhone_Click(object sender, RoutedEventArgs e)
        {
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2, "");
        }

        /// <summary>
        /// Handles a phone being chosen. It records the phone, puts its disk name into the combo
        /// box as dark-grey text, and checks the radio item for the phone's current site.
        /// </summary>
        private void cmbChoneList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            // Selection events raised while the page is still loading are ignored, so nothing is
            // recorded until the page is ready.
            if (!IsLoaded)
            {
                return;
            }
            VComboBox source = sender as VComboBox;
            CloudPhoneObj value = e.Value as CloudPhoneObj;
            SelectCloudPhoneObj = value;
            source.Inlines.Clear();
            string text = value.diskName;
            source.Inlines.Add(new Run(text)
            {
                Foreground = CommonEx.Brush("#333333")
            });

            // OK is enabled here only if a site was already chosen; otherwise the site check below
            // can enable it.
            if (this.SelectAreaSite != null)
            {
                this.btnOk.IsEnabled = true;
            }
            // Checking the item whose Uid equals the phone's areaId raises Checked, and that sets
            // SelectAreaSite and enables OK. Example: a phone with areaId 3 checks the item with
            // Uid "3". If the site list has not finished loading yet, no item matches.
            foreach (PhoneAreaSiteItem child in this.xAreaSiteList.Children)
            {
                if (child.Uid == SelectCloudPhoneObj.areaId.ToString())
                {
                    child.IsChecked = true;
                    break;
                }
            }
            
        }
        /// <summary>
        /// Does nothing when the chosen site is already the phone's site, because both sides are
        /// compared as text: areaId 3 gives "3", which equals Uid "3".
        /// </summary>
        private async void btnOkButton_Click(object sender, RoutedEventArgs e)
        {
            if(this.SelectCloudPhoneObj.areaId.ToString() != this.SelectAreaSite.Uid)
            {
                bool flag = VDialogBox.Show("是否确定切换到" + this.SelectAreaSite.AreaName + "？切换大约需要4小时，切换期间云手机将不可操作，确定切换站点吗？", "提示", MessageBoxButton.OKCancel);
                if (flag)
                {
                    // Uid was built from areaId.ToString(), so Convert.ToInt32 turns it back into
                    // the numeric area id the server call expects.
                    ApiResult<DataEx<AreaSite>> apiResult = await VLogic.AreaSiteSwitchStart(SelectCloudPhoneObj.id, Convert.ToInt32(this.SelectAreaSite.Uid));
                    if (apiResult.IsSuccess)
                    {
                        // When the switch starts successfully, the user is taken to the phone list
                        // menu.
                        VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.xPhoneList, new List());
                    }
                    else
                    {
                        // When the switch fails, the server's message is shown to the user.
                        VDialogBox.Show(this, apiResult.msg, "提示", MessageBoxButton.OKCancel);
                    }
                }
            }
            
        }


        //节点站点
        private async void ShowAreaSiteList()
        {
            // Builds the radio items only when the call succeeds and returns a non-null result
            // list; otherwise the existing items stay as they are.
            ApiResult<DataEx<AreaSite>> apiResult = await VLogic.GetAreaSiteList();
            if (apiResult.IsSuccess)
            {
                // Clearing first means that calling this again replaces the items instead of
                // adding duplicates.
                this.xAreaSiteList.Children.Clear();
                DataEx<AreaSite> data = apiResult.As();
                if(data != null && data.result != null)
                {
                    //测速
                    var replies = await System.Threading.Tasks.Task.WhenAll(data.result.Select(i => CommonEx.PingTest(i.roomIp)));
                    for (int i = 0; i < replies.Length; i++)
                    {
                        // A null reply or a failed ping is stored as long.MaxValue. That sorts the
                        // site last and puts it in the slowest tier.
                        data.result[i].NetworkSpeed = replies[i]?.Status == System.Net.NetworkInformation.IPStatus.Success ? replies[i].RoundtripTime : long.MaxValue;
                    }

                    // Sorts by ascending round-trip time, so the fastest site comes first in the
                    // panel.
                    data.result = data.result.OrderBy(o => o.NetworkSpeed).ToList();

                    foreach (AreaSite item in data.result)
                    {
                        string Level = "";
                        string AreaSiteColor = "";
                        string AreaSiteLableColor = "";
                        string LevelImageUrl = "";
                        string AreaSiteFillColor = "";

                        // Tiers by milliseconds. Above 130 is 差 (grey), 91 to 130 is 良 (blue), and
                        // 90 or less is 优 (green). For example, 45 ms gives 优, 120 gives 良, and an
                        // unreachable site gives 差.
                        if (item.NetworkSpeed > 130)
                        {

                            Level = "差";
                            AreaSiteColor = "#CCCCCC";
                            AreaSiteFillColor = "#F9F9F9";
                            AreaSiteLableColor = "#666666";
                            LevelImageUrl = "/Resource/Images/cha_icon_area.png";
                        }
                        else if (item.NetworkSpeed >= 91 && item.NetworkSpeed <= 130)
                        {
                            Level = "良";
                            AreaSiteColor = "#577FF5";
                            AreaSiteFillColor = "#F6F8FE";
                            AreaSiteLableColor = "#577FF5";
                            LevelImageUrl = "/Resource/Images/liang_icon.png";
                        }
                        else if (item.NetworkSpeed <= 90)
                        {
                            Level = "优";
                            AreaSiteColor = "#67C23A";
                            AreaSiteFillColor = "#F7FBF5";
                            AreaSiteLableColor = "#67C23A";
                            LevelImageUrl = "/Resource/Images/you_icon_area.png";
                        }

                        // Uid carries the area id as text. The phone handler matches on it and the
                        // OK handler parses it back.
                        PhoneAreaSiteItem areaSiteItem = new PhoneAreaSiteItem()
                        {
                            Uid = item.areaId.ToString(),
                            AreaName = item.areaName,
                            Level = Level,
                            AreaSiteColor = CommonEx.Brush(AreaSiteColor),
                            AreaSiteLableColor = CommonEx.Brush(AreaSiteLableColor),
                            AreaSiteFillColor = CommonEx.Brush(AreaSiteFillColor),
                            LevelImage = new BitmapImage(new Uri(LevelImageUrl, UriKind.RelativeOrAbsolute)),

                        };
                        // Tag also holds the tier label.
                        areaSiteItem.Tag = Level;
                        areaSiteItem.Style = CommonEx.StyleResource(this,"rdo1");
                        areaSiteItem.Margin = new Thickness(0, 15, 15, 0);
                        // Checked is routed to the same handler as a click. This way, a selection
                        // made by code in the phone handler, or one made with the keyboard, is
                        // also recorded.
                        areaSiteItem.Checked += (s,e) =>
                        {
                            this.SetMealItem_MouseLeftButtonUp(s, null);
                        };
                        this.xAreaSiteList.Children.Add(areaSiteItem);
                    }
                }
            }
        }  
    }
    /// <summary>
    /// Radio button that carries a site's name, tier label, tier icon and three brushes as
    /// dependency properties. The rdo1 style set on each item can bind to them.
    /// </summary>
    public class PhoneAreaSiteItem : RadioButton
    {
        public string AreaName
        {
            get
            {
                return (string)GetValue(AreaNameProperty);
            }
            set
            {
                SetValue(AreaNameProperty, value);
            }
        }

        public string Level
        {
            get
            {
                return (string)GetValue(LevelProperty);
            }
            set
            {
                SetValue(LevelProperty, value);
            }
        }

        public ImageSource LevelImage
        {
            get
            {
                return (ImageSource)GetValue(LevelImageProperty);
            }
            set
            {
                SetValue(LevelImageProperty, value);
            }
        }

        public Brush AreaSiteColor
        {
            get
            {
                return (Brush)GetValue(AreaSiteColorProperty);
            }
            set
            {
                SetValue(AreaSiteColorProperty, value);
            }
        }

        public Brush AreaSiteLableColor
        {
            get
            {
                return (Brush)GetValue(AreaSiteLableColorProperty);
            }
            set
            {
                SetValue(AreaSiteLableColorProperty, value);
            }
        }
        public Brush AreaSiteFillColor
        {
            get
            {
                return (Brush)GetValue(AreaSiteFillColorProperty);
            }
            set
            {
                SetValue(AreaSiteFillColorProperty, value);
            }
        }

        /// <summary>
        /// AreaName and Level have no default, so they read as null until they are assigned.
        /// </summary>
        public static readonly DependencyProperty AreaNameProperty = DependencyProperty.Register("AreaName", typeof(string), typeof(PhoneAreaSiteItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(string), typeof(PhoneAreaSiteItem), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// LevelImage is registered like the others, but its field is private static and is not
        /// readonly. Outside code reaches it only through the LevelImage property.
        /// </summary>
        private static DependencyProperty LevelImageProperty = DependencyProperty.Register("LevelImage", typeof(ImageSource), typeof(PhoneAreaSiteItem), new PropertyMetadata(null));

        /// <summary>
        /// When the page does not set them, the three brush properties default to the grey 0x66,
        /// 0x66, 0x66. The page always sets all three.
        /// </summary>
        public static readonly DependencyProperty AreaSiteColorProperty = DependencyProperty.Register("AreaSiteColor", typeof(Brush), typeof(PhoneAreaSiteItem), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66))));

        public static readonly DependencyProperty AreaSiteLableColorProperty = DependencyProperty.Register("AreaSiteLableColor", typeof(Brush), typeof(PhoneAreaSiteItem), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66))));

        public static readonly DependencyProperty AreaSiteFillColorProperty = DependencyProperty.Register("AreaSiteFillColor", typeof(Brush), typeof(PhoneAreaSiteItem), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x66, 0x66, 0x66))));

    }

    /// <summary>
    /// Radio button for a plan option. It holds price, original price, menu text, discount text, a
    /// custom statement and a star count, all as string dependency properties that a style can bind
    /// to.
    /// </summary>
    public class PhoneSetmealItem : RadioButton
    {
        public string Price
        {
            get
            {
                return (string)GetValue(PriceProperty);
            }
            set
            {
                SetValue(PriceProperty, value);
            }
        }

        public string OriginalPrice
        {
            get
            {
                return (string)GetValue(OriginalPriceProperty);
            }
            set
            {
                SetValue(OriginalPriceProperty, value);
            }
        }

        public string Menu
        {
            get
            {
                return (string)GetValue(MenuProperty);
            }
            set
            {
                SetValue(MenuProperty, value);
            }
        }

        public string PreferentialInfo
        {
            get
            {
                return (string)GetValue(PreferentialInfoProperty);
            }
            set
            {
                SetValue(PreferentialInfoProperty, value);
            }
        }

        public string CustomStatement
        {
            get
            {
                return (string)GetValue(CustomStatementProperty);
            }
            set
            {
                SetValue(CustomStatementProperty, value);
            }
        }

        public string GiveStarNum
        {
            get
            {
                return (string)GetValue(GiveStarNumProperty);
            }
            set
            {
                SetValue(GiveStarNumProperty, value);
            }
        }

        /// <summary>
        /// These two counts are plain auto-properties, not dependency properties. Bindings cannot
        /// target them, and changing them raises no property-change notification.
        /// </summary>
        public int PhoneRemainQuantity { get; set; }
        public int RemainQuantity { get; set; }
        /// <summary>
        /// Each string property here defaults to null until it is set.
        /// </summary>
        public static readonly DependencyProperty PriceProperty = DependencyProperty.Register("Price", typeof(string), typeof(PhoneSetmealItem), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty OriginalPriceProperty = DependencyProperty.Register("OriginalPrice", typeof(string), typeof(PhoneSetmealItem), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu", typeof(string), typeof(PhoneSetmealItem), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty PreferentialInfoProperty = DependencyProperty.Register("PreferentialInfo", typeof(string), typeof(PhoneSetmealItem), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty CustomStatementProperty = DependencyProperty.Register("CustomStatement", typeof(string), typeof(PhoneSetmealItem), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty GiveStarNumProperty = DependencyProperty.Register("GiveStarNum", typeof(string), typeof(PhoneSetmealItem), new FrameworkPropertyMetadata(null));
    }
}
