/*
 * Routes page changes in the main window through a single VIndex. If the main frame already shows
 * one, the page and breadcrumb go to it; otherwise the main frame navigates to a new VIndex built
 * from them. Breadcrumb items are Runs whose tag holds a Page or an Action. Clicking an item
 * either reopens the breadcrumb up to that item or runs the action, and GoBack uses the same items
 * before falling back to frame history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using pelriLin.Pages;

namespace pelriLin.Common
{
    /// <summary>
    /// 主窗口框架的导航：页面显示在 VIndex 的 xFrame 里，上方是由 Run 组成的面包屑标题。
    /// 主框架已显示 VIndex 时沿用它，页面始终在同一个 xFrame 中切换
    /// </summary>
    public static class UINav
    {
        /// <summary>
        /// 面包屑的位置（从0开始）
        /// </summary>
        public enum TitleIndex
        {
            First = 0,
            Second = 1,
            Third = 2,
            Fourth = 3
        }

        public static void Navigate(Page page, List<Run> titles)
        {
            var vindex = VWindow.MainFrame.Content as VIndex;
            if (vindex == null)
            {
                VWindow.MainFrame.Navigate(new VIndex(page, titles));
                return;
            }
            vindex.Show(page, titles);
        }

        public static void Navigate(Page page, string title)
        {
            Navigate(page, new List<Run> { RunText(title) });
        }

        public static void Navigate(Uri page, string title)
        {
            var vindex = VWindow.MainFrame.Content as VIndex;
            if (vindex == null)
            {
                VWindow.MainFrame.Navigate(new VIndex(page, title));
                return;
            }
            vindex.Show(page, title);
        }

        /// <summary>
        /// 面包屑的一项；target 为页面时点击后回到该页面，为空时只是文字
        /// </summary>
        public static Run RunText(this string text, object target = null)
        {
            // Items without a target get no hand cursor and no click handler, so they stay plain
            // text.
            var run = new Run(text);
            UI.SetTag(run, target);
            if (target != null)
            {
                run.Cursor = Cursors.Hand;
                run.MouseLeftButtonUp += Run_MouseLeftButtonUp;
            }
            return run;
        }

        /// <summary>
        /// 面包屑的一项；点击后执行 action
        /// </summary>
        public static Run RunText(string text, Action action)
        {
            // The cast to object selects the general overload, so this method does not call
            // itself.
            return RunText(text, (object)action);
        }

        /// <summary>
        /// 回到当前面包屑的某一项；不给位置时回到上一级
        /// </summary>
        public static void GoBack(TitleIndex? index = null)
        {
            var vindex = VWindow.MainFrame.Content as VIndex;
            if (vindex != null && vindex.Titles.Count > 0)
            {
                // By default the item before the last is used: with three titles, i is 1.
                int i = index.HasValue ? (int)index.Value : vindex.Titles.Count - 2;
                // An item without a target, or an index beyond the breadcrumb, falls through to
                // frame history: the inner frame first, then the main frame.
                if (i >= 0 && i < vindex.Titles.Count && UI.GetTag(vindex.Titles[i]) != null)
                {
                    Open(vindex.Titles, i);
                    return;
                }
            }
            if (vindex != null && vindex.xFrame.CanGoBack)
                vindex.xFrame.GoBack();
            else if (VWindow.MainFrame.CanGoBack)
                VWindow.MainFrame.GoBack();
        }

        private static void Run_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vindex = VWindow.MainFrame.Content as VIndex;
            var run = sender as Run;
            // A click on an item of the current breadcrumb cuts the trail at that item. A Run that
            // is not in it is handled through its own tag.
            int i = vindex == null ? -1 : vindex.Titles.IndexOf(run);
            if (i >= 0)
            {
                Open(vindex.Titles, i);
            }
            else if (UI.GetTag(run) is Action action)
            {
                action();
            }
            else if (UI.GetTag(run) is Page page)
            {
                // The new breadcrumb holds a fresh Run with the same text and no target, so it
                // shows as plain text.
                Navigate(page, new List<Run> { RunText(run.Text) });
            }
        }

        /// <summary>
        /// 执行第 i 项：动作直接执行，页面则带着到第 i 项为止的面包屑重新打开
        /// </summary>
        private static void Open(List<Run> titles, int i)
        {
            var target = UI.GetTag(titles[i]);
            if (target is Action action)
            {
                action();
            }
            else if (target is Page page)
            {
                // Example: titles A, B, C with i = 1 reopen the page with A and B, reusing the
                // same Run objects.
                Navigate(page, titles.Take(i + 1).ToList());
            }
        }
    }
}
