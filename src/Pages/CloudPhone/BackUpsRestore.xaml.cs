/*
 * Lists the backup records of one cloud phone and restores the phone from a chosen record. The
 * host sets getBackUpObjs and backUpsItem before navigation. On load, each record becomes a
 * BackUpsItem row that copies the phone's identity and carries the record's creation time as its
 * name. The row's backup button is relabelled to restore, and clicking it asks for two
 * confirmations before calling the recovery service.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using pelriLin.Controls;
using pelriLin.Windows;
using pelriLin.tools;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BackUpsRestore.xaml 的交互逻辑
    /// </summary>
    public partial class BackUpsRestore : Page
    {
        public List<GetBackUpObj> getBackUpObjs { get; set; }//备份数据
        public BackUpsItem backUpsItem { get; set; }//备份手机信息

        List<BackUpsItem> backUpsItems = new List<BackUpsItem>();//还原列表
        public BackUpsRestore()
        {
            InitializeComponent();
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ShowRestoreList();
        }

        private void ShowRestoreList()
        {
            if (getBackUpObjs != null && backUpsItem != null)
            {
                lbPhoneName.Content = backUpsItem.PhoneName + "的数据备份记录";
                // Clearing first keeps rows from doubling if the page loads again.
                backUpsItems.Clear();
                foreach (GetBackUpObj item in getBackUpObjs)
                {
                    BackUpsItem backUpsItem1 = new BackUpsItem()
                    {
                        DiskName = backUpsItem.DiskName,
                        SN = backUpsItem.SN,
                        UserName = backUpsItem.UserName,
                        PhoneName = item.createTime,
                        AuthPhone = backUpsItem.AuthPhone
                    };
                    backUpsItem1.btnBackups.Click += BtnBackups_Click;
                    backUpsItem1.btnBackups.Content = "还原";
                    // A width of 0 hides the row's own restore button, so the relabelled backup
                    // button is the only action.
                    backUpsItem1.btnRestore.Width = 0;
                    backUpsItems.Add(backUpsItem1);
                    System.Threading.Thread.Sleep(10);
                }
                listRestore.ItemsSource = null;
                listRestore.ItemsSource = backUpsItems;
            }
        }

        private async void BtnBackups_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            BackUpsItem backUpsItem1 = btn.DataContext as BackUpsItem;
            // The first dialog names the phone and the chosen backup time, which is taken from the
            // row's PhoneName. Declining either dialog ends without a server call.
            if (!VDialogBox.Show("确定将" + backUpsItem.PhoneName + "的数据还原到"+ backUpsItem1.PhoneName + "？还原后会有一段时间的备份数据被覆盖，且将不可恢复！", "还原数据", MessageBoxButton.OKCancel))
                return;
            if(VDialogBox.Show("还原数据期间，云手机将不可操作！是否继续？", "还原", new string[] { "继续", "取消" }))
            {
                HttpBaseResponse Msg = new HttpBaseResponse();
                VLoding.Loading(true);
                // The recovery request sends the row's DiskName and UserName, both copied from
                // backUpsItem.
                bool result = await CloudPhoneBLL.GetRecovery(backUpsItem1.DiskName, backUpsItem1.UserName, Msg);
                VLoding.Loading(false);
                if (!result)
                {
                    VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Error);
                    return;
                }
                VToastBox.Show(this, "操作成功", 60, 170, 2000, VToastState.Success);
            }
        }
    }
}
