/*
 * Shows the cloud-disk entries of one folder as a list of selectable DoucmentItem rows. The page
 * lets the user move between folders, filter by category, search, and open modal dialogs to
 * delete, move, rename, download, upload, create folders or preview files. UpdateList and
 * SearchFile fetch CloundFileObj records from CloudPhoneBLL, and ShowPhoneList wraps each record
 * in a row, attaches its handlers and rebinds the list. Selection lives in each row's
 * m_isSelected, and the rows are held in MyDocuments. currentPath and urlStack track the folder,
 * and urlStack only exists after Page_Loaded has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Page = System.Windows.Controls.Page;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Windows;
using pelriLin.tools;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// MyDocument.xaml 的交互逻辑
    /// </summary>
    public partial class MyDocument : Page
    {

        /// <summary>
        /// 返回事件
        /// </summary>
        /// <param name="sender"></param>
        public delegate void FrameExit(object sender);

        //退出当前页面
        public event FrameExit frameExitEvent;

        /// <summary>
        /// 记录当前目录路径
        /// </summary>
        private Stack<string> urlStack;
        /// <summary>
        /// Folder most recently loaded by UpdateList or SetList. Create-folder, upload, the
        /// category radios and the reload after each dialog all use it. It stays empty until the
        /// first load completes.
        /// </summary>
        private string currentPath = "";

        /// <summary>
        /// Rows currently bound to listMydocList. The list is rebuilt on every load, so any
        /// selection is lost whenever the folder is reloaded.
        /// </summary>
        private List<DoucmentItem> MyDocuments = new List<DoucmentItem>();

        public MyDocument()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 种类过滤器:
        ///  0-全部
        ///  1-照片
        ///  2-视频
        ///  3-文档
        ///  4-快盘应用
        /// </summary>
        public int Filter { get; set; } = 0;

        /// <summary>
        /// Builds one row per record and numbers their Names by position from 1, so the third
        /// record becomes "Doc3". Names are therefore unique only within a single load. Each row
        /// gets the double-click, checkbox and icon handlers. Each record also sleeps the calling
        /// thread for 10 ms, so 50 records add about half a second.
        /// </summary>
        private void ShowPhoneList(List<CloundFileObj> List)
        {
            MyDocuments.Clear();
            fullCheck.IsChecked = false;

            int i = 1;
            foreach (var cloundFile in List)
            {
                var MyDocument = new DoucmentItem()
                {
                    Name = "Doc" + i++,
                    BgDocumentItem = cloundFile.bdbackground,
                    FileName = cloundFile.name,
                    CreateTime = cloundFile.getlastmodified,
                    m_isSelected = false,

                    mimetype = cloundFile.mimetype,
                    href = cloundFile.href,
                    father_href = cloundFile.father_href,

                    getetag = cloundFile.getetag,
                    getlastmodified = cloundFile.getlastmodified,
                    quota_available_bytes = cloundFile.quota_available_bytes,

                    nodeid = cloundFile.nodeid,
                    parentid = cloundFile.parentid,
                    type = cloundFile.type,
                    location = cloundFile.location,
                    quota_used_bytes = cloundFile.quota_used_bytes,
                    getcontentlength = cloundFile.getcontentlength,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Padding = new Thickness(0),
                };
                MyDocument.MouseDoubleClick += MyDocumentObj_MouseDoubleClick;
                MyDocument.ckbox.Click += Ckbox_Checked;


                MyDocument.imgDown.MouseLeftButtonUp += ImgDown_MouseLeftButtonUp;
                MyDocument.imgMove.MouseLeftButtonUp += ImgMove_MouseLeftButtonUp;
                MyDocument.imgEdit.MouseLeftButtonUp += ImgEdit_MouseLeftButtonUp;
                MyDocument.imgDel.MouseLeftButtonUp += ImgDel_MouseLeftButtonUp;

                MyDocuments.Add(MyDocument);
                Thread.Sleep(10);
            }
            // Clearing ItemsSource first forces a rebind. Assigning the same List instance again
            // would not refresh, because List<T> raises no change notifications.
            listMydocList.ItemsSource = null;            
            listMydocList.ItemsSource = MyDocuments;
        }

        /// <summary>
        /// Toggles selection on the row whose position-based Name matches the sender.
        /// </summary>
        private void MyDocumentObj_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DoucmentItem obj = sender as DoucmentItem;
            foreach (var doc in MyDocuments)
            {
                if (doc.Name == obj.Name)
                {
                    doc.m_isSelected = !doc.m_isSelected;
                }
            }
        }


        private void MyDocumentObj_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void MyDocumentObj_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        //文件夹前进
        private void GoFoward(string path)
        {
            // Pushes the folder onto the history stack before loading it, so GoBack can later pop
            // it.
            urlStack.Push(path);
            UpdateList(path);
        }

        //文件夹后退
        public bool GoBack()
        {
            // Pops the current path and reloads everything up to and including its last '/'. For
            // example, "/a/b" reloads "/a/" and returns true. A popped path that already ends in
            // '/', such as "/", equals its own parent, so the method returns false. An empty stack
            // also returns false. Calling this before Page_Loaded fails with a
            // NullReferenceException because urlStack is still null.
            if (urlStack.Count > 0)
            {
                string path = urlStack.Pop();
                string home = path.Substring(0, path.LastIndexOf("/") + 1);
                if (path == home)
                {
                    return false;
                }
                else
                {
                    UpdateList(home);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs a name search with the loading indicator shown. It sets the 460-high slot to the
        /// empty-search panel or to the list, depending on whether anything was found. currentPath
        /// and urlStack are left unchanged.
        /// </summary>
        private async void SearchFile(string fileName)
        {
            VLoding.Loading(true);
            List<CloundFileObj> List = await CloudPhoneBLL.SearchCloundFile(fileName);
            VLoding.Loading(false);

            if (List.Count == 0)
            {
                SpSearchNull.Height = 460;
                SpFileNull.Height = 0;
                listMydocList.Height = 0;
            }
            else
            {
                SpSearchNull.Height = 0;
                SpFileNull.Height = 0;
                listMydocList.Height = 460;
            }

            ShowPhoneList(List);
        }

        private async void UpdateList(string path)
        {
            VLoding.Loading(true);
            List<CloundFileObj> List = await CloudPhoneBLL.GetCloundFileList(path, Filter);
            VLoding.Loading(false);

            // For the root, the label shows an empty string, because trimming '/' from "/" leaves
            // nothing. Any other path is shown as given.
            lbMyFile.Content = path.Trim() == ("/") ? path.Trim(new char[] { '/' }) : path;
            // Only one of the empty-folder panel and the list gets height 460. The search-empty
            // panel is always collapsed here.
            if (List.Count > 0)
            {
                SpSearchNull.Height = 0;
                SpFileNull.Height = 0;
                listMydocList.Height = 460;

            }
            else
            {
                SpSearchNull.Height = 0;
                SpFileNull.Height = 460;
                listMydocList.Height = 0;
            }

            ShowPhoneList(List);            
            // currentPath changes only after the fetch returns, so actions taken while loading
            // still use the previous folder.
            currentPath = path;
        }

        /// <summary>
        /// Reloads and records the folder like UpdateList, but without the loading indicator, the
        /// label or the panel heights.
        /// </summary>
        private async void SetList(string path)
        {            
            var List = await CloudPhoneBLL.GetCloundFileList(path, Filter);
            ShowPhoneList(List);
            currentPath = path;
        }

        private void UpdateDoucments()
        {
            UpdateList(currentPath);
        }

        //删除文件
        private void DeleteFile(List<DoucmentItem> list)
        {
            DoucmentItem doc = new DoucmentItem();           
            // The deletion mode is FolderAndFile if any selected entry in the list has type 1, and
            // File otherwise. The dialog receives the whole list passed in.
            var window = new DeleteFileWindow()
            {
                Owner = VWindow.MainWindow,
                DocumentMentList = list,
                delOption = list.Any(x => x.m_isSelected && x.type == 1) ? 
                DeleteFileWindow.DeleteOption.FolderAndFile :
                DeleteFileWindow.DeleteOption.File
            };
            window.ShowDialog();
            // Returns focus to the main window after the modal dialog closes. The folder is
            // reloaded afterwards whatever the dialog did.
            window.Owner.Activate();
            UpdateDoucments();
        }

        //创建文件夹
        private void CreateDir(string path)
        {

            Window window = new CreateDirWindow
            {
                Path = path,
                Owner = VWindow.MainWindow
            };
   
            window.ShowDialog();

            // Reloads only when the dialog reports success, so a cancelled create leaves the list
            // untouched.
            if ((window as CreateDirWindow).IsSuccess)
            {
                UpdateList(path);
            }
        }

        //修改
        private void ModifyFile(DoucmentItem doucmentItem)
        {
            // The dialog gets the clicked row's location and name plus the current selection. Rows
            // of type 1 use MyDocFile mode, and every other type uses MyDoc. No reload follows.
            Window window = new ModifyWindow
            {
                Owner = VWindow.MainWindow,
                Path = doucmentItem.location,
                DocumentMentList = GetSelectItem(),
                Option = doucmentItem.type == 1 ? 
                ModifyWindow.ModifyOption.MyDocFile :
                ModifyWindow.ModifyOption.MyDoc,
                FileName = doucmentItem.FileName
            };

            window.ShowDialog();
            window.Owner.Activate();
        }

        //下载
        private void DownLoadFile(string fileName)
        {
            Window window = new FileLocationSelector
            {
                Owner = VWindow.MainWindow                
            };
            window.ShowDialog();
            window.Owner.Activate();
        }

        //移动
        private void MoveFile(List<DoucmentItem> pathList)
        {
            Window window = new MoveFileWindow
            {

                DocumentMentList = pathList,
                Owner = VWindow.MainWindow
            };
            // Modal move dialog over the rows passed in. The current folder is reloaded after it
            // closes.
            window.ShowDialog();      
            window.Owner.Activate();            
            
            UpdateDoucments();
        }

        /// <summary>
        /// Row delete icon. It first makes sure the clicked row is selected and updates the header
        /// checkbox. It then passes every row, with the selection carried in m_isSelected.
        /// </summary>
        private void ImgDel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            DoucmentItem MyDocument = img.DataContext as DoucmentItem;
            if (!MyDocument.m_isSelected)
            {
                MyDocument.m_isSelected = true;
                Ckbox_Checked(null, null);
            }
            DeleteFile(MyDocuments);
        }

        private void ImgEdit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            DoucmentItem MyDocument = img.DataContext as DoucmentItem;
            // Marks the clicked row as selected so GetSelectItem, used inside ModifyFile, includes
            // it.
            if (!MyDocument.m_isSelected)
            {
                MyDocument.m_isSelected = true;
                Ckbox_Checked(null, null);
            }
            ModifyFile(MyDocument);
        }

        private void ImgMove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            DoucmentItem MyDocument = img.DataContext as DoucmentItem;
            if (!MyDocument.m_isSelected)
            {
                MyDocument.m_isSelected = true;
                Ckbox_Checked(null, null);
            }
            // Passes every row to the move dialog, with the selection carried by each row's
            // m_isSelected.
            MoveFile(MyDocuments);
        }

        private void ImgDown_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            DoucmentItem doument = img.DataContext as DoucmentItem;
            if (!doument.m_isSelected)
            {               
                doument.m_isSelected = true;
                Ckbox_Checked(null, null);
            }

            // Only type-0 entries count as downloadable, so selected folders are dropped. The
            // order of checks is: nothing selected, a transfer already running, then more than 20
            // files.
            var List = GetSelectItem().Where(x => x.m_isSelected == true && x.type == 0);//过滤目录
            if (List == null || List.Count() == 0)
            {
                VToastBox.Show(this, "请选择要下载的文件!", 60, 170);
                return;
            }

            if (HttpFileTransfer.Current.IsDownload())
            {
                VToastBox.Show(this, "当前有文件正在下载，暂不能下载其它文件", 60, 170);
                return;
            }
            if (List.Count() > 20)
            {
                VToastBox.Show(this, "只支持同时下载20个文件!", 60, 170);
                return;
            }

            if (HttpFileTransfer.Current.IsDownload())
            {
                VToastBox.Show(this, "当前有文件正在下载\n暂不能下载其它文件", 60, 170);
                return;
            }
            // The download dialog is given only the clicked row, even when other files are
            // selected.
            FileDownloadSelector window = new FileDownloadSelector
            {
                Owner = VWindow.MainWindow
            };
            window.Files.Clear();
            window.Files.Add(doument);
            window.ShowDialog();

        }

        private void Ckbox_Checked(object sender, RoutedEventArgs e)
        {
            // The header checkbox means "any row selected", not "all rows selected": one selected
            // row out of ten checks it. The icon handlers call this with null arguments just to
            // resync it.
            if (MyDocuments.FirstOrDefault(i => i.m_isSelected == true) != null)
            {
                fullCheck.IsChecked = true;
            }
            else
            {
                fullCheck.IsChecked = false;
            }
        }

        /// <summary>
        /// 临时文件预览
        /// </summary>
        private void PreviewFile(string path, string fileName)
        {
            // Runs on a background task, so every UI call goes through Dispatcher.Invoke.
            Task task = new Task(() =>
            {
                try
                {
                    bool isSuccess = false;
                    // The cache folder name is the remote path with invalid file-name characters
                    // replaced by '_'. For example, "/docs/a.txt" gives "temp\_docs_a.txt". The
                    // folder is relative to the current directory, while fullPath is absolute.
                    string tempPath = "temp\\" + string.Join("_", path.Split(Path.GetInvalidFileNameChars()));
                    string fullPath = string.Format("{0}\\{1}\\{2}", Directory.GetCurrentDirectory(), tempPath, fileName);
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    Dispatcher.Invoke(() => {
                        VLoding.Loading(true);
                    });
                    // A file already cached locally is opened without downloading it again. A
                    // stale copy is reused in the same way.
                    if (!File.Exists(fullPath))
                    {
                        isSuccess = CloudPhoneBLL.DownLoadClondFile(path, fileName, fullPath);
                    }
                    else
                    {
                        isSuccess = true;
                    }
                    Dispatcher.Invoke(() => {
                        VLoding.Loading(false);
                    });
                    if (isSuccess)
                    {
                        // Hands the local file to Process.Start so the system opens it with its
                        // associated program.
                        Process.Start(fullPath);
                    }
                    else
                    {
                        Dispatcher.Invoke(() => {
                            VToastBox.Show("文件下载失败");
                        });
                    }
                }
                catch (Exception)
                {
                    Dispatcher.Invoke(() => {
                        VLoding.Loading(false);
                        VToastBox.Show("文件预览异常");
                    });
                }
            });
            task.Start();
        }

        private void MyDocumentObj_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoucmentItem doucmentItem = sender as DoucmentItem;
            // Type 1 entries are treated as folders and opened by navigating into their location.
            // Everything else goes to preview.
            if (doucmentItem.type == 1)
            {
                GoFoward(doucmentItem.location);
            }
            else
            {
                // Previews are refused for mimetype 0 or 5, or when the size parsed from
                // getcontentlength exceeds 548576000 bytes.
                if (doucmentItem.mimetype == 0 || doucmentItem.mimetype == 5 || doucmentItem.getcontentlength.ToDouble() > 548576000)
                {
                    VDialogBox.Show("暂不支持该文件格式预览。", "系统消息", MessageBoxButton.OKCancel);
                }
                else
                {
                    try
                    {
                        PreviewFile(doucmentItem.location, doucmentItem.FileName);
                    }
                    catch (Exception)
                    {
                        VToastBox.Show("文件预览异常");
                    }
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The history stack is recreated on every load, so back-navigation starts fresh each
            // time the page is shown.
            urlStack = new Stack<string>();

            // Checks the radio button matching Filter. Values outside 0–4 leave every radio
            // unchecked.
            switch (this.Filter)
            {
                case 0:
                    this.allRadio.IsChecked = true;
                    break;
                case 1:
                    this.albumRadio.IsChecked = true;
                    break;
                case 2:
                    this.videoRadio.IsChecked = true;
                    break;
                case 3:
                    this.docRadio.IsChecked = true;
                    break;
                case 4:
                    this.appRadio.IsChecked = true;
                    break;
                default:
                    break;
            }            
        }

        private void SearchBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Empty text does nothing. The text is not trimmed, so text made only of spaces is
            // still searched.
            if (this.txtNameStr.Text.Length > 0)
            {
                SearchFile(this.txtNameStr.Text);
            }
        }

        private List<DoucmentItem> GetSelectItem()
        {
            return MyDocuments.Where(x => x.m_isSelected).ToList();
        }

        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shows a toast and stops when nothing is selected. Otherwise the current selection
            // goes to the delete dialog.
            var List = GetSelectItem().Where(x => x.m_isSelected == true);
            if (List == null || List.Count() == 0)
            {
                VToastBox.Show(this, "请选择文件!", 60, 170);
                return;
            }

            var depart = GetSelectItem();
            if (depart?.Count > 0)
            {
                DeleteFile(depart);
            }
        }

        private void MoveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same selection guard as delete, then the selected rows go to the move dialog.
            var List = GetSelectItem().Where(x => x.m_isSelected == true);
            if (List == null || List.Count() == 0)
            {
                VToastBox.Show(this, "请选择文件!", 60, 170);
                return;
            }

            var moveList = GetSelectItem();
            if (moveList?.Count > 0)
            {
                MoveFile(moveList);
            }
        }

        private void CreateDirBtn_Click(object sender, RoutedEventArgs e)
        {

            // The new folder is created under the folder currently shown.
            CreateDir(currentPath);
        }

        private void ImgGoBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool result = this.GoBack();
            // When GoBack cannot go up a level, frameExitEvent asks the host to leave the page, if
            // anyone subscribed.
            if (!result && this.frameExitEvent != null)
            {
                this.frameExitEvent(this);
            };
        }

        private void FullCheck_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void FullCheck_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ListMydocList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void AllRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Skips the reload while listMydocList is still null, as happens if the event fires
            // during InitializeComponent. "All" always returns to the root "/", whereas the other
            // categories keep currentPath.
            if (listMydocList != null)
            {
                this.Filter = 0;
                this.UpdateList("/");
            }
        }

        private void AlbumRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (listMydocList != null)
            {
                this.Filter = 1;
                // Reloads the current folder with the photo filter. The other category radios
                // below do the same with their own Filter value.
                UpdateList(currentPath);
            }
        }

        private void VideoRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (listMydocList != null)
            {
                this.Filter = 2;
                UpdateList(currentPath);
            }
        }

        private void DocRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (listMydocList != null)
            {
                this.Filter = 3;
                UpdateList(currentPath);
            }
        }

        private void AppRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (listMydocList != null)
            {
                this.Filter = 4;
                UpdateList(currentPath);
            }
        }



        private void txtNameStr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Non-blank text turns the search button dark blue. Clearing the box restores the
            // light colour and reloads the current folder, replacing any search results.
            if (txtNameStr.Text.Trim().Length > 0)
            {
                searchBorder.Background = new SolidColorBrush(Color.FromRgb(8, 134, 245));
            }
            else
            {
                searchBorder.Background = new SolidColorBrush(Color.FromRgb(180, 220, 255));
                UpdateList(currentPath);
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Same checks as the row download icon, but every selected file goes to the dialog.
            // Selected folders are excluded by requiring type 0.
            var List = GetSelectItem().Where(x => x.m_isSelected == true && x.type == 0);//过滤目录
            if (List == null || List.Count() == 0)
            {
                VToastBox.Show(this, "请选择要下载的文件!", 60, 170);
                return;
            }

            if (HttpFileTransfer.Current.IsDownload())
            {
                VToastBox.Show(this, "当前有文件正在下载，暂不能下载其它文件", 60, 170);
                return;
            }
            if (List.Count() > 20)
            {
                VToastBox.Show(this, "只支持同时下载20个文件!", 60, 170);
                return;
            }

            var fileSelectorWindow = new FileDownloadSelector
            {
                Owner = VWindow.MainWindow
            };

            fileSelectorWindow.Files.Clear();
            foreach (var item in List)
            {
                fileSelectorWindow.Files.Add(item);
            }

            fileSelectorWindow.ShowDialog();
        }

        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // Only one upload runs at a time, and this check comes before the dialog opens.
            if (HttpFileTransfer.Current.IsUpload())
            {
                VToastBox.Show(this, "当前有文件正在上传，暂不能上传其它文件", 60, 170);
                return;
            }
            var wnd = new FileUploadSelector()
            {
                LocationPath = currentPath == "/" ? "/我的云盘" : currentPath,
                Owner = VWindow.MainWindow
            };
            wnd.ShowDialog();

            UpdateList(currentPath);
        }

        private void fullCheck_Click(object sender, RoutedEventArgs e)
        {
            var checkFlag = fullCheck.IsChecked;
            // Copies the header checkbox state to every row. A null, indeterminate state counts as
            // unchecked and clears all rows.
            if (checkFlag == true)
            {
                foreach (var item in MyDocuments)
                {
                    item.m_isSelected = true;
                }
            }
            else
            {
                foreach (var item in MyDocuments)
                {
                    item.m_isSelected = false;
                }
            }
        }

        private void listMydocList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
