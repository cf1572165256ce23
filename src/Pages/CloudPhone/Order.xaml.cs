/*
 * Loads and shows three kinds of order history on one page: cloud phone orders (tab ysj), cloud
 * disk orders (tab yp) and cloud phone space expansion orders (tab xp). RadioButton_Checked acts
 * as the dispatcher: it shows the grid for the chosen tab, starts that tab's async load and hooks
 * the list's inner ScrollViewer on first use. Each loader fetches raw records, turns codes,
 * amounts and dates into display strings, then binds the result. Only the ysj list is paged:
 * ShowOrderList keeps the full result in PhoneOrderList2, and AddPhoneOrdersCollection appends ten
 * items at a time through the shared count cursor when the list is scrolled to the bottom. The
 * constructor argument picks which tab Page_Loaded selects first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Windows;
using pelriLin.tools;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// 订单
    /// </summary>
    public partial class Order : Page
    {
        /// <summary>
        /// Bound to listOrderList in Page_Loaded, so items added here appear in the ysj list at
        /// once. It is null until Page_Loaded runs.
        /// </summary>
        private ObservableCollection<OrderItem> PhoneOrderList;
        /// <summary>
        /// Full ysj result set; PhoneOrderList holds only the pages taken from it so far.
        /// </summary>
        private List<OrderObj> PhoneOrderList2;
        /// <summary>
        /// The ScrollViewers inside each list stay null until their tab is first opened; a non-null
        /// value means ScrollChanged is already subscribed.
        /// </summary>
        private ScrollViewer ScrollViewer1;
        private ScrollViewer ScrollViewer2;
        private ScrollViewer ScrollViewer3;
        /// <summary>
        /// Paging cursor: the number of items of PhoneOrderList2 already handed out by GetOrders.
        /// ShowOrderList resets it to 0 before reloading.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Initial tab chosen in Page_Loaded: 1 = ysj, 2 = yp, 3 = xp; any other value selects
        /// nothing.
        /// </summary>
        private int g_ = 1;
        /// <summary>
        /// Page size for GetOrders.
        /// </summary>
        private readonly int row = 10;
        /// <summary>
        /// Cloud disk records; ShowOrderList declares a local of the same name, so only
        /// ShowDiskOrderList uses this field.
        /// </summary>
        List<DiskSpaceObj> orderObjs = new List<DiskSpaceObj>();
        /// <summary>
        /// 订单
        /// </summary>
        public Order(int g)
        {
            InitializeComponent();
            g_ = g;

        }
        /// <summary>
        /// 支付方式转换
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetPayAway(string index)
        {
            string ss = "";
            // Maps the payment-method code as a string, "0" through "5", to a label; any other
            // text, including null, gives "未知".
            switch (index)
            {
                case "0":
                    ss = "余额支付";
                    break;
                case "1":
                    ss = "支付宝支付";
                    break;
                case "2":
                    ss = "微信支付";
                    break;
                case "3":
                    ss = "银联支付";
                    break;
                case "4":
                    ss = "星币支付";
                    break;
                case "5":
                    ss = "激活码兑换";
                    break;
                default:
                    ss = "未知";
                    break;
            }
            return ss;
        }
        /// <summary>
        /// 支付状态转换
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetPayTyep(string index)
        {
            string ss = "";
            // Maps the payment-status code "0" through "3"; any other value gives "未知".
            switch (index)
            {
                case "0":
                    ss = "未完成";
                    break;
                case "1":
                    ss = "成功";
                    break;
                case "2":
                    ss = "支付中";
                    break;
                case "3":
                    ss = "失败";
                    break;
                default:
                    ss = "未知";
                    break;
            }
            return ss;
        }
        /// <summary>
        /// 购买类型
        /// </summary>
        /// <param name="index"></param>
        /// <param name="paytype"></param>
        /// <returns></returns>
        private string GetBuyType(string index, string paytype)
        {
            // Pay type "5" marks activation-code redemption and splits each buy type in two. For
            // example ("1","4") gives "购买新手机" and ("1","5") gives "激活码兑换-购买".
            if (index == "0" && paytype != "5")
                return "充值";
            if (index == "1" && paytype != "5")
                return "购买新手机";
            if (index == "2" && paytype != "5")
                return "续费";
            // There is no code-redemption case for buy type "0", so ("0","5") falls through to
            // "未知".
            if (index == "1" && paytype == "5")
                return "激活码兑换-购买";
            if (index == "2" && paytype == "5")
                return "激活码兑换-续费";
            return "未知";
        }
        /// <summary>
        /// 显示云手机订单列表
        /// </summary>
        private async void ShowStarOrderList()
        {
            VLoding.Loading(true);
            // Fetches the expansion orders with the shared authorization header and deserializes
            // the whole response as an ApiResult. As() yields the list, and the code treats a null
            // return as failure.
            ApiResult<List<StarOrderItem>> orderApiResult = JsonExtends.Json<ApiResult<List<StarOrderItem>>>(
                await Http.GetAsync(ApiUri.StarDiskGetDetails,
                    "application/json", VContext.AuthorizationHeader));

            List<StarOrderItem> payOrderListObjs = orderApiResult.As();
            if (payOrderListObjs != null)
            {

                // The empty-state panel is only touched while the xp tab is checked, so a late
                // reply cannot overwrite another tab's panel.
                if (xp.IsChecked == true && payOrderListObjs.Count > 0)
                {
                    spOrderDefault.Visibility = Visibility.Hidden;
                }
                if (xp.IsChecked == true && payOrderListObjs.Count == 0)
                {
                    spOrderDefault.Visibility = Visibility.Visible;
                    lbNulldingdan.Content = "无云手机扩容订单记录";
                }

                foreach (StarOrderItem temp in payOrderListObjs)
                {
                    // The order inside this loop matters. bSize and payType are read as raw values
                    // here and in the payType test before being overwritten further down with "GB"
                    // and a label.
                    temp.StarOrderDescription = "云手机扩容空间" + temp.bSize + "GB";

                    // Star-coin orders show the coin amount as both price texts; every other
                    // method shows money, e.g. singleMoney 9.9 gives "￥9.90" and "9.90元", assuming
                    // CommonEx.Round applies the "0.00" format.
                    if (temp.payType == "4")//星币支付
                    {
                        temp.StarOrderPrice = temp.singleStar + "星币";
                        temp.Money = temp.singleStar + "星币";
                    }
                    else
                    {
                        temp.StarOrderPrice = "￥" + CommonEx.Round(temp.singleMoney, "0.00");
                        temp.Money = CommonEx.Round(temp.singleMoney, "0.00") + "元";
                    }
                    temp.validTime = temp.validTime + "天";
                    temp.finishTime = CommonEx.Date(temp.finishTime, "yyyy/MM/dd HH:mm:ss");
                    temp.cTime = CommonEx.Date(temp.cTime, "yyyy/MM/dd HH:mm:ss");
                    temp.exceptTime = CommonEx.Date(temp.exceptTime, "yyyy/MM/dd HH:mm:ss");

                    // The records are edited in place, so finishPay and payType end up holding
                    // display text instead of codes.
                    temp.finishPay = GetPayTyep(temp.finishPay);
                    temp.payType = GetPayAway(temp.payType);

                    temp.bSize = temp.bSize + "GB";
                }

                VLoding.Loading(false);
                // ItemsSource is reset to null before the new list is assigned.
                StarOrderList.ItemsSource = null;
                StarOrderList.ItemsSource = payOrderListObjs;
            }
            else
            {
                VLoding.Loading(false);
                StarOrderList.ItemsSource = null;
            }




        }
        /// <summary>
        /// 显示云手机订单列表
        /// </summary>
        private async void ShowOrderList()
        {
            VLoding.Loading(true);
            // The local orderObjs hides the disk-order field of the same name.
            List<OrderObj> orderObjs = await CloudPhoneBLL.GetOrderList();

            if (ysj.IsChecked == true && orderObjs != null && orderObjs.Count > 0)
            {
                spOrderDefault.Visibility = Visibility.Hidden;
            }

            if (ysj.IsChecked == true && (orderObjs == null || orderObjs.Count == 0))
            {
                spOrderDefault.Visibility = Visibility.Visible;
                lbNulldingdan.Content = "无云手机订单记录";
            }

            // Clearing the collection and resetting count must happen together; otherwise
            // GetOrders would skip the first page of the new data.
            PhoneOrderList.Clear();
            count = 0;

            // A null result becomes an empty list, so GetOrders sees Count 0 and returns null.
            // Nothing is added in that case.
            PhoneOrderList2 = orderObjs ?? new List<OrderObj>();
            // Only the first page is added here; later pages come from ScrollViewer_ScrollChanged.
            AddPhoneOrdersCollection();

            VLoding.Loading(false);
        }

        /// <summary>
        /// 添加云手机订单到集合
        /// </summary>
        private void AddPhoneOrdersCollection()
        {
            // Null means every item has already been paged in.
            IEnumerable<OrderObj> twoOrders = GetOrders(PhoneOrderList2);
            if (twoOrders != null)
            {
                foreach (OrderObj temp in twoOrders)
                {
                    string sPrice = "", sPriceStr = "", sDescription = "";
                    string sCouponValue = "";
                    // Coupon type 4 is a discount rate, e.g. "8" gives "8折". Other types are an
                    // amount off, e.g. "5" gives "-5.00元". A blank value shows nothing.
                    if (temp.couponType == 4)
                    {
                        sCouponValue = string.IsNullOrWhiteSpace(temp.couponValue) ? "" : temp.couponValue + "折";
                    }
                    else
                    {
                        sCouponValue = string.IsNullOrWhiteSpace(temp.couponValue) ? "" : "-" + CommonEx.Round(temp.couponValue, "0.00") + "元";
                    }
                    if (temp.payType == 4)
                    {
                        // Scales the coin amount by 100 and tests for a fractional part. For
                        // example "12.5" gives 1250, and 1250 % 100 = 50, so it shows "12.50星币";
                        // "12" gives 1200 and shows "12星币".
                        if (DataExtend.ToInt32((DataExtend.ToDouble(temp.starCoin) * 100).ToString("0")) % 100 != 0)
                        {
                            sPrice = DataExtend.ToDouble(temp.starCoin).ToString("0.00") + "星币";
                        }
                        else
                        {
                            sPrice = DataExtend.ToDouble(temp.starCoin).ToString("0") + "星币";
                        }
                        // The secondary price text always uses the whole-number format, even when
                        // sPrice shows two decimals.
                        sPriceStr = DataExtend.ToDouble(temp.starCoin).ToString("0") + "星币";
                    }
                    // For activation-code orders the secondary text is the code itself and the
                    // price is a fixed label.
                    if (temp.payType == 5)//激活码兑换
                    {
                        sPriceStr = temp.activationCode;
                        sPrice = "激活码兑换云手机";
                    }
                    // Both branches below give the same two-decimal text, so 30 shows as "￥30.00".
                    // Pay types outside 0 to 5 leave both price strings empty.
                    if (temp.payType == 0 || temp.payType == 1 || temp.payType == 2 || temp.payType == 3)
                    {
                        if (DataExtend.ToInt32((DataExtend.ToDouble(temp.totalAmount) * 100).ToString("0")) % 100 != 0)
                        {
                            sPrice = "￥" + DataExtend.ToDouble(temp.totalAmount).ToString("0.00");
                        }
                        else
                        {
                            sPrice = "￥" + DataExtend.ToDouble(temp.totalAmount).ToString("0.00");
                        }
                        sPriceStr = DataExtend.ToDouble(temp.totalAmount).ToString("0.00") + "元";

                    }
                    // Only buy type 2 gets the "续费 " prefix. For example, buyType 2 with
                    // buyVipType "VIP" gives "续费 星动云手机 " plus the description and "套餐".
                    if (temp.buyType == 2)
                    {
                        sDescription = "续费 ";
                    }


                    // Any buyVipType other than exactly "VIP" is shown as "星曜".
                    sDescription += (temp.buyVipType == "VIP" ? "星动" : "星曜") + "云手机 " + temp.description + "套餐";

                    OrderItem oi = new OrderItem()
                    {
                        payType = temp.payType,
                        RenewRbdDay = temp.renewRbdDay + "天",
                        RenewRbdMoney = (string.IsNullOrWhiteSpace(temp.renewRbdMoney) ? "0" : temp.renewRbdMoney) + "元",
                        OrderNo = temp.myOrderNum,
                        DiskName = temp.diskName,
                        Description = sDescription,
                        OrderPrice = sPrice,
                        OrderPriceStr = sPriceStr,
                        VersionType = (temp.buyVipType == "VIP" ? "星动" : "星曜") + "云手机",
                        PayAway = GetPayAway(temp.payType.ToString().Trim()),
                        PayType = GetPayTyep(temp.finishPay.ToString()),
                        BuyType = GetBuyType(temp.buyType.ToString(), temp.payType.ToString()),
                        Discount = temp.preferentialContent == "" ? "无" : temp.preferentialContent,
                        PayTime = temp.finishTime.Replace("-", "/"),
                        Ctime = temp.ctime.ToString().Replace("-", "/"),
                        ExceptTime = temp.exceptTime.ToString().Replace("-", "/"),
                        couponValue = sCouponValue,
                        GiveStarNum = temp.giveStarNum != 0 ? temp.giveStarNum + "星币" : "无",
                        Quantity = string.IsNullOrWhiteSpace(temp.quantity) ? "" : temp.quantity + "台",
                        singlePrice = temp.singlePrice,
                        amountPrice = temp.amountPrice
                    };
                    // The coupon caption is set on the item's label after construction, and it
                    // follows the same type-4 rule as sCouponValue.
                    oi.lbyhj.Content = temp.couponType == 4 ? "折扣券" : "优惠券";
                    PhoneOrderList.Add(oi);
                }
            }
        }
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The collection has to exist before any tab loads, because ShowOrderList clears it
            // and AddPhoneOrdersCollection adds to it.
            PhoneOrderList = new ObservableCollection<OrderItem>();
            listOrderList.ItemsSource = PhoneOrderList;

            // For tab 1 the handler is called directly before ysj is checked. For 2 and 3 only
            // IsChecked is set, so those lists load only through a Checked handler attached to yp
            // and xp.
            if (g_ == 1)
            {
                RadioButton_Checked(ysj, null);
                ysj.IsChecked = true;
            }
            if (g_ == 2)
            {
                yp.IsChecked = true;
            }

            if (g_ == 3)
            {
                xp.IsChecked = true;
            }

        }

        /// <summary>
        /// 滚动view变化(云手机-加载下一页)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The same handler serves all three ScrollViewers, but only the ysj list is paged. The
            // yp and xp lists are bound in full.
            if (isBootomScrollView(sender as ScrollViewer))
            {
                if (ysj.IsChecked.Value)//云手机订单
                {
                    AddPhoneOrdersCollection();
                }
            }
        }
        /// <summary>
        /// 获取下一页数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataList"></param>
        /// <returns></returns>
        private IEnumerable<T> GetOrders<T>(List<T> dataList)
        {
            IEnumerable<T> twoOrderList = null;
            // Returns null when the cursor has reached the end or the list is empty.
            if (count == dataList.Count || dataList.Count == 0)
            {
                return twoOrderList;
            }
            else
            {
                // Covers the last, short page of a list longer than one page. For 25 items the
                // calls return 0–9 and 10–19, then 5 items with count set to 25; the next call
                // returns null.
                if ((dataList.Count - count) < row && dataList.Count > row)
                {
                    twoOrderList = dataList.Skip(count).Take(dataList.Count - count);
                    count = dataList.Count;
                }
                else
                {
                    // Skip and Take are lazy, but their arguments are evaluated now, so moving
                    // count afterwards does not shift this page. For a list of at most 10 items,
                    // count goes past Count. Later calls then return empty sequences instead of
                    // null.
                    twoOrderList = dataList.Skip(count).Take(row);
                    count = count + row;
                }
                return twoOrderList;
            }
        }

        /// <summary>
        /// 判断滚动view是否滚动到底部
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private bool isBootomScrollView(ScrollViewer view)
        {
            bool bRealsult;
            double offset = view.VerticalOffset;
            double viewportheight = view.ViewportHeight;
            double extendheight = view.ExtentHeight;
            // An offset of 0 never counts as the bottom. This includes a list short enough to fit
            // in the viewport without scrolling.
            if ((offset == 0))  //未滚动状态
            {
                bRealsult = false;
            }
            else
            {
                // Exact double comparison: at the bottom the offset plus the viewport height
                // equals the extent, e.g. 300 + 200 = 500.
                if ((offset + viewportheight) == extendheight)
                {
                    bRealsult = true;
                }
                else
                {
                    bRealsult = false;
                }
            }
            return bRealsult;
        }

        /// <summary>
        /// 页签点击 查询列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked events raised before the page is loaded are ignored, because PhoneOrderList
            // and the visual tree are not ready yet. The e argument is never read, which lets
            // Page_Loaded pass null.
            if (!this.IsLoaded)
            {
                return;
            }
            RadioButton rb = sender as RadioButton;
            // The empty-state panel is hidden on every tab switch; the async loader shows it again
            // if its result is empty.
            spOrderDefault.Visibility = Visibility.Hidden;
            if (rb.Name == "xp")
            {
                GridDefault.Visibility = Visibility.Hidden;
                gStarOrderList.Visibility = Visibility.Visible;
                GridDefaultDisk.Visibility = Visibility.Hidden;
                ShowStarOrderList();
                // The lookup is done once per list so ScrollChanged is never subscribed twice. If
                // the ScrollViewer is not in the visual tree yet, the field stays null and the
                // lookup is retried on the next selection.
                if (ScrollViewer2 == null)
                {
                    //给滚动view绑定滚动事件
                    ScrollViewer2 = CommonEx.FindVisualChild<ScrollViewer>(StarOrderList);
                    if (ScrollViewer2 != null)
                        ScrollViewer2.ScrollChanged += ScrollViewer_ScrollChanged;
                }
            }

            if (rb.Name == "ysj")
            {
                GridDefault.Visibility = Visibility.Visible;
                gStarOrderList.Visibility = Visibility.Hidden;
                GridDefaultDisk.Visibility = Visibility.Hidden;
                ShowOrderList();
                if (ScrollViewer1 == null)
                {
                    //给滚动view绑定滚动事件
                    ScrollViewer1 = CommonEx.FindVisualChild<ScrollViewer>(listOrderList);
                    if (ScrollViewer1 != null)
                        ScrollViewer1.ScrollChanged += ScrollViewer_ScrollChanged;
                }

            }
            if (rb.Name == "yp")
            {
                GridDefault.Visibility = Visibility.Hidden;
                gStarOrderList.Visibility = Visibility.Hidden;
                GridDefaultDisk.Visibility = Visibility.Visible;
                ShowDiskOrderList();
                if (ScrollViewer3 == null)
                {

                    //给滚动view绑定滚动事件
                    ScrollViewer3 = CommonEx.FindVisualChild<ScrollViewer>(listOrderDisk);
                    if (ScrollViewer3 != null)
                        ScrollViewer3.ScrollChanged += ScrollViewer_ScrollChanged;
                }
            }


        }
        /// <summary>
        /// 显示云盘订单列表
        /// </summary>
        private async void ShowDiskOrderList()
        {

            // This clears the old field list before the await, so while the request is pending the
            // field is empty.
            orderObjs.Clear();
            VLoding.Loading(true);
            // A null reply becomes an empty list, so the null checks below only ever see the
            // count.
            orderObjs = await CloudPhoneBLL.GetDiskSpaceDetails() ?? new List<DiskSpaceObj>();
            List<DiskOrderItem> orderItems = new List<DiskOrderItem>();
            string sTypeName = "", sCouponValue = "";
            if (yp.IsChecked == true && orderObjs != null && orderObjs.Count > 0)
            {
                spOrderDefault.Visibility = Visibility.Hidden;
            }

            if (yp.IsChecked == true && (orderObjs == null || orderObjs.Count == 0))
            {
                spOrderDefault.Visibility = Visibility.Visible;
                lbNulldingdan.Content = "无云盘订单记录";
            }

            foreach (DiskSpaceObj temp in orderObjs)
            {
                // Any buyType other than the exact text "购买" is labelled as renewal capacity.
                if (temp.buyType == "购买")
                {
                    sTypeName = "扩展容量：" + temp.cloudSize;
                }
                else
                {
                    sTypeName = "续费容量：" + temp.cloudSize;
                }

                // Type 4 appends "折" to the rate; other coupon values are shown as returned,
                // without formatting.
                if (temp.couponType == 4)
                {
                    sCouponValue = temp.couponValue + "折";
                }
                else
                {
                    sCouponValue = temp.couponValue;
                }
                // Disk orders keep the server's text for prices, times and payment method, and the
                // status is always shown as "成功".
                DiskOrderItem oi = new DiskOrderItem()
                {
                    OrderNo = temp.myOrderNum,
                    Description = sTypeName,
                    OrderPrice = temp.totalPriceValue,
                    BuyType = temp.buyType,
                    OrderPriceStr = temp.totalPriceValue,
                    ExceptTime = temp.expireTime,
                    PayAway = temp.payType,
                    PayType = "成功",
                    Ctime = temp.ctime,
                    PayTime = temp.finishTime,
                    CouponValue = sCouponValue
                };
                oi.lbyhj.Content = temp.couponType == 4 ? "折扣券" : "优惠券";
                orderItems.Add(oi);
            }

            VLoding.Loading(false);
            // The disk list is rebuilt from scratch on each load and bound whole, with no paging.
            listOrderDisk.ItemsSource = null;
            listOrderDisk.ItemsSource = orderItems;
        }
    }
}
