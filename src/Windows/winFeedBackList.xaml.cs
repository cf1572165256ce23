/*
 * Loads the user's tickets when the window opens and shows either the ListBox or the empty-state
 * panel that shares its grid row. Each item template's Grid carries its ticket as DataContext. A
 * double-click reads the ticket's title and number, closes this window and opens the detail dialog
 * modally.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.tools;

namespace pelriLin.Windows
{
    /// <summary>
    /// winFeedBackList.xaml 的交互逻辑
    /// </summary>
    public partial class winFeedBackList : Window
    {
        public winFeedBackList()
        {
            InitializeComponent();
        }
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Sends the question authorization header and parses the JSON body into an ApiResult
            // of QuestionList items.
            var apiResult = (await Http.GetAsync(ApiUri.TicketList, "application/json",VContext.QuestionAuthorizationHeader))
                .Json<ApiResult<InfoList<QuestionList>>>();
            if (!apiResult.IsSuccess)
            {
                VToastBox.Show(apiResult.msg, 60, 170, delayMsec: 2000);
                return;
            }
            List<QuestionList> list = apiResult.As().list;
            // bdlist and gwushouji sit in the same grid row, so only one of them is made visible.
            if (list.Count > 0)
            {
                bdlist.Visibility = Visibility.Visible;
                gwushouji.Visibility = Visibility.Hidden;
                xList.ItemsSource = list;
            }
            else
            {
                bdlist.Visibility = Visibility.Hidden;
                gwushouji.Visibility = Visibility.Visible;
            }
        }
        private async void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            QuestionList questionList = (sender as Grid).DataContext as QuestionList;
            HttpBaseResponse ticketApiResult = new HttpBaseResponse();
            // A ClickCount of 2 means a double-click; a single click does nothing.
            if (e.ClickCount == 2)
            {

                if (questionList != null)
                {
                    // This window closes first, so the dialog is owned by the main window, because
                    // WPF rejects a closed window as owner.
                    Close();
                    //继续工单
                    winFeedBackDetail feedback = new winFeedBackDetail();
                    feedback.title = questionList.ticket_title;
                    feedback.numberid = questionList.ticket_number;
                    feedback.Owner = VWindow.MainWindow;
                
                    feedback.ShowDialog();
                    
                }
                else
                    VToastBox.ShowWarning("网络繁忙，请稍后再试");
            }
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
         
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // With WindowStyle None there is no system title bar, so a press on the title border
            // drags the window.
            DragMove();
        }
    }
}
