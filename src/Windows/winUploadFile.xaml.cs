/*
 * Runs a chunked, resumable upload of local files to one cloud phone disk and shows that disk's
 * upload history. Files picked in a dialog or dropped onto the window become UploadItem rows in
 * the static Uploa queue and WaitUploadList. Star moves queued items into Up, at most three per
 * DiskName. ShuangChuanAsync hashes each file on a background thread, and ResumeFile2 then sends
 * it in 2 MB chunks on the UI thread, starting the next queued item when one finishes, fails or is
 * deleted. GetRecord merges the local items with the server records for ID into listUploadList.
 * Each item's flag (0 running, 1 paused, 2 failed) is read by the chunk loop between chunks, and
 * all static lists are shared by every window instance and told apart by DiskName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Security.Cryptography;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using System.ComponentModel;
using vClientManage.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// winUploadFile.xaml 的交互逻辑
    /// </summary>
    public partial class winUploadFile : Window
    {
        /// <summary>
        /// Copied into every new UploadItem as CardSN, and nothing else here reads it. DiskName
        /// below selects this window's items from the static lists, and ID is passed to every
        /// CloudPhoneBLL call, so both must be set before the window is used.
        /// </summary>
        public string SN { get; set; }

        //云盘名称
        public string DiskName { get; set; }

        //机柜云手机的guid
        public long ID { get; set; }

        /// <summary>
        /// Local items of every disk and every window instance, because the list is static; each
        /// window filters it by DiskName. An item is removed when its upload completes, fails or is
        /// deleted, and Window_Unloaded clears the whole list.
        /// </summary>
        public static List<UploadItem> WaitUploadList = new List<UploadItem>();


        /// <summary>
        /// 这里手机id就是cloudinfo.id 不是器械诶的id  器械的guid是用来获取上传space
        /// </summary>
        private static List<PhoneUpRecordInfo> WaitPhoneUpRecordInfos = new List<PhoneUpRecordInfo>();


        /// <summary>
        /// space
        /// </summary>
        private CloudPhoneSpace space;

        /// <summary>
        /// 操作列表和上传记录的timer
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// 总大小6G
        /// </summary>
        public long totalSize = 6291456000;

        /// <summary>
        /// 开始上传队列
        /// </summary>
        public static List<UploadItem> Uploa = new List<UploadItem>();
        /// <summary>
        /// Items Star has started, for all disks, paused ones included. Uploa above holds items
        /// that are queued but not started. Together they cap concurrency, because Star is only
        /// called while fewer than three items of this DiskName are in Up. Paused items stay in Up
        /// and still count toward the three.
        /// </summary>
        public static List<UploadItem> Up = new List<UploadItem>();
        /// <summary>
        /// Items paused by the pause-all branch of Button_Click, kept so that the continue branch
        /// restarts exactly those.
        /// </summary>
        private List<UploadItem> UploadList = new List<UploadItem>();
        /// <summary>
        /// Checked rows that are local items (Id 0). check fills it, and Uncheck or each GetRecord
        /// refresh empties it.
        /// </summary>
        private List<UploadItem> shanchu = new List<UploadItem>();
        /// <summary>
        /// Checked rows that are server records (non-zero Id), whose Id values Button_Click1Async
        /// sends for deletion.
        /// </summary>
        private List<UploadItem> shanchu1 = new List<UploadItem>();
        /// <summary>
        /// Chunk size in bytes: 2 * 1024 * 1024 = 2,097,152. It sets schunks in NewMethod and
        /// Rectangle_Drop and the read size in ResumeFile2, so the chunk count and the bytes
        /// actually read agree.
        /// </summary>
        public long _2m = 2 * 1024 * 1024;


        /// <summary>
        /// Only loads the XAML. DiskName, ID and SN are read by every filter and server call later,
        /// so the caller sets them before the window is shown.
        /// </summary>
        public winUploadFile()
        {
            InitializeComponent();
        }

       

        /// <summary>
        /// Refreshes the free-space label and the record list each time the window becomes visible.
        /// GetRecord(1) leaves the choice between the list and the empty label as it was.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                GetPhoneSpace();
                GetRecord(1);
            }
        }

        /// <summary>
        /// 获取空间使用情况
        /// </summary>
        private async void GetPhoneSpace()
        {
            // The reply is kept in space, which NewMethod checks before queuing. While space is
            // null, because no reply has arrived or none came back, that free-space check is
            // skipped.
            var dev = await CloudPhoneBLL.GetCloudPhoneSpace(ID.ToString());

            space = dev;

            if (space != null)
            {
                // The label shows residueSize and totalSize, while NewMethod compares against
                // residueSpace.
                lbSpace.Content = space.residueSize + "/" + space.totalSize;
            }
        }



        /// <summary>
        /// Loaded赋值
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

       
        /// <summary>
        /// Both Close_Click overloads and btn_Close only hide the window, so this instance and the
        /// static lists keep their uploads running. Stopping the timer ends the periodic refresh.
        /// </summary>
        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            timer.Stop();

            this.Hide();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            timer.Stop();

            this.Hide();
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 

        public void Button_Click(object sender, RoutedEventArgs e)
        {
            // There is nothing to pause or resume when this disk has no local item other than
            // failed ones (flag 2).
            if (WaitUploadList.Count(i => i.DiskName == DiskName && i.flag != 2) <= 0)
            {
                return;
            }
            // Thread.Sleep runs on the UI thread, so the window, and the chunk loop that continues
            // on that thread, stall for 300 ms.
            Thread.Sleep(300);

            // The text of the zt button doubles as its state. The pause-all text selects the pause
            // branch, and any other text selects the continue branch. Each branch ends by setting
            // the other text.
            if (zt.Content.ToString() == "全部暂停")
            {
                if (VDialogBox.Show(this, "确定在暂停上传列表所有文件？", "提示", MessageBoxButton.OKCancel))
                {
                    zt.IsEnabled = false;
                    var a = WaitUploadList.Where(i => i.DiskName == DiskName).ToList();
                    // UploadList is rebuilt on every pause-all, so continue only restarts the
                    // items paused by the latest one.
                    UploadList.Clear();
                    foreach (UploadItem item in a)
                    {
                        // Only items with upload_status "0", which ResumeFile2 sets after a chunk
                        // succeeds, and with status 101 or 103 are paused. A flag of 1 makes
                        // ResumeFile2 stop after its current chunk.
                        if (item.upload_status == "0")
                        {
                            if (item.analysisStatus == "101" || item.analysisStatus == "103")
                            {
                                item.flag = 1;
                                item.lbUploadState.Content = "暂停上传";
                                item.lbUploadState.Foreground = CommonEx.Brush("#999999");
                                UploadList.Add(item);
                            }                         
                        }                      
                    }
                    zt.IsEnabled = true;
                    zt.Content = "继续上传";
                }
             }
           
            else
            {
                zt.IsEnabled = false;
                // Restarts only items that are still paused. Items already resumed singly through
                // StaOrEnd have flag 0 and are skipped.
                foreach (UploadItem items in UploadList)
                {
                    Thread.Sleep(300);
                    if (items.flag == 1)
                    {
                        if (items.upload_status == "0")
                        {
                            if (items.analysisStatus == "101")
                            {
                                // flag is set to 0 before ShuangChuanAsync, so that method skips
                                // the server offset lookup. It resumes from the schunk kept on the
                                // item, which ResumeFile2 left pointing at the next chunk to send.
                                items.flag = 0;
                                items.lbUploadState.Content = "上传中";
                                items.lbUploadState.Foreground = CommonEx.Brush("#3666F2");
                                ShuangChuanAsync(items);
                            }

                            // Status 103 items restart the same way, only with the waiting text
                            // and grey color.
                            if (items.analysisStatus == "103")
                            {
                                items.flag = 0;
                                items.lbUploadState.Content = "正在等待...";
                                items.lbUploadState.Foreground = CommonEx.Brush("#999999");
                                ShuangChuanAsync(items);
                            }
                        }                       
                    }
                }
                zt.IsEnabled = true;
                zt.Content = "全部暂停";
            }
        }

       /// <summary>
       /// 展示上传列表  初始状态时点击上传文件或者文件夹按钮
       /// </summary>
        /// 
        public void showst()
        {
            // Switches to the upload canvas, hides the record list and the empty label, and starts
            // the refresh timer through times.
            canvLoad.Visibility = Visibility.Visible;
            spRecordList.Visibility = Visibility.Hidden;
            NOJilu.Visibility = Visibility.Hidden;
            TitleStr.Content = "上传文件";
            times();
        }

        public void times()
        {
            // Each call creates a new DispatcherTimer and replaces the field. Close_Click,
            // btn_Close, GetRecord, Button_Click1Async and Window_Unloaded stop whichever timer
            // the field holds at that moment.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(5000);
            timer.Tick += new EventHandler(timer1_Tick);
            timer.Start();
        }


        private void timer1_Tick(object sender, EventArgs e)
        {  
                // The periodic refresh passes flag 1, so the list/empty-label visibility is left
                // unchanged.
                GetRecord(1);   
        }



        //操作列表   返回按钮
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            this.Hide();

        }

    
        /// <summary>
        /// 记录详情   //0就是一开始的就刷新 1就是timer帮着刷新 空的时候更新
        /// </summary>
        private async void GetRecord(int flag = 0)
        {
            // Builds the rows for listUploadList. Server records for ID come newest first by
            // createTime, behind the local items of this DiskName. The local items are ordered by
            // flag, so running (0) rows come before paused (1) and failed (2) ones. Passing flag 0
            // also switches between the list and the empty label. The method is async void, so
            // callers continue before the rows change.
            List<UploadItem> CompleteOrFail;       
            List<UploadItem> ups;          
            // Awaited from the UI thread, so the code after this line resumes on that thread and
            // can touch the controls.
            var data = await CloudPhoneBLL.GetUpRecord(ID.ToString());
            CompleteOrFail = new List<UploadItem>();
            
            var data1 = data.OrderByDescending(i => i.createTime).ToList();
            
            // The delete button stays disabled until a row is checked again, and check enables it.
            quxiao.IsEnabled = false;
            foreach (var item in data1)
            {
                var model = new UploadItem();
                model.createTime = item.createTime;
                var name = item.filename;
                // Id is the server record id. NewMethod and Rectangle_Drop never set Id, and check
                // and Uncheck treat Id 0 as a local item.
                model.Id = item.id;
                // Names longer than 16 characters are cut to 16 characters plus two dots plus the
                // extension. The 22-character "abcdefghijklmnopqr.txt" becomes
                // "abcdefghijklmnop...txt". The icon below is taken from the extension of this
                // shortened name, which is still ".txt".
                if (name != null && name.Length > 16)
                {
                        name = name.Substring(0, 16) + ".." + System.IO.Path.GetExtension(name);                   
                }
                model.lbFileName.Content = name;                
                model.lbFileSize.Content = item.fileSize;
                model.imgFilePic.Source = GetImageSource(System.IO.Path.GetExtension(name));
                model.fileStatus = item.fileStatus;
                model.analysisStatus = item.analysisStatus;
                model.filePath =item.localPath;
                model.filename = item.filename;
                CompleteOrFail.Add(model);               
            }
            // These are the same objects held in WaitUploadList, so the styling below also changes
            // rows that are still uploading.
            ups = WaitUploadList.Where(i => i.DiskName == DiskName).ToList();
            ups = ups.OrderBy(i => i.flag).ToList() ;
            CompleteOrFail.InsertRange(0, ups);

            if (flag == 0)
            {
                if (CompleteOrFail.Count > 0)
                {
                    spRecordList.Visibility = Visibility.Visible;
                    NOJilu.Visibility = Visibility.Collapsed;
                }
                else
                {
                    NOJilu.Visibility = Visibility.Visible;
                    spRecordList.Visibility = Visibility.Collapsed;
                }
            }           
            // The local selection is cleared because the rows are rebuilt. shanchu1 is not cleared
            // here.
            shanchu.Clear();
            
            foreach (var item in CompleteOrFail)
            {
                var a = item;

                // The CheckBox carries its row in Tag for check and Uncheck. Local items survive
                // refreshes, so each GetRecord attaches these handlers to them once more.
                a.Singlexuanze.Tag = a;
                a.Singlexuanze.Checked += check;
                a.Singlexuanze.Unchecked += Uncheck;

                item.imgUploadState.Visibility = System.Windows.Visibility.Hidden;
                a.imgUploadState.Width = 0;
                a.circleProgressBar.Visibility = System.Windows.Visibility.Hidden;

                // The status code picks the label text and color. For most server codes the text
                // is the record's own fileStatus.
                switch (item.analysisStatus)
                {
                    //上传失败
                    case "-1":
                        // Restar is attached to the status label, and it reads the row from that
                        // label's DataContext.
                        a.lbUploadState.Content = "上传失败";
                        a.lbUploadState.Foreground = CommonEx.Brush("#F04646");
                        a.lbUploadStateClick.Tag = a;
                        a.lbUploadState.MouseLeftButtonDown += Restar;
                        break;
                    //上传完成解析中仅仅本地数据库
                    case "0":
                        // Removing the row from Up frees its slot under the three-per-disk limit
                        // that NewMethod and Rectangle_Drop check.
                        Up.Remove(a);
                        a.lbUploadState.Content = item.fileStatus;
                        a.lbUploadState.Foreground = new SolidColorBrush(Color.FromRgb(28, 171, 28));
                        break;
                    //上传完成解析成功仅仅本地数据库
                    case "1":
                        a.lbUploadState.Content = item.fileStatus;
                        a.lbUploadState.Foreground = CommonEx.Brush("#37A600");
                        break;
                    //解析异常
                    case "2":
                        a.lbUploadState.Content = item.fileStatus;
                        a.lbUploadState.Foreground = CommonEx.Brush("#F04646");
                        break;
                    case "3":
                        a.lbUploadState.Content = item.fileStatus;
                        a.lbUploadState.Foreground = CommonEx.Brush("#37A600");
                        break;
                    case "4":
                        a.lbUploadState.Content = item.fileStatus;
                        a.lbUploadState.Foreground = CommonEx.Brush("#F04646");
                        break;
                    //解析成功
                    case "5":
                        a.lbUploadState.Content = "解析成功";
                        a.lbUploadState.Foreground = CommonEx.Brush("#3666F2");
                        break;

                   

                    //上传中
                    case "101":
                        a.lbUploadState.Content = "上传中";
                        a.lbUploadState.Foreground = CommonEx.Brush("#3666F2");
                        a.imgUploadState.Visibility = System.Windows.Visibility.Visible;
                        a.imgUploadState.Width = double.NaN;
                        a.imgUploadState.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../Resource/Images/zaishangchuan_icon.png", System.UriKind.Relative));
                        a.circleProgressBar.Visibility = System.Windows.Visibility.Visible;
                        // A value in "chunk_speed" form, such as "3_512.00KB/s", puts the speed in
                        // the label and "3" into uploadProgress. A plain value such as "37.5",
                        // which Star's handler stores for local items, has no underscore and stays
                        // as it is.
                        string[] upload_progress = item.uploadProgress.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                        if (upload_progress.Length == 2)
                        {
                            a.lbUploadState.Content = upload_progress[1];
                        }
                        a.uploadProgress = upload_progress[0];
                        break;

                    //暂停上传
                    case "102":
                        a.lbUploadState.Content = "暂停上传";
                        a.lbUploadState.Foreground = CommonEx.Brush<SolidColorBrush>("#999999");
                        a.imgUploadState.Visibility = System.Windows.Visibility.Visible;
                        a.imgUploadState.Width = double.NaN;
                        a.imgUploadState.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../Resource/Images/zanting_icon.png", System.UriKind.Relative));
                        break;
                    //正在等待...
                    case "103":                      
                        a.lbUploadStateClick.Tag = a;
                        a.lbUploadState.Content = "正在等待...";
                        a.lbUploadState.Foreground = CommonEx.Brush<SolidColorBrush>("#999999");
                        a.imgUploadState.Visibility = System.Windows.Visibility.Visible;
                        a.imgUploadState.Width = double.NaN;
                        a.imgUploadState.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../Resource/Images/dengdai_icon.png", System.UriKind.Relative));
                        break;

                    case "000":
                        a.lbUploadState.Content = item.analysisStr;
                        a.lbUploadState.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                        break;

                    case "1000":
                        a.lbUploadState.Content = "上传失败";
                        a.lbUploadState.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                        // Status 1000 is set by ResumeFile2 on a failed chunk or an exception.
                        // Restar on the label lets the user retry.
                        a.lbUploadState.MouseLeftButtonDown += Restar;
                        break;
                    // Any other code, null included, shows the generic exception text in red.
                    default:
                        a.lbUploadState.Content = "上传异常";
                        a.lbUploadState.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                        break;
                }
            }
            // Stops the timer held in the field. After showst's timer ticks once and calls this
            // method, it won't tick again until times runs anew.
            timer.Stop();
            //去除相同项
            for (int j = 0; j < CompleteOrFail.Count; j++)
            {
                for (int k = CompleteOrFail.Count - 1; k > j; k--)
                {
                    if (CompleteOrFail[j].filename == CompleteOrFail[k].filename)
                    {
                        CompleteOrFail.Remove(CompleteOrFail[j]);
                    }
                }
            }
            // Setting null first makes the control drop the old rows before it binds the new list.
            listUploadList.ItemsSource = null;
            listUploadList.ItemsSource = CompleteOrFail;

        }

        /// <summary>
        /// Removes the row from the selection list its Id selects. The delete button is disabled
        /// only once both lists are empty.
        /// </summary>
        private void Uncheck(object sender, RoutedEventArgs e)
        {
            var model = (sender as CheckBox).Tag as UploadItem;
            if (model.Id == 0)
            {
                if (shanchu.Contains(model))
                {
                    shanchu.Remove(model);
                }
            }
            else
            {
                if (shanchu1.Contains(model))
                {
                    shanchu1.Remove(model);
                }
            }
            if (shanchu.Count <= 0 && shanchu1.Count <= 0)
            {
                quxiao.IsEnabled = false;
            }
        }
        /// <summary>
        /// The Contains guard keeps one entry per row even when check runs several times for one
        /// click, which happens after GetRecord has attached it repeatedly.
        /// </summary>
        private void check(object sender, RoutedEventArgs e)
        {
            var model = (sender as CheckBox).Tag as UploadItem;
            if (model.Id == 0)
            {
                if (!shanchu.Contains(model))
                {
                    shanchu.Add(model);
                }
                if (shanchu.Count > 0)
                {
                    quxiao.IsEnabled = true;
                }
            }
            else
            {
                if (!shanchu1.Contains(model))
                {
                    shanchu1.Add(model);
                }
                if (shanchu1.Count > 0)
                {
                    quxiao.IsEnabled = true;
                }


            }
        }

      

        private void changeOne(object sender, PropertyChangedEventArgs e)
        {
        }

        //operate btn click
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Also called with null arguments as a general refresh after queue changes. It sets
            // the window to 520 by 420, switches to the record view and reloads with flag 0.
            this.Width = 520;
            this.Height = 420;
            TitleStr.Content = "上传记录";
            spRecordList.Visibility = Visibility.Visible;
            canvLoad.Visibility = Visibility.Hidden;
            GetRecord(0);
        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            // Up is checked across every disk here, so a running upload on any disk blocks new
            // picks. Paused items (flag 1) don't block.
            if (Up.Count(s => s.flag == 0) > 0)
            {
                VDialogBox.Show(this, "上传列表有文件正在上传，暂不能上传其他文件", "", MessageBoxButton.OK, "好的");
                return;
            }


            // A null result ends the handler with nothing queued.
            var FileStr = DataExtend.OpenFileDialogByPostfixMulT("*", false);
            if(FileStr == null)
            {
                return;
            }


            // More than 20 selected paths are rejected as a whole, before anything is queued.
            if (FileStr.Length > 20)
            {
                VToastBox.Show(this, "只支持同时上传20个文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            // Index 0 gives NewMethod a 4194304000-byte single-file limit. btnUpFile_Click passes
            // 1, which applies a 1,073,741,824-byte limit instead.
            NewMethod(sender, FileStr, 0);
        }

        private void btnUpFile_Click(object sender, RoutedEventArgs e)
        {
            if (Up.Count(s => s.flag == 0) > 0)
            {
                VDialogBox.Show(this, "上传列表有文件正在上传，暂不能上传其他文件", "", MessageBoxButton.OK, "好的");
                return;
            }
            // Same flow as Button_Click1, but the dialog's second argument is true and NewMethod
            // gets index 1.
            var FileStr = DataExtend.OpenFileDialogByPostfixMulT("*", true);
            if (FileStr == null)
            {
                return;
            }
            if (FileStr.Length > 20)
            {
                VToastBox.Show(this, "只支持同时上传20个文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            NewMethod(sender, FileStr,1);
        }

        private async void NewMethod(object sender, string[] FileStr,int index)
        {
            // Yields once, so the click handler returns before the files are read. The rest still
            // runs on the UI thread.
            await Task.Delay(1);
            // Sum of all picked file lengths, compared against the free space and the size limits
            // after the loop.
            long alreadySpace = 0;
            List<UploadItem> added = new List<UploadItem>();
            // The clicked element is disabled for the whole call and re-enabled in finally. Restar
            // passes its Label, so that label is the one disabled.
            FrameworkElement targetElement = sender as FrameworkElement;
            try
            {
                targetElement.IsEnabled = false;
                for (int i = 0; i < FileStr.Length; i++)
                {
                    // An empty path ends the whole call, skipping the checks and the start loop
                    // below.
                    if (DataExtend.IsEmpty(FileStr[i]))
                    {
                        return;
                    }

                    if (System.IO.File.Exists(FileStr[i]))
                    {
                        FileInfo fileInfo = new FileInfo(FileStr[i]);

                        alreadySpace += fileInfo.Length;

                        if (fileInfo.Length <= 0)
                        {
                            return;
                        }

                        string fileName = System.IO.Path.GetFileName(FileStr[i]);
                        // A new item starts waiting (103) at chunk 1, with flag 0 and progress
                        // "0". fileSize is the length in MB to three places, so 5,000,000 bytes
                        // gives "4.768MB".
                        UploadItem item = new UploadItem
                        { 
                            DiskName = DiskName,
                            CardSN = SN,
                            filename = fileName,
                            fileSize = (fileInfo.Length / 1024.0 / 1024.0).ToString("0.000") + "MB",
                            analysisStatus = "103",
                            uploadProgress = "0",
                            id = ID,
                            schunk = 1,
                            totalSize = fileInfo.Length,                                                   
                            flag =  0,
                            filePath = FileStr[i],

                        };
                        // schunks is the chunk count rounded up. 5,000,000 bytes is two full
                        // 2,097,152-byte chunks plus 805,696 bytes, so it is 3.
                        item.schunks = fileInfo.Length % _2m == 0 ? (int)(fileInfo.Length / _2m) : (int)(fileInfo.Length / _2m) + 1;
                        var name = fileName;
                        // The label keeps 10 characters plus two dots plus the extension, shorter
                        // than GetRecord's 16.
                        if (name != null && name.Length > 10)
                        {
                            name = name.Substring(0, 10) + ".." + System.IO.Path.GetExtension(name);
                        }
                        item.lbFileName.Content = name;

                        item.imgFilePic.Source = GetImageSource(System.IO.Path.GetExtension(fileName));
                        item.lbUploadState.Content = "上传中";
                        // StaOrEnd on the status area lets the user pause or resume this item. It
                        // reads the item from Tag, which Star sets.
                        item.lbUploadStateClick.MouseLeftButtonDown += StaOrEnd;
                        // The item goes into both Uploa and WaitUploadList. added remembers it so
                        // that a failed check below takes back only this batch.
                        Uploa.Add(item);
                        WaitUploadList.Add(item);
                        added.Add(item);
                    }
                    else
                    {
                        VToastBox.Show(this, "文件不存在", 60, 170, 2000, VToastState.Warning);
                        return;
                    }
                }

                //判断空间空间是否满足
                if (space != null && alreadySpace > space.residueSpace)
                {
                    // The batch needs more than the free space, so every item added by this call
                    // is removed from both lists before anything starts.
                    Uploa.RemoveAll(added.Contains);
                    WaitUploadList.RemoveAll(added.Contains);
                    VToastBox.Show(this, "上传空间空间不足", 60, 170, 2000, VToastState.Warning);
                    return;
                }

                //判断文件是否满足
                if (index == 0)
                {
                    // Several files together may not exceed totalSize (6291456000 bytes). A single
                    // file in this branch is held to 4194304000 bytes.
                    if (FileStr.Length > 1)
                    {
                        if (alreadySpace > totalSize)
                        {
                            Uploa.RemoveAll(added.Contains);
                            WaitUploadList.RemoveAll(added.Contains);
                            VToastBox.Show(this, "上传文件总大小不能超过6G", 60, 170, 2000, VToastState.Warning);
                            return;
                        }
                    }
                    else
                    {
                        if (alreadySpace > 4194304000)
                        {
                            Uploa.RemoveAll(added.Contains);
                            WaitUploadList.RemoveAll(added.Contains);
                            VToastBox.Show(this, "上传应用文件大小不能超过4G", 60, 170, 2000, VToastState.Warning);
                            return;
                        }
                    }
                }
                if (index == 1)
                {
                    // The same total limit applies to several files. A single file from
                    // btnUpFile_Click or Restar may not exceed 1024*1024*1024 = 1,073,741,824
                    // bytes.
                    if (FileStr.Length > 1)
                    {
                        if (alreadySpace > totalSize)
                        {
                            Uploa.RemoveAll(added.Contains);
                            WaitUploadList.RemoveAll(added.Contains);
                            VToastBox.Show(this, "上传文件总大小不能超过6G", 60, 170, 2000, VToastState.Warning);
                            return;
                        }
                    }
                    else
                    {
                        if (alreadySpace > 1024*1024*1024)
                        {
                            Uploa.RemoveAll(added.Contains);
                            WaitUploadList.RemoveAll(added.Contains);
                            VToastBox.Show(this, "上传文件大小不能超过1G", 60, 170, 2000, VToastState.Warning);
                            return;
                        }
                    }
                }

                // Shows the record view so the queued rows appear before their uploads start.
                TextBlock_MouseLeftButtonUp(null, null);

                // Starts queued items of this disk until three of its items are in Up, paused ones
                // counted. Each remaining item starts later, when ResumeFile2 finishes, fails or
                // drops an item and calls Star.
                while (Uploa.Count(s => s.DiskName == DiskName) > 0 && Up.Count(s => s.DiskName == DiskName) < 3)
                {
                    Star();
                }
            }
            catch (Exception)
            {
                // Any exception ends the call without a message, and finally still re-enables the
                // element.
                return;
            }
            finally
            {
                targetElement.IsEnabled = true;
            }
        }
        /// <summary>
        /// 开始上传
        /// </summary>
        public void Star()
        {
            // Takes the first queued item of this DiskName. Every caller checks first that one
            // exists, because a null item would throw on the lines below.
            var up = Uploa.Where(s => s.DiskName == DiskName).FirstOrDefault();
            Uploa.Remove(up);
            Up.Add(up);
            up.lbUploadState.Tag = up;
            up.lbUploadStateClick.Tag = up;
            // Status 101 makes GetRecord show the row as uploading, with the progress ring.
            up.analysisStatus = "101";
            up.imgUploadState.Visibility = System.Windows.Visibility.Visible;
            // Runs when upRinfo reports a change, which ResumeFile2 triggers by assigning
            // uploadProgress as "chunk_speed". Dispatcher.Invoke moves the work onto the item's UI
            // thread, whichever thread raised the event.
            up.upRinfo.PropertyChanged += ((x, s) =>
            {
                up.Dispatcher.Invoke(() =>
                {
                    string[] upload_progress = up.upRinfo.uploadProgress.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    if (up.flag == 0)
                    {
                        if (upload_progress.Length == 2)
                        {
                            up.lbUploadState.Content = upload_progress[1];
                        }
                        // jindu is the percent done: the full chunks before schunk, plus a
                        // fraction of one chunk's share taken from the first part of the value.
                        // With schunks 4, schunk 2 and a value of "2_…", it is 1*25 + 25*0.02 =
                        // 25.5.
                        double jindu = (up.schunk - 1) * (100.0 / up.schunks) + (100.0 / up.schunks) * (double.Parse(upload_progress[0]) / 100.0);
                        up.uploadProgress = jindu.ToString();
                    }
                    else
                    {
                        // While the item is paused, the handler only restores the paused text and
                        // skips the progress update.
                        up.lbUploadState.Content = "暂停上传";
                        up.lbUploadState.Foreground = CommonEx.Brush("#999999");
                    }
                });
            });
            // The hash and upload go on without blocking this method, and the refresh below shows
            // the row at once.
            ShuangChuanAsync(up);

            TextBlock_MouseLeftButtonUp(null, null);
        }


        /// <summary>
        /// 断点续传
        /// </summary>
        private async void ShuangChuanAsync(UploadItem ss, bool fi = false)
        {
            // A true fi skips the server lookup, and every call here leaves it false. A paused
            // item (flag 1) asks GetsizeAsync which chunk to continue from. That lookup uses the
            // md5 stored by the previous run, because the new hash is computed only afterwards.
            if (!fi)
            {
                if (ss.flag == 1)
                {
                    var shod = await CloudPhoneBLL.GetsizeAsync(ss.filename, ss.md5, ss.id);
                    if (shod != null)
                    {
                        // A null reply keeps the local schunk.
                        ss.schunk = shod.schunk;
                    }
                }
            }

            // Hashing the whole file runs on a background thread. ResumeFile2 then goes back to
            // the UI thread through Dispatcher.Invoke, because it updates the item's controls.
            Thread T = new Thread(new ThreadStart(() => {
                // A missing file stops here with no status change, and the item keeps its place in
                // Up.
                if (!System.IO.File.Exists(ss.filePath))
                {
                    return;
                }
                ss.md5 = CommonEx.MD5Checker.getMD5ByHashAlgorithm(ss.filePath);
                Dispatcher.Invoke(new Action(() => 
                {
                    ResumeFile2(ss);
                }));               
            }));
            // A background thread does not keep the process running when the application exits.
            T.IsBackground = true;
            T.Start();
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="ss"></param>
        public async void ResumeFile2(UploadItem ss)
        {
            // Sends the file from chunk schunk to the end, awaiting UploadFileDuandianAsync once
            // per 2 MB chunk. The loop ends on completion, failure, deletion or pause. Because it
            // runs on the UI thread, flag and shanchu changes made by click handlers are seen
            // between chunks.
            long byteCount = _2m;

            string path = ss.filePath;

            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);

            try
            {
                long size = fs.Length;

                // count is the chunk total rounded up, the same formula as schunks, so 5,000,000
                // bytes gives 3.
                long count = size / byteCount;

                if (size % byteCount > 0)
                {
                    count++;
                }

                // start is the zero-based chunk index, so schunk 1 begins at j = 0.
                long start = ss.schunk - 1;

                int readCount = (int)byteCount;

                // The stream was just opened at position 0, so seeking from Current lands on
                // (schunk - 1) * 2,097,152. For example, schunk 3 starts at 4,194,304.
                fs.Seek(ss.schunk == 1 ? 0 : (ss.schunk - 1) * byteCount, SeekOrigin.Current);

                for (long j = start; j <= count; j++)
                {
                    // Only the last chunk shrinks to the remainder. For 5,000,000 bytes, j = 2
                    // reads 805,696 bytes and the other chunks read 2,097,152.
                    if (j == count - 1 && fs.Length % byteCount != 0)
                    {
                        readCount = (int)(fs.Length % byteCount);
                    }

                    // A fresh array for each chunk is stored on the item, which is the object
                    // UploadFileDuandianAsync receives.
                    ss.bytes = new byte[readCount];

                    fs.Read(ss.bytes, 0, readCount);

                    //当前时间
                    DateTime dt = DateTime.Now;
                    (bool isSuccess, string message, int schunk) = await CloudPhoneBLL.UploadFileDuandianAsync(ss, ID);

                    // Speed is measured only while running: whole kilobytes divided by this
                    // chunk's seconds. 2,097,152 bytes in 0.5 s is 2048 / 0.5 = 4096 KB/s, which
                    // is above 1024 and so shown as "4.00M/s".
                    if (ss.flag == 0)
                    {
                        TimeSpan ts = DateTime.Now - dt;
                        var speed = ss.bytes.Length / 1024 / ts.TotalSeconds;
                        string speedStr = speed.ToString("0.00") + "KB/s";
                        if (speed > 1024)
                        {

                            speed = speed / 1024;
                            speedStr = speed.ToString("0.00") + "M/s";
                        }
                        if (speed > 1024)
                        {
                            speed = speed / 1024;
                            speedStr = speed.ToString("0.00") + "G/s";
                        }

                        // This "chunk_speed" string is what Star's PropertyChanged handler splits.
                        // The chunk number is the one just sent, because schunk is raised only
                        // further down.
                        ss.upRinfo.uploadProgress = ss.schunk + "_" + speedStr;
                    }

                    // shanchu is set by Button_Click1Async. After the chunk in flight, the item
                    // leaves Up and the next queued item starts, with no further server call for
                    // this file.
                    if (ss.shanchu)
                    {
                        Up.Remove(ss);
                        if (Uploa.Count(d => d.DiskName == DiskName) > 0)
                        {
                            Star();
                        }

                        break;
                    }
                    if (isSuccess)
                    {
                        // upload_status "0" marks that at least one chunk went through. StaOrEnd
                        // and the pause-all branch act only on such items.
                        ss.upload_status = "0";
                        // A returned schunk of 5 ends the upload early. The value becomes
                        // analysisStatus, which GetRecord shows through its "5" case, and the
                        // closing call passes 0 instead of the returned value.
                        if (schunk == 5)
                        {
                            Up.Remove(ss);
                            WaitUploadList.Remove(ss);

                            ss.analysisStatus = schunk.ToString();

                            await CloudPhoneBLL.UploadFileDuandianAsync(message, ID, 0, ss.filePath);

                            TextBlock_MouseLeftButtonUp(null, null);

                            if (Uploa.Count(k => k.DiskName == DiskName) > 0)
                            {
                                Star();
                            }
                            break;
                        }
                        // While chunks remain, the next iteration sends schunk + 1. After the last
                        // chunk, the else branch makes the closing call with the message and the
                        // returned value, refreshes the list and starts the next queued item.
                        if (ss.schunk < ss.schunks)
                        {
                            ss.schunk++;
                        }
                        else
                        {
                            //更新数据库
                            WaitUploadList.Remove(ss);
                            Up.Remove(ss);

                            await CloudPhoneBLL.UploadFileDuandianAsync(message, ID, schunk, ss.filePath);

                            TextBlock_MouseLeftButtonUp(null, null);

                            if (Uploa.Count(m => m.DiskName == DiskName) > 0)
                            {
                                Star();
                            }
                            break;
                        }
                    }
                    else
                    {
                        // On failure, a record with uploadStatus 1 is stored through
                        // UploadFileDuandianFail. The item leaves WaitUploadList and Up with flag
                        // 2 and status 1000, and the next queued item starts.
                        WaitUploadList.Remove(ss);
                        ss.upload_status = "1";
                        var model = new CloudPhoneUploadFile
                        {                            
                            userCardId = ID,                           
                            fileName = ss.filename,
                            fileSpace = ss.totalSize,
                            md5 = ss.md5,
                            suffix = System.IO.Path.GetExtension(ss.filename),
                            localPath = ss.filePath,
                            uploadStatus = 1
                        };
                        await CloudPhoneBLL.UploadFileDuandianFail(model);


                        Up.Remove(ss);
                        ss.analysisStatus = "1000";
                        ss.lbUploadState.Content = "上传失败";
                        ss.flag = 2;

                        TextBlock_MouseLeftButtonUp(null, null);

                        if (Uploa.Count(p => p.DiskName == DiskName) > 0)
                        {
                            Star();
                        }
                        break;
                    }
                    // Pause is checked only after the chunk has been sent and schunk advanced. The
                    // item stays in Up holding the next chunk to send, which Button_Click and
                    // StaOrEnd resume from.
                    if (ss.flag == 1)
                    {
                        ss.lbUploadState.Content = "暂停上传";
                        ss.lbUploadState.Foreground = CommonEx.Brush("#999999");
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // 读文件或上传出错：与上传失败时一样移出上传中并标为失败，让等待的文件接着上传
                WaitUploadList.Remove(ss);
                Up.Remove(ss);
                ss.upload_status = "1";
                ss.analysisStatus = "1000";
                ss.lbUploadState.Content = "上传失败";
                ss.flag = 2;
                TextBlock_MouseLeftButtonUp(null, null);
                if (Uploa.Count(p => p.DiskName == DiskName) > 0)
                {
                    Star();
                }
            }
            finally
            {
                // Disposes the stream on every exit, including each break.
                fs?.Dispose();
            }
         }

        /// <summary>
        /// 点击暂停续传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StaOrEnd(object sender, MouseButtonEventArgs e)
        {
            // Blocks the UI thread for 500 ms before acting, which also holds up any chunk loop
            // continuing on that thread.
            Thread.Sleep(500);
            // The item comes from the Canvas Tag that Star sets, and NewMethod attaches this
            // handler.
            var element = ((sender as Canvas).Tag as UploadItem);
            // A running item (flag 0) is paused, and ResumeFile2 sees flag 1 after its current
            // chunk.
            if (element.flag == 0)
            {
                element.flag = 1;
                element.lbUploadState.Content = "暂停上传";
                element.lbUploadState.Foreground = CommonEx.Brush("#999999");
                element.imgUploadState.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../Resource/Images/zanting_icon.png", System.UriKind.Relative));
                element.circleProgressBar.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // Only items with at least one sent chunk resume. A paused item whose
                // upload_status is anything else, failed items included, is left alone.
                if (element.upload_status == "0")
                {
                    element.flag = 0;
                    // Resuming any single item resets the zt button to its pause-all text.
                    zt.Content = "全部暂停";
                    element.lbUploadState.Content = "上传中";
                    element.lbUploadState.Foreground = CommonEx.Brush("#3666F2");
                    element.imgUploadState.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../Resource/Images/zaishangchuan_icon.png", System.UriKind.Relative));
                    element.circleProgressBar.Visibility = Visibility.Visible;
                    Thread.Sleep(250);
                    // After a further 250 ms, a flag found back at 1 cancels the resume and resets
                    // flag to 0, and no upload starts.
                    if (element.flag == 1)
                    {
                        element.flag = 0;
                        return;
                    }
                    // flag is 0 now, so ShuangChuanAsync skips the server lookup and continues
                    // from the item's own schunk.
                    ShuangChuanAsync(element);
                }                   
            }
        }

        /// <summary>
        /// 重新上传  上传失败时点击重试按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Restar(object sender, MouseButtonEventArgs e)
        {
            // The row is read from the label's DataContext, not from its Tag.
            var model = ((sender as Label).DataContext as UploadItem);
            // md5 becomes the Base64 of the UTF-8 filename, cut to 32 characters; "a.txt" gives
            // "YS50eHQ=", which is kept whole. ShuangChuanAsync replaces it with the file hash
            // before uploading, so this value only reaches GetsizeAsync when flag is 1.
            model.md5 = Convert.ToBase64String(Encoding.UTF8.GetBytes(model.filename)).Length > 32 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(model.filename)).Substring(0, 32) : Convert.ToBase64String(Encoding.UTF8.GetBytes(model.filename));
            // A row whose fileStatus is the failure text is queued again as a new item through
            // NewMethod with index 1, so the 1,073,741,824-byte single-file limit applies. Any
            // other row is continued in place.
            if (model.fileStatus == "上传失败")
            {

                string[] FileStr = { model.filePath };
                NewMethod(sender, FileStr, 1);

            }
            else
            {
                ShuangChuanAsync(model);
            }
        }

        /// <summary>
        /// 获取md5
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(FileStream fileName)
        {
            // Hashes from the stream's current position to its end and returns 32 uppercase hex
            // digits. Any error comes back as a plain Exception that carries only the original
            // message.
            try
            {
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(fileName);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("X2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileMode.Open without a FileAccess argument requests read and write access, so
                // the file has to be writable.
                FileStream file = new FileStream(fileName, FileMode.Open);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("X2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }

        private void Rectangle_PreviewDrop(object sender, DragEventArgs e)
        {

        }
        private void Rectangle_PreviewDragOver(object sender, DragEventArgs e)
        {

        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the user move the window by this element, and it must run while the
            // left mouse button is down.
            this.DragMove();
        }
        private void Rectangle_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, and only the first dropped path is used.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            string fileList = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();

            // This limit counts the disk's local items not marked 1000, and more than 20 blocks
            // the drop.
            if (WaitUploadList.Count(s=>s.DiskName == DiskName && s.analysisStatus!="1000") > 20)
            {
                VToastBox.Show(this, "只支持同时上传20个文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            // The stream is opened only to read the length, and finally disposes it on every path.
            var fileStream = new FileStream(fileList, FileMode.Open, FileAccess.Read);
            try
            {
                // 4194304000 bytes is the largest single file a drop accepts, and there is no
                // free-space or total check here.
                if (fileStream.Length > 4194304000)
                {
                    fileStream.Close();
                    VToastBox.Show(this, "上传文件大小不能超过4G", 60, 170, 2000, VToastState.Warning);
                    return;
                }
                string FileName = System.IO.Path.GetFileName(fileList);

                var uploadState = new UploadState();

                UploadItem item = new UploadItem
                {
                    DiskName = DiskName,
                    CardSN = SN,
                    filename = FileName,
                    fileSize = (fileStream.Length / 1024.0 / 1024.0).ToString("0.000") + "MB",
                    analysisStatus = "103",
                    uploadProgress = "0",
                    id = ID,
                    schunk = 1,
                    totalSize = fileStream.Length,
                    flag = 0,
                    filePath = fileList,
                };
                // Same rounded-up chunk count as in NewMethod.
                item.schunks = fileStream.Length % _2m == 0 ? (int)(fileStream.Length / _2m) : (int)(fileStream.Length / _2m) + 1;
                var name = FileName;
                // Unlike NewMethod, a long name becomes 10 characters plus three dots, with no
                // extension.
                if (name != null && name.Length > 10)
                {
                    name = name.Substring(0, 10) + "...";
                }
                item.lbFileName.Content = name;
                item.imgFilePic.Source = GetImageSource(System.IO.Path.GetExtension(FileName));
                    // Base64 of the full filename. ShuangChuanAsync replaces it with the file hash
                    // before the chunks are sent.
                    item.md5 = Convert.ToBase64String(Encoding.UTF8.GetBytes(FileName));
                Uploa.Add(item);
                WaitUploadList.Add(item);

                // Same start loop as NewMethod, allowing at most three items of this disk in Up.
                while (Uploa.Count(s => s.DiskName == DiskName) > 0 && Up.Count(s => s.DiskName == DiskName) < 3)
                {
                    Star();
                }                
                TextBlock_MouseLeftButtonUp(null, null);
            }
            finally
            {
                fileStream?.Dispose();
            }

        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private async void Button_Click1Async(object sender, RoutedEventArgs e)
        {
            if (VDialogBox.Show(this, "确定删除所选上传记录？","", MessageBoxButton.OKCancel,"确定"))
            {
                // The timer stops during the deletion, and GetRecord(0) at the end reloads the
                // list.
                timer.Stop();
                foreach (UploadItem item in shanchu)
                {
                    // Local items are not deleted on the server. shanchu makes ResumeFile2 drop
                    // the item after its current chunk.
                    item.shanchu = true;
                    WaitUploadList.Remove(item);
                }
                // Server rows are deleted by Id in one request. A DeleteRecords body with uId and
                // the id list is sent as JSON with the authorization header, and the reply is not
                // checked.
                List<int> ids = new List<int>();
                for (int i = 0; i < shanchu1.Count; i++)
                {
                    ids.Add(shanchu1[i].Id);
                }
                if (ids.Count > 0)
                {
                    DeleteRecords model = new DeleteRecords();
                    model.uId = ID.ToString();
                    model.ids = ids;
                    var a = await Http.DeleteAsync(ApiUri.delJlu, model.ToJson(), "application/json", VContext.AuthorizationHeader);
                    ids.Clear();

                }
                        GetRecord(0);
            }
        }


        private ImageSource GetImageSource(string index)
        {
            // Maps a file extension, with its leading dot, to an icon. The match is
            // case-sensitive, so ".PNG" or a null extension gets the default icon. All icons use
            // relative URIs, and ".exe" points to a different folder from the others.
            ImageSource ImageSource;
            switch (index)
            {
                case ".png": // 图片
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".jpg":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".jpeg":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".gif":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".ico":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".bmp":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".tif":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".svg":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/tupian_icon.png", UriKind.Relative));
                    break;
                case ".mp3": // 音乐
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".wma":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".midi":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".cda":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".wav":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".ra":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".ogg":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".ape":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".flac":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".aac":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yinyue_icon.png", UriKind.Relative));
                    break;
                case ".mp4": // 视频
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".avi":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".rm":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".rmvb":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".flv":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".mpg":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".mov":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".mkv":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".wmv":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/shipin_icon.png", UriKind.Relative));
                    break;
                case ".apk": //云软件
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/app_icon.png", UriKind.Relative));
                    break;
                case ".exe": //云软件
                ImageSource = new BitmapImage(new Uri("../../Images/CloudDisk/传输列表/yingyong_icon.png", UriKind.Relative));
                    break;
                case ".txt"://文本
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/txt_icon.png", UriKind.Relative));
                    break;
                case ".doc"://文档
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/word_icon.png", UriKind.Relative));
                    break;
                case ".docx":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/word_icon.png", UriKind.Relative));
                    break;
                case ".xls"://表格
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/xlsx_icon.png", UriKind.Relative));
                    break;
                case ".xlsx":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/xlsx_icon.png", UriKind.Relative));
                    break;
                case ".ppt"://PPt文档
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/PPT_da_icon.png", UriKind.Relative));
                    break;
                case ".pps":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/PPT_da_icon.png", UriKind.Relative));
                    break;
                case ".pot":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/PPT_da_icon.png", UriKind.Relative));
                    break;
                case ".ppa":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/PPT_da_icon.png", UriKind.Relative));
                    break;
                case ".pptx":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/PPT_da_icon.png", UriKind.Relative));
                    break;
                case ".ppsx":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/PPT_da_icon.png", UriKind.Relative));
                    break;
                case ".pdf":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/pdf_icon.png", UriKind.Relative));
                    break;
                case ".rar"://压缩文件
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yasuo_icon.png", UriKind.Relative));
                    break;
                case ".zip":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yasuo_icon.png", UriKind.Relative));
                    break;
                case ".7z":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yasuo_icon.png", UriKind.Relative));
                    break;
                case ".tar":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yasuo_icon.png", UriKind.Relative));
                    break;
                case ".uue":
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/yasuo_icon.png", UriKind.Relative));
                    break;
                default:
                ImageSource = new BitmapImage(new Uri("../../Resource/Images/qita_icon.png", UriKind.Relative));
                    break;
            }
            return ImageSource;
        }
             

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Confirming sends the main window to its phone-list menu with this DiskName.
            if (VDialogBox.Show(this, "上传文件空间不足可以通过续费云手机，会获得更大的上传文件空间哦。",
                "", MessageBoxButton.OKCancel, "去扩容"))
            {
                VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.xPhoneList, 1, DiskName);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The cleared lists are static, so this empties the queues of every disk, not only
            // this window's DiskName. A ResumeFile2 loop that is already running keeps its own
            // item reference.
            timer.Stop();
            Up.Clear();
            UploadList.Clear();
            WaitUploadList.Clear();
            Uploa.Clear();                
        }
    }
}
