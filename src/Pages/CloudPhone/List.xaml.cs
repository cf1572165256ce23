/*
 * WPF page code-behind that lists the user's cloud phones as PhoneItem cards and handles each
 * card's actions: opening a winPushFlow window, file upload, rename, reboot, factory reset and
 * navigation. Reflush fetches the list through CloudPhoneBLL and passes it to locker, which lets
 * one ShowPhoneList run start at a time. ShowPhoneList rebuilds phones and PhoneNameList, then
 * either binds the cards or shows the trial or purchase panel when the list is empty. Refreshes
 * come from page load, the loop timer, WebSocket notices and the end of most actions. The static
 * EnablePhones list keeps reboot and reset overlays alive across list rebuilds and page instances.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    
    public partial class List : Page
    {
        
        /// <summary>
        /// Cards bound to listPhoneList; BtnOperate_Click also hands this same list instance to
        /// winPushFlow, so clearing it empties what that window sees as well.
        /// </summary>
        private List<PhoneItem> phones = new List<PhoneItem>();
        /// <summary>
        /// Static, so it outlives this page: each entry marks a phone by PhoneName as busy (reboot
        /// type 0, reset type 1) until its background wait ends, and ShowPhoneList re-applies the
        /// overlay from it on every rebuild.
        /// </summary>
        private static List<EnablePhone> EnablePhones = new List<EnablePhone>();

        /// <summary>
        /// Refresh timer; it is stopped in List_Unloaded.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer loopTimer;

        private VWebSocket ws;
        /// <summary>
        /// The one push-flow window opened from this page, or null; BtnOperate_Click, rename,
        /// reboot and reset all check it before acting.
        /// </summary>
        public winPushFlow winPushFlow;
        private winUploadFile winUploadFile;

        /// <summary>
        /// Names of phones that can be entered (not expired, areaStatus 0, 1 or 4), used as the
        /// phone picker source in winPushFlow; rebuilt on every ShowPhoneList.
        /// </summary>
        private List<string> PhoneNameList = new List<string>();
        /// <summary>
        /// Start time of the last connect attempt, set 10 seconds in the past so the first connect
        /// is never held back by the 5-second gap BtnOperate_Click keeps between connects.
        /// </summary>
        private DateTime ConnectDt = DateTime.Now.AddSeconds(-10);
        private object ob = new object();

        public List()
        {
            InitializeComponent();

            // The callback stores the timer it receives in loopTimer so List_Unloaded can stop
            // that instance, then reloads the list; 30 * 1000 is 30,000.
            loopTimer = VTimer.Timer(30 * 1000, (System.Windows.Threading.DispatcherTimer ti) =>
            {
                loopTimer = ti;
                ReLoad();
            });

            // Stops the timer when the page leaves the visual tree, so an unloaded page no longer
            // refreshes itself.
            this.Unloaded += List_Unloaded;
        }

        private void List_Unloaded(object sender, RoutedEventArgs e)
        {
            // Copied to a local first so the null check and the stop act on the same instance.
            var _timer = loopTimer;
            if (_timer == null)
            {
                return;
            }

            CommonEx.StopX(_timer);
        }

        #region BottonButton
        /// <summary>
        /// 真机试用
        /// </summary>
        void CutDefaultFree(bool HasCardTrial)
        {
            // Both handlers are removed first so repeated calls never stack handlers; exactly one
            // of the two buttons gets a handler and a height of 38 below.
            GoumaiBt.Click -= GoumaiClickBt;
            ShiyongBt.Click -= ShiyongBt_Click;

            spDefaultFree.Visibility = Visibility.Visible;
            // NaN height lets the panel size to its content after it may have been collapsed.
            spDefaultFree.Height = double.NaN;

            // True shows the trial card: the larger image and the ShiyongBt button. False shows
            // the purchase image and GoumaiBt.
            if (HasCardTrial)
            {
                spDefaultFree.SetValue(Canvas.LeftProperty, 280.0);
                // The panel sits higher when the banner carousel is visible (Top 60 here, 120
                // without it), so the result depends on whether BannerGet has already finished.
                if (xImageLoop.Visibility == Visibility.Visible)
                {
                    spDefaultFree.SetValue(Canvas.TopProperty, 60.0);
                }
                else
                {
                    spDefaultFree.SetValue(Canvas.TopProperty, 120.0);
                }
                // Right and Bottom are cleared so only Left and Top place the panel on the Canvas.
                spDefaultFree.SetValue(Canvas.RightProperty, double.NaN);
                spDefaultFree.SetValue(Canvas.BottomProperty, double.NaN);

                imgDefaultFree.Source = new BitmapImage(new Uri("../../Resource/Images/mianfei_icon.png", UriKind.Relative));
                imgDefaultFree.Width = 200;
                imgDefaultFree.Height = 234;

                ShiyongBt.Height = 38;
                GoumaiBt.Height = 0;

                ShiyongBt.Click += ShiyongBt_Click;
            }
            else
            {
                spDefaultFree.SetValue(Canvas.LeftProperty, 280.0);
                // Purchase variant: Top is 90 with the banner showing and 140 without it.
                if (xImageLoop.Visibility == Visibility.Visible)
                {
                    spDefaultFree.SetValue(Canvas.TopProperty, 90.0);
                }
                else
                {
                    spDefaultFree.SetValue(Canvas.TopProperty, 140.0);
                }
                spDefaultFree.SetValue(Canvas.RightProperty, double.NaN);
                spDefaultFree.SetValue(Canvas.BottomProperty, double.NaN);

                imgDefaultFree.Source = new BitmapImage(new Uri("../../Resource/Images/goumai_pic.png", UriKind.Relative));
                imgDefaultFree.Width = 150;
                imgDefaultFree.Height = 111;

                ShiyongBt.Height = 0;
                GoumaiBt.Height = 38;

                GoumaiBt.Click += GoumaiClickBt;
            }
        }


        private async void ShiyongBt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VLoding.Loading(true);
                // Requests the trial card and returns the phones to show afterwards; an empty list
                // triggers only a warning toast, and the list is still passed on.
                List<CloudPhoneObj> CloudPhoneObjList = await CloudPhoneBLL.GetCardTrial();
                VLoding.Loading(false);

                if (CloudPhoneObjList.Count <= 0)
                {
                    VToastBox.Show(this, "网络异常，请稍后再试", 60, 170, 2000, VToastState.Warning);
                }

                // Passes false so no trial panel is requested, then clears the global flag so
                // later Reflush calls also pass false.
                locker(CloudPhoneObjList, false);
                VContext.HCardTrial = false;
            }
            catch (Exception ex)
            {
                // Any failure, including from the request, is only written to the console.
                Console.WriteLine(ex);
            }
        }

        private void GoumaiClickBt(object sender, RoutedEventArgs e)
        {
            // Opens the buy-and-renew menu, passing 2 to SelectedMenuNew; imgDefaultFreeBtn uses
            // the same call.
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2);
        }

        /// <summary>
        /// Same flow as ShiyongBt_Click, with a different warning text when the trial list comes
        /// back empty.
        /// </summary>
        private async void CardTrial_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                VLoding.Loading(true);
                List<CloudPhoneObj> CloudPhoneObjList = await CloudPhoneBLL.GetCardTrial();
                VLoding.Loading(false);

                if (CloudPhoneObjList.Count <= 0)
                {
                    VToastBox.Show(this, "获取试用资格失败", 60, 170, 2000, VToastState.Warning);
                }

                locker(CloudPhoneObjList, false);
                VContext.HCardTrial = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        #endregion

        private void BuyPhone_Click(object sender, MouseButtonEventArgs e)
        {
            // Opens the buy-and-renew menu through SelectedMenu, which takes no second argument
            // here.
            VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdBuyAndRenew);
        }

        /// <summary>
        /// 显示手机列表
        /// </summary>
        private async void ShowPhoneList(List<CloudPhoneObj> CloudPhoneObjList, bool HasCardTrial)
        {
            // Both areas are hidden while rebuilding; the end of the method shows exactly one of
            // them again.
            scrolls.Visibility = Visibility.Hidden;
            spDefaultFree.Visibility = Visibility.Hidden;
            phones.Clear();
            PhoneNameList.Clear();
            Console.WriteLine(PhoneNameList.Count + "        0");
            // Turns each CloudPhoneObj into a PhoneItem card, working out the remaining-time text
            // and colour from validTime and exceptTime.
            foreach (var PhoneObj in CloudPhoneObjList)
            {
                int ivalid = PhoneObj.validTime;

                string ss = "";
                string vts = "#999999";
                bool OverTiem = false;
                // validTime of zero or less means expired: red colour, OverTiem set, and the
                // server's readme text shown in place of a countdown.
                if (ivalid <= 0)
                {
                    vts = "#F04646";
                    OverTiem = true;
                    ss = PhoneObj.readme;
                }
                else
                {
                    DateTime dt;
                    // If exceptTime does not parse, dt stays DateTime.MinValue, the block below is
                    // skipped and the text stays empty in grey.
                    DateTime.TryParse(PhoneObj.exceptTime, out dt);

                    if (dt != DateTime.MinValue)
                    {
                        // Example: with 5 days 3 hours left the text is " 5天3小时" in grey. With 1
                        // day 2 hours 30 minutes left it turns red and adds minutes. Under a day
                        // it shows hours and minutes, and under an hour minutes only.
                        TimeSpan ts1 = dt - DateTime.Now;
                        if (ts1.Days >= 3)
                        {
                            ss = $" {ts1.Days}天{ts1.Hours}小时";
                        }
                        else
                        {
                            vts = "#F04646";
                            if (ts1.Days > 0)
                            {
                                // ss is still empty at this point, so the += gives the same result
                                // as =.
                                ss += $" {ts1.Days}天{ts1.Hours}小时{ts1.Minutes}分";
                            }
                            else if (ts1.Hours > 0)
                            {
                                ss = $" {ts1.Hours}小时{ts1.Minutes}分";
                            }
                            else
                            {
                                ss = $" {ts1.Minutes}分";
                            }
                        }
                    }
                }
                PhoneItem PhoneObj1 = new PhoneItem
                {
                    userCardId = PhoneObj.id,
                    UserName = PhoneObj.username,
                    PhoneName = PhoneObj.diskName,
                    phoneAuthStatus = PhoneObj.phoneAuthStatus.ToInt32(),
                    authPhone = PhoneObj.authPhone.ToInt32(),
                    ValidDays = ss,
                    ValidTimeColor = vts,
                    ValidTimeStringColor = (ivalid <= 0) ? "#999999" : vts,
                    SN = PhoneObj.sn,
                    IP = PhoneObj.exIp,
                    Port = PhoneObj.exPort.ToInt32(),
                    OverTiem = OverTiem,
                    areaStatus = PhoneObj.areaStatus,
                    areaId = PhoneObj.areaId,
                    areaName = PhoneObj.areaName,
                    screenShareStatus = PhoneObj.screenShareStatus,
                    backupStatus = PhoneObj.backupStatus,
                    snapRecoveryStatus = PhoneObj.snapRecoveryStatus,
                    roomExtranetIp = PhoneObj.roomExtranetIp,
                };

                // A VIP or SVIP purchase type sets a badge icon; any other value leaves phonetype
                // unset.
                if (PhoneObj.buyVipType == "VIP")
                {
                    PhoneObj1.phonetype.Source = new Uri("pack://application:,,,/Resource/Svgs/xingdong_icon.xaml");
                }
                if (PhoneObj.buyVipType == "SVIP")
                {
                    PhoneObj1.phonetype.Source = new Uri("pack://application:,,,/Resource/Svgs/xingyao_icon.xaml");
                }
                // Only phones that have not expired and have areaStatus 0, 1 or 4 can be picked in
                // winPushFlow.
                if (!PhoneObj1.OverTiem)
                {
                    //是否在线(状态 0在线 1离线 2关机 3待机 4异常)
                    if (PhoneObj.areaStatus == 0 || PhoneObj.areaStatus == 1 || PhoneObj.areaStatus == 4)
                    {
                        PhoneNameList.Add(PhoneObj1.PhoneName);
                    }
                }

                // Restores the busy overlay for a phone whose reboot or reset wait is still
                // running, so a refresh in that window does not show it as ready early.
                EnablePhone enablePhone = EnablePhones.FirstOrDefault(i => i.PhoneName == PhoneObj1.PhoneName);
                if (enablePhone != null)
                {
                    PhoneObj1.Loading(true, enablePhone.EnableTypeMsg, enablePhone.EnableType);
                }
                else
                {
                    PhoneObj1.Loading(false, "", -1);
                }

                // Handlers are attached to freshly created cards on every rebuild; Page_Unloaded
                // detaches all of them except the xb2 lambda.
                PhoneObj1.btnUpload.Click += BtnUpload_Click;
                PhoneObj1.btnOperate.Click += BtnOperate_Click;
                // Clicking xb2 does the same as the enter button; it passes btnOperate as sender
                // so BtnOperate_Click can read the card from its DataContext.
                PhoneObj1.xb2.MouseLeftButtonDown += (s, e) => { BtnOperate_Click(PhoneObj1.btnOperate, null); };
                PhoneObj1.btnReset.Click += BtnReset_Click;
                PhoneObj1.btnRestart.Click += BtnRestart_Click;
                PhoneObj1.btnRewen.Click += BtnRewen_Click;
                PhoneObj1.btnUpdateName.Click += BtnUpdateName_Click;


                phones.Add(PhoneObj1);
            }

            // With no phones, the server is asked whether a trial is available, and that answer,
            // not the HasCardTrial argument, picks the panel variant.
            if (phones.Count <= 0)
            {
                bool HasTrial = await CloudPhoneBLL.GetTrail();
                CutDefaultFree(HasTrial);
            }
            else
            {
                scrolls.Visibility = Visibility.Visible;
            }

            // phones is the same List instance each time, so ItemsSource is set to null first;
            // assigning the same reference again would not rebuild the items.
            listPhoneList.ItemsSource = null;
            listPhoneList.ItemsSource = phones;
        }

        private void OnaccountAuthResult(string data)
        {
            // Handler for the "accountAuth" WebSocket message; a payload that does not deserialize
            // is ignored.
            var result = data.Json<AccoutAuth>();
            if (result != null)
            {
                // Marshalled to the UI thread because it creates a dialog.
                this.Dispatcher.Invoke(() =>
                {
                    // Masks the middle four digits of the first 11-digit run, e.g. "12345678901"
                    // becomes "123****8901".
                    string proxystr = Regex.Replace(result.mainUser, @"(\d{3})\d{4}(\d{4})", "$1****$2");
                    VDialogBox.Show(VWindow.MainWindow, "您获得 " + proxystr + " 授权给您一台云手机", "获取到云手机", MessageBoxButton.OK, "好的");
                });
            }
        }


        /// <summary>
        /// 刷新手机列表
        /// </summary>
        public void ReLoad()
        {
            // Runs the whole load path again with a null event args: list fetch, WebSocket
            // registration and banner fetch.
            Page_Loaded(this, null);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The list fetch is async and only started here; the registrations below run before it
            // finishes.
            Reflush();

            ws = VWindow.WebSocket;
            // Handlers are registered on the shared WebSocket each time this runs;
            // siteSwitchNotice triggers a full ReLoad on the UI thread.
            ws.RegisterMessageEvent("accountAuth", OnaccountAuthResult);
            ws.RegisterMessageEvent("switchCard", switchCardResult);

            ws.RegisterMessageEvent("siteSwitchNotice", (x) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    ReLoad();
                });
            });
            BannerGet();
        }

        private async void BannerGet()
        {
            // Fetches the banner list; the carousel stays hidden when the call fails or returns no
            // banners, and the list keeps its previous height.
            string str = await Http.GetAsync(ApiUri.BannerGet, "application/json", VContext.AuthorizationHeader);
            ApiResult<List<Banner>> res = str.Json<ApiResult<List<Banner>>>();
            xImageLoop.Visibility = Visibility.Hidden;
            if (!res.IsSuccess)
            {
                return;
            }
            List<Banner> lis = res.As();
            if (lis.Count == 0)
            {
                return;
            }
            xImageLoop.BindSource = null;
            // With banners present the list area shrinks to 390 to make room for the carousel.
            scrolls.Height = 390;
            foreach (Banner b in lis)
            {
                // Slashes are trimmed from both ends before the file-server URL is built, e.g.
                // "/group1/a.png/" becomes "group1/a.png"; Params JSON is parsed into BParams for
                // each banner.
                b.ImageSource = new BitmapImage(new Uri(ApiUri.GetFileServer(b.fdfsUrlOne.Trim(new char[] { '/' })) ?? ""));
                b.BParams = b.Params.Json<BannerParams>();
            }
            xImageLoop.Visibility = Visibility.Visible;
            xImageLoop.DisplayMember = "ImageSource";
            xImageLoop.BindSource = lis;
            // Shows the promotion area and hides gtishi once the carousel has content.
            PromotionAdv.Visibility = Visibility.Visible;
            gtishi.Visibility = Visibility.Hidden;
        }

        private void closeImg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both this handler and okBtn_Click shut down the whole application.
            App.Current.Shutdown();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }

        private void switchCardResult(string data)
        {
            var result = data.Json<switchResult>();
            // Only a message whose type is "switchCard" refreshes the list, on the UI thread.
            if (result.type == "switchCard")
            {
                this.Dispatcher.Invoke(() =>
                {
                    Reflush();
                });
            }
        }


        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        private async void Reflush()
        {
            // Fetches the current phone list, then renders it through locker with the global trial
            // flag.
            List<CloudPhoneObj> CloudPhoneObjList = await CloudPhoneBLL.GetCloudPhoneObjs();

            locker(CloudPhoneObjList, VContext.HCardTrial);
        }

        /// <summary>
        /// Static, so the guard is shared by every List instance.
        /// </summary>
        private static int Interlocker = 0;
        public void locker(List<CloudPhoneObj> CloudPhoneObjList, bool HasCardTrial)
        {
            // Exchange returns the old value: 0 means this call took the guard and renders; 1
            // means a render is in progress and this call's list is dropped, not queued.
            if (Interlocked.Exchange(ref Interlocker, 1) == 0)
            {
                // ShowPhoneList is async void, so control comes back here at its first await (only
                // when the list is empty) and the guard is released at that point.
                ShowPhoneList(CloudPhoneObjList, HasCardTrial);

                Interlocked.Exchange(ref Interlocker, 0);
            }
        }

        #region  手机操作按钮事件
        /// <summary>
        /// 更改手机昵称
        /// </summary>
        private async void BtnUpdateName_Click(object sender, RoutedEventArgs e)
        {
            // The card is found through the button's DataContext, the PhoneItem it is bound to.
            PhoneItem phoneItem = ((Button)sender).DataContext as PhoneItem;

            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding.Loading(true);
            // The phone is fetched again before the dialog; null means it no longer exists or the
            // request failed, so the server message is shown and the list refreshed.
            CloudPhoneObj PhoneObj = await CloudPhoneBLL.GetPhoneObj(phoneItem.userCardId.ToInt32(), Msg);
            VLoding.Loading(false);
            if (PhoneObj == null)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                Reflush();
                return;
            }

            winUpdatePhoneName xJurisdictionEdit = new winUpdatePhoneName();
            xJurisdictionEdit.Owner = VWindow.MainWindow;
            xJurisdictionEdit.OldName = PhoneObj.diskName;
            xJurisdictionEdit.SN = PhoneObj.sn;
            // Modal dialog; NewPhoneName stays null unless the rename was completed.
            xJurisdictionEdit.ShowDialog();
            xJurisdictionEdit.Owner.Activate();
            if (xJurisdictionEdit.NewPhoneName != null)
            {
                if (winPushFlow != null)
                {
                    // Renames the entry in the picker list shared with an open winPushFlow.
                    // Example: [A, B, C] with B renamed to N removes B (index 1) and inserts N at
                    // index 0, giving [N, A, C]; index 0 stays at 0.
                    int oldIndex = PhoneNameList.IndexOf(xJurisdictionEdit.OldName);
                    if (oldIndex >= 0)
                    {
                        PhoneNameList.Remove(xJurisdictionEdit.OldName);
                        PhoneNameList.Insert((oldIndex == 0 ? 0 : oldIndex - 1), xJurisdictionEdit.NewPhoneName);
                    }
                    winPushFlow.xPhoneList.DataSource = PhoneNameList;
                    // If the window was showing the renamed phone, its current name and selection
                    // follow the new name; otherwise its own selection is set again after the
                    // rebind.
                    if (winPushFlow.sCru == xJurisdictionEdit.OldName)
                    {
                        winPushFlow.sCru = xJurisdictionEdit.NewPhoneName;
                        winPushFlow.xPhoneList.SelectedValue = xJurisdictionEdit.NewPhoneName;
                    }
                    else
                    {
                        winPushFlow.xPhoneList.SelectedValue = winPushFlow.sCru;
                    }
                }
            }

            Reflush();

        }

        private void BtnRewen_Click(object sender, RoutedEventArgs e)
        {
            PhoneItem phoneItem = (sender as Button).DataContext as PhoneItem;

            // Opens the main window's xPhoneList menu with index 1, passing the card's phone name.
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.xPhoneList, 1, phoneItem.PhoneName);
        }

        /// <summary>
        /// 重启手机
        /// </summary>
        private async void BtnRestart_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            PhoneItem phoneItem = btn.DataContext as PhoneItem;

            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding.Loading(true);
            // The phone is fetched again first; if it is gone, the server message is shown and the
            // list refreshed.
            CloudPhoneObj PhoneObj = await CloudPhoneBLL.GetPhoneObj(phoneItem.userCardId.ToInt32(), Msg);
            VLoding.Loading(false);
            if (PhoneObj == null)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                Reflush();
                return;
            }

            // Confirmation text built from Runs so the phone name can be shown in blue.
            Run[] st = new Run[]
            {
                new Run(){ Text="是否重启 " },
                new Run(){ Text= phoneItem.PhoneName,Foreground= CommonEx.Brush("#0886F5")},
                new Run(){ Text=" 云手机?"},
            };
            bool i = VDialogBox.Show(st, "系统消息", MessageBoxButton.OKCancel);
            if (i)
            {
                // When this card's upload window has an SN, its Button_Click handler is called
                // directly before the reboot request is sent.
                if (phoneItem.winUploadFile.SN != "")
                {
                    phoneItem.winUploadFile.Button_Click(null, null);
                }

                VLoding.Loading(true);
                bool b = await CloudPhoneBLL.Reboot(PhoneObj.sn, PhoneObj.id);
                VLoding.Loading(false);

                // On success the card shows the reboot overlay (type 0); on failure an error toast
                // is shown and nothing else changes.
                if (b)
                {
                    phoneItem.Loading(true, "正在重启...", 0);
                }
                else
                {
                    VToastBox.Show(this, "重启失败", 60, 170, 2000, VToastState.Error);
                    return;
                }

                if (winPushFlow != null)
                {
                    // A winPushFlow attached to the rebooting phone is closed and dropped.
                    if (winPushFlow.Sn == PhoneObj.sn)
                    {
                        winPushFlow.closeImage_MouseLeftButtonDown(null, null);
                        winPushFlow = null;
                    }
                }


                // Recorded in the static list so list rebuilds during the wait keep the overlay.
                EnablePhones.Add(new EnablePhone { PhoneName = phoneItem.PhoneName, EnableTypeMsg = "正在重启...", EnableType = 0 });

                // Background wait of just over 20 seconds, checked once a second, then the overlay
                // is cleared on the UI thread.
                ThreadPool.QueueUserWorkItem(s =>
                {
                    try
                    {
                        DateTime dtN = DateTime.Now;
                        while (true)
                        {
                            if ((DateTime.Now - dtN).TotalSeconds > 20)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            // Removes the first entry with this phone name, the one this wait
                            // added if no other entry shares the name.
                            EnablePhone enablePhone = EnablePhones.FirstOrDefault(i => i.PhoneName == phoneItem.PhoneName);
                            if (enablePhone != null)
                            {
                                EnablePhones.Remove(enablePhone);
                            }

                            // Looks up whichever List page is current, not this instance, because
                            // the page may have been rebuilt during the wait; its private phones
                            // is reachable because it is the same class.
                            List pl = VWindow.GetCurenntPage<List>() as List;
                            if (pl != null)
                            {
                                PhoneItem phoneItem1 = pl.phones.FirstOrDefault(i => i.PhoneName == phoneItem.PhoneName);
                                if (phoneItem1 != null)
                                {
                                    // Clears the overlay on the current card with the same name,
                                    // if that card still exists.
                                    phoneItem1.Loading(false, "进入云手机", -1);
                                }
                            }
                        });
                    }
                    catch (LogoutException err)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ((App)App.Current).OFFLineException(err);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 恢复手机出厂
        /// </summary>
        private async void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            PhoneItem phoneItem = btn.DataContext as PhoneItem;

            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding.Loading(true);
            // The phone is fetched again first, as in the other card actions.
            CloudPhoneObj PhoneObj = await CloudPhoneBLL.GetPhoneObj(phoneItem.userCardId.ToInt32(), Msg);
            VLoding.Loading(false);
            if (PhoneObj == null)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                Reflush();
                return;
            }

            // Unlike reboot, a reset is refused while a winPushFlow is attached to this phone; the
            // user must close it first.
            if (winPushFlow != null)
            {
                if (winPushFlow.Sn == phoneItem.SN)
                {
                    VDialogBox.Show("云手机当前打开了预览窗口，请先关闭" + phoneItem.PhoneName + "云手机预览窗口再进行恢复出厂操作。", "系统消息", MessageBoxButton.OKCancel);
                    return;
                }
            }

            // Asks for confirmation; cancelling does nothing.
            bool i = VDialogBox.Show("恢复出厂将清除云手机上的所有数据，建议谨慎使用。", "系统消息", MessageBoxButton.OKCancel);
            if (i)
            {
                VLoding.Loading(true);
                bool b = await CloudPhoneBLL.Reset(PhoneObj.sn, PhoneObj.id);
                VLoding.Loading(false);

                if (b)
                {
                    // On success the card shows the reset overlay (type 1).
                    phoneItem.Loading(true, "恢复出厂...", 1);
                }
                else
                {
                    VToastBox.Show(this, "恢复出厂失败", 60, 170, 2000, VToastState.Error);
                    return;
                }

                // The saved sharpness setting for this phone is reset either way: through the open
                // window, which is then closed, when it belongs to this phone, or directly through
                // RecoverSharpness.
                if (winPushFlow != null)
                {
                    if (winPushFlow.Sn == PhoneObj.sn)
                    {
                        winPushFlow.RecoverSharpness();
                        winPushFlow.closeImage_MouseLeftButtonDown(null, null);
                        winPushFlow = null;
                    }
                    else
                    {
                        RecoverSharpness(PhoneObj.sn);
                    }
                }
                else
                {
                    RecoverSharpness(PhoneObj.sn);
                }


                // Same pattern as reboot, with type 1 and a wait of just over 30 seconds.
                EnablePhones.Add(new EnablePhone { PhoneName = phoneItem.PhoneName, EnableTypeMsg = "恢复出厂...", EnableType = 1 });

                ThreadPool.QueueUserWorkItem(s =>
                {
                    try
                    {
                        DateTime dtN = DateTime.Now;
                        while (true)
                        {
                            if ((DateTime.Now - dtN).TotalSeconds > 30)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            EnablePhone enablePhone = EnablePhones.FirstOrDefault(i => i.PhoneName == phoneItem.PhoneName);
                            if (enablePhone != null)
                            {
                                EnablePhones.Remove(enablePhone);
                            }

                            List pl = VWindow.GetCurenntPage<List>() as List;
                            if (pl != null)
                            {
                                PhoneItem phoneItem1 = pl.phones.FirstOrDefault(i => i.PhoneName == phoneItem.PhoneName);
                                if (phoneItem1 != null)
                                {
                                    phoneItem1.Loading(false, "进入云手机", -1);
                                }
                            }
                        });
                    }
                    catch (LogoutException err)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ((App)App.Current).OFFLineException(err);
                        });
                    }
                });
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 恢复清晰度 
        /// </summary>
        /// <param name="Sn">手机机器码</param>
        public void RecoverSharpness(string Sn)
        {
            // 清除推流清晰度数据
            try
            {
                // Settings are stored per phone under the SN followed by "sharpness", in the
                // executable's own config file.
                string key = Sn + "sharpness";
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;
                // A missing key is added and an existing one overwritten, so the call can be
                // repeated.
                string value = "2";
                //更新相应的appSetting的键的value值           
                if (settings[key] == null)
                    settings.Add(key, value);
                else
                    settings[key].Value = value;
                // Saves only modified entries, then RefreshSection makes later
                // ConfigurationManager.AppSettings reads see the new value and not a cached one.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                // Only configuration errors are caught; other exceptions reach the caller.
                Console.WriteLine("Error writing app settings");
            }
        }

        /// <summary>
        /// 深拷贝 反射
        /// </summary>
        public static T DeepCopyByReflection<T>(T obj)
        {
            //如果是字符串或值类型则直接返回
            if (obj is string || obj.GetType().IsValueType)
                return obj;

            object retval = Activator.CreateInstance(obj.GetType());
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var field in fields)
            {
                try
                {
                    // A null field value makes the recursive call throw; the empty catch absorbs
                    // it, as it does any other failure, and leaves that field as the new
                    // instance's constructor set it.
                    field.SetValue(retval, DeepCopyByReflection(field.GetValue(obj)));
                }
                catch { }
            }
            return (T)retval;
        }

        /// <summary>
        /// 进入手机事件
        /// </summary>
        private async void BtnOperate_Click(object sender, RoutedEventArgs e)
        {
            // One push-flow window at a time: a visible one, tracked here or found through
            // VWindow, blocks the action; a hidden one is closed and dropped.
            if (winPushFlow != null || VWindow.Get<winPushFlow>() != null)
            {
                var pf = winPushFlow != null ? winPushFlow : VWindow.Get<winPushFlow>();
                if (pf.IsVisible)
                {
                    VToastBox.Show(this, "请关闭其他推流窗口", 60, 170, 2000, VToastState.Warning);
                    return;
                }
                else
                {
                    pf.Close();
                    winPushFlow = null;
                }
            }

            var btn = (Button)sender;
            PhoneItem phoneItem = btn.DataContext as PhoneItem;
            if (phoneItem == null)
            {
                return;
            }

            HttpBaseResponse Msg = new HttpBaseResponse();

            string b = "", c = "";
            int d = 0;

            DateTime connectStart = DateTime.Now;
            // A card without an SN gets a different loading message from one that has one.
            string tips = string.IsNullOrWhiteSpace(phoneItem.SN) ? $"恭迎主人归来，{Environment.NewLine}正在为您优化云机！" : "正在进入云手机...";
            VLoding2.Loading(VWindow.MainWindow, true, tips);

            CloudPhoneObj PhoneObj = await CloudPhoneBLL.GetPhoneObj(phoneItem.userCardId.ToInt32(), Msg);
            if (PhoneObj == null)
            {
                // UserAddBehaviorInfo gets 1 on the success paths below and 2 on each failure
                // path, with the start time of this attempt.
                VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                VLoding2.Loading(false);
                winPushFlow = null;
                Reflush();
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                return;
            }

            var startDT = DateTime.Now;
            int WaitSec = 30 * 1000;
            // Short delay, then the loading overlay is shown again before polling.
            await Task.Delay(100);
            VLoding2.Loading(VWindow.MainWindow, true, tips);
            // Polls GetRbd every 2 seconds until it returns data. After a failed attempt, once
            // 30,000 ms have passed since polling began, it gives up with the last server message;
            // e.g. attempts near 0, 2, 4 … 30 s.
            while (true)
            {
                RbdObj Rbd = await CloudPhoneBLL.GetRbd((int)PhoneObj.id, Msg, PhoneObj.id);
                if (Rbd != null)
                {
                    // Connection details from GetRbd replace the ones in PhoneObj; vpnStatus is
                    // kept in d for the window.
                    PhoneObj.sn = b = Rbd.sn; c = PhoneObj.exIp = Rbd.exIp; PhoneObj.exPort = Rbd.exPort; d = Rbd.vpnStatus;
                    VLoding2.Loading(false);
                    break;
                }
                if ((DateTime.Now - startDT).TotalMilliseconds < WaitSec)
                {
                    await Task.Delay(2000);
                    continue;
                }
                else
                {
                    VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                    winPushFlow = null;
                    VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                    VLoding2.Loading(false);
                    return;
                }
            }

            winPushFlow = new winPushFlow();

            winPushFlow.sCru = PhoneObj.diskName;
            winPushFlow.CurrentAreaSite = new AreaSite() { areaId = PhoneObj.areaId, areaName = PhoneObj.areaName };
            // The window shares this page's PhoneNameList and phones instances, not copies.
            winPushFlow.xPhoneList.DataSource = PhoneNameList;
            winPushFlow.xPhoneList.SelectedValue = PhoneObj.diskName;

            // Example: authPhone 0 with phoneAuthStatus 3 gives 1; authPhone 0 with
            // phoneAuthStatus 0 gives 0; any non-zero authPhone gives 2.
            int OperationType = phoneItem.authPhone != 0 ? 2 :
                (phoneItem.phoneAuthStatus == 0 ? 0 : 1);

            winPushFlow.OperationType = OperationType;
            winPushFlow.IP = PhoneObj.exIp;
            winPushFlow.Port = PhoneObj.exPort.ToInt32();
            winPushFlow.Sn = PhoneObj.sn;
            winPushFlow.userCardId = PhoneObj.id;
            winPushFlow.MobileName = PhoneObj.diskName;
            // ToClose clears the field and refreshes the list once the window closes.
            winPushFlow.ToClose += WinPushFlow_ToClose;
            winPushFlow.phones = phones;
            winPushFlow.vpnStatus = d;
            winPushFlow.roomExtranetIp = PhoneObj.roomExtranetIp;


            DateTime dtN = DateTime.Now;
            int WaitMillSec = 5 * 1000;
            // Keeps at least 5,000 ms between connect attempts: e.g. 1,800 ms after the previous
            // one, the task sleeps 3,200 ms before connecting.
            int MillSec = (dtN - ConnectDt).TotalMilliseconds.ToInt32();
            if (MillSec <= WaitMillSec)
            {
                // The task runs on the thread pool; only the sleep happens there, while Connect
                // and Show run on the UI thread through the Dispatcher.
                Task task = new Task(() =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        VLoding2.Loading(VWindow.MainWindow, true, tips);
                    });

                    Thread.Sleep(WaitMillSec - MillSec);

                    this.Dispatcher.Invoke(() =>
                    {
                        // A failed connect logs 2 and drops the window without a toast here.
                        bool bl = winPushFlow.Connect();
                        if (bl)
                        {
                            VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 1, connectStart);
                            winPushFlow.Show();

                            this.Dispatcher.Invoke(() =>
                            {
                                VLoding2.Loading(false);
                            });
                            return;
                        }
                        else
                        {
                            VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                            winPushFlow = null;
                            VLoding2.Loading(false);
                            return;
                        }
                    });
                });

                task.Start();
            }
            else
            {
                // No recent connect, so the task goes straight to the UI thread to connect.
                Task task = new Task(() =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        VLoding2.Loading(VWindow.MainWindow, true, tips);

                        bool bl = winPushFlow.Connect();
                        if (bl)
                        {
                            VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 1, connectStart);
                            winPushFlow.Show();

                            this.Dispatcher.Invoke(() =>
                            {
                                VLoding2.Loading(false);
                            });
                            return;
                        }
                        else
                        {
                            VLogic.UserAddBehaviorInfo(phoneItem.userCardId.ToString(), phoneItem.SN, 2, connectStart);
                            winPushFlow = null;
                            VLoding2.Loading(false);
                            return;
                        }
                    });
                });

                task.Start();
            }
            // Set when the connect is scheduled, not when it finishes, so the next click measures
            // its gap from this moment.
            ConnectDt = dtN;
        }

        private void WinPushFlow_ToClose(object sender, RoutedEventArgs args)
        {
            // The window is gone, so the list is refreshed to show current phone states.
            winPushFlow = null;
            Reflush();
            HttpBaseResponse Msg = new HttpBaseResponse();
        }

        /// <summary>
        /// 手机文件上传事件
        /// </summary>
        private async void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            PhoneItem phoneItem = btn.DataContext as PhoneItem;
            // Each card owns its own upload window; a second click while it is visible does
            // nothing.
            if (phoneItem.winUploadFile.IsVisible)
            {
                return;
            }

            HttpBaseResponse Msg = new HttpBaseResponse();
            VLoding.Loading(true);
            // The phone is fetched again so the window gets the current SN, name and id.
            CloudPhoneObj PhoneObj = await CloudPhoneBLL.GetPhoneObj(phoneItem.userCardId.ToInt32(), Msg);
            VLoding.Loading(false);
            if (PhoneObj == null)
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                Reflush();
                return;
            }

            phoneItem.winUploadFile.Width = 370;
            phoneItem.winUploadFile.Height = 302;
            phoneItem.winUploadFile.Owner = VWindow.MainWindow;
            phoneItem.winUploadFile.SN = PhoneObj.sn;
            phoneItem.winUploadFile.DiskName = PhoneObj.diskName;
            phoneItem.winUploadFile.ID = PhoneObj.id;
            phoneItem.winUploadFile.showst();
            // Non-modal, so the page stays usable while the upload runs.
            phoneItem.winUploadFile.Show();
            phoneItem.winUploadFile.Owner.Activate();
            // Closing clears the page-level winUploadFile field; the card's own window reference
            // is left as it is.
            phoneItem.winUploadFile.Closing += WinUploadFile_Closing;
        }

        private void WinUploadFile_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            winUploadFile = null;
        }

        #endregion

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            //资源回收
            if (phones != null)
            {
                // Every card's upload window is closed on unload.
                foreach (var phone in phones)
                {
                    if (phone.winUploadFile != null)
                    {
                        phone.winUploadFile.Close();
                    }
                }
            }

            // With no push-flow window, the cards are released: handlers detached, phones cleared,
            // bottom-button handlers removed and the loading overlay hidden.
            if (winPushFlow == null)
            {
                foreach (var phoneItem in phones)
                {
                    phoneItem.btnUpload.Click -= BtnUpload_Click;
                    phoneItem.btnOperate.Click -= BtnOperate_Click;
                    phoneItem.btnReset.Click -= BtnReset_Click;
                    phoneItem.btnRestart.Click -= BtnRestart_Click;
                    phoneItem.btnRewen.Click -= BtnRewen_Click;
                    phoneItem.btnUpdateName.Click -= BtnUpdateName_Click;
                }
                phones.Clear();

                GoumaiBt.Click -= GoumaiClickBt;
                ShiyongBt.Click -= ShiyongBt_Click;

                VLoding2.Loading(false, "恭迎主人归来，正在为您优化云机！");
            }
            else
            {
                if (winPushFlow != null)
                {
                    // When the window's relese flag is set, nothing is released, so phones, which
                    // the window shares, stays filled; otherwise the same release runs and the
                    // window reference is dropped.
                    if (!winPushFlow.relese)
                    {
                        foreach (var phoneItem in phones)
                        {
                            phoneItem.btnUpload.Click -= BtnUpload_Click;
                            phoneItem.btnOperate.Click -= BtnOperate_Click;
                            phoneItem.btnReset.Click -= BtnReset_Click;
                            phoneItem.btnRestart.Click -= BtnRestart_Click;
                            phoneItem.btnRewen.Click -= BtnRewen_Click;
                            phoneItem.btnUpdateName.Click -= BtnUpdateName_Click;
                        }
                        phones.Clear();

                        GoumaiBt.Click -= GoumaiClickBt;
                        ShiyongBt.Click -= ShiyongBt_Click;

                        VLoding2.Loading(false, "恭迎主人归来，正在为您优化云机！");

                        winPushFlow = null;
                    }
                }
            }
        }

        private async void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HttpBaseResponse Msg = new HttpBaseResponse();
            // Fetches the promotion link and opens it with the system's default handler; a launch
            // failure shows the URL in an error toast, and a failed fetch shows the server
            // message.
            PromoteObj po = await CloudPhoneBLL.GetPromote(Msg);
            if (po != null)
            {
                try
                {
                    System.Diagnostics.Process.Start(po.url);

                }
                catch (Exception)
                {
                    VToastBox.Show(this, "跳转链接失败：" + po.url, 60, 170, 2000, VToastState.Error);
                }
            }
            else
            {
                VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
            }
        }

        private void imgDefaultFreeBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2);
        }

        private void listPhoneList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the wheel input into a new MouseWheel event with the list as source and
            // raises it on listPhoneList, so it travels up from the list through normal bubbling.
            MouseWheelEventArgs e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };
            this.listPhoneList.RaiseEvent(e2);
        }
    }
}
