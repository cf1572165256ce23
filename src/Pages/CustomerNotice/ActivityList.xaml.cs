/*
 * When the page loads, it requests page 1 of the activity news with a limit of 100 in one POST and
 * binds the list. Clicking an item first posts a read mark, then refreshes the main window's
 * announcement state, and then opens the detail page with a breadcrumb back to this page.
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
    /// 资讯：活动资讯列表，点击查看详情并标为已读
    /// </summary>
    public partial class ActivityList : Page
    {
        public ActivityList()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var res = await Http.PostAsync<ApiResult<DataEx<ActivityModel>>>(ApiUri.ActivityAllInfo, new { page = 1, limit = 100 }.ToJson(),
                "application/json", 1000 * 10, VContext.AuthorizationHeader);
            // A null or failed response binds null, which empties the list.
            xList.ItemsSource = res != null && res.IsSuccess ? res.As()?.list : null;
        }

        private async void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var activity = (sender as FrameworkElement).DataContext as ActivityModel;
            // This call is awaited but its result is not checked, so the detail page opens whether
            // or not the read mark succeeded.
            await Http.PostAsync(ApiUri.ActivityInfoRead, new { id = activity.id }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);
            VWindow.MainWindow.Announce();
            UINav.Navigate(new ActivityDetails(0, activity.title, activity.content), new List<Run> { UINav.RunText("资讯", this), UINav.RunText(activity.title) });
        }
    }
}
