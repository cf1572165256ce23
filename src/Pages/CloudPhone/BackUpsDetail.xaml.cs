/*
 * Shows one disk's backup details as a page in the main window's frame, keeping the disk name, SN
 * and card id from the constructor. The back image returns the frame to its previous page, the
 * restore button opens the cloud phone list as a modal dialog, and each detail image opens a modal
 * file window with those three values.
 */
using BraberenControls.ProcessBars;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Pages.CloudDisk;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BackUpsDetail.xaml 的交互逻辑
    /// </summary>
    public partial class BackUpsDetail : Page
    {
        private String diskName { get; set; }

        private String SN { get; set; }

        private long userCardId { get; set; }

        public BackUpsDetail(String diskName, String sn, long CardId)
        {
            InitializeComponent();
            this.diskName = diskName;
            this.SN = sn;
            this.userCardId = CardId;
        }

        private void ImgGoBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Going back is skipped when the frame has no history, so the click then does nothing.
            if (VWindow.MainWindow.xMainFrame.CanGoBack)
            {
                VWindow.MainWindow.xMainFrame.GoBack();
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lbTitle.Content = " / " + diskName + " 备份详情";
        }



        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            BackUpsPhoneListWin w = new BackUpsPhoneListWin();
            w.Owner = VWindow.MainWindow;
            w.ShowDialog();
        }

        private void ImgDetailMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked image's Tag names the file category; it must be set, and it is handed on
            // as a string that the file window later parses as an integer.
            var Item = (sender as Image).Tag.ToString();
            BackUpsFileDetailWin w = new BackUpsFileDetailWin();
            w.diskName = diskName;
            w.userCardId = userCardId;
            w.SN = SN;
            w.type = Item;
            w.Owner = VWindow.MainWindow;
            w.ShowDialog();
        }
    }
}
