/*
 * Shows the user's cloud phones in a draggable modal window: on load it fetches the phone list
 * from the API, drops phones whose valid time has run out, and binds the rest.
 */
using System.Windows;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BackUpsPhoneListWin.xaml 的交互逻辑
    /// </summary>
    public partial class BackUpsPhoneListWin : Window
    {
        public BackUpsPhoneListWin()
        {
            InitializeComponent();
        }

        private async void GetCloudPhoneList()
        {
            var result = (await Http.GetAsync(ApiUri.CPhoneListGet, "application/json", VContext.AuthorizationHeader)).Json<ApiResult<DiskInfoList<CloudPhoneObj>>>();

            // A failed request shows the server's message as a toast and leaves the list unbound.
            if (!result.IsSuccess)
            {
                VToastBox.Show(result.msg, 60, 170, 2000);
                return;
            }

            var lists = result.As().diskInfo;

            //结果集
            if (lists != null && lists.Count > 0)
            {
                // The loop runs backwards so RemoveAt does not shift items still to be checked; a
                // validTime of zero or less counts as expired.
                for (int i = lists.Count - 1; i >= 0; i--)
                {
                    if (lists[i].validTime <= 0)
                    {
                        lists.RemoveAt(i);
                    }
                }
                xPhoneList.ItemsSource = lists;
            }
            // The first phone is selected even when no list was bound.
            xPhoneList.SelectedIndex = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetCloudPhoneList();
        }

        #region 头部移动
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion

        #region 点击关闭按钮
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();//关闭当前窗口
        }
        #endregion

        private void btn_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
