/*
 * A modal picker for a destination folder on the cloud disk. LoadData fetches one location's
 * listing, keeps only entries whose type is not 0 and shows them in xList. Clicking an entry's
 * image enters it, pushing a breadcrumb onto Hrefs; the back panel pops that stack to return.
 * Checkboxes allow only one selection, which is copied into PathSelector and NameSelector for the
 * caller to read after the window closes. Cancel and both close actions reset those values to
 * empty strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// FileLocationSelector.xaml 的交互逻辑
    /// </summary>
    public partial class FileLocationSelector : Window
    {
        /// <summary>
        /// One collection is reused for every listing: it is cleared at the start of each load and
        /// stays bound to xList.
        /// </summary>
        ObservableCollection<CloundFileObj> FakeSource = new ObservableCollection<CloundFileObj>();
        /// <summary>
        /// Each entry pairs the title text at the moment a folder was entered with that folder's
        /// parent location, where "/" means the root.
        /// </summary>
        ConcurrentStack<(string, string)> Hrefs = new ConcurrentStack<(string, string)>();
        /// <summary>
        /// Incremented by each LoadData call; a response whose version no longer matches is
        /// dropped, so quick navigation cannot show an older listing.
        /// </summary>
        private int loadVersion;
        public FileLocationSelector()
        {
            InitializeComponent();
            this.Loaded += FileLocationSelector_Loaded;
        }
        /// <summary>
        /// Empty strings mean nothing was chosen; btnOk closes without touching these values.
        /// </summary>
        public string PathSelector { get; private set; }
        public string NameSelector { get; private set; }
        private void FileLocationSelector_Loaded(object sender, RoutedEventArgs e)
        {
            LoadData();
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PathSelector = "";
            NameSelector = "";
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PathSelector = "";
            NameSelector = "";
            this.Close();
        }
        private async void LoadData(string location = "")
        {
            var version = ++loadVersion;
            FakeSource.Clear();
            var result = (await Http.GetAsync(ApiUri.GetCloundList + "?location=" + Uri.EscapeDataString(location) + "&mediatypes=0", "application/json", VContext.CloundAuthorizationHeader)).Json<ApiResult<List<CloundFileObj>>>();
            // A newer LoadData started while this request was awaited, so this result is
            // discarded.
            if (version != loadVersion)
                return;
            if (!result.IsSuccess)
            {
                VToastBox.Show(this, result.msg);
                return;
            }
            List<CloundFileObj> data = result.As();
            if (data != null && data.Count > 0)
            {
                gTips.Visibility = Visibility.Collapsed;
                foreach (CloundFileObj file in data)
                {
                    if (file.type == 0)
                        continue;
                    // At the root, every entry's father_href is forced to "/".
                    if (location == "") {
                        file.father_href = "/";
                    }
                    // Display names longer than 40 characters keep at most 40 characters of the
                    // stem, then "..." and the extension. For example, a 50-character stem with
                    // ".txt" shows its first 40 characters, then "...", then ".txt".
                    if (file.name.Length > 40)
                        file.name2 = System.IO.Path.GetFileNameWithoutExtension(file.name).Substring(0, Math.Min(40, System.IO.Path.GetFileNameWithoutExtension(file.name).Length)) + "..." + System.IO.Path.GetExtension(file.name);
                    else
                        file.name2 = file.name;
                    file.icon = "../../Images/CloudDisk/传输列表/wenjianjia_icon.png";
                    FakeSource.Add(file);
                }
                this.xList.ItemsSource = FakeSource;
            }
            else
            {
                // FakeSource was already cleared above, so a null or empty result leaves an empty
                // list with the tip shown.
                gTips.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Matches extensions exactly and case-sensitively, so ".JPG" or any unlisted extension
        /// gets the unknown-type icon.
        /// </summary>
        private string GetImageType(string t)
        {
            switch (t)
            {
                case ".jpg":
                case ".gif":
                case ".ico":
                case ".bmp":
                case ".tif":
                case ".svg":
                    return "../../Images/CloudDisk/传输列表/tupian_icon.png";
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
                    return "../../Images/CloudDisk/传输列表/yinping_icon.png";
                case ".apk":
                case ".exe":
                    return "../../Images/CloudDisk/传输列表/yingyong_icon.png";
                case ".txt":
                case ".doc":
                case ".docx":
                case ".xls":
                case ".xlsx":
                    return "../../Images/CloudDisk/传输列表/wendang_icon.png";
                default:
                    return "../../Images/CloudDisk/传输列表/weizhi_icon.png";
            }
        }
        private void SetVisibility(bool isVisible)
        {
            imgZuo.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            // The title is Hidden rather than Collapsed, so it keeps its layout space while the
            // back image collapses.
            lblTitle.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Pops one breadcrumb and shows its parent location. For example, after entering "/A" and
        /// then "/A/B", the stack holds ("/A","/") and ("/A/B","/A"). The first back press loads
        /// "/A"; the second empties the stack and reloads the root with the title cleared. Popping
        /// an already empty stack also returns to the root.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (string, string) page;
            Hrefs.TryPop(out page);
            lblTitle.Content = page.Item2;
            if (Hrefs.Count == 0)
            {
                LoadData();
                Hrefs.Clear();
                this.lblTitle.Content = "";
                SetVisibility(false);
            }
            else
            {
                LoadData(page.Item2);
            }
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            SetVisibility(true);
            // OK is disabled on entering a folder because the previous selection belonged to the
            // listing that is being replaced.
            this.btnOk.IsEnabled = false;
            var element = sender as FrameworkElement;
            var file = FakeSource.FirstOrDefault(x => {
                return x.name == element.Tag.ToString();
            });
            this.lblTitle.Content = lblTitle.Content?.ToString() + "/" + file.name;
            // The parent location is everything before the last '/': "/A/B" gives "/A", and "/A"
            // gives "", which is stored as "/".
            string l = file.location.Substring(0, file.location.LastIndexOf('/'));
            this.Hrefs.Push((string.Format("{0}", lblTitle.Content), l == "" ? "/" : l));
            LoadData(file.location);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var ck = sender as CheckBox;
            // Any other selected entry with a different name is unchecked, so only one entry stays
            // selected; entries sharing the checked name are left as they are.
            foreach (var file in FakeSource.Where(x => {
                return x.IsSelected && x.name != ck.Tag.ToString();
            }))
            {
                file.IsSelected = false;
            }
            SetButtonIsEnabled();
        }
        /// <summary>
        /// The first selected entry decides PathSelector, NameSelector and whether OK is enabled;
        /// with no selection both values become empty and OK is disabled.
        /// </summary>
        private void SetButtonIsEnabled()
        {
            var file = FakeSource.FirstOrDefault(x => {
                return x.IsSelected;
            });
            if (file == null)
            {
                PathSelector = "";
                NameSelector = "";
                this.btnOk.IsEnabled = false;
            }
            else
            {
                PathSelector = file.location;
                NameSelector = file.name;
                this.btnOk.IsEnabled = true;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SetButtonIsEnabled();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e) {
            this.DragMove();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            PathSelector = "";
            NameSelector = "";
            this.Close();
        }
    }
}
