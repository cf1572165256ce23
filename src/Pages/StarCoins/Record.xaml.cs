/*
 * Shows the coin balance and one of three record lists in a single DataGrid, picked by the
 * getStar, useStar and buyStar radio buttons. After Loaded, it fetches the balance and then the
 * earned list. Each radio change or successful delete refetches the list for whichever button is
 * checked. The three loaders share FakeSource and the grid's columns, so each one sets the visible
 * columns and the time header before it swaps in freshly formatted records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using pelriLin.Business;
using pelriLin.Controls;
using pelriLin.Windows;

namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// Record.xaml 的交互逻辑
    /// </summary>
    public partial class srecord : Page
    {
        /// <summary>
        /// Collection bound to xDataRecord. Each loader clears the old one and assigns a new one,
        /// so it holds the last list that arrived with at least one record.
        /// </summary>
        public ObservableCollection<vrecord> FakeSource;


        public srecord()
        {
            InitializeComponent();
            vPaging.PreviousPageEvent += PreviousPageAction;
            vPaging.PageNumEvent += PageNumAction;
            vPaging.NextPageEvent += NextPageAction;

            this.lblPages.Content = "0";
            this.lblTotalCount.Content = "0";
            this.Loaded += Record_Loaded;
           
        }

        #region 

        private void NextPageAction(object sender, RoutedEventArgs e)
        {
            LoadCheckedList(vPaging.CurrentPage, true);
        }

        private void PageNumAction(object sender, RoutedEventArgs e)
        {
            LoadCheckedList(vPaging.CurrentPage, true);
        }

        private void PreviousPageAction(object sender, RoutedEventArgs e)
        {
            LoadCheckedList(vPaging.CurrentPage, true);
        }

        /// <summary>
        /// 按选中的记录类型加载第 page 页
        /// </summary>
        private void LoadCheckedList(int page, bool isPage)
        {
            if (getStar.IsChecked.Value)
                LoadStarCoinGetList(page, isPage);
            else if (useStar.IsChecked.Value)
                LoadStarCoinUseList(page, isPage);
            else
                LoadStarCoinBuyList(page, isPage);
        }

        /// <summary>
        /// 首次加载时设置总条数、总页数
        /// </summary>
        private void SetPaging(DataEx<vrecord> result, bool isPage)
        {
            if (isPage)
                return;
            vPaging.DataCount = result.total;
            vPaging.Loading();
            lblPages.Content = vPaging.TotalPage;
            lblTotalCount.Content = vPaging.DataCount;
        }

        #endregion


        private async void Record_Loaded(object sender, RoutedEventArgs e)
        {
            // If the balance request fails, the message is shown and the earned list is never
            // requested. data is dynamic, so a missing "starCoin" key only fails at run time.
            var result = (await Http.GetAsync(ApiUri.StarcoinCount, "application/json", VContext.AuthorizationHeader)).Json<ApiResult<dynamic>>();
            if (!result.IsSuccess)
            {
                VToastBox.Show(result.msg);
                return;
            }
            this.lblStarcoin.Content = result.data["starCoin"].Value;
            LoadStarCoinGetList();
        } 

        //获取星币记录

        private async void LoadStarCoinGetList(int page = 1, bool isPage = false)
        {
            // Earned and spent lists show the content and singleCoins columns. The purchase list
            // swaps these for totalStarCoin and totalAmount.
            xDataHeaderPrice.Visibility = xDataHeaderCount2.Visibility = Visibility.Hidden;
            xDataHeaderContent.Visibility = xDataHeaderCount1.Visibility = Visibility.Visible;
            xDataHeaderTime.Header = "获取时间";
            // The overlay goes up before the request and comes down only after a non-empty list,
            // so a failed or empty result leaves it showing.
            gNone.Visibility = Visibility.Visible;
            var result = await VLogic.GetStarCoinGetList(page, vPaging.PageSize);
            SetPaging(result, isPage);
            List<vrecord> data = result.list;
            // An empty or missing list returns before FakeSource or ItemsSource is touched.
            if (data == null || data.Count == 0)
                return;

            gNone.Visibility = Visibility.Hidden;
            if (FakeSource != null && FakeSource.Count > 0)
            {
                FakeSource.Clear();
            }
            // Num is inx + 1, so the record with inx 0 shows 1. singleCoins "12.90" becomes
            // decimal 12.90, the int cast truncates it to 12, and the cell shows "+12". ctime must
            // be text DateTime.Parse can read under the current culture.
            FakeSource = data.AddRange((x, inx) =>
            {
                x.Num = inx + 1;
                x.singleCoins = string.Format("+{0}", (int)Convert.ToDecimal(x.singleCoins));
                x.ctime = string.Format("{0:yyyy/MM/dd HH:mm}", DateTime.Parse(x.ctime));
            });
            xDataRecord.ItemsSource = FakeSource;

           
        }
        //获取星币使用
        private async void LoadStarCoinUseList(int page = 1, bool isPage = false)
        {
            xDataHeaderPrice.Visibility = xDataHeaderCount2.Visibility = Visibility.Hidden;
            xDataHeaderContent.Visibility = xDataHeaderCount1.Visibility = Visibility.Visible;
            xDataHeaderTime.Header = "使用时间";
            gNone.Visibility = Visibility.Visible;
            var result = await VLogic.GetStarCoinUseList(page, vPaging.PageSize);
            SetPaging(result, isPage);
            List<vrecord> data = result.list;
            if (data == null || data.Count == 0)
                return;

            gNone.Visibility = Visibility.Hidden;
            if (FakeSource != null && FakeSource.Count > 0)
            {
                FakeSource.Clear();
            }
            FakeSource = data.AddRange((x, inx) =>
            {
                x.Num = inx + 1;
                // Same shaping as the earned list but with a minus sign: "5.5" truncates to 5 and
                // shows "-5".
                x.singleCoins = string.Format("-{0}", (int)Convert.ToDecimal(x.singleCoins));
                x.ctime = string.Format("{0:yyyy/MM/dd HH:mm}", DateTime.Parse(x.ctime));
            });
            xDataRecord.ItemsSource = FakeSource;
        }

        //获取星币购买记录

        private async void LoadStarCoinBuyList(int page = 1, bool isPage = false)
        {
            xDataHeaderContent.Visibility = xDataHeaderCount1.Visibility = Visibility.Hidden;
            xDataHeaderPrice.Visibility = xDataHeaderCount2.Visibility = Visibility.Visible;
            xDataHeaderTime.Header = "购买时间";
            gNone.Visibility = Visibility.Visible;
            var result = await VLogic.GetStarCoinBuyList(page, vPaging.PageSize);
            SetPaging(result, isPage);
            List<vrecord> data = result.list;
            if (data == null || data.Count == 0)
                return;

            gNone.Visibility = Visibility.Hidden;
            if (FakeSource != null && FakeSource.Count > 0)
            {
                FakeSource.Clear();
            }
            FakeSource = data.AddRange((x, inx) =>
            {
                x.Num = inx + 1;
                // totalStarCoin "100.0" truncates to 100 and shows "100星币". The displayed ctime is
                // built from time, not from ctime.
                x.totalAmount = "￥" + CommonEx.Round(x.totalAmount, "0.00");
                x.totalStarCoin = string.Format("{0}星币", (int)Convert.ToDecimal(x.totalStarCoin));
                x.ctime = string.Format("{0:yyyy/MM/dd HH:mm}", DateTime.Parse(x.time));
            });
            xDataRecord.ItemsSource = FakeSource;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
           
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // TryParse leaves index at 0 for non-numeric text, which fails index > 0. With
            // TotalPage 5, "7" or "abc" does nothing and "3" pages to 3.
            if (e.Key == Key.Return)
            {
                int index;
                int.TryParse((sender as TextBox).Text, out index);
                if (index > 0 && index <= this.vPaging.TotalPage)
                {
                    this.vPaging.PageNum(index);
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignored until loaded. After that, every edit that parses to a page from 1 to
            // TotalPage jumps at once, without waiting for Enter.
            if (!this.IsLoaded)
            {
                return;
            }
            int index;
            int.TryParse((sender as TextBox).Text, out index);
            if (index > 0 && index <= this.vPaging.TotalPage)
            {
                this.vPaging.PageNum(index);
            }
        }


        private string GetType(int t)
        {
            // Codes 1 to 6 map to labels, and any other code gives an empty string.
            switch (t)
            {
                case 1: return "购买云手机";
                case 2: return "续费云手机";
                case 3: return "充值领取";
                case 4: return "推广领取";
                case 5: return "套餐领取";
                case 6: return "激活码兑换";
                default:return "";
            }
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        } 

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // getStar is checked in the XAML, so Checked fires during InitializeComponent before
            // the page loads. This guard stops that from starting a second earned-list load
            // alongside Record_Loaded.
            if (!this.IsLoaded)
            {
                return;
            }
            var radio = (sender as RadioButton);
            // Any button other than getStar and useStar falls through to the purchase list.
            if (radio.Name == "getStar")
            {
                this.LoadStarCoinGetList();
            }
            else if (radio.Name == "useStar")
                LoadStarCoinUseList();
            else
                LoadStarCoinBuyList();
        }

        private async void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if(!VDialogBox.Show("确认删除此记录？", "星币记录", MessageBoxButton.OKCancel ))
            {
                return;
            }
            // The delete image's Tag is bound to the row's id. Earned and spent records share one
            // delete endpoint, while purchases use their own.
            Image image = sender as Image;
            string result = "";
            if (getStar.IsChecked.Value || useStar.IsChecked.Value)
            {
                result = await Http.GetAsync($"{ApiUri.StarcoinRecordDelete}?id={image.Tag}", "application/json", VContext.AuthorizationHeader);
            }
            else
                result = await Http.GetAsync($"{ApiUri.StarcoinRecordBuyDelete}?id={image.Tag}", "application/json", VContext.AuthorizationHeader);
            var ret = result.Json<ApiResult>();
            // The server message is toasted either way. Only on success is the checked list
            // fetched again, which renumbers rows from 1.
            VToastBox.Show(ret.msg, ret.IsSuccess ? VToastState.Success : VToastState.Error);
            if (!ret.IsSuccess)
                return;
            if (getStar.IsChecked.Value)
                this.LoadStarCoinGetList();
            else if (useStar.IsChecked.Value)
                LoadStarCoinUseList();
            else
                LoadStarCoinBuyList();
        }

        //订单详情
        private void XDataRecord_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Order details exist only for purchases. The handler reaches every row through the
            // RecordRowStyle EventSetter, so other lists must be filtered out here.
            if (!this.buyStar.IsChecked.Value)
                return;

            vrecord item = xDataRecord.SelectedItem as vrecord;
            VWindow.MainFrame.Navigate(new Details(item));
        }
    }
}
