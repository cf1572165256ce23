/*
 * Renders one chat record as a WPF control: a text, coin, document, image, audio, video, MP3, file
 * or GIF bubble, a friend-request row, or a system notice. Callers fill the public record fields,
 * usually with Change from a TImchart, and then call showCAsync. showCAsync picks the own-side or
 * other-side layout from mesShow, then uses msgType to make the matching named elements visible.
 * It also fills the dependency properties that hold the avatar, the content image and the text
 * lines. The fl argument marks a load as normal, in progress or failed, and Loading moves one
 * shared spinner image between the holder panel pre and the element that shows progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using pelriLin.Pages;
using pelriLin.Pages.IM;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Controls
{
    /// <summary>
    /// IMChatTextControl.xaml 的交互逻辑
    /// </summary>
    public partial class IMChatTextControl : UserControl
    {
        /// <summary>
        /// Content image of the bubble: a file-type icon, a downloaded photo or video thumbnail, a
        /// GIF, or the loading or failed placeholder. Defaults to null until showCAsync sets it.
        /// </summary>
        public static readonly DependencyProperty ImgWendangSourceProperty =
            DependencyProperty.Register("ImgWendangSource", typeof(ImageSource), typeof(IMChatTextControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Avatar of the bubble. showCAsync sets it to the user's own avatar for own messages, or
        /// to the image fetched for myPho for other messages.
        /// </summary>
        public static readonly DependencyProperty ImgSourceProperty =
            DependencyProperty.Register("ImgSource", typeof(ImageSource), typeof(IMChatTextControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Secondary text line. In showCAsync only coin messages set it, and only when
        /// MainWindow.iMWindow exists; otherwise it keeps its previous value or the "" default.
        /// </summary>
        public static readonly DependencyProperty friendMesProperty =
            DependencyProperty.Register("friendMes", typeof(string), typeof(IMChatTextControl), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Main text line: contentMes for most message types, or the coin count followed by the
        /// coin label for coin messages.
        /// </summary>
        public static readonly DependencyProperty friendNameProperty =
            DependencyProperty.Register("friendName", typeof(string), typeof(IMChatTextControl), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 文档头像
        /// </summary>
        public ImageSource ImgWendangSource
        {
            get { return (ImageSource)GetValue(ImgWendangSourceProperty); }
            set { SetValue(ImgWendangSourceProperty, value); }
        }

        /// <summary>
        /// 头像
        /// </summary>
        public ImageSource ImgSource
        {
            get { return (ImageSource)GetValue(ImgSourceProperty); }
            set { SetValue(ImgSourceProperty, value); }
        }

        /// <summary>
        /// 好友请求信息
        /// </summary>
        public string friendMes
        {
            get { return (string)GetValue(friendMesProperty); }
            set { SetValue(friendMesProperty, value); }
        }

        /// <summary>
        /// 好友请求名
        /// </summary>
        public string friendName
        {
            get { return (string)GetValue(friendNameProperty); }
            set { SetValue(friendNameProperty, value); }
        }

        public IMChatTextControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Record fields read by showCAsync. Change fills and ReChange copies back every field from
        /// msgType to NewFriname except username and surfaceName. A null msgType skips the type
        /// switch, so only the time header and the avatar are set.
        /// </summary>
        public Nullable<int> msgType;
        /// <summary>
        /// Compared with createUserId by mesShow to tell own messages from received ones.
        /// </summary>
        public Nullable<int> userId;
        public Nullable<int> createUserId;
        public Nullable<int> id;
        public Nullable<int> groupId;
        public String myPho;
        public String username;
        public String oterPho;
        public String contnetPho;
        public String contentMes;
        public String xingbiFname;
        public String fileUrl;
        public String guid;
        public String ctime;
        public String filesize;
        public String coins;
        public String surfaceName;
        public String times;
        public String NewFriname;
        /// <summary>
        /// Lockname and time start as "" and are not touched by Change or ReChange.
        /// </summary>
        public String Lockname = "";
        public String time = "";
        /// <summary>
        /// True when the record's userId equals createUserId; for example 5 and 5 pick the own-side
        /// layout. Because both values are Nullable&lt;int&gt;, lifted equality also makes two
        /// nulls equal, and null against a value unequal.
        /// </summary>
        public bool mesShow
        {
            get
            {
                return userId == createUserId;
            }
        }

        /// <summary>
        /// File extension taken from contentMes in the file-message case (msgType 6), including its
        /// leading dot; kept as a field after showCAsync returns.
        /// </summary>
        public string houzhui;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Hides every per-type bubble panel for both sides, but not the header elements ft, fr, je
        /// and tiem. For message panels showCAsync mostly only switches panels on, so a reused
        /// control needs this call first or panels from an earlier render stay visible.
        /// </summary>
        public void showHidn()
        {
            self.Visibility = Visibility.Hidden;
            other.Visibility = Visibility.Hidden;
            Selftex.Visibility = Visibility.Hidden;
            Othertex.Visibility = Visibility.Hidden;
            SelfVideo.Visibility = Visibility.Hidden;
            OtherVideo.Visibility = Visibility.Hidden;
            SelfXingbi.Visibility = Visibility.Hidden;
            OtherXingbi.Visibility = Visibility.Hidden;
            SelfWendang.Visibility = Visibility.Hidden;
            OtherWendang.Visibility = Visibility.Hidden;
            Selfphoto.Visibility = Visibility.Hidden;
            Otherphoto.Visibility = Visibility.Hidden;
            Selfyinp.Visibility = Visibility.Hidden;
            Otheryinp.Visibility = Visibility.Hidden;
            SelfMP3.Visibility = Visibility.Hidden;
            OtherMP3.Visibility = Visibility.Hidden;
            OtherGif.Visibility = Visibility.Hidden;
            SelfGif.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Turns a Unix-seconds timestamp string into display text. A longer string is cut to its
        /// first 10 characters, so a 13-digit millisecond stamp such as "1700000000123" becomes
        /// "1700000000". A non-numeric string makes long.Parse throw FormatException. A null string
        /// turns into "0000000" after concatenation and parses to 0, which gives the epoch itself.
        /// </summary>
        public static string GetTime(string timeStamp)
        {
            DateTime dtNow = DateTime.Now;                //当前时间
            if (timeStamp != null && timeStamp.Length > 10)
            {
                timeStamp = timeStamp.Substring(0, 10);
            }

            // The epoch is converted to local time, so the computed date and the formatted time
            // read in the machine's time zone.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0));
            // Appending seven zeros multiplies the seconds by 10^7, which turns them into TimeSpan
            // ticks of 100 ns each; for example "60" becomes 600000000 ticks, which is one minute.
            long lTime = (long)(long.Parse(timeStamp + "0000000"));
            TimeSpan toNow = new TimeSpan(lTime);
            DateTime toTime = dtStart.Add(toNow);           //时间戳的时间

            // Both sides are truncated to midnight, so the difference counts whole calendar days
            // and is not 24-hour periods: a message at 23:50 read at 00:10 the next day gives
            // exactly 1.
            TimeSpan span1 = dtNow.Date - toTime.Date;    //当前的日期减去时间戳的日期

            // One day back gives the "yesterday" prefix plus short time. Two or more days back
            // gives the short date. The same day, or a future date with a negative span, gives the
            // short time alone.
            if (span1.TotalDays == 1)
            {
                return "昨天" + toTime.ToString("t");
            }
            else if (span1.TotalDays > 1)
            {
                return toTime.ToString("d");
            }
            else
            {
                return toTime.ToString("t");
            }
        }

        /// <summary>
        /// 显示聊天记录or新的朋友请求
        /// </summary>
        /// <param name="fl">fl是图片的状态 0正常 1 加载 2 失败</param>
        public async void showCAsync(int fl = 0)
        {
            // A non-empty NewFriname selects the friend-request row: it shows the time and the
            // name, then returns before any avatar is loaded or msgType is looked at.
            if (NewFriname != "" && NewFriname != null)
            {
                ft.Visibility = Visibility.Visible;
                tiem.Content = GetTime(times);
                Name.Text = NewFriname;
                je.Visibility = Visibility.Visible;
                return;
            }
            // Without times the time label and the je element are hidden; with times the header
            // shows the formatted time. In both cases fr, the notice row, is hidden here and only
            // cases 100 and 101 show it again.
            if (times != "" && times != null)
            {
                ft.Visibility = Visibility.Visible;
                fr.Visibility = Visibility.Hidden;
                je.Visibility = Visibility.Visible;
                tiem.Content = GetTime(times);
            }
            else
            {
                ft.Visibility = Visibility.Visible;
                fr.Visibility = Visibility.Hidden;
                je.Visibility = Visibility.Hidden;
                tiem.Visibility = Visibility.Hidden;
            }

            //是自己发送的还是对方发送的(最左上角是自己,最下角是对方)
            if (mesShow)
            {
                self.Visibility = Visibility.Visible;
                ImgSource = await IMImage.GetTouxiang();
            }
            else
            {
                other.Visibility = Visibility.Visible;
                // For received messages the avatar comes from myPho; oterPho is not read anywhere
                // in this method.
                ImgSource = await IMImage.GetHeadPhoto(myPho);
            }
            if (msgType != null)
            {
                switch (msgType)
                {
                    // Plain text: only the side's text panel is shown and the text goes into
                    // friendName.
                    case 0:
                        if (mesShow)
                        {
                            Selftex.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Othertex.Visibility = Visibility.Visible;
                        }
                        friendName = contentMes;
                        break;
                    //星币
                    case 1:
                        //是自己发送的还是对方发送的(最左上角是自己,最下角是对方)
                        if (mesShow)
                        {
                            SelfXingbi.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            OtherXingbi.Visibility = Visibility.Visible;
                        }

                        if (MainWindow.iMWindow != null)
                        {
                            friendMes = "赠送给" + MainWindow.iMWindow.lbsurfaceName.Content;
                        }
                        friendName = coins + "星币";
                        break;
                    // File bubble that always shows the unknown-file icon. Case 6 picks an icon by
                    // extension instead.
                    case 2:
                        //文档
                        if (mesShow)
                        {
                            SelfWendang.Visibility = Visibility.Visible;
                            // The progress spinner is shown only on the own side. fl 1 puts a
                            // 20×20 spinner into xsewend, while fl 0 and fl 2 both hide xsewend
                            // and send the spinner back to its holder.
                            if (fl == 0)
                            {
                                xsewend.Visibility = Visibility.Hidden;
                                Loading(xsewend, false);
                            }
                            else if (fl == 1)
                            {
                                xsewend.Visibility = Visibility.Visible;
                                Loading(xsewend, true, 20, 20);
                            }
                            else if (fl == 2)
                            {
                                xsewend.Visibility = Visibility.Hidden;
                                Loading(xsewend, false);
                            }
                        }
                        else
                        {
                            OtherWendang.Visibility = Visibility.Visible;
                        }
                        friendName = contentMes;
                        ImgWendangSource = weizhi1.Source;
                        break;
                    //图片
                    case 3:
                        //是自己发送的还是对方发送的(最左上角是自己,最下角是对方)
                        if (mesShow)
                        {
                            Selfphoto.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Otherphoto.Visibility = Visibility.Visible;
                        }
                        if (fl == 1)
                        {
                            sepho.Visibility = Visibility.Hidden;
                            // In-progress state: the photo is hidden and a 50×50 spinner takes its
                            // place; sepho gets a fixed 52×50 size and a 50 margin.
                            Loading(xsepho, true, 50, 50);
                            sepho.Width = 52;
                            sepho.Height = 50;
                            sepho.Margin = new Thickness(50);
                        }
                        else if (fl == 2)
                        {
                            // Failed state: a 75×75 failure placeholder with a 38 margin takes the
                            // place of the photo.
                            Loading(xsepho, false);
                            sepho.Visibility = Visibility.Visible;
                            ImgWendangSource = Phoshibai.Source;
                            sepho.Width = 75;
                            sepho.Height = 75;
                            sepho.Margin = new Thickness(38);
                        }
                        else if (fl == 0)
                        {
                            Loading(xsepho, false);
                            sepho.Visibility = Visibility.Visible;

                            // The picture is fetched from the photo endpoint with contnetPho as
                            // the fileUrl query value and the session's authorization header; the
                            // returned stream is turned into the content image by Jpeg().
                            var ss = await Http.DownloadStream(ApiUri.photo + "?fileUrl=" + contnetPho, null, VContext.AuthorizationHeader);


                            ImgWendangSource = ss.Jpeg();
                            if (mesShow)
                            {

                                // The image starts at its own size in device-independent units and
                                // is then fitted so its longer side is at most 150 while keeping
                                // its aspect ratio. Example: a 300 wide by 600 high image has
                                // Height > Width, so its height becomes 150 and its width 300 /
                                // (600 / 150) = 75.
                                sepho.Width = ImgWendangSource.Width;
                                sepho.Height = ImgWendangSource.Height;


                                if (ImgWendangSource.Height > 150 || ImgWendangSource.Width > 150)
                                {
                                    if (ImgWendangSource.Height > ImgWendangSource.Width)
                                    {
                                        sepho.Height = 150;
                                        // The background border and the row panel get the same
                                        // height so the bubble wraps the scaled picture tightly.
                                        selbg.Height = 150;
                                        Selfphoto.Height = 150;
                                        sepho.Width = ImgWendangSource.Width / (ImgWendangSource.Height / 150);
                                    }
                                    else
                                    {

                                        // Wider or square images fit by width: 600 by 300 gives
                                        // width 150 and height 300 / (600 / 150) = 75, and 400 by
                                        // 400 gives 150 by 150.
                                        sepho.Width = 150;
                                        sepho.Height = ImgWendangSource.Height / (ImgWendangSource.Width / 150);
                                        selbg.Height = sepho.Height;
                                        Selfphoto.Height = sepho.Height;
                                    }
                                }
                                else
                                {
                                    // Images within 150 on both sides keep their own size; only
                                    // the surrounding heights are set to match.
                                    sepho.Height = ImgWendangSource.Height;
                                    Selfphoto.Height = ImgWendangSource.Height;
                                    selbg.Height = ImgWendangSource.Height;
                                }
                                sepho.Margin = new Thickness(0);
                                // The picture's background is copied from this control's
                                // Background, so the bubble takes on the row's color.
                                selbg.Background = this.Background;
                                Selfphoto.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // Same fitting rule for the other side, using otpho, otbg and
                                // Otherphoto.
                                otpho.Width = ImgWendangSource.Width;
                                otpho.Height = ImgWendangSource.Height;


                                if (ImgWendangSource.Height > 150 || ImgWendangSource.Width > 150)
                                {
                                    if (ImgWendangSource.Height > ImgWendangSource.Width)
                                    {
                                        otpho.Height = 150;
                                        otbg.Height = 150;
                                        Otherphoto.Height = 150;
                                        otpho.Width = ImgWendangSource.Width / (ImgWendangSource.Height / 150);
                                    }
                                    else
                                    {

                                        otpho.Width = 150;
                                        otpho.Height = ImgWendangSource.Height / (ImgWendangSource.Width / 150);
                                        otbg.Height = otpho.Height;
                                        Otherphoto.Height = otpho.Height;
                                    }
                                }
                                else
                                {
                                    otpho.Height = ImgWendangSource.Height;
                                    Otherphoto.Height = ImgWendangSource.Height;
                                    otbg.Height = ImgWendangSource.Height;
                                }
                                otpho.Margin = new Thickness(0);
                                otbg.Background = this.Background;
                                Otherphoto.Visibility = Visibility.Visible;
                            }
                        }
                        break;
                    // Audio message: only the side's panel and the contentMes text are set.
                    case 4:
                        //音频
                        if (mesShow)
                        {
                            Selfyinp.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Otheryinp.Visibility = Visibility.Visible;
                        }
                        friendName = contentMes;
                        break;
                    //视频
                    case 5:
                        //是自己发送的还是对方发送的(最左上角是自己,最下角是对方)
                        if (mesShow)
                        {
                            SelfVideo.Visibility = Visibility.Visible;
                            setime.Content = filesize;
                        }
                        else
                        {
                            OtherVideo.Visibility = Visibility.Visible;
                            ottime.Content = filesize;
                        }
                        // fl 1 shows an 80×80 spinner. fl 2 shows the failure placeholder as the
                        // thumbnail. Unlike the image case, every other fl value falls into the
                        // last branch and downloads the thumbnail.
                        if (fl == 1)
                        {
                            xsevi.Visibility = Visibility.Visible;
                            if (mesShow)
                            {
                                Loading(xsevi, true, 80, 80);

                            }
                        }
                        else if (fl == 2)
                        {
                            xsevi.Visibility = Visibility.Hidden;
                            if (mesShow)
                            {
                                Loading(xsevi, false);
                            }
                            ImgWendangSource = Phoshibai.Source;
                        }
                        else
                        {
                            xsevi.Visibility = Visibility.Hidden;
                            if (mesShow)
                            {
                                Loading(xsevi, false);
                            }

                            // The thumbnail is fetched the same way as a photo, by contnetPho, and
                            // is not resized here.
                            var ss = await Http.DownloadStream(ApiUri.photo + "?fileUrl=" + contnetPho, null, VContext.AuthorizationHeader);
                            ImgWendangSource = ss.Jpeg();
                        }

                        friendName = contentMes;
                        break;
                    //MP3
                    case 8:
                        friendName = contentMes;
                        ImgWendangSource = MP3.Source;
                        if (mesShow)
                        {
                            SelfMP3.Visibility = Visibility.Visible;
                            if (fl == 0)
                            {
                                xseyp.Visibility = Visibility.Hidden;
                                Loading(xseyp, false);
                            }
                            else if (fl == 1)
                            {
                                xseyp.Visibility = Visibility.Visible;
                                Loading(xseyp, true, 20, 20);
                            }
                            else if (fl == 2)
                            {
                                xseyp.Visibility = Visibility.Hidden;
                                Loading(xseyp, false);
                            }
                        }
                        else
                        {
                            OtherMP3.Visibility = Visibility.Visible;
                        }
                        break;
                    // File message with an icon chosen by extension; the spinner handling is the
                    // same as in case 2.
                    case 6:
                        //文档
                        if (mesShow)
                        {
                            SelfWendang.Visibility = Visibility.Visible;
                            if (fl == 0)
                            {
                                xsewend.Visibility = Visibility.Hidden;
                                Loading(xsewend, false);
                            }
                            else if (fl == 1)
                            {
                                xsewend.Visibility = Visibility.Visible;
                                Loading(xsewend, true, 20, 20);
                            }
                            else if (fl == 2)
                            {
                                xsewend.Visibility = Visibility.Hidden;
                                Loading(xsewend, false);
                            }
                        }
                        else
                        {
                            OtherWendang.Visibility = Visibility.Visible;
                        }
                        // The extension is matched by substring, ignoring case, so ".docx" matches
                        // "DOC" and ".xlsx" matches "XLS". The order of the checks decides which
                        // icon wins. PowerPoint is looked up in the FileExtensions.ppt collection instead,
                        // and anything else falls back to the unknown-file icon.
                        houzhui = System.IO.Path.GetExtension(contentMes);
                        // contentMes must not be null here: Path.GetExtension(null) returns null
                        // and ToUpper would then throw. A name with no extension gives "", which
                        // matches none of the substring checks.
                        if (houzhui.ToUpper().Contains("txt".ToUpper()))
                        {
                            ImgWendangSource = txt1.Source;
                        }
                        else if (houzhui.ToUpper().Contains("doc".ToUpper()))
                        {
                            ImgWendangSource = word1.Source;
                        }
                        else if (houzhui.ToUpper().Contains("xls".ToUpper()))
                        {
                            ImgWendangSource = excel1.Source;
                        }
                        else if (houzhui.ToUpper().Contains("pdf".ToUpper()))
                        {
                            ImgWendangSource = pdf1.Source;
                        }
                        else if (FileExtensions.ppt.Contains(houzhui.ToUpper()))
                        {
                            ImgWendangSource = ppt1.Source;
                        }
                        else
                        {
                            ImgWendangSource = weizhi1.Source;
                        }
                        friendName = contentMes;
                        break;
                    // GIF message: fl 1 shows the loading placeholder and fl 2 the failed one. On
                    // the own side SelfGif is made visible only in the fl 0 branch, while OtherGif
                    // is made visible for every fl value.
                    case 7:
                        //是自己发送的还是对方发送的(最左上角是自己,最下角是对方)

                        if (mesShow)
                        {
                            if (fl == 1)
                            {
                                ImgWendangSource = Phojiazai.Source;
                            }
                            else if (fl == 2)
                            {
                                ImgWendangSource = Phoshibai.Source;
                            }
                            else if (fl == 0)
                            {
                                //自己
                                try
                                {
                                    // GetGifPath returns a local file path that is wrapped as a
                                    // URI for the BitmapImage. Any exception during fetch or
                                    // decode falls back to the failure image, and sizing then runs
                                    // on that placeholder.
                                    var zip = await IMImage.GetGifPath(fileUrl, Path.GetFileName(fileUrl));
                                    ImgWendangSource = new BitmapImage(new Uri(zip));
                                }
                                catch (Exception e)
                                {
                                    ImgWendangSource = Phoshibai.Source;
                                }
                                // Fitted with the same 150 rule as photos; in the small-image
                                // branch segif keeps the size just set from the image.
                                segif.Width = ImgWendangSource.Width;
                                segif.Height = ImgWendangSource.Height;

                                if (ImgWendangSource.Height > 150 || ImgWendangSource.Width > 150)
                                {
                                    if (ImgWendangSource.Height > ImgWendangSource.Width)
                                    {
                                        SelfGif.Height = 150;
                                        segifbg.Height = 150;
                                        segif.Height = 150;
                                        segif.Width = ImgWendangSource.Width / (ImgWendangSource.Height / 150);
                                    }
                                    else
                                    {

                                        segif.Width = 150;
                                        segif.Height = ImgWendangSource.Height / (ImgWendangSource.Width / 150);
                                        SelfGif.Height = segif.Height;
                                        segifbg.Height = segif.Height;
                                    }
                                }
                                else
                                {
                                    segifbg.Height = ImgWendangSource.Height;
                                    SelfGif.Height = ImgWendangSource.Height;
                                }
                                segif.Margin = new Thickness(0);
                                segifbg.Background = this.Background;
                                SelfGif.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            //对方
                            if (fl == 1)
                            {
                                ImgWendangSource = Phojiazai.Source;
                            }
                            else if (fl == 2)
                            {
                                ImgWendangSource = Phoshibai.Source;
                            }
                            else if (fl == 0)
                            {
                                try
                                {
                                    var zip = await IMImage.GetGifPath(fileUrl, Path.GetFileName(fileUrl));
                                    ImgWendangSource = new BitmapImage(new Uri(zip));
                                }
                                catch (Exception e)
                                {
                                    ImgWendangSource = Phoshibai.Source;
                                }
                                otgif.Width = ImgWendangSource.Width;
                                otgif.Height = ImgWendangSource.Height;
                                // Same 150 fit for received GIFs; testing Width first does not
                                // change the result, since either side over 150 triggers the fit.
                                if (ImgWendangSource.Width > 150 || ImgWendangSource.Height > 150)
                                {
                                    if (ImgWendangSource.Height > ImgWendangSource.Width)
                                    {
                                        otgif.Height = 150;
                                        otgifbg.Height = 150;
                                        OtherGif.Height = 150;
                                        otgif.Width = ImgWendangSource.Width / (ImgWendangSource.Height / 150);
                                    }
                                    else
                                    {

                                        otgif.Width = 150;
                                        otgif.Height = ImgWendangSource.Height / (ImgWendangSource.Width / 150);
                                        otgifbg.Height = otgif.Height;
                                        OtherGif.Height = otgif.Height;
                                    }
                                }
                                else
                                {
                                    otgifbg.Height = ImgWendangSource.Height;
                                    OtherGif.Height = ImgWendangSource.Height;
                                }
                                otgifbg.Background = this.Background;
                                otgif.Margin = new Thickness(0, 0, 0, 0);
                            }
                            OtherGif.Visibility = Visibility.Visible;
                        }
                        break;
                    // System notice: the own-side bubble is hidden and the notice row shows
                    // contentMes on its own, with both surrounding text parts cleared. GetTime
                    // runs on times even when it is null or empty.
                    case 100:
                        self.Visibility = Visibility.Hidden;
                        ft.Visibility = Visibility.Visible;
                        je.Visibility = Visibility.Visible;
                        fr.Visibility = Visibility.Visible;
                        tiem.Content = GetTime(times);
                        n1.Text = "";
                        n2.Text = "";
                        Name.Text = contentMes;
                        break;
                    // Friend-added notice: the name sits between the text parts that read "you
                    // have added" and "as a friend".
                    case 101:
                        self.Visibility = Visibility.Hidden;
                        ft.Visibility = Visibility.Visible;
                        je.Visibility = Visibility.Visible;
                        fr.Visibility = Visibility.Visible;
                        tiem.Content = GetTime(times);
                        n1.Text = "你已添加了";
                        n2.Text = "为好友";
                        Name.Text = contentMes;
                        break;
                }
            }
        }

        /// <summary>
        /// 是否有加载页面
        /// </summary>
        /// <param name="isshow">是否展示</param>
        /// <param name="w">加载页面宽度</param>
        /// <param name="h">加载页面高度</param>
        private void Loading(FrameworkElement sp, bool isshow = true, double w = 0, double h = 0)
        {
            // il and loading refer to the same Image; both names are used below.
            Image il = loading;
            if (isshow)
            {
                if (pre.Children.Contains(loading))
                {
                    loading.Width = w;
                    loading.Height = h;
                    pre.Children.Remove(loading);
                    if (sp is StackPanel)
                    {
                        (sp as StackPanel).Children.Add(il);
                    }
                    if (sp is System.Windows.Controls.Border)
                    {
                        (sp as System.Windows.Controls.Border).Child = loading;
                    }
                }
            }
            else
            {
                // Hiding returns early when the StackPanel lacks the spinner or the Border has no
                // child, so repeated hide calls leave pre as it is. Otherwise the spinner is
                // detached, or the Border's child cleared, and the image goes back into pre.
                if (sp is StackPanel)
                {
                    if (!(sp as StackPanel).Children.Contains(loading))
                    {
                        return;
                    }
                    (sp as StackPanel).Children.Remove(loading);
                }
                if (sp is System.Windows.Controls.Border)
                {
                    if ((sp as System.Windows.Controls.Border).Child == null)
                    {
                        return;
                    }
                    (sp as System.Windows.Controls.Border).Child = null;
                }
                pre.Children.Add(il);
            }
        }

        /// <summary>
        /// Makes sure a file named fileName exists in the GIF folder, creating the folder if
        /// needed. An existing file counts as done and returns true without any download. Otherwise
        /// url is sent as the id query value to the file-server download endpoint and the stream is
        /// written through IMRecord.dowloadStre. It returns false on a null stream, and any
        /// exception is logged and also gives false.
        /// </summary>
        public async Task<bool> yulanAsync(string fileName, string url)
        {
            try
            {
                if (!Directory.Exists(IMImage.GIF_PATH))
                {
                    Directory.CreateDirectory(IMImage.GIF_PATH);
                }
                string savePath = System.IO.Path.Combine(IMImage.GIF_PATH, fileName);
                if (!File.Exists(savePath))
                {
                    // The result is cast to MemoryStream; any other stream type throws
                    // InvalidCastException, which the catch below turns into false.
                    var ms = (MemoryStream)await Http.DownloadStream(ApiUri.FileServerDownload + "?id=" + url, null, VContext.AuthorizationHeader);
                    if (ms != null)
                    {
                        IMRecord.dowloadStre(ms, savePath);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                //记录异常
                VLoggin.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Copies the 17 record fields from a TImchart without drawing anything; showCAsync must
        /// run afterwards for the view to change. username, surfaceName, Lockname, time and houzhui
        /// are left as they were.
        /// </summary>
        public void Change(TImchart tm)
        {
            this.msgType = tm.msgType;
            this.userId = tm.userId;
            this.createUserId = tm.createUserId;
            this.id = tm.id;
            this.groupId = tm.groupId;
            this.myPho = tm.myPho;
            this.oterPho = tm.oterPho;
            this.contnetPho = tm.contnetPho;
            this.contentMes = tm.contentMes;
            this.xingbiFname = tm.xingbiFname;
            this.fileUrl = tm.fileUrl;
            this.guid = tm.guid;
            this.ctime = tm.ctime;
            this.filesize = tm.filesize;
            this.times = tm.times;
            this.NewFriname = tm.NewFriname;
            this.coins = tm.coins;
        }

        /// <summary>
        /// Builds a new TImchart from the same 17 fields that Change copies in, so
        /// Change(ReChange()) leaves those fields unchanged.
        /// </summary>
        public TImchart ReChange()
        {
            return new TImchart
            {
                msgType = this.msgType,
                userId = this.userId,
                createUserId = this.createUserId,
                id = this.id,
                groupId = this.groupId,
                myPho = this.myPho,
                oterPho = this.oterPho,
                contnetPho = this.contnetPho,
                contentMes = this.contentMes,
                xingbiFname = this.xingbiFname,
                fileUrl = this.fileUrl,
                guid = this.guid,
                ctime = this.ctime,
                filesize = this.filesize,
                times = this.times,
                NewFriname = this.NewFriname,
                coins = this.coins
            };
        }

        #region 视频

        /// <summary>
        /// 视图层播放视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sevi_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void sevidd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void sevide_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        #endregion
    }
}
