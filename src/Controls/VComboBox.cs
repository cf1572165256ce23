/*
 * Builds a dropdown entirely in code: a clickable header toggles a Popup that holds one Border row
 * per data item. items, rows and the children of xItems are parallel lists that AddRow fills
 * together, so one index addresses the same entry in all three. Every way of selecting ends in
 * Select, whether a row click, SelectedIndex, SelectedItem, SelectedValue or SelectVisibility.
 * Select records the index and raises Selected, and writing the header text is left to the
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace pelriLin.Controls
{
    /// <summary>
    /// 下拉框选中事件参数
    /// </summary>
    public class VComboBoxSelectedArgs : EventArgs
    {
        public VComboBoxSelectedArgs(object value)
        {
            Value = value;
        }

        /// <summary>
        /// 选中的数据项
        /// </summary>
        public object Value { get; }
    }

    /// <summary>
    /// 下拉框：头部文字由调用方在 Selected 事件中通过 Inlines 写入；
    /// 列表项由 DataSource 生成，DisplayName 为显示成员，DisplayValue 为取值成员
    /// </summary>
    public class VComboBox : UserControl
    {
        private readonly TextBlock xText;
        private readonly Border xHeader;
        private readonly Popup xPopup;
        private readonly StackPanel xItems;
        private readonly List<object> items = new List<object>();
        private readonly List<Border> rows = new List<Border>();
        private IEnumerable dataSource;
        /// <summary>
        /// -1 means nothing is selected; assigning DataSource resets it to -1 without raising
        /// Selected.
        /// </summary>
        private int selectedIndex = -1;

        public event EventHandler<VComboBoxSelectedArgs> Selected;

        public VComboBox()
        {
            xText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            var arrow = new TextBlock { Text = "▾", Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.Gray };
            DockPanel.SetDock(arrow, Dock.Right);
            var dock = new DockPanel();
            dock.Children.Add(arrow);
            dock.Children.Add(xText);
            xHeader = new Border
            {
                Child = dock,
                MinHeight = 30,
                Padding = new Thickness(10, 0, 10, 0),
                Background = Brushes.White,
                BorderBrush = new SolidColorBrush(Color.FromRgb(0xDC, 0xDF, 0xE6)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(4),
                Cursor = Cursors.Hand
            };
            xHeader.MouseLeftButtonUp += (s, e) => IsOpen = !IsOpen;

            xItems = new StackPanel();
            // With StaysOpen false, any click outside the popup closes it.
            xPopup = new Popup
            {
                PlacementTarget = xHeader,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                AllowsTransparency = true,
                Child = new Border
                {
                    Background = Brushes.White,
                    BorderBrush = xHeader.BorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = new ScrollViewer { Content = xItems, MaxHeight = 240, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }
                }
            };
            // 弹出时头部不接收点击，避免点击头部关闭后又立即打开
            xPopup.Opened += (s, e) =>
            {
                // Each time the popup opens, the list is also widened to at least the header's
                // current width.
                xHeader.IsHitTestVisible = false;
                ((Border)xPopup.Child).MinWidth = xHeader.ActualWidth;
            };
            xPopup.Closed += (s, e) => xHeader.IsHitTestVisible = true;

            var root = new Grid();
            root.Children.Add(xHeader);
            root.Children.Add(xPopup);
            Content = root;
        }

        /// <summary>
        /// 头部显示的文字
        /// </summary>
        public InlineCollection Inlines => xText.Inlines;

        /// <summary>
        /// 显示成员（属性或字段名）；为空时显示数据项本身
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 取值成员（属性或字段名）；为空时取数据项本身
        /// </summary>
        public string DisplayValue { get; set; }

        /// <summary>
        /// 数据源；重新赋值后清空选择
        /// </summary>
        public IEnumerable DataSource
        {
            get { return dataSource; }
            set
            {
                // Rows take their text from DisplayName at this point, so DisplayName must be set
                // before DataSource; changing it later does not relabel existing rows.
                dataSource = value;
                selectedIndex = -1;
                items.Clear();
                rows.Clear();
                xItems.Children.Clear();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        AddRow(item);
                    }
                }
            }
        }

        public bool IsOpen
        {
            // Mirrors the popup directly, so setting it to false also fires Closed, which makes
            // the header clickable again.
            get { return xPopup.IsOpen; }
            set { xPopup.IsOpen = value; }
        }

        /// <summary>
        /// 设置后触发 Selected
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value); }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null; }
            // Uses Equals through IndexOf, so with duplicate items the first match wins. An item
            // not in the list gives -1 and leaves the selection unchanged.
            set { Select(items.IndexOf(value)); }
        }

        /// <summary>
        /// 按 DisplayValue 取值；设置时选中取值相同的项
        /// </summary>
        public object SelectedValue
        {
            get { return SelectedItem == null ? null : Member(SelectedItem, DisplayValue); }
            // Both sides are compared as text, so with DisplayValue "id" an item whose id is 3
            // matches either 3 or "3". No match gives -1, which Select ignores.
            set { Select(items.FindIndex(x => Equals(Member(x, DisplayValue)?.ToString(), value?.ToString()))); }
        }

        /// <summary>
        /// 隐藏满足条件的项，其余项显示
        /// </summary>
        public void ItemVisibility<T>(Func<T, bool> hidden)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Items that are not a T are always shown; rows[i] is the row for items[i].
                rows[i].Visibility = items[i] is T t && hidden(t) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// 显示中的项数
        /// </summary>
        public int ItemVisibilityCount()
        {
            return rows.Count(x => x.Visibility == Visibility.Visible);
        }

        /// <summary>
        /// 选中显示中的第 index 项
        /// </summary>
        public void SelectVisibility(int index)
        {
            // index counts only visible rows and is then mapped back to its full position. With
            // visible rows at positions 0, 2 and 5, SelectVisibility(1) selects item 2. An index
            // out of range does nothing.
            var row = rows.Where(x => x.Visibility == Visibility.Visible).ElementAtOrDefault(index);
            if (row != null)
                Select(rows.IndexOf(row));
        }

        /// <summary>
        /// 外层滚动时收起下拉列表
        /// </summary>
        public void SetIsOpenScrollViewer(ScrollViewer scrollViewer)
        {
            // Each call adds another handler, and none is ever removed.
            scrollViewer.ScrollChanged += (s, e) => IsOpen = false;
        }

        private void AddRow(object item)
        {
            var row = new Border
            {
                Padding = new Thickness(10, 6, 10, 6),
                Background = Brushes.White,
                Cursor = Cursors.Hand,
                Child = new TextBlock { Text = Member(item, DisplayName)?.ToString() ?? "" }
            };
            row.MouseEnter += (s, e) => row.Background = new SolidColorBrush(Color.FromRgb(0xF0, 0xF4, 0xFF));
            row.MouseLeave += (s, e) => row.Background = Brushes.White;
            row.MouseLeftButtonUp += (s, e) =>
            {
                Select(rows.IndexOf(row));
                // The popup closes only after Select returns, so the Selected handler runs while
                // the popup is still open.
                IsOpen = false;
            };
            items.Add(item);
            rows.Add(row);
            xItems.Children.Add(row);
        }

        private void Select(int index)
        {
            // Out-of-range indexes, including the -1 from failed lookups, are ignored. Selecting
            // the current index again still raises Selected.
            if (index < 0 || index >= items.Count)
                return;
            selectedIndex = index;
            Selected?.Invoke(this, new VComboBoxSelectedArgs(items[index]));
        }

        private static object Member(object item, string name)
        {
            // An empty member name means the item itself, which suits plain strings in DataSource.
            if (item == null || string.IsNullOrEmpty(name))
                return item;
            var type = item.GetType();
            var property = type.GetProperty(name);
            if (property != null)
                return property.GetValue(item);
            // A public property wins over a field of the same name; if neither exists, the result
            // is null.
            return type.GetField(name)?.GetValue(item);
        }
    }
}
