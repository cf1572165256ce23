/*
 * Hosts the authorization list in its own frame and opens a record's detail page when the list
 * reports a click. Page_Loaded creates the list page and shows it in xAuthFrame. The list's
 * ToReportEvent builds an AuthDetails page from the clicked row and navigates to it through UINav.
 * It then wires that page's back image and success event to GoBack, which steps xAuthFrame back
 * only when the frame has history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using pelriLin.Common;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// AuthMain.xaml 的交互逻辑
    /// </summary>
    public partial class AuthMain : Page
    {
        Auth pageAuth;
        AuthDetails AuthDetails;
        public AuthMain()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load creates a fresh list page and subscribes to it, so the handler is attached
            // to that new instance.
            pageAuth = new Auth();
            pageAuth.SetRadio.IsChecked = true;
            GoPage(pageAuth);
            pageAuth.ToReportEvent += PageAuth_ToReportEvent;
        }

        /// <summary>
        /// 授权记录详情页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void PageAuth_ToReportEvent(object sender, RoutedEventArgs args)
        {
            // The sender is the row's button, and its DataContext is the AuthRecord of that row.
            AuthRecord data = (sender as Button).DataContext as AuthRecord;
            AuthDetails = new AuthDetails();
            AuthDetails.AuthDetailID = data.id;
            // The record type is decided by whether its display text contains 授权码. If it does, the
            // value is 0; anything else gives 1, matching the values AuthDetails.AuthType expects.
            AuthDetails.AuthType = data.AuthTypeStr.Contains("授权码") ? 0 : 1;
            // The first breadcrumb points back to this page; the second, for the current page, has
            // no target.
            UINav.Navigate(AuthDetails, new List<Run> { UINav.RunText("授权记录", this), UINav.RunText("授权记录详情", null) });
            AuthDetails.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp;
            AuthDetails.ToSuccessEvent += AuthDetails_ToSuccessEvent;
        }

        private void AuthDetails_ToSuccessEvent(object sender, RoutedEventArgs args)
        {
            GoBack();
        }

        /// <summary>
        /// 返回上一级页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGoBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.GoBack();
        }

        #region 列表跳转
        /// <summary>
        /// 显示页面
        /// </summary>
        /// <param name="PageObj"></param>
        public void GoPage(Page PageObj)
        {
            this.xAuthFrame.Navigate(PageObj);
        }

        /// <summary>
        /// 返回上一页
        /// </summary>
        public void GoBack()
        {
            if (this.xAuthFrame.CanGoBack)
            {
                this.xAuthFrame.GoBack();
            }
        }

        /// <summary>
        /// 前进到下一页
        /// </summary>
        public void GoForward()
        {
            if (this.xAuthFrame.CanGoForward)
            {
                this.xAuthFrame.GoForward();
            }
        }
        #endregion
    }
}
