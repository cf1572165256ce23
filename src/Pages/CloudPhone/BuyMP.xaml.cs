/*
 * Buy-or-renew page for cloud phones. The constructor fixes the mode: 0 buys, 1 renews. Loaded
 * loads coupons and plans; in renew mode it also loads star-disk details and the user's phones. It
 * then shows plan tiles filtered by the chosen tier. Selection handlers keep the public properties
 * current: ChooseSetMeal, ChooseSN, userCardId, phoneType, CouponModel and rbdType. btnBuy_Click
 * validates them, sets PhoneQuantity and raises BtnbuyClick, and the host then reads those
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Models;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// 购买/续费云手机：选择云手机、类型、套餐、数量和优惠券
    /// </summary>
    public partial class BuyMP : Page
    {
        /// <summary>
        /// 点击购买
        /// </summary>
        public event RoutedEventHandler BtnbuyClick;

        /// <summary>
        /// 当前云手机名称(续费)
        /// </summary>
        public string CurreS { get; set; }
        /// <summary>
        /// 0 购买 1 续费
        /// </summary>
        public int BuyOrRenew { get; set; }
        /// <summary>
        /// 1 同步续费星盘
        /// </summary>
        public int rbdType { get; set; }
        /// <summary>
        /// 所选云手机是否有星盘扩容空间
        /// </summary>
        public bool IsRbd { get; set; }
        /// <summary>
        /// 星盘到期时间
        /// </summary>
        public string exceptTime { get; set; }
        public SetMealObj ChooseSetMeal { get; set; }
        public string ChooseSN { get; set; }
        /// <summary>
        /// Set from the selected phone's id in renew mode; it stays null when buying.
        /// </summary>
        public long? userCardId { get; set; }
        /// <summary>
        /// The final value is set by btnBuy_Click: the typed count when buying and 1 when renewing.
        /// </summary>
        public int PhoneQuantity { get; set; } = 1;
        /// <summary>
        /// VIP 星动 SVIP 星曜
        /// </summary>
        public string phoneType { get; set; } = "VIP";
        /// <summary>
        /// Set once LoadCoupons selects index 0, which is the placeholder entry with id 0.
        /// </summary>
        public CouponModel CouponModel { get; set; }

        /// <summary>
        /// Both lists start empty so filtering and lookups still work when a request fails.
        /// </summary>
        private List<SetMealObj> meals = new List<SetMealObj>();
        private List<StarDiskRuleBuyDetails> rbds = new List<StarDiskRuleBuyDetails>();

        public BuyMP(int type)
        {
            InitializeComponent();
            BuyOrRenew = type;
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lbBuyOrRenew.Content = BuyOrRenew == 1 ? "续费云手机" : "购买云手机";
            // Renewing shows the phone picker and hides the quantity box. The tier buttons are
            // editable only when buying, since in renew mode the tier follows the selected phone.
            spPhone.Visibility = BuyOrRenew == 1 ? Visibility.Visible : Visibility.Collapsed;
            spQuantity.Visibility = BuyOrRenew == 1 ? Visibility.Collapsed : Visibility.Visible;
            spType.IsEnabled = BuyOrRenew == 0;
            try
            {
                VLoding.Loading(true);
                await LoadCoupons();
                var res = (await Http.GetAsync(ApiUri.CPhoneGetMealInfoV3, "application/json", VContext.AuthorizationHeader)).Json<ApiResult<List<SetMealObj>>>();
                if (res.IsSuccess)
                {
                    // A success with null data becomes an empty list. A failed request keeps the
                    // current list and shows only a warning.
                    meals = res.As() ?? new List<SetMealObj>();
                }
                else
                {
                    VToastBox.Show(this, res.msg, 60, 170, 2000, VToastState.Warning);
                }
                if (BuyOrRenew == 1)
                {
                    var rbd = (await Http.GetAsync(ApiUri.StarDiskGetBuyRbdDetails, "application/json", VContext.AuthorizationHeader)).Json<ApiResult<List<StarDiskRuleBuyDetails>>>();
                    // Falls back to the current list when the request fails or returns no data.
                    rbds = rbd.IsSuccess ? (rbd.As() ?? rbds) : rbds;
                    // Only phones whose authPhone is 0 are offered. Setting SelectedItem raises
                    // cmbPhone_SelectionChanged, which fills ChooseSN, userCardId and the
                    // star-disk fields.
                    var phones = (await CloudPhoneBLL.GetCloudPhoneObjs()).Where(i => i.authPhone.ToInt32() == 0).ToList();
                    cmbPhone.ItemsSource = phones;
                    // Preselects the phone whose diskName equals CurreS, otherwise the first one.
                    cmbPhone.SelectedItem = phones.FirstOrDefault(i => i.diskName == CurreS) ?? phones.FirstOrDefault();
                }
                // Called after the phone selection so the tiles match the tier that the selected
                // phone may have switched to.
                ShowSetMeals();
            }
            finally
            {
                // The loading overlay is cleared even if a request throws.
                VLoding.Loading(false);
            }
        }

        /// <summary>
        /// 可用优惠券(1 云手机)
        /// </summary>
        private async System.Threading.Tasks.Task LoadCoupons()
        {
            // A placeholder with id 0 always heads the list, so "no coupon" is the default
            // selection.
            var list = new List<CouponModel> { new CouponModel { id = 0, couponName = "不使用优惠券", DisplayName = "不使用优惠券", useStatus = 1 } };
            var api = await VLogic.GetCouponList(1);
            if (api.IsSuccess && api.As()?.list != null)
            {
                // Coupons with useStatus 0 are left out.
                foreach (var x in api.As().list.Where(i => i.useStatus != 0))
                {
                    // Type 4 coupons display as a discount label, so a couponValue of 8 shows
                    // "8折券". All others show "-" plus the value formatted through CommonEx.Round
                    // with "0.00", followed by "元".
                    x.DisplayName = x.couponType == 4 ? x.couponValue + "折券" : "-" + CommonEx.Round(x.couponValue, "0.00") + "元";
                    list.Add(x);
                }
            }
            cmbCoupon.ItemsSource = list;
            cmbCoupon.SelectedIndex = 0;
        }

        /// <summary>
        /// 显示当前类型的套餐
        /// </summary>
        private void ShowSetMeals()
        {
            wpSetMeal.Children.Clear();
            // The previous plan is cleared first. If no plan matches the tier, ChooseSetMeal stays
            // null and btnBuy_Click refuses to continue.
            ChooseSetMeal = null;
            // Plans with no buyVipType appear under both tiers.
            foreach (var meal in meals.Where(i => string.IsNullOrEmpty(i.buyVipType) || i.buyVipType == phoneType))
            {
                var tile = new PhoneSetmeal
                {
                    Width = 200,
                    Margin = new Thickness(0, 0, 12, 12),
                    Menu = meal.menu,
                    Price = meal.price,
                    OriginalPrice = meal.originalPrice,
                    PreferentialInfo = meal.preferentialInfo,
                    CustomStatement = meal.customStatement,
                    Tag = meal
                };
                tile.MouseLeftButtonUp += SetMeal_MouseLeftButtonUp;
                wpSetMeal.Children.Add(tile);
            }
            if (wpSetMeal.Children.Count > 0)
            {
                // The first tile is selected in code with a null event argument, so a plan is
                // chosen whenever any exist.
                SetMeal_MouseLeftButtonUp(wpSetMeal.Children[0], null);
            }
        }

        private void SetMeal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (PhoneSetmeal item in wpSetMeal.Children)
            {
                // Clears every border so only the chosen tile stays highlighted.
                item.BorderBrush = CommonEx.Brush("Transparent");
                item.BorderThickness = new Thickness(0);
            }
            var tile = sender as PhoneSetmeal;
            tile.BorderBrush = CommonEx.Brush("#3666F2");
            tile.BorderThickness = new Thickness(2);
            // The tile's Tag holds the plan object assigned in ShowSetMeals.
            ChooseSetMeal = tile.Tag as SetMealObj;
        }

        private void PhoneType_Checked(object sender, RoutedEventArgs e)
        {
            // The tier string comes from the button's Tag. The IsLoaded check skips Checked events
            // raised during initialization, before the plans are loaded.
            phoneType = (sender as RadioButton).Tag.ToString();
            if (IsLoaded)
            {
                ShowSetMeals();
            }
        }

        private void cmbPhone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var phone = cmbPhone.SelectedItem as CloudPhoneObj;
            if (phone == null)
            {
                return;
            }
            CurreS = phone.diskName;
            ChooseSN = phone.sn;
            userCardId = phone.id;
            // A phone with a known tier switches the tier buttons, which rebuilds the tiles
            // through PhoneType_Checked.
            if (!string.IsNullOrEmpty(phone.buyVipType))
            {
                (phone.buyVipType == "SVIP" ? rdoSVIP : rdoVIP).IsChecked = true;
            }
            // Star-disk renewal is offered only when a detail record has the phone's diskName and
            // useStatus 1. Switching phones always unticks it and resets rbdType to 0.
            var rbd = rbds.FirstOrDefault(i => i.diskName == phone.diskName && i.useStatus == 1);
            IsRbd = rbd != null;
            exceptTime = rbd?.exceptTime;
            cbRbd.Visibility = IsRbd ? Visibility.Visible : Visibility.Collapsed;
            cbRbd.IsChecked = false;
            rbdType = 0;
        }

        private void cbRbd_Changed(object sender, RoutedEventArgs e)
        {
            rbdType = cbRbd.IsChecked == true ? 1 : 0;
        }

        private void cmbCoupon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CouponModel = cmbCoupon.SelectedItem as CouponModel;
        }

        private void txtQuantity_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed characters that are not digits. Text that reaches the box another way
            // is still checked by the parse in btnBuy_Click.
            e.Handled = !e.Text.All(char.IsDigit);
        }

        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            if (ChooseSetMeal == null)
            {
                VToastBox.Show(this, "请选择套餐", 60, 170, 2000, VToastState.Warning);
                return;
            }
            if (BuyOrRenew == 1 && string.IsNullOrEmpty(ChooseSN))
            {
                VToastBox.Show(this, "请选择要续费的云手机", 60, 170, 2000, VToastState.Warning);
                return;
            }
            // A failed parse leaves qty at 0, for example with empty text or a number too large
            // for int. That value is rejected when buying.
            int.TryParse(txtQuantity.Text, out int qty);
            if (BuyOrRenew == 0 && qty <= 0)
            {
                VToastBox.Show(this, "请输入购买数量", 60, 170, 2000, VToastState.Warning);
                return;
            }
            // Renewals always count as one phone, whatever the hidden quantity box holds.
            PhoneQuantity = BuyOrRenew == 0 ? qty : 1;
            BtnbuyClick?.Invoke(this, e);
        }
    }
}
