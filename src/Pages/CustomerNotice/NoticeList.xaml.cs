/*
 * When the page loads, it fetches system announcements and notification messages with two GET
 * calls and binds each to its own list. Clicking an announcement opens its details directly.
 * Clicking a notice first posts a read mark and refreshes the main window's announcement state.
 * Both paths end in Open, which navigates with a breadcrumb back to this page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Models;

namespace pelriLin.Pages.CustomerNotice
{
    /// <summary>
    /// 公告：系统公告与通知消息，点击查看详情（通知消息同时标为已读）
    /// </summary>
    public partial class NoticeList : Page
    {
        public NoticeList()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var announces = (await Http.GetAsync(ApiUri.AnnouncePublish, "application/json", VContext.AuthorizationHeader)).Json<ApiResult<DataEx<ActivityModel>>>();
            // A failed or empty response binds null to this list only; the second request still
            // runs.
            xAnnounce.ItemsSource = announces != null && announces.IsSuccess ? announces.As()?.list : null;
            // Sent only after the first request has finished, so the two loads run one after the
            // other.
            var notices = (await Http.GetAsync(ApiUri.NoticeMessageAll, "application/json", VContext.AuthorizationHeader)).Json<ApiResult<DataEx<ActivityModel>>>();
            xNotice.ItemsSource = notices != null && notices.IsSuccess ? notices.As()?.list : null;
        }

        private void Announce_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Open((sender as FrameworkElement).DataContext as ActivityModel);
        }

        private async void Notice_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var notice = (sender as FrameworkElement).DataContext as ActivityModel;
            // The post is awaited but its result is ignored, so Open runs even if marking as read
            // fails.
            await Http.PostAsync(ApiUri.NoticeMessageAlreadyRead, new { id = notice.id }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);
            VWindow.MainWindow.Announce();
            Open(notice);
        }

        private void Open(ActivityModel notice)
        {
            // The first breadcrumb run links back to this page; the second shows the title only.
            UINav.Navigate(new ActivityDetails(2, notice.title, notice.content), new List<Run> { UINav.RunText("公告", this), UINav.RunText(notice.title) });
        }
    }
}
