/*
 * Keeps a history of copied text for this window. Once the window has a Win32 handle, it registers
 * for clipboard-update messages. Each update reads the clipboard text, flattens it, and appends it
 * both to the observable list bound to the list box and to an Info element in ClipBoard.xml,
 * trimming the oldest entry to stay at ten. Every add, remove and clear changes the list and the
 * file together, and the file is read once on load so earlier entries reappear. Checking an
 * entry's radio button selects it and enables the copy button, which sends that text with Sn to
 * CloudPhoneBLL.CopyToPhone and shows the returned message.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Linq;
using pelriLin.tools;
using IDataObject = System.Windows.IDataObject;

namespace pelriLin.Windows
{
    /// <summary>
    /// ClipBoradWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClipBoradWindow : Window
    {
        /// <summary>
        /// Entries are kept in copy order, with the oldest at index 0. The collection is created in
        /// Window_Loaded and bound as the list box's ItemsSource, so adds and removes appear in the
        /// list at once. It is null until then, which GetClipBoardData and CheckifHas allow for.
        /// </summary>
        ObservableCollection<ClipInfo> clipBoardList;
        private const int WM_CLIPBOARDUPDATE = 0x031D;
        /// <summary>
        /// This is a relative path, so the file is resolved against the process's current
        /// directory. Its root holds one Info element per entry, with Index, Data and IsSelected
        /// attributes.
        /// </summary>
        private const string xmlPath = "ClipBoard.xml";
        /// <summary>
        /// Passed unchanged to CloudPhoneBLL.CopyToPhone on the copy click; nothing in this class
        /// assigns it.
        /// </summary>
        public string Sn { get; set; }

        public ClipBoradWindow()
        {
            InitializeComponent();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The collection must exist before LoadXml or AddRecord use it. With no file yet, the
            // list view stays shown, and the file is first written by CreateFile on the first
            // captured copy.
            clipBoardList = new ObservableCollection<ClipInfo>();
            listBox.ItemsSource = clipBoardList;

            if (File.Exists(xmlPath))
            {
                LoadXml();
            }
            else
            {
                ShowHasRecord();
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "AddClipboardFormatListener")]
        public static extern bool AddClipboardFormatListener(System.IntPtr hwnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "RemoveClipboardFormatListener")]
        public static extern bool RemoveClipboardFormatListener(System.IntPtr hwnd);

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the window has a handle, which both the hook and the listener registration
            // need. The hook is attached before registering, so the first update message already
            // reaches WndProc.
            base.OnSourceInitialized(e);
            this.win_SourceInitialized(this, e);
            WindowInteropHelper helper = new WindowInteropHelper(this);
            AddClipboardFormatListener(helper.Handle);
        }


        void win_SourceInitialized(object sender, EventArgs e)
        {
            // FromVisual yields an HwndSource only after the handle exists. A null result means no
            // hook is added and no clipboard text is captured.
            HwndSource source = System.Windows.PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }
        /// <summary>
        /// 从剪贴板获取数据
        /// </summary>
        private void GetClipBoardData()
        {
            IDataObject iData;
            try
            {
                iData = System.Windows.Clipboard.GetDataObject();
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                return;
            }
            // Only text is taken; updates carrying other formats reach here but add nothing.
            if (iData.GetDataPresent(System.Windows.DataFormats.Text))
            {
                string data = (string)iData.GetData(System.Windows.DataFormats.Text);
                // Leading whitespace and all tabs and line breaks are removed, but trailing spaces
                // stay. For example, "  a\r\n\tb " becomes "ab ". The flattened form is what gets
                // stored and compared.
                data = data.TrimStart().Replace("\n", "").Replace("\t", "").Replace("\r", "");
                // Only the newest entry is compared, so copying the same text twice in a row adds
                // it once, while text equal to an older entry is added again.
                if (clipBoardList?.Count > 0
                    && data == clipBoardList[clipBoardList.Count - 1].Data)
                {
                    return;
                }
                ClipInfo info = new ClipInfo();
                info.Data = data;
                info.Index = 0;
                AddRecord(info);
            }
        }
        /// <summary>
        /// 新建XML
        /// </summary>
        /// <param name="info"></param>
        private void CreateFile(ClipInfo info)
        {
            // Uses the same Info attribute layout as WriteToXml, so LoadXml and RemoveRecord read
            // entries from either method alike.
            XElement root = new XElement("ClipBoard");
            XElement ele = new XElement("Info",
                      new XAttribute("Index", info.Index),
                      new XAttribute("Data", info.Data),
                      new XAttribute("IsSelected", info.IsSelected));
            root.Add(ele);
            clipBoardList.Add(info);
            root.Save(xmlPath);
        }
        /// <summary>
        /// 添加一条记录
        /// </summary>
        /// <param name="info"></param>
        private void AddRecord(ClipInfo info)
        {
            try
            {
                if (!File.Exists(xmlPath))
                {
                    CreateFile(info);
                    countText.Text = $"（{clipBoardList.Count}/10)";
                    return;
                }
                // One more entry would make eleven, so the oldest at index 0 leaves both the list
                // and the file before the new one is appended. For example, with ten entries the
                // count stays at ten.
                if (clipBoardList.Count + 1 > 10)
                {
                    ClipInfo tmpInfo = clipBoardList[0];
                    clipBoardList.Remove(tmpInfo);

                    //第一条删除
                    RemoveRecord(tmpInfo);
                }
                //追加
                clipBoardList.Add(info);
                // The file is reread and rewritten on every add, so its Info order follows the
                // list order.
                WriteToXml(info);
                if (clipBoardList.Count > 0)
                {
                    ShowHasRecord();
                }
                countText.Text = $"（{clipBoardList.Count}/10)";
            }
            catch (Exception ex)
            {
                // Failures in the list update or file write are shown to the user instead of
                // propagating out of the window procedure.
                MessageBox.Show(ex.Message);
            }
        }

        private void WriteToXml(ClipInfo info)
        {

            XElement xElement = XElement.Load(xmlPath);
            XElement ele = new XElement("Info",
                      new XAttribute("Index", info.Index),
                      new XAttribute("Data", info.Data),
                      new XAttribute("IsSelected", info.IsSelected));
            // The new element is appended after existing Info elements, keeping the newest last,
            // which matches the list and the trim at index 0.
            xElement.Add(ele);
            xElement.Save(xmlPath);
        }
        /// <summary>
        /// 删除一条记录
        /// </summary>
        /// <param name="info"></param>
        private void RemoveRecord(ClipInfo info)
        {
            try
            {
                // Collection.Remove returns false when the item is absent, so after AddRecord has
                // already removed the item this step does nothing.
                clipBoardList.Remove(info);
                XElement xEle = XElement.Load(xmlPath);
                // Entries are matched by text, not by position. Only the first Info with equal
                // Data is removed, so with two identical texts the earlier one in the file goes.
                var temp = (from ele in xEle.Elements("Info")
                            where (string)ele.Attribute("Data") == info.Data
                            select ele);
                if (temp.Count() > 0)
                {
                    temp.First().Remove();
                }
                xEle.Save(xmlPath);
                // An empty list switches to the placeholder panel. Otherwise the copy button is
                // disabled only when no item remains selected.
                if (clipBoardList.Count == 0)
                {
                    ShowNoRecord();
                }
                else if (this.listBox.SelectedItem == null)
                {
                    //没有选择一条记录，复制按钮显示灰色
                    copyBtn.IsEnabled = false;
                }
                countText.Text = $"（{clipBoardList.Count}/10)";
            }
            catch { }

        }
        /// <summary>
        /// 清除剪贴板中所有记录
        /// </summary>
        private void RemoveAll()
        {
            try
            {
                // On the loop's first pass, the query removes every Info element at once. With an
                // empty list the loop never runs, and the file's elements stay before the save.
                XElement xEle = XElement.Load(xmlPath);
                for (int i = 0; i < clipBoardList.Count; i++)
                {
                    (from ele in xEle.Elements("Info") select ele).Remove();
                }
                clipBoardList.Clear();
                xEle.Save(xmlPath);
                countText.Text = $"({clipBoardList.Count}/10)";
            }
            catch { }
        }
        /// <summary>
        /// 显示剪贴板信息
        /// </summary>
        private void ShowHasRecord()
        {
            // firstGrid and sencondGrid share row 1, so exactly one is made visible, and the copy
            // row shows only alongside the list.
            this.firstGrid.Visibility = Visibility.Visible;
            this.sencondGrid.Visibility = Visibility.Collapsed;
            this.copyGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 无剪贴板信息
        /// </summary>
        private void ShowNoRecord()
        {
            // The copy row is hidden here, so the copy button cannot be pressed while there are no
            // entries.
            this.firstGrid.Visibility = Visibility.Collapsed;
            this.sencondGrid.Visibility = Visibility.Visible;
            this.copyGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 检查是已经存在
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool CheckifHas(ClipInfo info)
        {
            // A linear scan compares Data by string equality; a null or empty list counts as not
            // containing the text.
            if (clipBoardList == null || clipBoardList.Count == 0)
            {
                return false;
            }
            foreach (var item in clipBoardList)
            {
                if (item.Data == info.Data)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 加载Xml文件
        /// </summary>
        private void LoadXml()
        {
            // Entries are read in file order, so the oldest lands at index 0 as AddRecord expects.
            // Texts already loaded are skipped, and Index is not read back. A missing Data or
            // IsSelected attribute, or a non-boolean IsSelected, throws here uncaught.
            XElement xEle = XElement.Load(xmlPath);
            ClipInfo info;
            foreach (var ele in xEle.Elements("Info"))
            {
                info = new ClipInfo();
                info.Data = ele.Attribute("Data").Value;
                info.IsSelected = Convert.ToBoolean(ele.Attribute("IsSelected").Value);
                if (CheckifHas(info) == false)
                {
                    clipBoardList.Add(info);
                }
            }
            if (clipBoardList.Count == 0)
            {
                ShowNoRecord();
            }
            countText.Text = $"（{clipBoardList.Count}/10)";
        }

        /// <summary>
        /// 剪贴板内容改变后，获取剪贴板内容
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returns zero and leaves handled false, so every message, this one included, still
            // goes through WPF's own processing.
            if (msg == WM_CLIPBOARDUPDATE)
            {
                GetClipBoardData();
            }
            return IntPtr.Zero;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which a MouseLeftButtonDown handler
            // guarantees.
            DragMove();
        }

        private void closeImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
            e.Handled = true;
        }
        /// <summary>
        /// 单击剪贴框进行一条选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps IsSelected true on exactly the selected item. Clearing the selection returns
            // early and leaves all flags as they were.
            ClipInfo info = listBox.SelectedItem as ClipInfo;
            if (info == null)
            {
                return;
            }
            foreach (var item in clipBoardList)
            {
                if (item == info)
                {
                    item.IsSelected = true;
                }
                else
                {
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// 清空剪贴板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            // A false result from VDialogBox.Show leaves the list and the file untouched.
            if (!VDialogBox.Show(this, "确定清空剪贴板？", "系统消息", MessageBoxButton.OKCancel, null))
            {
                return;
            }
            RemoveAll();
            //没有记录
            ShowNoRecord();
        }
        /// <summary>
        /// 单选激活
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioCheck_Checked(object sender, RoutedEventArgs e)
        {
            // ContainerFromElement walks up from the radio button to its ListBoxItem. Setting
            // SelectedItem then runs listBox_SelectionChanged, so checking a radio button ends in
            // the same state as selecting the row.
            var listBoxItem = ((ListBoxItem)(listBox.ContainerFromElement((FrameworkElement)sender)));
            ClipInfo info = listBoxItem.Content as ClipInfo;
            listBox.SelectedItem = info;

            //有选文本，复制按钮“突出显示”
            copyBtn.IsEnabled = true;
        }
        /// <summary>
        /// 删除一条记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The row's item is found the same way as in radioCheck_Checked.
            // VIconFont_MouseLeftButtonDown calls this with a null event argument, which is never
            // read.
            var listBoxItem = ((ListBoxItem)(listBox.ContainerFromElement((FrameworkElement)sender)));
            ClipInfo info = listBoxItem.Content as ClipInfo;
            if (info != null)
            {
                RemoveRecord(info);
            }
        }

        /// <summary>
        /// 粘贴到手机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void copyBtn_Click(object sender, RoutedEventArgs e)
        {
            var sn = Sn;
            string listboxTxt = "";
            var Msg = new HttpBaseResponse();
            try
            {
                // Only the selected item's text is sent. With nothing selected, a toast asks the
                // user to tick an entry and no request is made.
                ClipInfo selectInfo = listBox.SelectedItem as ClipInfo;
                if (selectInfo != null)
                {
                    listboxTxt = selectInfo.Data;
                }
                else
                {
                    VToastBox.Show(this, "请勾选需要复制的内容项!", 60, 170, 2000, VToastState.None, null);
                    return;
                }
            }
            catch
            {
            }
            // Both branches show Msg.msg, so the text in Msg after the call is what tells the user
            // the outcome.
            if (await CloudPhoneBLL.CopyToPhone(sn, listboxTxt, Msg))
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.None, null);
            }
            else
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.None, null);
            }
            return;
        }

        private void closeImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
            e.Handled = true; // 外层 Grid 也在按下时 DragMove，松开后再调用会抛异常
        }

        private void VIconFont_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The icon is passed as sender, so the row lookup in deleteBtn_Click starts from it.
            deleteBtn_Click(sender, null);
        }
    }
}
