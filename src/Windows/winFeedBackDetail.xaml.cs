/*
 * Shows the message thread of one feedback question and lets the user act on it. When the window
 * loads, it fetches the question's details by numberid and sets the status panels. Each schedule
 * entry becomes a right-aligned user bubble or a left-aligned support bubble, and the bubbles are
 * bound to the list, which is then scrolled to the end. The buttons open the copy or add dialogs,
 * owned by the main window, or send a close request and shut the window if it succeeds.
 * GetPreviewImage is a static helper that caches downloaded images in a per-user folder and reuses
 * a file of the same name before downloading.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using pelriLin.Common;
using System.Threading.Tasks;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// winFeedBackDetail.xaml 的交互逻辑
    /// </summary>
    public partial class winFeedBackDetail : Window
    {
        /// <summary>
        /// Computed once, when the type is first initialized, from the user name current at that
        /// moment. A user must therefore be set before first use, and a later change of user does
        /// not move the folder.
        /// </summary>
        public static readonly string IMAGE_PATH = Path.Combine(VWindow.AppDataDir, "Users/" + VContext.User.username + "/Questionimages");
        /// <summary>
        /// Reassigned for every user entry in the load loop, so after loading it holds only the
        /// last user bubble built.
        /// </summary>
        private Controls.FeedBackUserItem userItem;
        /// <summary>
        /// Like userItem, this holds only the most recently built support bubble.
        /// </summary>
        private Controls.FeedBackKefuItem kefuItem;
        /// <summary>
        /// Backing field for the xScrollViewer property, filled on its first successful lookup.
        /// </summary>
        private ScrollViewer _xScrollViewer;

        public List<QuestionDetail> questions = new List<QuestionDetail>();
        /// <summary>
        /// Filled during loading and assigned as the list's ItemsSource once every entry has been
        /// added.
        /// </summary>
        public ObservableCollection<FrameworkElement> QuestionMsgList = new ObservableCollection<FrameworkElement>();

        public winFeedBackDetail()
        {
            InitializeComponent();
        }

        public string title
        {
            get;set;
        }
        /// <summary>
        /// Question id appended to the Details and CloseQu URIs and passed on to both child
        /// dialogs; it and title must be set before the window loads.
        /// </summary>
        public string numberid { get; set; }
        /// <summary>
        /// 获取预览图
        /// </summary>
        public async static ValueTask<ImageSource> GetPreviewImage(string uri, string name, Action IsDownloadAction, int imgType)
        {
            try
            {
                // A blank uri returns null before the folder is touched.
                if (string.IsNullOrWhiteSpace(uri)) return null;
                // Removes every question mark from the uri, so "a/b.png?x=1" becomes "a/b.pngx=1"
                // before the download.
                uri = uri.Replace("?", "");
                var imgpath = IMAGE_PATH + "/" + name;
                var filesNames = Path.GetExtension(name);
                if (!Directory.Exists(IMAGE_PATH))
                {
                    Directory.CreateDirectory(IMAGE_PATH);
                }
                DirectoryInfo TheFolder = new DirectoryInfo(IMAGE_PATH);
                // Lists only files with the same extension as name, for example "*.jpg" for
                // "a.jpg"; the loop below then needs an exact name match to reuse the cached file.
                FileInfo[] files = TheFolder.GetFiles("*" + filesNames);

                foreach (FileInfo file in files)
                {
                    // A null name is compared as the empty string.
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return CommonEx.Image(imgpath);
                    }
                }

                // Reached only when no cached file matched, so each name is downloaded at most
                // once while its file stays in the folder.
                using (var ms = await Http.DownloadStream(uri, null, VContext.AuthorizationHeader))
                {
                    // A null or empty download returns null without creating a file.
                    if (ms == null || ms.Length <= 0) return null;
                    // FileMode.Create overwrites any existing file at the same path.
                    using (var stream = new FileStream(imgpath, FileMode.Create))
                    {
                        (ms as MemoryStream).WriteTo(stream);
                        return CommonEx.Image(imgpath);
                    }

                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and falls through to return null, so callers get the
                // same null for a failure as for a blank uri.
                VLoggin.Log(ex);
            }
            return null;
        }

        [Obsolete]
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lbTitle.Content = title;
            // Sends a GET to Details/numberid with the question authorization header and
            // deserializes the reply into the details result.
            var result1 = JsonExtends.Json<ApiResult<Details<QuestionDetail>>>(await Http.GetAsync(ApiUri.Details + "/" + numberid, "application/json", VContext.QuestionAuthorizationHeader));
            // Status "3" hides the action buttons and shows the ended panel; any other status does
            // the reverse. This check runs before IsSuccess is tested.
            if (result1.status == "3")
            {
                spbtn.Visibility = Visibility.Collapsed;
                spEnd.Visibility = Visibility.Visible;
            }
            else
            {
                spbtn.Visibility = Visibility.Visible;
                spEnd.Visibility = Visibility.Collapsed;
            }
            if (result1.IsSuccess)
            {
                foreach (var item in result1.As().schedule)
                {
                    // A user_id of "-1" marks the user's own message; any other value is rendered
                    // as a support reply.
                    if (item.user_id == "-1")
                    {
                        userItem = new Controls.FeedBackUserItem();

                        // Each chained assignment fills both the display control and the item's
                        // own property; btnSendQQ_Click later reads those properties.
                        userItem.xTimestamp.Text = userItem.ctime = item.ctime;
                        userItem.lbClientType.Content = userItem.client_type = item.client_type;
                        userItem.lbQuestionType.Content = userItem.question_type = item.question_type;
                        userItem.lbPhoneName.Content = userItem.disk_name = item.disk_name;
                        userItem.lbPhoneNum.Content = userItem.ticket_contact_account = item.ticket_contact_account;
                        userItem.tbMsg.Text = userItem.content = item.content;
                        if (item.picture != null && item.picture.Length > 0)
                        {
                            // One to six pictures fill img1 to imgN in order, so three pictures
                            // set img1 to img3 and leave img4 to img6 unset; more than six hides
                            // the whole picture panel.
                            switch (item.picture.Length)
                            {
                                case 1:
                                    // Each picture string must be an absolute URI, because new
                                    // Uri(string) rejects relative ones.
                                    userItem.img1.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[0]));
                                    break;
                                case 2:
                                    userItem.img1.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[0]));
                                    userItem.img2.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[1]));
                                    break;
                                case 3:
                                    userItem.img1.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[0]));
                                    userItem.img2.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[1]));
                                    userItem.img3.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[2]));
                                    break;
                                case 4:
                                    userItem.img1.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[0]));
                                    userItem.img2.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[1]));
                                    userItem.img3.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[2]));
                                    userItem.img4.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[3]));
                                    break;
                                case 5:
                                    userItem.img1.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[0]));
                                    userItem.img2.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[1]));
                                    userItem.img3.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[2]));
                                    userItem.img4.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[3]));
                                    userItem.img5.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[4]));
                                    break;
                                case 6:
                                    userItem.img1.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[0]));
                                    userItem.img2.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[1]));
                                    userItem.img3.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[2]));
                                    userItem.img4.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[3]));
                                    userItem.img5.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[4]));
                                    userItem.img6.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(item.picture[5]));
                                    break;
                                default:
                                    userItem.spPic.Visibility = Visibility.Collapsed;
                                    break;
                            }
                        }
                        else
                        {
                            userItem.spPic.Visibility = Visibility.Collapsed;
                        }
                        userItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        // Every user bubble wires its own copy button to the same handler.
                        userItem.btnSendQQ.Click += btnSendQQ_Click;
                        QuestionMsgList.Add(userItem);
                    }
                    else
                    {
                        kefuItem = new Controls.FeedBackKefuItem();
                        kefuItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        kefuItem.xTimestamp.Text = item.ctime;
                        kefuItem.tbMsg.Text = item.content;
                        QuestionMsgList.Add(kefuItem);
                    }
                }
            }
            // Bound even when the request failed, in which case the list is empty.
            xQuestionList.ItemsSource = QuestionMsgList;
            xScrollViewer.ScrollToEnd();
        }
        private ScrollViewer xScrollViewer
        {
            get
            {
                if (_xScrollViewer == null)
                {
                    // The ScrollViewer exists only after the list's template has been applied, so
                    // it is looked up lazily and cached once found.
                    _xScrollViewer = xQuestionList.FindVisualChild<ScrollViewer>();
                }
                return _xScrollViewer;
            }
        }

        private void btnSendQQ_Click(object sender,RoutedEventArgs e)
        {
            // Takes the FeedBackUserItem from the clicked button's DataContext and copies its
            // stored fields into the copy dialog.
            var f = (sender as Button).DataContext as Controls.FeedBackUserItem;
            var winCopy = new winFeedBackCopy
            {
                content = f.content,
                ctime = f.ctime,
                client_type = f.client_type,
                question_type = f.question_type,
                disk_name = f.disk_name,
                numberid = numberid,
                Owner = VWindow.MainWindow
            };
            // Modal: this window waits until the copy dialog closes.
            winCopy.ShowDialog();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left mouse button to be held down, which is why it is called
            // from a mouse-button handler.
            this.DragMove();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnAddQuestion_Click(object sender, RoutedEventArgs e)
        {
            // The add dialog receives the same title and numberid as this window.
            var dialog = new winFeedBackAdd
            {
                title = this.title,
                numberid = this.numberid,
                Owner = VWindow.MainWindow
            };
            dialog.ShowDialog();
        }

        private async void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            // Proceeds only when the confirmation dialog returns true.
            if (VDialogBox.Show("确定结束该问题反馈？", "", "继续", "取消"))
            {        
                // Sends a PUT to CloseQu/numberid with a JSON body repeating numberid, using an
                // empty string when numberid is null.
                if (JsonExtends.Json<ApiResult>(await Http.PutAsync(ApiUri.CloseQu + "/" + numberid, new { numberid = numberid ?? "" }.ToJson(), "application/json", VContext.QuestionAuthorizationHeader)).IsSuccess)
                {
                    VToastBox.ShowSuccess("结束反馈已提交，感谢你的反馈");
                    // The window closes only on success; on failure a warning is shown and the
                    // window stays open.
                    this.Close();
                }
                else
                    VToastBox.ShowWarning("网络异常");

            }
        }
    }
}
