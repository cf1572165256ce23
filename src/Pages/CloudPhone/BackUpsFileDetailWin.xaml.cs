/*
 * Lists the backed-up files of one category for a disk in a modal window. On load it registers for
 * "listResult" messages on the shared socket, then sends a search built from the card id and the
 * category's file type, and each reply refills the list on the window's thread. The caller sets
 * diskName, userCardId, SN and type before showing it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Pages.CloudDisk;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BackUpsFileDetailWin.xaml 的交互逻辑
    /// </summary>
    public partial class BackUpsFileDetailWin : Window
    {
        private VWebSocket ws;
        public String diskName { get; set; }

        public String SN { get; set; }

        public long userCardId { get; set; }

        public string type { get; set; }

        private ObservableCollection<ListResult> FileSource = new ObservableCollection<ListResult>();

        /// <summary>
        /// Holds the label, icon path and file type of the current category; GetFileList fills it
        /// and OnListResult reads it again for each file's icon.
        /// </summary>
        public (string, string, string)? imgType;

        /// <summary>
        /// Maps a category number to its label, icon path and search file type; 3 and 6 share a
        /// label but differ in icon, and any other number gets an empty label and icon with type
        /// "other".
        /// </summary>
        private (string, string, string) GetImageType(int i)
        {
            switch (i)
            {
                case 1:
                    return ("图片", "../../Resource/Images/tupian_icon.png", "jpg");
                case 2:
                    return ("音乐", "../../Resource/Images/yinyue_icon.png", "audio");
                case 3:
                    return ("文档", "../../Resource/Images/txt_icon.png", "doc");
                case 4:
                    return ("应用", "../../Resource/Images/app_icon.png", "apk");
                case 5:
                    return ("视频", "../../Resource/Images/shipin_icon.png", "mp4");
                case 6:
                    return ("文档", "../../Resource/Images/wendang_icon.png", "word");
                case 7:
                    return ("其他", "../../Resource/Images/qita_icon.png", "other");
                default:
                    return ("", "", "other");
            }
        }

        public BackUpsFileDetailWin()
        {
            InitializeComponent();
        }

        private void GetFileList()
        {
            // type must hold an integer, since Int32.Parse throws otherwise; for example "5" gives
            // the video label and the search type "mp4".
            imgType = GetImageType(Int32.Parse(type));
            lblTitle.Content = diskName + " - " + imgType.Value.Item1;
            var args = new SearchArgs
            {
                fileType = imgType.Value.Item3,
                userCardId = userCardId
            };
            ws.Send(args.Json());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ws = VWindow.WebSocket;
            // The handler is registered before the request is sent, so the reply already has a
            // listener.
            ws.RegisterMessageEvent("listResult", OnListResult);
            GetFileList();
        }

        public void OnListResult(string data)
        {
            // The work is marshalled onto the window's thread because it changes controls.
            this.Dispatcher.Invoke(new Action(() =>
            {
                VLoding2.Loading(true, "正在加载...");
                var files = data.Json<SearchResult>().list;
                // A missing or empty list hides the file list and shows the empty-state panel
                // instead.
                if (files == null || files.Count == 0)
                {
                    xFileList.Visibility = Visibility.Hidden;
                    spNullFile.Visibility = Visibility.Visible;
                }
                else
                {
                    spNullFile.Visibility = Visibility.Hidden;
                    xFileList.Visibility = Visibility.Visible;
                    // The old collection is cleared and replaced and ItemsSource is unset, so the
                    // list is bound again to the new collection once every file is added.
                    FileSource.Clear();
                    FileSource = new ObservableCollection<ListResult>();
                    xFileList.ItemsSource = null;
                    if (files != null)
                    {
                        int id = -1;
                        foreach (var f in files)
                        {
                            var fileName = Path.GetFileNameWithoutExtension(f.name);
                            // Ids are numbered from 0 in the order the reply lists the files.
                            f.id = ++id;
                            // Only the base name is cut: a 45-character name ending in ".mp4"
                            // shows its first 40 characters, then "..." and ".mp4", while shorter
                            // names keep the full name.
                            if (fileName.Length > 40)
                            {
                                f.name2 = fileName.Substring(0, 40) + "..." + Path.GetExtension(f.name);
                            }
                            else
                            {
                                f.name2 = f.name;
                            }
                            f.icon = imgType.Value.Item2;
                            FileSource.Add(f);
                        }
                    }
                    xFileList.ItemsSource = FileSource;
                }
                VLoding2.Loading(false);
            }));
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();//关闭当前窗口
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {
            Close();//关闭当前窗口
        }

        #region 头部移动
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}
