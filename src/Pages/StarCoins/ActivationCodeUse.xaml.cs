/*
 * A WPF page redeems a time-based cloud phone package code either as a new purchase (buyType 1) or
 * as a renewal of an existing phone (buyType 2). Page_Loaded fills the labels and binds the phone
 * list, appending each phone's remaining days to its diskName. The radio handler sets buyType and
 * enables the list, and selecting a phone stores PhoneId and astrolabeNum. The exchange button
 * calls CloudPhoneBLL.ActivationCodeExchange, but a renewal of a phone with star disk space first
 * needs confirmation, after which btnOK_Click makes the same call. On success it navigates to the
 * result page, with a breadcrumb that leads back to a fresh ActiveCode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;
using pelriLin.Pages.Wallet;
using vClientManage.Common;

namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// ActivationCodeUse.xaml 的交互逻辑
    /// </summary>
    public partial class ActivationCodeUse : Page
    {
        /// <summary>
        /// Passed unchanged as the buy-type argument of ActivationCodeExchange.
        /// </summary>
        private int buyType = 1;//1：兑换新购 2:兑换续费
        private string code;
        private int codeValue;
        private string mealTypeName;
        private PhoneList[] phoneList;
        /// <summary>
        /// Stays null until a phone is selected, and is sent as null for a new purchase.
        /// </summary>
        private int? PhoneId;//选择的续费的云手机ID
        /// <summary>
        /// astrolabeNum of the selected phone; a value above zero makes a renewal ask for
        /// confirmation first.
        /// </summary>
        private int starDisknum;
        public ActivationCodeUse()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ActiveCode passes the code with its spaces already removed.
        /// </summary>
        public ActivationCodeUse(string code, int codeValue, string mealTypeName, PhoneList[] phoneList) : this()
        {
            this.code = code;
            this.codeValue = codeValue;
            this.mealTypeName = mealTypeName;
            this.phoneList = phoneList;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lbDetailmeal.Content = codeValue + "天" + mealTypeName + "云手机套餐";

            lbexchange.Content = "兑换" + codeValue + "天" + mealTypeName + "云手机套餐";

            if (phoneList != null)
            {
                // The suffix is written into the array's own objects, and xPhoneList_Selected
                // relies on it by cutting diskName at the last "(".
                for (int i = 0; i < phoneList.Length; i++)
                {
                    var heheh = 0;
                    heheh = phoneList[i].dayNum;
                    // A dayNum of 0 marks the phone expired; otherwise dayNum 5 turns "P1" into
                    // "P1(剩5天)".
                    if (heheh == 0)
                    {
                        phoneList[i].diskName = phoneList[i].diskName + "(已过期)";
                    }
                    else
                    {
                        phoneList[i].diskName = phoneList[i].diskName + "(剩" + heheh + "天)";
                    }
                }

                xPhoneList.DisplayName = "diskName";
                xPhoneList.DisplayValue = "id";
                xPhoneList.DataSource = phoneList;
                xPhoneList.SelectedIndex = 0;
            }

            // Brings buyType and the list state into line with the initially checked radio.
            // Checked events raised while the page is still loading are dropped by the IsLoaded
            // guard.
            if (rdoBuy.IsChecked.Value)
            {
                RadioButton_Checked(rdoBuy, e);
            }
            else
            {
                RadioButton_Checked(rdoRenew, e);
            }
        }

        private void Jump_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Skips Checked events fired before the page is loaded; a null e lets direct calls
            // through.
            if (IsLoaded || e == null)
            {
                var tag = (sender as RadioButton).Tag.ToString();
                // The state is read from rdoBuy rather than from sender, so an event from either
                // radio gives the same result.
                if (rdoBuy.IsChecked.Value)
                {
                    buyType = 1;
                    xPhoneList.IsEnabled = false;
                    spRenewPhone.Visibility = Visibility.Collapsed;
                }
                else
                {
                    buyType = 2;
                    xPhoneList.IsEnabled = true;
                    spRenewPhone.Visibility = Visibility.Visible;
                }
            }
        }

        private void xPhoneList_Selected(object sender, pelriLin.Controls.VComboBoxSelectedArgs e)
        {
            string remMsg = "";
            var xCombbox = sender as pelriLin.Controls.VComboBox;
            PhoneList sr = e.Value as PhoneList;
            PhoneId = sr.id;
            starDisknum = sr.astrolabeNum;
            xCombbox.Inlines.Clear();
            // Removes the suffix added in Page_Loaded, so "P1(剩5天)" becomes "P1". Every bound item
            // has a "(" because Page_Loaded always appends one.
            string strd = sr.diskName.Substring(0, sr.diskName.LastIndexOf("("));
            if (sr.dayNum == 0)
            {
                remMsg = " (已过期)";
            }
            else
            {
                remMsg = " (剩" + sr.dayNum + "天)";
            }

            // The combo box shows the name and the remaining-days note as two runs in different
            // colours instead of the raw diskName.
            xCombbox.Inlines.Add(new System.Windows.Documents.Run(strd) { Foreground = CommonEx.Brush("#7E8495") });
            xCombbox.Inlines.Add(new System.Windows.Documents.Run(remMsg) { Foreground = CommonEx.Brush("#999999") });
        }

        private async void btnExchange_Click(object sender, RoutedEventArgs e)
        {
            if (buyType == 2)
            {
                // The dialog warns that star disk space is not renewed along with the phone. OK
                // runs the exchange through btnOK_Click, and Cancel only calls btnBack_Click.
                if (starDisknum > 0)
                {
                    if (VDialogBox.Show("该云手机有星盘扩容空间，激活码兑换续费无法同步星盘扩容空间续费，云盘到期后将有可能出现不可用以及应用数据丢失。是否确定兑换续费？", "系统消息", MessageBoxButton.OKCancel))
                    {
                        btnOK_Click(null, null);
                    }
                    else
                    {
                        btnBack_Click(null, null);
                    }
                }
                else
                {
                    HttpBaseResponse Msg = new HttpBaseResponse();
                    VLoding2.Loading(true, "正在兑换...");
                    // PhoneId is still null here if the list was empty or nothing was selected.
                    var response = await CloudPhoneBLL.ActivationCodeExchange(code, PhoneId, buyType, Msg);
                    VLoding2.Loading(false, "正在兑换...");
                    if (response != null)
                    {
                        // Navigation happens only for codeType 1 with non-null resultData; any
                        // other successful response leaves the page as it is with no message.
                        if (response.codeType == 1)
                        {
                            if (response.resultData != null)
                            {
                                string meal = response.codeValue + "天" + response.mealTypeName + "云手机套餐";

                                UINav.Navigate(new success(response.codeType, meal), new List<System.Windows.Documents.Run> { UINav.RunText("激活码", new ActiveCode()), UINav.RunText("兑换结果", null) });
                            }
                        }
                    }
                    else
                    {
                        VToastBox.ShowWarning(Msg.msg);
                    }
                }
            }
            else
            {
                HttpBaseResponse Msg = new HttpBaseResponse();

                VLoding2.Loading(true, "正在兑换...");
                // A new purchase sends no phone id.
                var response = await CloudPhoneBLL.ActivationCodeExchange(code, null, buyType, Msg);
                VLoding2.Loading(false, "正在兑换...");
                if (response != null)
                {
                    if (response.codeType == 1)
                    {
                        if (response.resultData != null)
                        {
                            string meal = response.codeValue + "天" + response.mealTypeName + "云手机套餐";

                            UINav.Navigate(new success(response.codeType, meal), new List<System.Windows.Documents.Run> { UINav.RunText("激活码", new ActiveCode()), UINav.RunText("兑换结果", null) });
                        }
                    }
                }
                else
                {
                    VToastBox.ShowWarning(Msg.msg);
                }
            }
        }

        /// <summary>
        /// Only re-enables the exchange button; no request is made.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            btnExchange.IsEnabled = true;
        }

        /// <summary>
        /// Sends the same request as the renewal branch without a star disk, and is called with
        /// null arguments after the user confirms.
        /// </summary>
        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding2.Loading(true, "正在兑换...");
            var response = await CloudPhoneBLL.ActivationCodeExchange(code, PhoneId, buyType, Msg);
            VLoding2.Loading(false, "正在兑换...");
            if (response != null)
            {
                if (response.codeType == 1)
                {
                    if (response.resultData != null)
                    {
                        string meal = response.codeValue + "天" + response.mealTypeName + "云手机套餐";

                        UINav.Navigate(new success(response.codeType, meal), new List<System.Windows.Documents.Run> { UINav.RunText("激活码", new ActiveCode()), UINav.RunText("兑换结果", null) });
                    }
                }
            }
            else
            {
                VToastBox.ShowWarning(Msg.msg);
            }
        }
    }
}
