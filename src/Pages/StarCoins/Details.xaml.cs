/*
 * Displays a single star-coin purchase record: the record constructor fills the page's text and
 * labels from the record's fields, and a click handler navigates the main frame to a URI taken
 * from the clicked element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Models;

namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// Details.xaml 的交互逻辑
    /// </summary>
    public partial class Details :Page
    {
        public Details()
        {
            InitializeComponent();
        }

        public Details(vrecord record):this()
        {
            xcount.Text = record.totalStarCoin ?? "";
            // Strips '￥' from both ends and appends 元, so "￥12.50" is shown as "12.50元".
            je.Content = record.totalAmount.Trim(new char[] { '￥' }) + "元";
            po.Content = record.myOrderNum ?? "";
            ctime.Content = record.ctime ?? "";
            status.Content = record.finishPay ?? "";
            fs.Content = record.payType ?? "";
            time.Content = record.buyTime ?? "";
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainFrame.Navigate(CommonEx.GetRelativeUri(sender as DependencyObject));
        }
    }
}
