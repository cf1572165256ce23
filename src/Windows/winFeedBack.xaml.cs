/*
 * Collects a feedback report in a borderless window and sends it to the service along with details
 * of the machine. On load it reads board, screen, client-version and OS data into the device
 * properties. It then fills the type list and the phone list from CloudPhoneBLL; the phone list
 * merges the user's eligible phones with extra entries fetched separately. Images upload one at a
 * time as soon as they are picked, and feedBacks keeps the tiles whose upload returned a picture
 * id, whose ids go with the report in upload order. If the window unloads without a successful
 * submit, every image still listed is deleted on the service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using vClientManage.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// winFeedBack.xaml 的交互逻辑
    /// </summary>
    public partial class winFeedBack : Window
    {
        /// <summary>
        /// Set only after the service accepts the report, so Window_Unloaded knows the uploaded
        /// images are now part of a report and must not be deleted.
        /// </summary>
        public bool bIsSubmit;
        /// <summary>
        /// Holds only tiles whose upload succeeded; failed tiles stay in wpImg but are never added
        /// here. This list is what SubmitQuestion numbers and what Window_Unloaded cleans up.
        /// </summary>
        private List<FeedBackImage> feedBacks = new List<FeedBackImage>();
        /// <summary>
        /// Scratch list of picture ids passed to DelFeedBackImg; both the delete handler and
        /// Window_Unloaded fill it and the delete handler clears it after each call.
        /// </summary>
        private List<string> idlist = new List<string>();
        /// <summary>
        /// Number of picked images whose upload has not finished yet.
        /// </summary>
        private int uploadingCount;
        /// <summary>
        /// Starts empty and is replaced by LoadPhoneObjs with only phones that have time left and a
        /// phoneAuthStatus of "0"; LoadFeedBackType later concatenates its extra entries onto it.
        /// </summary>
        private List<CloudPhoneObj> phoneObjs = new List<CloudPhoneObj>();
        /// <summary>
        /// Sent unchanged as the device type of every report.
        /// </summary>
        public string deviceType = "PC端";
        /// <summary>
        /// Pattern tested in txtMsg_TextChanged, anchored there to the whole text, so the text
        /// passes only when every character, line breaks included, is in this class.
        /// </summary>
        string str = "[0-9a-zA-Z一-龥\\.\\*\\)\\(\\+\\$\\[\\?\\\\\\^\\{\\|\\]\\}%%%@'\" ,。‘、-【】 ·！_——=:￥;/&\\-；<>《》‘’“”!#~，？：（）…～\\r\\n]+";

        public winFeedBack()
        {
            this.InitializeComponent();
        }

        #region 字段属性

        /// <summary>
        /// 问题反映类型的值 
        /// </summary>
        public int problemTypeValue { get; set; }

        /// <summary>
        /// 问题描述
        /// </summary>
        public string problemMessage { get; set; }

        /// <summary>
        /// 所选云手机名称
        /// </summary>
        public string diskName { get; set; }

        public string contactPhone { get; set; }

        /// <summary>
        /// 客户端的当前版本号
        /// </summary>
        public string versionNumber { get; set; }

        /// <summary>
        /// 设备品牌
        /// </summary>
        public string deviceBrand { get; set; }

        /// <summary>
        /// 设备系统版本
        /// </summary>
        public string equipmentVersion { get; set; }

        /// <summary>
        /// 设备分辨率
        /// </summary>
        public string resolution { get; set; }
        #endregion

        /// <summary>
        /// 加载
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered with handledEventsToo set to true so TextBox_MouseWheel still runs when
            // the TextBox's own scroll handling has already marked the wheel event handled.
            txtMsg.AddHandler(Control.MouseWheelEvent, new MouseWheelEventHandler(TextBox_MouseWheel), true);

            // Runs synchronously before any request, so the device properties are set before the
            // user can submit.
            GetLocalInfo();
            LoadFeedBackType("problem_feedback_type");
            // LoadPhoneObjs is async void and returns at its first await; it starts the
            // "mobile_phone_other" load once its own request has finished, and that load then
            // sets the list's source to the merged result.
            LoadPhoneObjs();
        }

        /// <summary>
        /// Depth-first search that checks each child before descending into it, returning the first
        /// descendant of type T, or null when obj is null or no match exists.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj)
                where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null)
                    {
                        if (child is T)
                        {
                            return (T)child;
                        }
                        T childOfChild = FindVisualChild<T>(child);
                        if (childOfChild != null)
                        {
                            return childOfChild;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 实现TextBox内鼠标滚轮的滚动
        /// </summary>
        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Positive delta scrolls up one line and negative scrolls down one; a zero delta does
            // nothing.
            int wheel = e.Delta;
            if (wheel > 0)
            {
                tb.LineUp();
            }
            if (wheel < 0)
            {
                tb.LineDown();
            }
        }

        private async void LoadPhoneObjs()
        {
            try
            {
                VLoding.Loading(true);
                var result = await CloudPhoneBLL.GetCloudPhoneObjs();
                phoneObjs = result;

                // Keeps phones with a positive validTime and auth status "0", then builds
                // diskName2 as the display text.
                phoneObjs = phoneObjs.Where(i => i.validTime > 0 && i.phoneAuthStatus == "0").ToList();
                phoneObjs.ForEach(x =>
                {
                    // Days are validTime / 1440 in integer division with a floor of 1: validTime
                    // 3000 gives 2 and shows "(剩2天)", while validTime 600 gives 0 and shows 1.
                    // Expired phones show the "(已过期)" suffix instead.
                    x.diskName2 = x.overdue == true ? x.diskName + " (已过期)" : string.Format("{0} (剩{1}天)", x.diskName, x.validTime / 1440 == 0 ? 1 : x.validTime % 1440 > 0 ? x.validTime / 1440 : x.validTime / 1440);
                });
                VLoding.Loading(false);
                // With no eligible phones the list is left unbound here; the "mobile_phone_other"
                // load can still fill it with its own entries.
                if (phoneObjs.Count > 0)
                {
                    xPhoneList.DisplayName = "diskName2";
                    xPhoneList.DisplayValue = "id";
                    xPhoneList.DataSource = phoneObjs;
                }
            }
            catch
            {
                VLoding.Loading(false);
                VToastBox.Show(this, "云手机列表加载失败", 60, 170, 2000, VToastState.Warning);
            }
            LoadFeedBackType("mobile_phone_other");

        }

        /// <summary>
        /// 获取问题类型
        /// </summary>
        private async void LoadFeedBackType(string feedbacktype)
        {
            try
            {
                // The same method serves two lists, chosen by the key string; any other key does
                // nothing.
                if (feedbacktype == "problem_feedback_type")
                {
                    VLoding.Loading(true);
                    var result = await CloudPhoneBLL.GetFeedbackType(feedbacktype);
                    VLoding.Loading(false);
                    if (result != null && result.Count > 0)
                    {
                        xTypeList.DisplayName = "problemType";
                        xTypeList.DisplayValue = "typeId";
                        xTypeList.DataSource = result;
                    }
                }
                if (feedbacktype == "mobile_phone_other")
                {
                    VLoding.Loading(true);
                    var result2 = await CloudPhoneBLL.GetFeedbackPhoneType(feedbacktype);
                    VLoding.Loading(false);
                    if (result2 != null && result2.Count > 0)
                    {
                        result2.ForEach(x =>
                        {
                            // Extra entries show their plain name, with no remaining-days suffix.
                            x.diskName2 = x.diskName;
                        });
                        // Own phones come first, followed by the extra entries, and this list
                        // replaces the source set by LoadPhoneObjs.
                        var result3 = phoneObjs.Concat(result2).ToList();
                        xPhoneList.DisplayName = "diskName2";
                        xPhoneList.DisplayValue = "id";
                        xPhoneList.DataSource = result3;
                    }
                }
            }
            catch
            {
                VLoding.Loading(false);
                VToastBox.Show(this, "数据加载失败", 60, 170, 2000, VToastState.Warning);
            }

        }

        /// <summary>
        /// 用户本地的信息
        /// </summary>
        private void GetLocalInfo()
        {
            //获取用硬件信息
            ManagementObjectSearcher MainBoard = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            // Reads only the first board entry returned by WMI; its manufacturer becomes
            // deviceBrand.
            ManagementObjectCollection.ManagementObjectEnumerator MainBoardMOS = MainBoard.Get().GetEnumerator();
            MainBoardMOS.MoveNext();
            ManagementBaseObject MainBoardMO = (ManagementBaseObject)MainBoardMOS.Current;
            string SerialNumber = MainBoardMO.GetPropertyValue("SerialNumber").ToString();
            deviceBrand = MainBoardMO.GetPropertyValue("Manufacturer").ToString();
            string Version = MainBoardMO.GetPropertyValue("Product").ToString();

            string height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
            string wight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString();
            // Width comes first, so a 1920 by 1080 primary screen gives "1920*1080".
            resolution = wight + "*" + height;
            // Taken from the entry assembly's ProductVersion and sent as the client version.
            versionNumber = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;//版本号
            string hostName = Dns.GetHostName();
            string machineName = System.Environment.MachineName;
            string osVersion = GetOsVersion(System.Environment.OSVersion.Version);
            string servicepackage = System.Environment.OSVersion.ServicePack;
            // Combines the mapped name with the service-pack string, for example "Windows 7
            // Service Pack 1"; with an empty service pack the value ends in a space.
            equipmentVersion = osVersion + " " + servicepackage;
            string userName = System.Environment.UserName;
            string userDomainName = System.Environment.UserDomainName;

            string processorCount = System.Environment.ProcessorCount.ToString();
            string platform = System.Environment.OSVersion.Platform.ToString();

            using (ManagementObjectSearcher objMOS = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
            {
                foreach (ManagementObject managementObj in objMOS.Get())
                {
                    string caption = managementObj["Caption"].ToString();//获取操作系统类型信息
                    string OSArchitecture = managementObj["OSArchitecture"].ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// 获取操作系统
        /// </summary>
        string GetOsVersion(Version ver)
        {
            // Maps Environment.OSVersion numbers to a name: 6.1 gives "Windows 7", both 6.2 and
            // 6.3 give "Windows 8", any major version 10 gives "Windows 10", and anything unlisted
            // gives "未知".
            string osVersion = "";
            if (ver.Major == 5 && ver.Minor == 1)
            {
                osVersion = "Windows XP";
            }
            else if (ver.Major == 6 && ver.Minor == 0)
            {
                osVersion = "Windows Vista";
            }
            else if (ver.Major == 6 && ver.Minor == 1)
            {
                osVersion = "Windows 7";
            }
            else if (ver.Major == 5 && ver.Minor == 0)
            {
                osVersion = "Windows 2000";
            }
            else if (ver.Major == 6 && (ver.Minor >= 2 && ver.Minor <= 3))
            {
                osVersion = "Windows 8";
            }
            else if (ver.Major == 10)
            {
                osVersion = "Windows 10";
            }
            else
            {
                osVersion = "未知";
            }
            return osVersion;
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // The window has no system title bar, so dragging the header row moves it.
            this.DragMove();
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 问题描述
        /// </summary>
        private void txtMsg_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtMsg.Text.Length > 0)
            {
                // When any character is outside the pattern's class, the warning toast is shown and
                // the method returns early, leaving the counter and the submit button as they were.
                if (!Regex.IsMatch(this.txtMsg.Text, "^" + str + "$"))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        VToastBox.Show(this, "不支持输入特殊字符和表情", 60, 170, 2000, VToastState.Warning);
                    }));
                    return;
                }
            }
            txtMsg.ScrollToEnd();
            // The counter counts the raw length, spaces included, while the enable rule below uses
            // the trimmed length.
            tbMsgNum.Text = this.txtMsg.Text.Length.ToString() + "/500";
            // Submit needs at least 10 non-blank-edge characters plus a selected type and a
            // selected phone; the same rule is repeated in both selection handlers and the three
            // copies must stay in step.
            if (this.txtMsg.Text.Trim().Length >= 10 && this.xTypeList.SelectedValue != null && this.xPhoneList.SelectedValue != null)
            {
                this.btnSubmit.IsEnabled = true;
            }
            else
            {
                this.btnSubmit.IsEnabled = false;
            }
        }

        private void xTypeList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            VComboBox v = sender as VComboBox;
            FeedbackType sd = e.Value as FeedbackType;
            // Stores the typeId (the list's DisplayValue) as the value sent on submit, while the box shows problemType.
            this.problemTypeValue = sd.typeId;
            // Replaces the box's displayed text with the chosen name in dark text.
            v.Inlines.Clear();

            string a = sd.problemType;
            v.Inlines.Add(new Run(a) { Foreground = CommonEx.Brush("#333333") });
            if (this.txtMsg.Text.Trim().Length >= 10 && this.xTypeList.SelectedValue != null && this.xPhoneList.SelectedValue != null)
            {
                this.btnSubmit.IsEnabled = true;
            }
            else
            {
                this.btnSubmit.IsEnabled = false;
            }
        }

        /// <summary>
        /// 联系电话
        /// </summary>
        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any text input that CommonEx.IsNumber rejects is cancelled before it reaches the
            // box.
            if (!CommonEx.IsNumber(e.Text))
            {
                e.Handled = true;
            }
        }

        private void txtPhone_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space is cancelled at the key stage, so the contact field gets no spaces from
            // typing.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 提交
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            SubmitQuestion();
        }
        /// <summary>
        /// One entry per uploaded image in the submitted report, pairing the service's picture id
        /// with its position.
        /// </summary>
        public class PictureList
        {
            public string pictureId { get; set; }
            public int sequence { get; set; }
        }

        /// <summary>
        /// 提交反馈信息
        /// </summary>
        public async void SubmitQuestion()
        {
            // Sequence numbers start at 0 and follow feedBacks, which is in upload order; three
            // images get 0, 1 and 2 even though wpImg shows the newest tile first.
            List<PictureList> list = new List<PictureList>();
            int i = -1;
            foreach (var item in feedBacks)
            {
                list.Add(new PictureList { pictureId = item.pictureId, sequence = ++i });
            }
            // Sends the raw description and contact text, the diskName saved by
            // xPhoneList_Selected, and the device values gathered in GetLocalInfo.
            this.btnSubmit.IsEnabled = false;
            var result = await CloudPhoneBLL.SubmitFeedBackQuestion(this.problemTypeValue, this.txtMsg.Text, this.diskName, this.txtPhone.Text, versionNumber, deviceType, deviceBrand, equipmentVersion, resolution, list);
            if (result)
            {
                // Set before Close so the Unloaded handler sees it and keeps the images.
                bIsSubmit = true;
                VToastBox.Show(this, "提交成功", 60, 170, 2000, VToastState.Success);

                this.Close();
            }
            else
            {
                // On failure the window stays open with all inputs and uploads intact, so the user
                // can submit again.
                this.btnSubmit.IsEnabled = true;
                VToastBox.Show(this, "提交失败,请稍候再试", 60, 170, 2000, VToastState.Warning);
            }
        }


        /// <summary>
        /// 取消
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtMsg_GotFocus(object sender, RoutedEventArgs e)
        {
            this.bdtxt.BorderBrush = CommonEx.Brush("#3666F2");
        }

        private void txtMsg_LostFocus(object sender, RoutedEventArgs e)
        {
            this.bdtxt.BorderBrush = CommonEx.Brush("#EDEEF0");
        }

        private void xPhoneList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            VComboBox v = sender as VComboBox;
            CloudPhoneObj sd = e.Value as CloudPhoneObj;
            this.diskName = sd.diskName;
            v.Inlines.Clear();

            string a = sd.diskName;
            v.Inlines.Add(new Run(a) { Foreground = CommonEx.Brush("#333333") });
            if (this.txtMsg.Text.Trim().Length >= 10 && this.xTypeList.SelectedValue != null && this.xPhoneList.SelectedValue != null)
            {
                this.btnSubmit.IsEnabled = true;
            }
            else
            {
                this.btnSubmit.IsEnabled = false;
            }
        }

        private async void gdOpenImg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string[] strlist = DataExtend.OpenImgFileDialogByPostfix(";*.jpg;*.png;*.jpeg;");
            if (strlist != null)
            {
                // The limit counts successful uploads in feedBacks, uploads still in progress and
                // this selection: 4 uploaded and 3 picked gives 7, so none of the 3 is added.
                if (strlist.Length + feedBacks.Count + uploadingCount > 6)
                {
                    VToastBox.Show(this, "只支持同时上传6张图片", 60, 170, 2000, VToastState.Warning);
                    return;
                }
                uploadingCount += strlist.Length;
                foreach (var item in strlist)
                {
                    //创建空控件到面板
                    var createImg = new FeedBackImage();
                    createImg.Margin = new Thickness(5, 0, 0, 0);
                    // Each tile goes in at index 0, ahead of earlier tiles and the add tile, with
                    // its progress bar showing until the upload ends.
                    wpImg.Children.Insert(0, createImg);
                    createImg.gImg.Visibility = Visibility.Collapsed;
                    createImg.bdBar.Visibility = Visibility.Visible;

                    var info = new FileInfo(item);
                    double curSize = 0;
                    // Files upload one after another, since each loop pass awaits its upload
                    // before creating the next tile.
                    var send = await CloudPhoneBLL.SendFeedBackImg(item, (s, args) =>
                    {

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // BytesTransferred is the running total, and the tile's Size is the
                            // uploaded fraction scaled by 360: 50 of 200 KB gives "90".
                            curSize = args.BytesTransferred;
                            createImg.Size = ((curSize / info.Length) * (360)).ToString();
                            if (curSize >= info.Length)
                            {
                                createImg.gImg.Visibility = Visibility.Visible;
                                createImg.bdBar.Visibility = Visibility.Collapsed;
                            }
                        }));
                    });
                    uploadingCount--;
                    // Attached for failed uploads too, so any tile can be removed.
                    createImg.imgDel.MouseLeftButtonUp += imgDel_MouseLeftButtonUp;
                    //成功!
                    if (send != null && send.code == 0)
                    {
                        createImg.gImg.Visibility = Visibility.Visible;
                        createImg.bdBar.Visibility = Visibility.Collapsed;
                        // The id returned by the service is what submission and deletion later use
                        // for this image.
                        createImg.pictureId = send.data;

                        try
                        {
                            createImg.Img.Source = new BitmapImage(new Uri(item));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex + "不支持的文件类型");
                            // A file that cannot be decoded still counts as uploaded and shows the
                            // failure icon as its preview.
                            createImg.Img.Source = new BitmapImage(new Uri("../../Resource/Images/shibai_im_icon.png", UriKind.Relative));
                        }

                        feedBacks.Add(createImg);
                    }
                    else
                    {
                        // A failed tile shows the failure icon and is not added to feedBacks, so
                        // it does not count toward the limit of six.
                        createImg.Img.Source = new BitmapImage(new Uri("../../Resource/Images/shibai_im_icon.png", UriKind.Relative));
                        createImg.Margin = new Thickness(5, 0, 0, 0);
                    }
                    // wpImg also contains the add tile, so a count above 6 means six or more image
                    // tiles and hides the add tile.
                    if (wpImg.Children.Count > 6)
                    {
                        this.gridImg.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.gridImg.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private async void imgDel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Climbs from the delete icon through two Grid parents to the owning FeedBackImage;
            // this depends on that control's exact nesting.
            var img = (sender as Image).Parent as Grid;
            var grid = img.Parent as Grid;

            var fbimg = grid.Parent as FeedBackImage;

            idlist.Add(fbimg.pictureId);
            var delb = await CloudPhoneBLL.DelFeedBackImg(idlist);
            // The tile leaves the panel whether or not the service delete succeeded.
            wpImg.Children.Remove(fbimg);
            if (delb)
            {
                // Only a confirmed delete removes the image from feedBacks; otherwise its id is
                // still submitted with the report or cleaned up on unload.
                feedBacks.Remove(fbimg);
            }
            // Removing any tile always leaves room below six, so the add tile is shown again.
            this.gridImg.Visibility = Visibility.Visible;
            idlist.Clear();
        }

        private async void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Deletes on the service every image uploaded in this session when the window closes
            // without a successful submit, using one request for all ids.
            if (!bIsSubmit && feedBacks.Count > 0)
            {
                foreach (var item in feedBacks)
                {
                    idlist.Add(item.pictureId);
                }
                await CloudPhoneBLL.DelFeedBackImg(idlist);
            }

            // Runs once the delete request returns, or at once when nothing needed deleting.
            feedBacks.Clear();
        }
    }
}
