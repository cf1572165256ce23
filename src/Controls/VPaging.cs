/*
 * Renders a pager as a horizontal row that Build recreates from scratch each time the page
 * changes. CurrentPage, DataCount and PageSize are plain properties, so a caller sets DataCount
 * and PageSize and then calls Loading to redraw. The constructor's first build runs with no data.
 * Page buttons go through PageNum, while the arrow buttons change CurrentPage themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// 分页条：上一页、页码、下一页；翻页后先更新 CurrentPage 再触发对应事件
    /// </summary>
    public class VPaging : UserControl
    {
        private readonly StackPanel xPanel = new StackPanel { Orientation = Orientation.Horizontal };

        public event RoutedEventHandler PreviousPageEvent;
        public event RoutedEventHandler PageNumEvent;
        public event RoutedEventHandler NextPageEvent;

        public VPaging()
        {
            Content = xPanel;
            Loading();
        }

        /// <summary>
        /// 当前页（从1开始）
        /// </summary>
        public int CurrentPage { get; set; } = 1;

        /// <summary>
        /// 总条数
        /// </summary>
        public int DataCount { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            // Ceiling division: 25 items at 10 per page give (25+9)/10 = 3 pages. A PageSize of 0
            // or less gives 0 pages.
            get { return PageSize <= 0 ? 0 : (DataCount + PageSize - 1) / PageSize; }
        }

        /// <summary>
        /// 按 DataCount、PageSize 重建页码并回到第1页
        /// </summary>
        public void Loading()
        {
            // Raises no event, unlike PageNum and the arrow buttons.
            CurrentPage = 1;
            Build();
        }

        /// <summary>
        /// 跳到第 index 页
        /// </summary>
        public void PageNum(int index)
        {
            CurrentPage = index;
            Build();
            PageNumEvent?.Invoke(this, new RoutedEventArgs());
        }

        private void Build()
        {
            xPanel.Children.Clear();
            // With no pages, both arrows are disabled and no numbers appear, since a CurrentPage
            // of 1 is neither above 1 nor below 0.
            var previous = NewButton("<", CurrentPage > 1);
            previous.Click += (s, e) =>
            {
                CurrentPage--;
                Build();
                PreviousPageEvent?.Invoke(this, e);
            };
            xPanel.Children.Add(previous);

            // 页码：首页、末页和当前页前后各两页，其余用省略号
            int total = TotalPage;
            for (int i = 1; i <= total; i++)
            {
                // Example: 10 pages with page 5 current show 1 … 3 4 5 6 7 … 10. Ellipses can only
                // come from positions 2 and total-1, so each side gets at most one.
                if (i == 1 || i == total || Math.Abs(i - CurrentPage) <= 2)
                {
                    int page = i;
                    // The current page's button is disabled as well as highlighted, so clicking it
                    // cannot raise PageNumEvent again.
                    var button = NewButton(i.ToString(), i != CurrentPage);
                    if (i == CurrentPage)
                    {
                        button.Foreground = Brushes.White;
                        button.Background = new SolidColorBrush(Color.FromRgb(0x36, 0x66, 0xF2));
                    }
                    button.Click += (s, e) => PageNum(page);
                    xPanel.Children.Add(button);
                }
                else if (i == 2 || i == total - 1)
                {
                    xPanel.Children.Add(new TextBlock { Text = "…", Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center });
                }
            }

            var next = NewButton(">", CurrentPage < total);
            next.Click += (s, e) =>
            {
                CurrentPage++;
                Build();
                NextPageEvent?.Invoke(this, e);
            };
            xPanel.Children.Add(next);
        }

        private static Button NewButton(string text, bool isEnabled)
        {
            return new Button
            {
                Content = text,
                MinWidth = 28,
                Height = 28,
                Margin = new Thickness(2, 0, 2, 0),
                IsEnabled = isEnabled
            };
        }
    }
}
