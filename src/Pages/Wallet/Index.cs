/*
 * Runs the wallet page. On load it fetches the account balance, shows the total, and then requests
 * the first page of money records with classify "all". MoneyRecordList does every record fetch: it
 * reformats each row with a sign, colour, type label and row number, then binds the rows to the
 * list. Paging events and the page-number text box reload the current page with the classify of
 * curRadioButton, while the filter radio buttons reload page 1. Pager totals are reset only when a
 * fetch is not a page change (isPage false), and FakeSource holds the rows shown so the detail
 * button can look them up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Api;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.Wallet
{
    /// <summary>
    /// 账户余额model
    /// </summary>
    public class UserMoney
    {
        /// <summary>
        /// 收益金额
        /// </summary>
        public float incomeMoney { get; set; }
        /// <summary>
        /// 总资产
        /// </summary>
        public float totalAmount { get; set; }
        /// <summary>
        /// 可提现金额
        /// </summary>
        public float withdrawalAmount { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public float spendMoney { get; set; }
        /// <summary>
        /// 不可提现金额
        /// </summary>
        public float nonWithdrawalAmount { get; set; }

        public string readme { get; set; }
        public string username { get; set; }
    }

    /// <summary>
    /// 系统流水
    /// </summary>
    public class UserMoneyRecordList
    {
        /// <summary>
        /// One money record row. Most values arrive as strings, and several are rewritten on the
        /// client before display.
        /// </summary>
        public class UserMoneyRecord
        {
            /// <summary>
            /// Set on the client to the row's 1-based position within the current page, not taken
            /// from the server.
            /// </summary>
            public int Num { get; set; }
            public string id { get; set; }
            public string singleAmount { get; set; }
            /// <summary>
            /// Arrives as a numeric code such as "5" and is replaced by its text label from swc
            /// after the colour is chosen.
            /// </summary>
            public string type { get; set; }
            public string withdrawalAmount { get; set; }
            public string nonWithdrawalAmount { get; set; }
            public string totalAmount { get; set; }
            public string myOrderNum { get; set; }
            public string ctime { get; set; }

            /// <summary>
            /// Set on the client to a hex colour: red for types 5, 6 and 7, and grey for all
            /// others.
            /// </summary>
            public string color { get; set; }
        }

        /// <summary>
        /// Paging metadata from the server; only total and pageSize are read by this page, and only
        /// on fresh (non-page) queries.
        /// </summary>
        public int pageNum { get; set; }
        public int pageSize { get; set; }
        public int size { get; set; }
        public int startRow { get; set; }
        public int endRow { get; set; }
        public int total { get; set; }
        public string pages { get; set; }
        public string prePage { get; set; }
        public string nextPage { get; set; }
        public string isFirstPage { get; set; }
        public string isLastPage { get; set; }
        public string hasPreviousPage { get; set; }
        public string hasNextPage { get; set; }
        public string navigatePages { get; set; }
        public List<int> navigatepageNums { get; set; }
        public string navigateFirstPage { get; set; }
        public string navigateLastPage { get; set; }
        public string firstPage { get; set; }
        public string lastPage { get; set; }
        public List<UserMoneyRecord> list { get; set; }

    }

    /// <summary>
    /// Index.xaml 的交互逻辑
    /// </summary>
    public partial class Index : Page
    {
        /// <summary>
        /// Last checked filter radio button; its Tag supplies the classify value when the pager
        /// changes page.
        /// </summary>
        private RadioButton curRadioButton = null;
        /// <summary>
        /// Rows currently bound to xDataRecord; a new collection replaces it on every fetch.
        /// </summary>
        public ObservableCollection<UserMoneyRecordList.UserMoneyRecord> FakeSource = null;
        /// <summary>
        /// Balance from the load request; only totalAmount is displayed.
        /// </summary>
        private UserMoney um = null;

        public Index()
        {
            InitializeComponent();

            this.Loaded += Index_Loaded;

        }

        #region Load
        /// <summary>
        /// async void, so a failed balance request only shows a dialog and returns, and the records
        /// list is then never requested.
        /// </summary>
        private async void Index_Loaded(object sender, RoutedEventArgs e)
        {
            vPaging.PreviousPageEvent += PreviousPageAction;
            vPaging.PageNumEvent += PageNumAction;
            vPaging.NextPageEvent += NextPageAction;

            // Placeholders shown until the first record fetch fills in the real counts.
            lblPages.Content = "0";
            lblTotalCount.Content = "0";

            var api_response = await Http.GetAsync(ApiUri.MoneyValue, "application/json", VContext.AuthorizationHeader);
            var api_result = api_response.Json<ApiResult<UserMoney>>();
            if (!api_result.IsSuccess)
            {
                VDialogBox.Show(this, api_result.msg, "系统消息", MessageBoxButton.OKCancel);
                return;
            }
            um = api_result.As();

            //余额
            lblTotalAmount.Content = um.totalAmount.Round("0.00");

            // Not awaited: MoneyRecordList is async void, so this handler finishes while the fetch
            // runs. isPage is left false, so the pager is initialised.
            MoneyRecordList("1", "all");
        }
        #endregion

        #region 分页操作
        /// <summary>
        /// All three pager handlers re-fetch vPaging.CurrentPage with isPage true, so the pager
        /// totals and counters stay as they are.
        /// </summary>
        private void NextPageAction(object sender, RoutedEventArgs e)
        {
            // Ignores pager events raised before the page has finished loading.
            if (!IsLoaded)
                return;

            MoneyRecordList(vPaging.CurrentPage.ToString(), curRadioButton.Tag.ToString(), true);
        }
        private void PageNumAction(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            MoneyRecordList(vPaging.CurrentPage.ToString(), curRadioButton.Tag.ToString(), true);
        }
        private void PreviousPageAction(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            MoneyRecordList(vPaging.CurrentPage.ToString(), curRadioButton.Tag.ToString(), true);
        }
        #endregion

        #region 单选按钮选中事件
        /// <summary>
        /// Before load (for example when a radio is checked from XAML during InitializeComponent)
        /// this only records the button, because Index_Loaded does the first fetch. After load, a
        /// filter change reloads page 1 with isPage false, so totals are recalculated for the new
        /// classify.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                MoneyRecordList("1", (sender as RadioButton).Tag.ToString());
            }

            curRadioButton = sender as RadioButton;
        }
        #endregion

        #region 资金流水列表
        /// <summary>
        /// page and classify go straight into the query string. isPage true means the call came
        /// from a page change, which leaves the pager untouched.
        /// </summary>
        private async void MoneyRecordList(string page = "1", string classify = "all", bool isPage = false)
        {
            var api_response = await Http.GetAsync(ApiUri.MoneyRecord + $"?classify={classify}&page={page}&client=app", "application/json", VContext.AuthorizationHeader);
            var api_result = api_response.Json<ApiResult<UserMoneyRecordList>>();
            if (!api_result.IsSuccess)
            {
                VDialogBox.Show(this, api_result.msg, "系统消息", MessageBoxButton.OKCancel);
                return;
            }

            var res1 = api_result.As();
            // A missing list is treated as empty, so the loop below and the empty-state check
            // still work.
            var res = api_result.As().list;
            if (res == null) res = new List<UserMoneyRecordList.UserMoneyRecord>();

            if (FakeSource != null && FakeSource.Count > 0)
            {
                FakeSource.Clear();
            }
            // Builds the new bound collection from the fetched rows; the previous collection was
            // emptied just above.
            FakeSource = CommonEx.AddRange(res);
            int x = 0;
            foreach (UserMoneyRecordList.UserMoneyRecord u in FakeSource)
            {
                // Formats the amount with the "0.00" pattern before a sign is added, so the sign
                // is never passed to Round.
                u.singleAmount = u.singleAmount.Round("0.00");
                u.Num = ++x;
                //流水为红色
                if (u.type == "5" || u.type == "6" || u.type == "7")
                {
                    // Types 5, 6 and 7 are withdrawal, phone purchase and renewal in swc, so they
                    // are shown as outflows: red with a minus prefix.
                    u.color = "#E91C1C";
                    u.singleAmount = "-" + u.singleAmount;
                }
                else
                {
                    // Every other type is an inflow, shown grey with a plus prefix.
                    u.color = "#666666";
                    u.singleAmount = "+" + u.singleAmount;
                }
                // Must run after the colour check, because after this line type holds a label and
                // is no longer numeric. int.Parse throws on a non-numeric code.
                u.type = swc(int.Parse(u.type));
            }
            xDataRecord.ItemsSource = FakeSource;
            // Only fresh queries (load or filter change) push total and pageSize into the pager
            // and refresh the page and record counters.
            if (!isPage)
            {
                vPaging.DataCount = res1.total; //返回总条数
                vPaging.PageSize = res1.pageSize; //设置每页显示的条数
                vPaging.Loading();
                lblPages.Content = vPaging.TotalPage; //总页数
                lblTotalCount.Content = vPaging.DataCount; //总条数
                // Limits input to the digit count of the page total; for example, 12 pages allows
                // 2 characters.
                txtPage.MaxLength = vPaging.TotalPage.ToString().Length; //最大长度是总页数的长度
                // The empty-state element is shown only when the page has no rows.
                vis.Visibility = FakeSource.Count > 0 ? Visibility.Hidden : Visibility.Visible;
            }
        }
        #endregion
        /// <summary>
        /// Maps type codes 1 to 7 to display labels; any other code becomes an empty string.
        /// </summary>
        private string swc(int t)
        {
            switch (t)
            {
                case 1:
                    return "支付宝充值";
                case 2:
                    return "微信充值";
                case 3:
                    return "银联充值";
                case 4:
                    return "推广红包";
                case 5:
                    return "余额提现";
                case 6:
                    return "购买云手机";
                case 7:
                    return "续费云手机";
                default:
                    return "";
            }
        }
        /// <summary>
        /// 跳转充值
        /// </summary>
        private void InvestParge(object sender, RoutedEventArgs e)
        {
            // The target relative URL is read from the clicked element through UI.GetUrl and shown
            // in the main window frame.
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as System.Windows.DependencyObject), UriKind.Relative));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Opens a modal details window for the row whose id equals the button's Tag.
            // FirstOrDefault passes null if no row matches.
            new details(FakeSource.FirstOrDefault(x => x.id == btn.Tag.ToString())) { Owner = VWindow.MainWindow }.ShowDialog();
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }

        /// <summary>
        /// On Enter, jumps to the typed page only if it lies between 1 and TotalPage. TryParse
        /// leaves 0 for bad text, so that text is ignored.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int x = 0;
                int.TryParse((sender as TextBox).Text, out x);
                if (x > 0 && x <= vPaging.TotalPage)
                {
                    vPaging.PageNum(x);
                }
            }
        }

        /// <summary>
        /// Same rule on every text change after load. With 5 pages, typing "3" jumps to page 3,
        /// while "7" or "abc" do nothing.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsLoaded)
                return;

            int x = 0;
            int.TryParse((sender as TextBox).Text, out x);
            if (x > 0 && x <= vPaging.TotalPage)
            {
                vPaging.PageNum(x);
            }
        }
    }
}
