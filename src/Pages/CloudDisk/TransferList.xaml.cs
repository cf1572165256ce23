/*
 * Code-behind for a page that lists file transfer records and lets the user select, delete or
 * clear them. The radio buttons' Tag values pick a transfer direction, and LoadData copies that
 * direction's records from HttpFileTransfer.Current into Files. While copying, it fills each
 * record's display fields and numbers its Id so that row clicks can find it again. The header
 * checkbox mirrors whether any row is selected, and its Checked and Unchecked handlers enable or
 * disable the delete button. The converter at the end asks the current ChuanShuPage to turn a
 * state into upload or download wording.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// TransferList.xaml 的交互逻辑
    /// </summary>
    public partial class ChuanShuPage : Page
    {
        public int ChuanShufilter { get; set; }
        public delegate void FrameExit(object sender);
        public event FrameExit chuanShuframeExitEvent;
        /// <summary>
        /// The collection behind vList. Each item's Id is its position at the last LoadData, and
        /// lviBorder_MouseLeftButtonDown matches rows to items by that Id.
        /// </summary>
        ObservableCollection<HttpFileInfo> Files = new ObservableCollection<HttpFileInfo>();
        public ChuanShuPage()
        {
            InitializeComponent();
            Loaded += TransferList_Loaded;
            Unloaded += TransferList_Unloaded;
        }

        private void TransferList_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void TransferList_Loaded(object sender, RoutedEventArgs e)
        {
            if (rdoUpload.IsChecked.Value)
            {
                RadioButton_Checked(rdoUpload, e);
            }
            else
            {
                RadioButton_Checked(rdoDownload, e);
            }
        }

        public void RdoChecked(RadioButton rdo)
        {
            // Passing a null event args lets callers reload the list even before the page has
            // loaded, because RadioButton_Checked skips its IsLoaded guard when e is null.
            RadioButton_Checked(rdo, null);
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while the XAML is still being built, so loading is held back until
            // the page is loaded or a caller asks through RdoChecked.
            if (IsLoaded || e == null)
            {
                // If the Tag does not parse, tt keeps the enum's default value and that direction
                // is loaded.
                Enum.TryParse((sender as RadioButton).Tag.ToString(), out HttpFileTransferType tt);
                LoadData(tt);
            }
        }

        public void LoadData(HttpFileTransferType t)
        {
            Files.Clear();
            var fs = HttpFileTransfer.Current.ToList(t);
            int i = 0;
            foreach (var m in fs)
            {
                // Ids restart at 0 on every load, so a row's Tag is only valid for the current
                // contents of Files.
                m.Id = i.ToString();
                m.Icon = GetImageType(Path.GetExtension(m.Name).ToLower());
                // Only the base name is shortened; the extension is kept. For example,
                // "holiday_photo.jpg" becomes "holiday_p....jpg".
                m.NameString = SSttring(Path.GetFileNameWithoutExtension(m.Name)) + Path.GetExtension(m.Name);
                m.SizeString = CommonEx.GetFileSzieString(m.Size);
                var (StateString, StateColor) = GState(m.State);
                m.StateColor = StateColor;
                m.StateString = StateString;
                Files.Add(m);
                i++;
            }
            vList.ItemsSource = Files;
        }

        /// <summary>
        /// Maps a lower-cased extension, including its dot, to an icon path. Any extension not
        /// listed, and an empty one, gets the unknown-type icon.
        /// </summary>
        private string GetImageType(string t)
        {
            switch (t)
            {
                case ".png":
                case ".jpg":
                case ".gif":
                case ".ico":
                case ".bmp":
                case ".tif":
                case ".svg":
                    {
                        return "../../Images/CloudDisk/传输列表/tupian_icon.png";
                    }
                case ".mp3":
                case ".mp4":
                case ".wma":
                case ".avi":
                case ".rm":
                case ".rmvb":
                case ".flv":
                case ".mpg":
                case ".mov":
                case ".mkv":
                case ".wmv":
                    {
                        return "../../Images/CloudDisk/传输列表/yinping_icon.png";
                    }
                case ".apk":
                case ".exe":
                    {
                        return "../../Images/CloudDisk/传输列表/yingyong_icon.png";
                    }
                case ".txt":
                case ".doc":
                case ".docx":
                case ".xls":
                case ".xlsx":
                    {
                        return "../../Images/CloudDisk/传输列表/wendang_icon.png";
                    }
                default:
                    return "../../Images/CloudDisk/传输列表/weizhi_icon.png";
            }
        }

        /// <summary>
        /// Returns the label and a hex colour for a state. The upload or download wording depends
        /// on which radio button is checked at the moment of the call, not when the record was
        /// made. Waiting and failed states share the same red.
        /// </summary>
        private (string, string) GState(HttpFileState state)
        {
            string s = rdoUpload.IsChecked.Value ? "上传" : "下载";
            if (state == HttpFileState.Processing)
            {
                return ("正在" + s + "...", "#0886F5");
            }
            else if (state == HttpFileState.Waiting)
            {
                return ("正在等待...", "#FF4B4B");
            }
            else if (state == HttpFileState.Completed)
            {
                return (s + "成功", "#32B462");
            }
            else
            {
                return (s + "失败", "#FF4B4B");
            }
        }

        private string SSttring(string val)
        {
            // Only names longer than 10 characters are cut. An 11-character name keeps its first 9
            // characters plus "...".
            if (val.Length > 10)
            {
                return val.Substring(0, 9) + "...";
            }
            return val;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(this)?.DragMove();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chuanShuframeExitEvent?.Invoke(this);
        }

        private void xAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            btnDel.IsEnabled = true;
        }

        private void xAllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            btnDel.IsEnabled = false;
        }

        private void xAllCheck_Click(object sender, RoutedEventArgs e)
        {
            // Click is raised only by user interaction, so the programmatic IsChecked changes
            // elsewhere update the delete button without selecting or clearing every row.
            if (xAllCheck.IsChecked.Value)
            {
                foreach (var f in Files)
                {
                    f.IsSelected = true;
                }
            }
            else
            {
                foreach (var f in Files)
                {
                    f.IsSelected = false;
                }
            }
        }

        private void lviBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var t = sender as FrameworkElement;
            var id = t.Tag.ToString();
            var fi = Files.FirstOrDefault(x => x.Id == id);
            if (fi != null)
            {
                fi.IsSelected = !fi.IsSelected;
            }
            // The header box is checked if at least one row is selected. That also enables the
            // delete button through xAllCheck_Checked.
            if (Files.FirstOrDefault(x => x.IsSelected) != null)
            {
                xAllCheck.IsChecked = true;
            }
            else
            {
                xAllCheck.IsChecked = false;
            }
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (VDialogBox.Show("确定删除所选上传记录？", "删除", MessageBoxButton.OKCancel))
            {
                // Walking backwards keeps RemoveAt from shifting items that have not been visited
                // yet.
                for (int i = Files.Count-1; i >= 0; i -= 1)
                {
                    if (Files[i].IsSelected)
                    {
                        // The record is removed from the transfer store first, then from the
                        // displayed list.
                        HttpFileTransfer.Current.Clear(Files[i]);
                        Files.RemoveAt(i);
                    }
                }
                // This raises Unchecked when the box was checked, which disables the delete
                // button.
                xAllCheck.IsChecked = false;
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            string s = rdoUpload.IsChecked.Value ? "上传" : "下载";
            if (VDialogBox.Show("确定清空" + s + "记录？", "清空", MessageBoxButton.OKCancel))
            {
                vList.ItemsSource = null;
                Files.Clear();
                xAllCheck.IsChecked = false;
                btnDel.IsEnabled = false;
                // Only the records for the direction being shown are cleared from the store.
                if (rdoUpload.IsChecked.Value)
                {
                    HttpFileTransfer.Current.ClearUpload();
                }
                else
                {
                    HttpFileTransfer.Current.ClearDownload();
                }
            }
        }

        /// <summary>
        /// Label-only counterpart of GState, used by HttpFileStateConverter2 for bindings.
        /// </summary>
        public string GStateString(HttpFileState state)
        {
            string s = rdoUpload.IsChecked.Value ? "上传" : "下载";
            if (state == HttpFileState.Processing)
            {
                return "正在" + s + "...";
            }
            else if (state == HttpFileState.Waiting)
            {
                return "正在等待...";
            }
            else if (state == HttpFileState.Completed)
            {
                return s + "成功";
            }
            else
            {
                return s + "失败";
            }
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在返回图标上时不拖动，由图标处理这次按下
            Window.GetWindow(this)?.DragMove();
        }
    }

    [ValueConversion(typeof(HttpFileState), typeof(string))]
    public class HttpFileStateConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reads the upload or download wording from the page that VWindow reports as current,
            // so it follows that page's radio buttons.
            return (VWindow.GetCurenntPage<ChuanShuPage>() as ChuanShuPage).GStateString((HttpFileState)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so the binding is effectively one-way.
            return null;
        }
    }
}
