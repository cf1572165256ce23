/*
 * Lists the user's own unexpired cloud phones with buttons to back up, restore or view backup
 * details. Page_Loaded reports a visit and then fills the list. Each row is a BackUpsItem whose
 * buttons share handlers that find their row through the button's DataContext. Backup first asks
 * the server whether the phone has space, then confirms and starts the backup. Restore fetches the
 * backup records and passes them, with the row, through ToRestoreEvent to the hosting page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Windows;
using pelriLin.tools;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BackUps.xaml 的交互逻辑
    /// </summary>
    public partial class BackUps : Page
    {
        /// <summary>
        /// Raised only when a phone has at least one backup; the subscriber receives the backup
        /// records and the row they belong to.
        /// </summary>
        public event RestoreHandler ToRestoreEvent;
        public delegate void RestoreHandler(List<GetBackUpObj> ObjList, BackUpsItem args);
        public BackUps()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            VContext.DataReporting.Report(new { user = VContext.User.username, nowTime = CommonEx.MillisecondTimestampUTC1970, data_type = VDRVisitType._16 });
            ShowPhoneList();
        }

        /// <summary>
        /// 显示云手机列表
        /// </summary>
        private async void ShowPhoneList()
        {
            // The loading overlay covers only the fetch, not the building of the rows.
            VLoding.Loading(true);
            var list = await CloudPhoneBLL.GetCloudPhoneObjs();
            VLoding.Loading(false);
            if (list.Count > 0)
            {
                //过期的和授权的云手机都不显示
                list = list.Where(i => i.validTime > 0 && i.authPhone.ToInt32() == 0).ToList();
            }
            List<BackUpsItem> backUpsItems = new List<BackUpsItem>();
            // The list and the empty placeholder both start hidden, and exactly one is shown once
            // the rows are built. An empty or fully filtered result therefore shows the
            // placeholder.
            spBackUpDefault.Visibility = Visibility.Hidden;
            xgrid.Visibility = Visibility.Hidden;
            foreach (CloudPhoneObj item in list)
            {
                // PhoneName is filled from diskName as well, and it is the name later passed to
                // the storage expansion page.
                BackUpsItem backUpsItem = new BackUpsItem()
                {
                    SN = item.sn,
                    DiskName = item.diskName,
                    UserName = item.username,
                    CardID = item.id,
                    PhoneName = item.diskName,
                    AuthPhone = item.authPhone.ToInt32()
                };
                backUpsItem.btnBackups.Click += BtnBackups_Click;
                backUpsItem.btnRestore.Click += BtnRestore_Click;
                backUpsItem.btnDetail.Click += BtnDetail_Click;
                backUpsItems.Add(backUpsItem);
                Thread.Sleep(10);
            }
            if(backUpsItems.Count<= 0)
            {
                spBackUpDefault.Visibility = Visibility.Visible;
            }
            else
            {
                xgrid.Visibility = Visibility.Visible;
            }
            // Setting ItemsSource to null first drops the old rows before the new list is bound.
            listBackUps.ItemsSource = null;
            listBackUps.ItemsSource = backUpsItems;
        }

        /// <summary>
        /// 详情界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDetail_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            BackUpsItem Backusobj = btn.DataContext as BackUpsItem;
            // Navigates the main window's frame, not the hosting frame, to the detail page for
            // this phone's disk name, serial number and card ID.
            VWindow.MainWindow.xMainFrame.Navigate(new BackUpsDetail(Backusobj.DiskName, Backusobj.SN, Backusobj.CardID));
        }

        /// <summary>
        /// 还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            BackUpsItem Backusobj = btn.DataContext as BackUpsItem;
            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding.Loading(true);
            // AuthPhone is always 0 here, because phones whose authPhone is not 0 are filtered out
            // of the list.
            var data = await CloudPhoneBLL.GetBackUpList(Backusobj.DiskName, Backusobj.UserName, Backusobj.AuthPhone,Msg);
            VLoding.Loading(false);
            if (data.Count <= 0)
                VToastBox.Show(this, "当前无备份数据可以还原", 60, 170, 2000, VToastState.Warning);
            else
                ToRestoreEvent?.Invoke(data, Backusobj);
        }

        /// <summary>
        /// 手机备份
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnBackups_Click(object sender, RoutedEventArgs e)
        {

            Button btn = (Button)sender;
            BackUpsItem Backusobj = btn.DataContext as BackUpsItem;
            var Msg = new HttpBaseResponse();
            VLoding.Loading(true);
            // A false result here is treated as lack of backup space, and the user is offered the
            // storage expansion page instead of a backup.
            bool res = await CloudPhoneBLL. GetBackUpsAuthorization(Backusobj.DiskName, Backusobj.UserName, Msg);
            VLoding.Loading(false);
            if (!res)
            {
                if (VDialogBox.Show("该手机没有备份数据的空间，暂无法支持数据备份，请先扩容空间，再进行数据备份", "备份", new string[] { "去扩容", "暂不备份" }))
                {
                    //扩容
                    VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdStarDisk, new StarDisk(Backusobj.PhoneName));
                }
                return;
            }
            if (!VDialogBox.Show("数据备份期间，云手机将不可操作！是否继续？", "备份", new string[] { "继续", "取消" }))
                return;
            VLoding.Loading(true);
            // Starts the backup with the card ID, disk name and user name; a failure shows the
            // message returned in Msg.
            bool result = await CloudPhoneBLL.SetBackUps(Backusobj.CardID, Backusobj.DiskName, Backusobj.UserName, Msg);
            VLoding.Loading(false);
            if (!result)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Error);
                return;
            }
            VToastBox.Show(this, "操作成功", 60, 170, 2000, VToastState.Success);
        }

        /// <summary>
        /// 购买手机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnbuyPhone_Click(object sender, RoutedEventArgs e)
        {
            // Switches the main window to the buy-and-renew menu.
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2, "");
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
