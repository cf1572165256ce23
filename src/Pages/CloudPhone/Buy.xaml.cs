/*
 * Runs a cloud phone buy or renew flow as pages shown one after another, with the constructor
 * argument choosing which. On load it builds a BuyMP page, shows it in the embedded frame, wires
 * its events and reports the visit. The buy click copies the selection into a new BuyMPDetails
 * page. That page's ToResultEvent copies the order into a new BuyMPPayResult page, and the result
 * page's order button opens the order list. Each handler reads the page field set by the step
 * before, so the steps must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Pages.StarCoins;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// Buy.xaml 的交互逻辑
    /// </summary>
    public partial class Buy : Page
    {
        /// <summary>
        /// Holds the first step; BtnBuy_Click reads its selection, so Page_Loaded must set it
        /// before a buy click arrives.
        /// </summary>
        private BuyMP buyPage;
        private BuyMPChoose choosePage;
        /// <summary>
        /// Replaced with a fresh instance on every buy click; BtnBuyCheck_Click reads the latest
        /// one's OrderObj and flag.
        /// </summary>
        private BuyMPDetails buyMPDetails;
        private BuyMPPayResult buyMpPayResult;
        /// <summary>
        /// Set by the caller before load; mode 1 copies it into BuyMP.CurreS, and the breadcrumb
        /// callbacks pass it to SelectedMenuNew.
        /// </summary>
        public string phoneName = "";
        //g=1:购买 g=2:续费
        private int g_ = 0;
        public wait w;
        /// <summary>
        /// g selects the flow; a value other than 1 or 2 leaves Page_Loaded showing nothing in the
        /// frame.
        /// </summary>
        public Buy(int g)
        {
            this.InitializeComponent();
            g_ = g;
        }
        public void GoPage(Page PageObj)
        {
            // Navigates inside the embedded frame, so GoBack and GoForward walk this frame's own
            // journal.
            this.xBuyMPFrame.Navigate(PageObj);
        }
        /// <summary>
        /// Guarded by CanGoBack, so a back click on the first page does nothing.
        /// </summary>
        public void GoBack() { if (this.xBuyMPFrame.CanGoBack) this.xBuyMPFrame.GoBack(); }
        public void GoForward() { if (this.xBuyMPFrame.CanGoForward) this.xBuyMPFrame.GoForward(); }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //购买
            if (g_ == 1)
            {
                // Mode 1 passes 1 to the constructor and to BuyOrRenew; only this path sets CurreS
                // from phoneName and wires the back image to the cloud phone list.
                buyPage = new BuyMP(1);
                buyPage.CurreS = phoneName;
                buyPage.BuyOrRenew = 1;
                buyPage.lbBuyOrRenew.Visibility = Visibility.Visible;
                GoPage(buyPage);
                buyPage.ImgGoBack.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ImgGoBack_Yunshouji);
                buyPage.BtnbuyClick += new RoutedEventHandler(this.BtnBuy_Click);
                // Each visit is reported twice: first an anonymous object with a millisecond UTC
                // timestamp through DataReporting, then an HTTP GET to PayPageReport with type 21
                // here and 11 for renewal. The GET is awaited but its result is not read.
                VContext.DataReporting.Report(new
                {
                    account = VContext.User.username,
                    ts = CommonEx.MillisecondTimestampUTC1970,
                    visit = VDRVisitType._19
                });
                await Http.GetAsync(string.Format("{0}?type={1}", ApiUri.PayPageReport, 21), "application/json", VContext.AuthorizationHeader);
            }
            //续费
            if (g_ == 2)
            {
                // Mode 2 passes 0 for both the constructor and BuyOrRenew, and sets neither CurreS
                // nor a back-image handler.
                buyPage = new BuyMP(0);
                buyPage.BuyOrRenew = 0;
                buyPage.lbBuyOrRenew.Visibility = Visibility.Visible;
                GoPage(buyPage);
                buyPage.BtnbuyClick += new RoutedEventHandler(this.BtnBuy_Click);
                VContext.DataReporting.Report(new
                {
                    account = VContext.User.username,
                    ts = CommonEx.MillisecondTimestampUTC1970,
                    visit = VDRVisitType._18
                });
                await Http.GetAsync(string.Format("{0}?type={1}", ApiUri.PayPageReport, 11), "application/json", VContext.AuthorizationHeader);
            }
        }
        /// <summary>
        /// 购买跳转云手机列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGoBack_YunshoujiGouMai(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdBuyAndRenew);
        }
        /// <summary>
        /// 购买续费跳转云手机列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGoBack_Yunshouji(object sender, MouseButtonEventArgs e)
        {
            // Navigates the service hosting this page, not the inner frame, to a new List page, so
            // the user leaves the purchase flow.
            var Phone = new Pages.CloudPhone.List();
            NavigationService.GetNavigationService(this).Navigate(Phone);
        }
        /// <summary>
        /// 结算订单返回购买页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGoBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { this.GoBack(); }
        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            //检查星盘到期时间
            if (buyPage.rbdType == 0 && buyPage.IsRbd)
            {
                var result = VDialogBox.Show(new Run[]{
                    new Run("星盘扩容空间将在 "),
                        new Run(CommonEx.Date(buyPage.exceptTime,"yyyy/MM/dd")){ Foreground=CommonEx.Brush("#F5222D")},
                        new Run(" 过期，如未和云手机同步续费，将有可能出现不可用以及应用数据丢失。")
                    }, "系统消息", MessageBoxButton.OKCancel);
                if (!result) return;
            }
            SetMealObj setMeal = null;
            // Copies the current selection into a fresh details page; mealObj is assigned only
            // when a set meal was chosen, otherwise the details page keeps its own value.
            buyMPDetails = new BuyMPDetails();
            if (buyPage != null)
            {
                setMeal = buyPage.ChooseSetMeal;
                buyMPDetails.BuyOrRenew = buyPage.BuyOrRenew;
                buyMPDetails.SN = buyPage.ChooseSN;
                buyMPDetails.userCardId = buyPage.userCardId;
                buyMPDetails.PhoneQuantity = buyPage.PhoneQuantity;
            }
            buyMPDetails.phoneType = buyPage.phoneType;
            if (setMeal != null)
                buyMPDetails.mealObj = setMeal;
            buyMPDetails.CouponModel = buyPage.CouponModel;
            buyMPDetails.diskName = buyPage.CurreS;
            // BuyOrRenew 1 also passes rbdType and builds a three-entry breadcrumb whose middle
            // entry reopens the phone list menu with phoneName; otherwise two entries link back to
            // this Buy instance.
            if (buyPage.BuyOrRenew == 1)
            {
                buyMPDetails.rbdType = buyPage.rbdType;
                var list = new List<Run>()
                {
                    pelriLin.Common.UINav.RunText("云手机列表",new List()),
                    pelriLin.Common.UINav.RunText("续费云手机",()=>{
                        VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.xPhoneList,1,phoneName);
                    }),
                    pelriLin.Common.UINav.RunText("确认订单"),
                };
                UINav.Navigate(buyMPDetails, list);
            }
            else {
                var list = new List<Run>()
                {
                    pelriLin.Common.UINav.RunText("购买云手机", this),
                    pelriLin.Common.UINav.RunText("确认订单"),
                };
                UINav.Navigate(buyMPDetails, list);
            }
            // Handlers are attached after navigation: the back image returns through the inner
            // frame's GoBack, and ToResultEvent advances to the payment result.
            buyMPDetails.ImgGoBack.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ImgGoBack_MouseLeftButtonUp);
            buyMPDetails.ToResultEvent += new BuyMPDetails.ConnectHandler(this.BtnBuyCheck_Click);
        }
        private void BtnBuyCheck_Click(object sender, RoutedEventArgs e)
        {
            OrderObj orderObj = null;
            // As with the details step, each event builds a new result page, and orderObj is
            // copied only when the details page produced one.
            buyMpPayResult = new BuyMPPayResult();
            if (buyMPDetails != null)
            {
                orderObj = buyMPDetails.OrderObj;
                buyMpPayResult.BuyOrRenew = buyMPDetails.BuyOrRenew;
                // The details page's flag is passed on as isStarPay.
                buyMpPayResult.isStarPay = buyMPDetails.flag;
            }
            if (orderObj != null)
                buyMpPayResult.orderObj = orderObj;
            if (buyMpPayResult.BuyOrRenew == 1)
            {
                var list1 = new List<Run>()
                {
                    pelriLin.Common.UINav.RunText("云手机列表",new List()),
                    pelriLin.Common.UINav.RunText("续费云手机",()=>{
                        VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.xPhoneList,1,phoneName);
                    }),
                    pelriLin.Common.UINav.RunText("支付结果"),
                };
                UINav.Navigate(buyMpPayResult, list1);
            }
            else
            {
                var list = new List<Run>()
                {
                    pelriLin.Common.UINav.RunText("购买云手机",new Buy(2)),
                    pelriLin.Common.UINav.RunText("支付结果"),
                };
                UINav.Navigate(buyMpPayResult, list);
            }
            buyMpPayResult.ImgGoBack.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ImgGoBack_MouseLeftButtonUp);
            // The order button switches the main window to the order list menu.
            buyMpPayResult.btnOrder.Click += new RoutedEventHandler(this.BtnOrder_Click);
        }
        /// <summary>
        /// 跳转我的订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOrder_Click(object sender, RoutedEventArgs e)
        {
            VWindow.MainWindow.SelectedMenuOrder(VWindow.MainWindow.bdOrderList, 1);
        }
    }
}
