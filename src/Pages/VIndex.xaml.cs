/*
 * Page shell that shows a breadcrumb header over a frame. Every constructor and Show overload
 * replaces the whole breadcrumb and then navigates the frame, so the header matches the latest
 * navigation. The page Title becomes the text of the last breadcrumb item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using pelriLin.Common;

namespace pelriLin.Pages
{
    /// <summary>
    /// 主框架中的页面外壳：上方为面包屑标题（各项之间用 › 分隔），下方 xFrame 显示页面
    /// </summary>
    public partial class VIndex : Page
    {
        /// <summary>
        /// 面包屑各项（不含分隔符）
        /// </summary>
        public List<Run> Titles { get; } = new List<Run>();

        public VIndex(Page page, List<Run> titles)
        {
            InitializeComponent();
            Show(page, titles);
        }

        public VIndex(Uri page, string title)
        {
            InitializeComponent();
            Show(page, title);
        }

        /// <summary>
        /// 换上标题并在 xFrame 中打开页面地址
        /// </summary>
        public void Show(Uri page, string title)
        {
            SetTitles(new List<Run> { UINav.RunText(title) });
            xFrame.Navigate(page);
        }

        /// <summary>
        /// 换上新的面包屑并在 xFrame 中显示页面
        /// </summary>
        public void Show(Page page, List<Run> titles)
        {
            SetTitles(titles);
            xFrame.Navigate(page);
        }

        private void SetTitles(List<Run> titles)
        {
            // The copy keeps the loop working when a caller passes Titles itself, which is cleared
            // just below.
            titles = new List<Run>(titles ?? new List<Run>());
            Titles.Clear();
            xTitle.Inlines.Clear();
            foreach (var run in titles)
            {
                // A separator goes before every item except the first, so items A, B and C render
                // as "A › B › C".
                if (Titles.Count > 0)
                    xTitle.Inlines.Add(new Run(" › ") { Foreground = CommonEx.Brush("#999999") });
                Titles.Add(run);
                xTitle.Inlines.Add(run);
            }
            // An empty or null list gives an empty title.
            Title = Titles.Count > 0 ? Titles[Titles.Count - 1].Text : "";
        }
    }
}
