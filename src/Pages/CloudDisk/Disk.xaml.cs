/*
 * Hosts the cloud-disk section: an inner frame shows the DiskMain page, and clicks on DiskMain's
 * controls open the purchase, storage-details and transfer-list pages through the app-wide UINav
 * navigator, each with a breadcrumb of Runs. Every jump builds a fresh page, sets its filter or
 * data, navigates to it, and then subscribes this class's handlers to that page's back image and
 * result events. Purchase and renewal both end on a BuyDiskPayResult page, whose buttons lead back
 * through UINav or to the main window's order list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.tools;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// Disk.xaml 的交互逻辑
    /// </summary>
    public partial class Disk : Page
    {
        /// <summary>
        /// Created anew each time Page_Loaded runs; its images and button are where every
        /// navigation into a sub-page starts.
        /// </summary>
        DiskMain DiskMain;
        /// <summary>
        /// Copied into DiskMain during Page_Loaded, so it must be set before the page loads; a
        /// later change is not passed on to the existing DiskMain.
        /// </summary>
        public string dir;
        /// <summary>
        /// Hold the most recently opened storage-details and renewal pages; each jump replaces them
        /// with a new instance.
        /// </summary>
        DiskSpaceDetails diskSpaceDetails;
        RenewDiskSpace RenewDisk;
        public Disk()
        {
            InitializeComponent();
        }

        public void GoPage(Page PageObj)
        {
            xDiskFrame.Navigate(PageObj);
        }

        /// <summary>
        /// Goes back through UINav rather than the inner frame, because sub-pages are opened with
        /// UINav.Navigate; GoForward, by contrast, moves only the inner frame and does nothing when
        /// it has no forward entry.
        /// </summary>
        public void GoBack()
        {
            UINav.GoBack();
        }

        public void GoForward()
        {
            if (xDiskFrame.CanGoForward)
            {
                xDiskFrame.GoForward();
            }
        }

        /// <summary>
        /// WPF raises Loaded each time the page enters the visual tree, so coming back to this page
        /// builds and wires a new DiskMain. The handlers are attached after the navigation and
        /// SetChuanShuImg, and dir is handed over last.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            DiskMain = new DiskMain();
            GoPage(DiskMain);
            DiskMain.SetChuanShuImg();
            DiskMain.ImgKuoRong.MouseLeftButtonUp += ImgDiskKuoRong_MouseLeftButtonUp;
            DiskMain.imgDiskDetails.MouseLeftButtonUp += ImgDiskDetails_MouseLeftButtonUp;
            DiskMain.imgUpList.MouseLeftButtonUp += ImgUpList_MouseLeftButtonUp;
            DiskMain.btnBuyDisk.Click += btnBuyDisk_Click;
            DiskMain.dir = dir;

        }

        private void btnBuyDisk_Click(object sender, RoutedEventArgs e)
        {
            JumpToBuyDiskPage(0);
        }

        private void ImgGoBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// 跳转到云盘扩容页面
        /// </summary>
        private void JumpToBuyDiskPage(int Diskfilter)
        {
            // The filter is passed unchanged to BuyDisk; both the purchase button and the expand
            // image open it with 0.
            var page = new BuyDisk
            {
                DiskFilter = Diskfilter,
            };
            // The breadcrumb is displayed in list order: the first Run is given this page, and the
            // last Run, the current page, is given null.
            UINav.Navigate(page,
                new List<Run>
                {
                    UINav.RunText("云盘", this),
                    UINav.RunText("云盘扩容", null)
                });
            // Handlers are attached only to this new page object, so each visit subscribes once on
            // its own instance.
            page.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp;
            page.ToResultEvent += BuyDisk_ToResultEvent;
        }


        /// <summary>
        /// The event reports the order number as its sender; any sender that is not a string leaves
        /// orderNum null.
        /// </summary>
        private void BuyDisk_ToResultEvent(object sender,bool isPayStarCoin)
        {
            var page = new BuyDiskPayResult
            {
                IsPayStarCoin = isPayStarCoin,
                orderNum = sender as string
            };
            UINav.Navigate(page,
                new List<Run>
                {
                    UINav.RunText("云盘", this),
                    UINav.RunText("云盘扩容", () =>
                    {
                        JumpToBuyDiskPage(0);
                    }),
                    UINav.RunText("支付结果", null)
                });
            page.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp1;
            page.btnOrder.Click += BtnOrder_Click;
            page.btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            UINav.GoBack(null);
        }

        private void BtnOrder_Click(object sender, RoutedEventArgs e)
        {
            // Switches the main window to its order-list menu entry, passing 2 as given.
            VWindow.MainWindow.SelectedMenuOrder(VWindow.MainWindow.bdOrderList, 2);
        }

        private void ImgGoBack_MouseLeftButtonUp1(object sender, MouseButtonEventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// 跳转到存储空间详情页面
        /// </summary>
        private void JumpToDiskSpaceDetailsPage(int DiskSpacefilter)
        {
            diskSpaceDetails = new DiskSpaceDetails();
            diskSpaceDetails.DiskSpacefilter = DiskSpacefilter;
            UINav.Navigate(diskSpaceDetails,
                new List<Run>
                {
                    UINav.RunText("云盘", this),
                    UINav.RunText("存储空间详情", null)
                });
            diskSpaceDetails.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp;
            diskSpaceDetails.ToDiskRenewEvent += DiskSpaceDetails_ToDiskRenewEvent;
        }

        private void DiskSpaceDetails_ToDiskRenewEvent(object sender, RoutedEventArgs args)
        {
            // The sender must be a Button whose DataContext is the chosen CapacityObj; with any
            // other sender the member access throws a NullReferenceException, and a different
            // DataContext passes null on to RenewDiskSpace.
            CapacityObj dataContext = (sender as Button).DataContext as CapacityObj;
            RenewDisk = new RenewDiskSpace();
            RenewDisk.diskRenewspaceobj = dataContext;
            UINav.Navigate(RenewDisk, new List<Run>
            {
                UINav.RunText("云盘", this),
                UINav.RunText("存储空间详情",()=>
                {
                    JumpToDiskSpaceDetailsPage(1);
                }),
                UINav.RunText("扩容空间续费", null)
            });
            RenewDisk.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp;
            RenewDisk.ToDiskRenewResultEvent += BtnRenew_Click;
        }

        /// <summary>
        /// Shows the same result page as a purchase, but its breadcrumb links back to storage
        /// details with filter 1 and labels the page as a renewal result.
        /// </summary>
        private void BtnRenew_Click(object sender, bool isPayStarCoin)
        {
            var page = new BuyDiskPayResult
            {
                IsPayStarCoin = isPayStarCoin,
                orderNum = sender as string
            };
            UINav.Navigate(page,
                new List<Run>
                {
                    UINav.RunText("云盘", this),
                    UINav.RunText("存储空间详情", () =>
                    {
                        JumpToDiskSpaceDetailsPage(1);
                    }),
                    UINav.RunText("续费支付结果", null)
                });
            page.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp1;
            page.btnOrder.Click += BtnOrder_Click;
            page.btnBack.Click += BtnBack_Click;
        }

        /// 传输列表
        public void JumpToChuanShuPage(int ChuanShufilter)
        {
            var page = new ChuanShuPage()
            {
                ChuanShufilter = ChuanShufilter
            };
            // Leaving the transfer list through its exit event goes back via UINav, the same as
            // its back image.
            page.chuanShuframeExitEvent += ChuanShu_frameExitEvent;
            UINav.Navigate(page,
                new List<Run>
                {
                    UINav.RunText("云盘", this),
                    UINav.RunText("传输列表", null)
                });
            page.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp;
        }
        /// <summary>
        /// 跳转到云盘扩容
        /// </summary>
        private void ImgDiskKuoRong_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            JumpToBuyDiskPage(0);
        }
        /// <summary>
        /// 跳转到存储空间详情
        /// </summary>
        private void ImgDiskDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            JumpToDiskSpaceDetailsPage(1);
        }
        private void ImgUpList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            JumpToChuanShuPage(2);
        }
        /// 返回文档
        private void MyDocument_frameExitEvent(object sender)
        {
            GoBack();
        }
        /// 返回存储空间详情
        private void DiskSpaceframeExitEvent(object sender)
        {
            GoBack();
        }
        /// 返回传输列表
        private void ChuanShu_frameExitEvent(object sender)
        {
            GoBack();
        }
    }
}
