/*
 * Read-only window for one money record. The constructor copies the record's type, amounts, order
 * number and time into labels and leaves the labels as designed when the record is null. The
 * button closes the window.
 */
using System.Windows;

namespace pelriLin.Pages.Wallet
{
    /// <summary>
    /// details.xaml 的交互逻辑（资金流水详情）
    /// </summary>
    public partial class details : Window
    {
        public details(UserMoneyRecordList.UserMoneyRecord record)
        {
            InitializeComponent();
            if (record == null)
            {
                return;
            }
            lbType.Content = record.type;
            lbAmount.Content = record.singleAmount;
            lbTotal.Content = record.totalAmount;
            lbOrder.Content = record.myOrderNum;
            lbTime.Content = record.ctime;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
