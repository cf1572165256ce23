/*
 * Fetches a feedback ticket's copy text by its numberid, puts that text on the clipboard, and
 * shows the ticket's fields as a single entry in a list. The caller must set the public properties
 * before the window loads, because Window_Loaded reads them only once. A button opens the URL from
 * the customer info lookup, and the title area drags the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;

namespace pelriLin.Windows
{
    /// <summary>
    /// winFeedBackCopy.xaml 的交互逻辑
    /// </summary>
    public partial class winFeedBackCopy : Window
    {
        public winFeedBackCopy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appended to the copy endpoint path: "123" requests ApiUri.CopyQu + "/123".
        /// </summary>
        public String numberid { get; set; }

        public String copyData { get; set; }
        public String ticket_contact_account { get; set; }
        public String client_type { get; set; }
        public String ctime { get; set; }
        public String disk_name { get; set; }
        public String question_type { get; set; }
        public String content { get; set; }
        public FeedBackUserItem userItem;

        /// <summary>
        /// Holds the one item built on load, and is bound as the list's ItemsSource.
        /// </summary>
        private List<FeedBackUserItem> users = new List<FeedBackUserItem>();
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var result = JsonExtends.Json<ApiResult>(await Http.GetAsync(ApiUri.CopyQu + "/" + numberid, "application/json", VContext.QuestionAuthorizationHeader));
            // On a failed result, copyData and the clipboard are left unchanged, but the ticket
            // item below is still built and shown.
            if (result.IsSuccess)
            {
                this.copyData = result.data;
                System.Windows.Clipboard.SetDataObject(copyData);
            }

            userItem = new pelriLin.Controls.FeedBackUserItem();
            userItem.xTimestamp.Text = ctime;
            userItem.lbClientType.Content = client_type;
            userItem.lbQuestionType.Content = question_type;
            userItem.lbPhoneName.Content = ticket_contact_account;
            userItem.tbMsg.Text = content;
            userItem.lbPhoneName.Content = disk_name;
            // Collapses the timestamp, the xtoux column, and the spbtnQQ and sp panels, so only
            // the labels and message text remain visible.
            userItem.xTimestamp.Visibility = Visibility.Collapsed;
            userItem.xtoux.Width = new GridLength(0);
            userItem.bd.Background = CommonEx.Brush("#FAFAFA");
            userItem.spbtnQQ.Visibility = Visibility.Collapsed;
            userItem.sp.Visibility = Visibility.Collapsed;
            users.Add(userItem);
            xQuestionList.ItemsSource = users;
        }

        private async void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Looks up customer info on each click and shell-starts its qqUrl.
            var rs = (await VLogic.CustomerInfo()).As();
            WindowsShell.Start(rs.qqUrl);
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
