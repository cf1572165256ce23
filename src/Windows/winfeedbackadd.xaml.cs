/*
 * Drives the feedback dialog: the user types text, picks images that upload one at a time with a
 * progress bar, and submits. Each successful upload adds a tile to feedBacks and appends its url
 * to picture, which the submit request sends. Window_Unloaded deletes picture on the server unless
 * bIsSubmit was set. The text handler enforces the ten-character minimum by toggling the submit
 * button. The image handlers hide the add tile once six images sit beside it in wpImg.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinFeedBackAdd.xaml 的交互逻辑
    /// </summary>
    public partial class winFeedBackAdd : System.Windows.Window
    {
        public delegate void SendMessage(FeedBackUserItem item);
        public SendMessage sendMessage;


        /// <summary>
        /// Sent as the title field of the feedback request.
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// Ticket number, sent as the numberid field of the feedback request.
        /// </summary>
        public string numberid { get; set; }

        /// <summary>
        /// Comma-joined list of uploaded image urls; it starts null, so after uploads returning a
        /// then b it holds ",a,b".
        /// </summary>
        public string picture { get; set; }
        /// <summary>
        /// Set only after a successful submit, so Window_Unloaded keeps the uploaded images.
        /// </summary>
        private bool bIsSubmit = false;
        /// <summary>
        /// Tiles whose upload succeeded and that have not been deleted; its count drives the
        /// six-image limit.
        /// </summary>
        private List<FeedBackImage> feedBacks = new List<FeedBackImage>();
        private List<string> idlist = new List<string>();
        private int uploadingCount = 0;

        //使用正则屏蔽特殊字符和表情(表情输入->表情也包含了特殊字符,已屏蔽的)
        String str = @"[0-9a-zA-Z一-龥\.\*\)\(\+\$\[\?\\\^\{\|\]\}%%%@'"" ,。‘、-【】 ·！_——=:￥;/&\-；<>《》‘’“”!#~，？：（）…～\r\n]+";

        public winFeedBackAdd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 可用于查找父级容器内指定类型的第一个控件
        /// </summary>
        /// <typeparam name="T">控件类型</typeparam>
        /// <param name="obj">父级容器</param>
        /// <returns>控件对象</returns>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Searches depth first: each child is tested and, if not a T, its whole subtree is
            // searched before the next sibling; null comes back when obj is null or nothing
            // matches.
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                        return (T)child;
                    else
                    {
                        T childOfChild = FindVisualChild<T>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }
        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Moves one line per wheel event whatever the size of Delta, and does nothing when
            // Delta is zero.
            TextBox scrollViewer = (TextBox)sender;
            int value = e.Delta;
            if (value > 0)
            {
                scrollViewer.LineUp();
            }

            if (value < 0)
            {
                scrollViewer.LineDown();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing true makes the handler run even after the TextBox has marked the wheel event
            // handled, so the box with its hidden scrollbar still scrolls.
            txtMsg.AddHandler(MouseWheelEvent, new System.Windows.Input.MouseWheelEventHandler(this.TextBox_MouseWheel), true);
        }

        private async void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //提交成功不需要删除
            if (!bIsSubmit)
            {
                // Deletes every url gathered in picture, passed as one comma-joined string, when
                // the dialog closes without a successful submit.
                await CloudPhoneBLL.DelFeedBackImgNew(picture);
            }
            feedBacks.Clear();
        }
        private async void gdOpenImg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string[] files = DataExtend.OpenImgFileDialogByPostfix(";*.jpg;*.png;*.jpeg;");
            if (files != null)
            {
                //只能选择6张图片

                if (files.Length + feedBacks.Count + uploadingCount > 6)
                {
                    // Counts successful uploads already held and those still uploading, and
                    // rejects the whole selection: with four images kept, picking three gives 7
                    // and nothing is uploaded.
                    VToastBox.Show(this, "只支持同时上传6张图片", 60, 170, 2000, VToastState.Warning);
                    return;
                }
                uploadingCount += files.Length;
                // Files upload one after another, since each await finishes before the next tile
                // is created.
                foreach (var item in files)
                {
                    FeedBackImage createImg = new FeedBackImage();
                    createImg.Margin = new Thickness(5, 0, 0, 0);
                    //上传进度条
                    wpImg.Children.Insert(0, createImg);
                    // Each new tile is inserted at index 0, ahead of the add tile, and shows its
                    // progress bar until the upload ends.
                    createImg.gImg.Visibility = Visibility.Collapsed;
                    createImg.bdBar.Visibility = Visibility.Visible;

                    FileInfo info = new FileInfo(item);
                    double curSize = 0;
                    // The progress callback goes through Dispatcher.Invoke so the tile is only
                    // touched on the UI thread.
                    var result = await CloudPhoneBLL.SendAddFeedBackImg(item, new Action<object, System.Net.Http.Handlers.HttpProgressEventArgs>((s, progress) =>
                    {
                        //提交
                        this.Dispatcher.Invoke(() =>
                        {
                            curSize = progress.BytesTransferred;
                            // Size is the transferred fraction scaled to 360: with 50,000 of
                            // 100,000 bytes counted it becomes "180".
                            createImg.Size = ((curSize / info.Length) * 360).ToString();
                            if (curSize >= info.Length)
                            {
                                createImg.gImg.Visibility = Visibility.Visible;
                                createImg.bdBar.Visibility = Visibility.Collapsed;
                            }
                        });

                    }));
                    uploadingCount--;
                    //添加删除事件
                    createImg.imgDel.MouseLeftButtonUp += imgDel_MouseLeftButtonUp;

                    // A non-null result means the server accepted the file; its url becomes the
                    // tile's pictureId for later deletion.
                    if (result != null)
                    {
                        createImg.gImg.Visibility = Visibility.Visible;
                        createImg.bdBar.Visibility = Visibility.Collapsed;
                        createImg.pictureId = result.url;
                        picture = picture + "," + result.url;
                        try
                        {
                            // A file that fails to decode still counts as uploaded but shows the
                            // failure icon.
                            createImg.Img.Source = new BitmapImage(new Uri(item));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex + "不支持的文件类型");
                            createImg.Img.Source = new BitmapImage(new Uri("../../Resource/Images/shibai_im_icon.png", UriKind.Relative));
                        }

                        feedBacks.Add(createImg);
                    }
                    else
                    {
                        // A failed upload keeps its tile with the failure icon but is not added to
                        // feedBacks, so it does not count toward the limit.
                        createImg.Img.Source = new BitmapImage(new Uri("../../Resource/Images/shibai_im_icon.png", UriKind.Relative));
                        createImg.Margin = new Thickness(5, 0, 0, 0);
                    }
                    // wpImg also holds the add tile, so more than six children means six image
                    // tiles, and the add tile is hidden.
                    if (wpImg.Children.Count > 6)
                    {
                        gridImg.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        gridImg.Visibility = Visibility.Visible;
                    }
                }

            }
        }
        public async void SubmitQuestionAdd()
        {
            var add = new
            {
                title = title,
                content = txtMsg.Text,
                numberid = numberid,
                image = picture,
            };
            // Posts title, the typed text, numberid and picture as JSON with a 10000 timeout and the question
            // authorization header, then parses the reply as ApiResult.
            btnSubmit.IsEnabled = false;
            var result = (await Http.PostAsync(ApiUri.Increase, add.ToJson(Newtonsoft.Json.Formatting.None), "application/json", 10000, VContext.QuestionAuthorizationHeader)).Json<ApiResult>();

            if (result.IsSuccess)
            {
                // Set before Close so that Window_Unloaded skips deleting the images just
                // submitted.
                bIsSubmit = true;
                VToastBox.Show(this, $"结束反馈已提交，感谢你的反馈", 60, 170, 2000, VToastState.Success);
                this.Close();
            }
            else
            {
                btnSubmit.IsEnabled = true;
                VToastBox.Show(this, result.msg, 60, 170, 2000, VToastState.Warning);
            }

        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            SubmitQuestionAdd();
        }

        //删除已上传成功图片
        private async void imgDel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the delete Image through two Grids to the FeedBackImage; the casts
            // assume that nesting.
            Grid g = (((sender as Image).Parent as Grid).Parent as Grid);
            var fbimg = g.Parent as FeedBackImage;
            //图片删除接口调用
            bool del = await CloudPhoneBLL.DelFeedBackImgNew(fbimg.pictureId);
            // The tile leaves the panel whatever the server answers, but only a confirmed delete
            // frees its slot in feedBacks.
            wpImg.Children.Remove(fbimg);
            //只有删除成功才能从feedbacks中移除
            if (del)
            {
                feedBacks.Remove(fbimg);
                var urls = new List<string>((picture ?? "").Split(','));
                if (urls.Remove(fbimg.pictureId))
                    picture = string.Join(",", urls);
            }
            // At least one slot may now be free, so the add tile is shown again.
            gridImg.Visibility = Visibility.Visible;
            idlist.Clear();
        }

        private void txtMsg_GotFocus(object sender, RoutedEventArgs e)
        {
            bdtxt.BorderBrush = CommonEx.Brush("#3666F2");
        }

        private void txtMsg_LostFocus(object sender, RoutedEventArgs e)
        {
            bdtxt.BorderBrush = CommonEx.Brush("#EDEEF0");
        }

        private void txtMsg_TextChanged(object sender, TextChangedEventArgs e)
        {
            //获取当前控件中文本长度
            //使用正则过滤不符合条件的特殊字符
            if (txtMsg.Text.Length > 0)
            {
                // The pattern is anchored to the whole text, so IsMatch succeeds only when every
                // character is listed. The warning shows when any other appears, and the return
                // then leaves the counter and submit button unchanged.
                if (!Regex.IsMatch(txtMsg.Text, "^" + str + "$"))
                {
                    this.Dispatcher.Invoke(
                        () =>
                        {
                            VToastBox.Show(this, "不支持输入特殊字符和表情", 60, 170, 2000, VToastState.Warning);
                        });
                    return;
                }
            }
            //显示最后一行
            txtMsg.ScrollToEnd();
            // The 500 in the counter matches the TextBox MaxLength.
            tbMsgNum.Text = txtMsg.Text.Length.ToString() + "/500";
            // The trimmed length must reach 10: "  abcdefghi  " trims to nine characters and keeps
            // submit disabled.
            if (txtMsg.Text.Trim().Length >= 10)
            {
                btnSubmit.IsEnabled = true;
            }
            else
            {
                btnSubmit.IsEnabled = false;
            }
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // Lets the borderless window be dragged by its title strip.
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel and the × button both close without submitting, so Window_Unloaded deletes
            // any uploads.
            Close();
        }
    }
}
