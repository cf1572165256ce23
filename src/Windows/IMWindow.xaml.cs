/*
 * Code-behind for the messaging window. On load it builds the four page instances, downloads the
 * avatar, selects the records menu and asks for the pending friend-request count to show a badge.
 * The left menu borders share hover and click handlers: each Tag holds two image names separated
 * by '|', the UI.SetIs flag marks the clicked border, and xCurrentBorder remembers the last one so
 * that picking another resets it. Clicks navigate the xFriendList frame, and the header supports
 * dragging, minimize, close and clearing the search box. On unload, the static MainWindow.iMWindow
 * reference used by the badge code and the loading overlay is cleared.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using pelriLin.Pages.IM;
using System.Windows;
using vClientManage.Common;
using System.Threading.Tasks;
using System.IO;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using pelriLin.tools;

namespace pelriLin.Windows
{
    /// <summary>
    /// IMWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IMWindow : Window
    {
        WindowSource WindowEx;
        public IMWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 解决窗口最大化时覆盖任务栏的问题
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // OnSourceInitialized runs once the window's native handle has been created, which is
            // after the constructor, so the helper is built here.
            WindowEx = new WindowSource(this);
        }

        #region 头像
        private async Task LoadTouX()
        {
            await SetTouxiang(VContext.User.username2);
        }
        private async Task SetTouxiang(string phone)
        {
            try
            {
                // The phone value is appended to the query as given; any download or decoding
                // failure is swallowed below, which leaves imgTouX without an image.
                var stream = await Http.DownloadStream(ApiUri.UserHeadImg + "?phone=" + phone);
                imgTouX.Source = CommonEx.Jpeg(stream);
            }
            catch { }
        }

        #endregion
        #region 设置选中菜单
        public void SelectedMenu(Border border) //设置选中的四个菜单中的哪一个
        {
            // Runs the click handler first so the flag is set and any previously chosen border is
            // reset; the enter handler then shows the hover image, which stays because MouseLeave
            // only restores the normal image while the flag is unset. Null event args are fine
            // because neither handler reads them.
            Border_MouseLeftButtonDown(border, null);
            Border_MouseEnter(border, null);
        }

        #endregion
        #region 窗口加载 设置界面
        private async void IMWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The pages must exist before SelectedMenu below, because the click handler navigates
            // to these cached instances; reusing them keeps each page's state across menu
            // switches.
            iMNewFriendApply = new pelriLin.Pages.IM.IMNewFriendNotify();
            iMRecord = new pelriLin.Pages.IM.IMRecord();
            iMFriendListPage = new pelriLin.Pages.IM.IMFriendList();
            addFriend = new pelriLin.Pages.IM.AddFriend();
            await LoadTouX();

            //初始化界面
            VWindow.GetIM<IMWindow>().SelectedMenu(VWindow.GetIM<IMWindow>().imRecord);

            //查询新朋友数和消息总数
            findMsgCountAndNewFriendCount result = await CloudPhoneBLL.FindMsgCountAndNewFriendCount();
            // A null result or a nonzero status leaves the badge Hidden, as set in XAML; for
            // example, applyCount 3 makes the badge visible and shows 3.
            if (result != null && result.status == 0)
            {
                if (result.applyCount > 0)
                { 
                    // Goes through the static MainWindow.iMWindow rather than this, so it depends
                    // on that field already pointing at this window.
                    MainWindow.iMWindow.gNewFriendApply.Visibility = Visibility.Visible;
                    MainWindow.iMWindow.lbNewFriendApplyNum.Content = result.applyCount;
                }

            }



        }
        #endregion

        #region 保存图片
        private void objImage_DownloadCompleted(Object sender, EventArgs e)
        {

            try
            {
                //保存路径是当前目录下的profile目录
                string istrFilePath = "profile";
                // Directory.GetCurrentDirectory is the process working directory, which can differ
                // from the executable's folder, so for example a working directory C:\app gives
                // C:\app\profile\.
                string defPath = string.Format("{0}\\{1}\\", Directory.GetCurrentDirectory(), istrFilePath);
                if (!Directory.Exists(defPath))
                {
                    //如果没这个目录则创建这个目录
                    Directory.CreateDirectory(defPath);
                }
                //获得图片名
                string istrFileName = VContext.User.username2 + ".jpg";
                DirectoryInfo di = new DirectoryInfo(defPath);
                FileInfo[] fileArry = di.GetFiles();
                // With an empty folder, the image is written once. Otherwise it is encoded and
                // written to the same username2.jpg once for every file with a different name, so
                // a folder holding only that jpg is left unchanged.
                if (fileArry.Length > 0)
                {
                    foreach (var item in fileArry)
                    {
                        if (item.Name != istrFileName)
                        {
                            //创建Jpeg编码器
                            JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                            //添加bitmap帧到编码器中
                            jpgEncoder.Frames.Add(BitmapFrame.Create((BitmapSource)sender));
                            //创建文件
                            using (FileStream fs = new FileStream(defPath + istrFileName, FileMode.Create))
                            {
                                jpgEncoder.Save(fs);
                            }
                        }
                    }
                }
                else
                {
                    //创建Jpeg编码器
                    JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                    //添加bitmap帧到编码器中
                    jpgEncoder.Frames.Add(BitmapFrame.Create((BitmapSource)sender));
                    //创建文件
                    using (FileStream fs = new FileStream(defPath + istrFileName, FileMode.Create))
                    {
                        jpgEncoder.Save(fs);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        public void SavePhoto(string istrImagePath)
        {
            //保存图片的实际生效路径
            string istrFilePath = istrImagePath;
            //创建BitmapImage并加载图片
            BitmapImage objImage = new BitmapImage(new Uri(istrFilePath, UriKind.Absolute));


            // The file is written only when this event fires; SavePhoto itself writes nothing.
            objImage.DownloadCompleted += objImage_DownloadCompleted;
        }
        #endregion
        public void OnchatMsgResult(string data)
        {
        }
        public void OnforwardMsgResult(string data)
        {
        }

        private void IMWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the shared reference so that later callers, such as the loading overlay, no
            // longer reach this closed window.
            MainWindow.iMWindow = null;
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            var img = (bd.Child as StackPanel).Children[0] as Image;
            bd.Cursor = Cursors.Hand;
            // Tag holds 'hover|normal' image names under /Images/IM/, and index 0 is used here. A
            // Tag without '|' would make MouseLeave fail on index 1.
            if(bd.Tag != null && !String.IsNullOrWhiteSpace(bd.Tag.ToString())){
                string[] path = bd.Tag.ToString().Split('|');
                img.Source = new BitmapImage(new Uri("/Images/IM/" + path[0], UriKind.Relative));
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            bd.Cursor = Cursors.Arrow;
            // While the flag from UI.SetIs is set, the hover image is kept, so the chosen menu
            // stays highlighted after the pointer leaves.
            if (!UI.GetIs(bd))
            {
                var img = (bd.Child as StackPanel).Children[0] as Image;
                if (bd.Tag != null && !String.IsNullOrWhiteSpace(bd.Tag.ToString()))
                {
                    string[] path = bd.Tag.ToString().Split('|');
                    img.Source = new BitmapImage(new Uri("/Images/IM/" + path[1], UriKind.Relative));
                }
            }
        }

        public Pages.IM.IMRecord iMRecord;
        public Pages.IM.IMFriendList iMFriendListPage;
        public Pages.IM.AddFriend addFriend;
        public Pages.IM.IMNewFriendNotify iMNewFriendApply;
        /// <summary>
        /// The last clicked menu border, used to clear its flag and restore its normal image when
        /// another border is clicked.
        /// </summary>
        Border xCurrentBorder;
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border bd = sender as Border;
                // The flag toggles, so clicking the same border twice turns it off again, while
                // navigation below still happens.
                UI.SetIs(bd, !UI.GetIs(bd));
                if (xCurrentBorder != null && xCurrentBorder != bd)
                {
                    UI.SetIs(xCurrentBorder, false);
                    // Restores the previous border's normal image; this must follow clearing its
                    // flag, because MouseLeave skips borders whose flag is set.
                    Border_MouseLeave(xCurrentBorder, e);
                }
                xCurrentBorder = bd;

                // Plain string comparison with backslash paths, so the URL attached to a border
                // must match exactly; any other form, such as forward slashes, navigates nowhere.
                if (UI.GetUrl(bd).ToString() == "Pages\\IM\\IMRecord.xaml")
                {
                    xFriendList.Navigate(iMRecord);
                }
                else if (UI.GetUrl(bd).ToString() == "Pages\\IM\\IMFriendListPage.xaml")
                {
                    xFriendList.Navigate(iMFriendListPage);
                }
                else if (UI.GetUrl(bd).ToString() == "Pages\\IM\\AddFriend.xaml")
                {
                    xFriendList.Navigate(addFriend);
                }
                else if (UI.GetUrl(bd).ToString() == "Pages\\IM\\IMNewFriendApply.xaml")
                {
                    // Opening the request page hides the badge; the count label keeps its old
                    // value until it is set again.
                    MainWindow.iMWindow.gNewFriendApply.Visibility = Visibility.Hidden;
                    xFriendList.Navigate(iMNewFriendApply);
                }
            }
            catch { }
        }
        private void AddFriendBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border bd = sender as Border;
                UI.SetIs(bd, !UI.GetIs(bd));
                if (xCurrentBorder != null && xCurrentBorder != bd)
                {
                    UI.SetIs(xCurrentBorder, false);
                    Border_MouseLeave(xCurrentBorder, e);
                }
                xCurrentBorder = bd;

                // Unlike the shared handler, this one builds the page from the border's relative
                // URI, so each click loads a new page instead of the addFriend instance created in
                // Loaded.
                xFriendList.Navigate(new Uri(UI.GetUrl(bd), UriKind.Relative));
            }
            catch { }
        }

        private void imgZuixiaohua_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void imgGuanbi_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        private void bdGuanbi_MouseEnter(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            var img = (bd.Child as StackPanel).Children[0] as Image;
            bd.Cursor = Cursors.Hand;
            if (bd.Tag != null && !String.IsNullOrWhiteSpace(bd.Tag.ToString()))
            {
                string[] path = bd.Tag.ToString().Split('|');
                // Same 'hover|normal' Tag convention as the menu borders, but with images from
                // /Images/TopIcon/.
                img.Source = new BitmapImage(new Uri("/Images/TopIcon/" + path[0], UriKind.Relative));
            }
        }

        private void bdGuanbi_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            bd.Cursor = Cursors.Arrow;
            if (!UI.GetIs(bd))
            {
                var img = (bd.Child as StackPanel).Children[0] as Image;
                if (bd.Tag != null && !String.IsNullOrWhiteSpace(bd.Tag.ToString()))
                {
                    string[] path = bd.Tag.ToString().Split('|');
                    img.Source = new BitmapImage(new Uri("/Images/TopIcon/" + path[1], UriKind.Relative));
                }
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose source is the grid itself start a drag, so clicks on the search
            // box, images and buttons keep their own handling.
            if (e.Source == sender)
            {
                this.DragMove();
            }
        }

        private void ClearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtSearchFriend.Clear();
        }
    }
}
