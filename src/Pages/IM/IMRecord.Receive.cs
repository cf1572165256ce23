/*
 * Handles one incoming WebSocket frame for the IM page. A frame whose "type" is "chat" is
 * deserialized, matched by groupId to an entry in this.list, and turned into an IMChatTextControl
 * bubble; frames of any other type are ignored. There are three paths: the conversation on screen
 * (groupId equals this.groupId), a listed background conversation, and an unknown conversation
 * that gets a new entry at the top of the list and is then opened. Each path ends with
 * ChatIm.save. An entry that is not already first is moved up by a descending sort on timestamp
 * followed by a rebind. The lookup and all list and window changes happen only while
 * MainWindow.iMWindow is set, and the method shares the page fields list, listIMChat, groupId, dt2
 * and surfaceName with the rest of the partial class.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using pelriLin.Controls;
using pelriLin.Pages.IM.IMClass;
using Point = System.Windows.Point;
namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMRecord.xaml 的交互逻辑
    /// </summary>
    public partial class IMRecord : Page
    {
        /// <summary>
        /// Every path reads or changes WPF controls, so this must be entered on the UI thread.
        /// Nothing here catches exceptions, so a malformed frame faults the returned Task.
        /// </summary>
        private async  Task DealMsg(string msgJson)
        {
            // The frame is parsed here only to read "type", and parsed again below into a typed
            // object. A frame without a "type" key makes the indexer yield null, and ToString then
            // throws, so every frame must carry one.
            string msgType = JObject.Parse(msgJson)["type"].ToString();
            // Only "chat" frames are processed; any other type returns with no effect.
            if (msgType == "chat")
            {
                // The chat fields used below all come from message.data; groupId is nullable,
                // which is why the unknown path reads groupId.Value.
                WebSocketMessage message = JsonConvert.DeserializeObject<WebSocketMessage>(msgJson);
                var da = message.data;
                // A null entry after the lookup sends the frame to the unknown-conversation path
                // at the end.
                IMFriendRecordList list = null;

                // With no IM window the lookup is skipped and list stays null. Every frame then
                // takes the unknown path, which in that state only builds, stores and saves the
                // bubble.
                if (MainWindow.iMWindow != null)
                list= this.list.Where(c => c.Id == da.groupId).FirstOrDefault();



                // A match means the conversation is already listed; the check on groupId below
                // splits it into the one on screen and a background one.
                if (list != null)
                {
                    // The name is compared with the shortened display form, so a name that only
                    // differs beyond the cut point still counts as a change and is rewritten.
                    if (list.FriendName != da.surfaceName)
                    {
                        // nicheng keeps the full name; FriendName holds the shortened form used in
                        // the row.
                        list.nicheng = da.surfaceName;
                        // Names longer than 10 characters are cut to 8 plus "...": a 12-character
                        // name shows as its first 8 characters and "...", while a name of exactly
                        // 10 is kept whole. surfaceName must not be null.
                        list.FriendName = da.surfaceName.Length > 10 ? da.surfaceName.Substring(0, 8) + "..." : da.surfaceName;
                        // The title label takes the full name, and only when the renamed
                        // conversation is the one open on screen.
                        if (MainWindow.iMWindow != null && da.groupId == this.groupId)
                            MainWindow.iMWindow.lbsurfaceName.Content = da.surfaceName;
                    }

                    // Equality with the page's groupId marks the conversation that is currently
                    // displayed.
                    if (da.groupId == this.groupId)
                    {
                        // The user is already looking at this conversation, so its unread count is
                        // reset and its badge text becomes "0".
                        list.MarkerNum = "0";
                        list.unReadNum = 0;
                        list.Time = GetTime(da.createTime);
                        // timestamp is the sort key, so it must be updated before the reordering
                        // check below.
                        list.timestamp = da.createTime;
                        // If the entry already heads the list, the sort and rebind are skipped;
                        // otherwise a full descending sort by timestamp moves it up.
                        var fristList = this.list.FirstOrDefault();
                        if (fristList != null)
                        {
                            if (!(list.Id == fristList.Id))
                            {
                                // ToList produces a new list, so this.list is replaced by a new
                                // instance and ListFriendList must be pointed at it.
                                this.list = this.list.OrderByDescending(o => o.timestamp).ToList();
                                // Clearing ItemsSource before reassigning makes the control drop
                                // its rows and rebuild them from the list.
                                ListFriendList.ItemsSource = null;
                                ListFriendList.ItemsSource = this.list;
                            }
                        }

                        // For type 0 the preview is the text itself. Text longer than 12
                        // characters is cut to 10 plus "...", so 13 characters show as the first
                        // 10 and "...", and 12 characters are kept. content must not be null for
                        // type 0. Other types show the label from ToFileName.
                        if (da.fileType == 0)
                        {
                            list.Msg = da.content.Length > 12 ? da.content.Substring(0, 10) + "..." : da.content;
                        }
                        else
                        {
                            list.Msg = ToFileName(da.fileType);
                        }

                        // The bubble's base fields are the same in all three paths: createUserId
                        // is fixed at 0 and userId at 1 for every received message, and both
                        // avatar fields take the sender's head image URL.
                        IMChatTextControl im = new IMChatTextControl
                        {
                            id = da.id,
                            createUserId = 0,
                            msgType = da.fileType,
                            userId = 1,
                            myPho = da.headImgUrl,
                            oterPho = da.headImgUrl,
                            ctime = da.ctime,
                            groupId = da.groupId
                        };
                        // dt2 is the page-level time of the last time label. A new label is
                        // stamped only when more than 130 seconds have passed since then. For
                        // example, after a label at 0 s, messages at 60 s and 130 s get none, and
                        // one at 140 s gets a label and resets dt2. Only this on-screen path
                        // stamps labels.
                        var newTime = DateTime.Now;
                        var jg = newTime.Subtract(dt2);
                        if (jg.TotalSeconds > 130)
                        {
                            dt2 = DateTime.Now;
                            // GetTimeStamp takes no argument, so the label is not derived from the
                            // frame's createTime or ctime.
                            im.times = GetTimeStamp();
                        }


                        // The type checks are separate ifs, but the values exclude each other, so
                        // at most one block runs. A fileType outside 0 to 8 matches none, and the
                        // bubble keeps only its base fields. Each block fills the fields for its
                        // type and wires that layout's controls to the shared page handlers.
                        if (da.fileType == 0)
                        {
                            im.contentMes = da.content;
                            im.Duoxuan.Click += DuoxuanClick;
                            // The Tag carries the bubble itself, so a handler given the clicked
                            // button can reach the message it belongs to.
                            im.Copy.Tag = im;
                            im.zhuanfa.Tag = im;
                            im.shanchu.Tag = im;
                            im.Copy.Click += CopyClick;
                            im.zhuanfa.Click += zhuanfaClickAsync;
                            im.shanchu.Click += shanchuClickAsync;
                        }
                        // Type 1 shows coinsNum. Its label is built from the page's surfaceName
                        // field, not from the sender name in the frame. Only DuoxuanX and shanchuX
                        // get Click handlers.
                        if (da.fileType == 1)
                        {
                            im.coins = da.coinsNum.ToString();
                            im.xingbiFname = "赠送给 " + surfaceName;
                            im.Copy.Tag = im;
                            im.zhuanfa.Tag = im;
                            im.shanchuX.Tag = im;
                            im.DuoxuanX.Click += DuoxuanClick;
                            im.shanchuX.Click += shanchuClickAsync;
                        }
                        // Type 2 sets name, thumbnail and URL. Its two clickable areas get a Tag
                        // holding the file name and URL joined by "|" instead of the bubble.
                        // otWend opens wendangYulan and sewend opens sewendang, while the SaveO,
                        // zhuanfaO and shanchuO buttons carry the bubble.
                        if (da.fileType == 2)
                        {
                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.otWend.Tag = da.fileName + "|" + da.fileUrl;
                            im.sewend.Tag = da.fileName + "|" + da.fileUrl;
                            im.otWend.MouseLeftButtonDown += wendangYulan;
                            im.sewend.MouseLeftButtonDown += sewendang;
                            im.DuoxuanO.Click += DuoxuanClick;
                            im.SaveO.Tag = im;
                            im.zhuanfaO.Tag = im;
                            im.shanchuO.Tag = im;
                            im.SaveO.Click += SingBao;
                            im.zhuanfaO.Click += zhuanfaClickAsync;
                            im.shanchuO.Click += shanchuClickAsync;
                        }
                        // Type 3 follows the type 2 pattern with the pho controls and the P
                        // buttons.
                        if (da.fileType == 3)
                        {
                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.otpho.Tag = da.fileName + "|" + da.fileUrl;
                            im.sepho.Tag = da.fileName + "|" + da.fileUrl;
                            im.otpho.MouseLeftButtonDown += wendangYulan;
                            im.sepho.MouseLeftButtonDown += sewendang;
                            im.DuoxuanP.Click += DuoxuanClick;
                            im.SaveP.Tag = im;
                            im.zhuanfaP.Tag = im;
                            im.shanchuP.Tag = im;
                            im.SaveP.Click += SingBao;
                            im.zhuanfaP.Click += zhuanfaClickAsync;
                            im.shanchuP.Click += shanchuClickAsync;
                        }
                        // Type 4 gets a fixed notice text in place of any content from the frame,
                        // and only DuoxuanYp and shanchuYp are wired.
                        if (da.fileType == 4)
                        {
                            im.contentMes = "不支持的消息，可在手机上查看";
                            im.DuoxuanYp.Click += DuoxuanClick;
                            im.shanchuYp.Tag = im;
                            im.shanchuYp.Click += shanchuClickAsync;
                        }
                        // Type 8 follows the same pattern with the yp controls, including a
                        // thumbnail.
                        if (da.fileType == 8)
                        {

                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.seyp.Tag = da.fileName + "|" + da.fileUrl;
                            im.otyp.Tag = da.fileName + "|" + da.fileUrl;
                            im.seyp.MouseLeftButtonDown += wendangYulan;
                            im.otyp.MouseLeftButtonDown += sewendang;
                            im.Duoxuanyp.Click += DuoxuanClick;
                            im.Saveyp.Tag = im;
                            im.zhuanfayp.Tag = im;
                            im.shanchuyp.Tag = im;
                            im.Saveyp.Click += SingBao;
                            im.zhuanfayp.Click += zhuanfaClickAsync;
                            im.shanchuyp.Click += shanchuClickAsync;
                        }
                        // Type 5 uses the video controls and additionally copies fileTime into
                        // filesize.
                        if (da.fileType == 5)
                        {
                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.otvide.Tag = da.fileName + "|" + da.fileUrl;
                            im.sevide.Tag = da.fileName + "|" + da.fileUrl;
                            im.otvide.MouseLeftButtonDown += wendangYulan;
                            im.sevide.MouseLeftButtonDown += sewendang;
                            im.filesize = da.fileTime;
                            im.DuoxuanV.Click += DuoxuanClick;
                            im.SaveV.Tag = im;
                            im.zhuanfaV.Tag = im;
                            im.shanchuV.Tag = im;
                            im.SaveV.Click += SingBao;
                            im.zhuanfaV.Click += zhuanfaClickAsync;
                            im.shanchuV.Click += shanchuClickAsync;
                        }
                        // Type 6 reuses the exact controls and buttons of type 2 (otWend, sewend
                        // and the O buttons) but sets no thumbnail.
                        if (da.fileType == 6)
                        {

                            im.contentMes = da.fileName;
                            im.fileUrl = da.fileUrl;
                            im.otWend.Tag = da.fileName + "|" + da.fileUrl;
                            im.sewend.Tag = da.fileName + "|" + da.fileUrl;
                            im.otWend.MouseLeftButtonDown += wendangYulan;
                            im.sewend.MouseLeftButtonDown += sewendang;
                            im.DuoxuanO.Click += DuoxuanClick;
                            im.SaveO.Tag = im;
                            im.zhuanfaO.Tag = im;
                            im.shanchuO.Tag = im;
                            im.SaveO.Click += SingBao;
                            im.zhuanfaO.Click += zhuanfaClickAsync;
                            im.shanchuO.Click += shanchuClickAsync;
                        }
                        // Type 7 uses the gif controls and the G buttons and sets no thumbnail.
                        if (da.fileType == 7)
                        {
                            im.contentMes = da.fileName;
                            im.fileUrl = da.fileUrl;
                            im.otgif.Tag = da.fileName + "|" + da.fileUrl;
                            im.segif.Tag = da.fileName + "|" + da.fileUrl;
                            im.otgif.MouseLeftButtonDown += wendangYulan;
                            im.segif.MouseLeftButtonDown += sewendang;
                            im.DuoxuanG.Click += DuoxuanClick;
                            im.SaveG.Tag = im;
                            im.zhuanfaG.Tag = im;
                            im.shanchuG.Tag = im;
                            im.SaveG.Click += SingBao;
                            im.zhuanfaG.Click += zhuanfaClickAsync;
                            im.shanchuG.Click += shanchuClickAsync;
                        }

                        // showCAsync is called only after every field and handler is set, so it
                        // sees the final message type. It is not awaited, so DealMsg continues at
                        // once.
                        im.showCAsync(0);

                        // Only bubbles of the on-screen conversation join listIMChat, the list
                        // behind sp.
                        listIMChat.Add(im);
                        ChatIm.save(im, im.groupId);


                        // sp is rebound the same way as the friend list so that it rebuilds its
                        // items and shows the new bubble.
                        sp.ItemsSource = null;
                        sp.ItemsSource = listIMChat;
                        // The view scrolls only once there are more than 4 items. The target is
                        // the last item, which is the bubble just appended; with 5 items it
                        // scrolls to index 4.
                        if (sp.Items.Count > 4)
                            sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
                    }
                    else
                    {
                        // This is a background conversation. The message counts as unread and the
                        // badge is shown. Its bubble is only saved, not added to listIMChat, which
                        // holds the conversation on screen; opening this one reads it back.
                        list.timestamp = da.createTime;
                        // Each background message adds one to the running unread count for this
                        // entry.
                        list.unReadNum = list.unReadNum + 1;
                        // The badge shows the count as digits up to 99 and "..." from 100 on: 99
                        // shows "99", 100 shows "...".
                        list.MarkerNum = list.unReadNum <= 99 ? list.unReadNum.ToString() : "...";
                        // The time and preview rules are the same as for the on-screen
                        // conversation.
                        list.Time = GetTime(da.createTime);
                        if (da.fileType == 0)
                        {
                            list.Msg = da.content.Length > 12 ? da.content.Substring(0, 10) + "..." : da.content;
                        }
                        else
                        {
                            list.Msg = ToFileName(da.fileType);
                        }

                        // Only this path makes the corner badge visible; the on-screen path
                        // changes the badge text but not its visibility.
                        list.xCornerMarker.Visibility = Visibility.Visible;
                        // The reordering rule matches the on-screen path, and timestamp was
                        // already raised above, so the sort places this entry by the new message
                        // time.
                        var fristList = this.list.FirstOrDefault();
                        if (fristList != null)
                        {
                            if (!(list.Id == fristList.Id))
                            {
                                this.list = this.list.OrderByDescending(o => o.timestamp).ToList();
                                ListFriendList.ItemsSource = null;
                                ListFriendList.ItemsSource = this.list;
                            }
                        }

                        // This bubble gets no time label, because dt2 is neither read nor reset
                        // here.
                        IMChatTextControl im = new IMChatTextControl
                        {
                            id = da.id,
                            createUserId = 0,
                            msgType = da.fileType,
                            userId = 1,
                            myPho = da.headImgUrl,
                            oterPho = da.headImgUrl,
                            ctime = da.ctime,
                            groupId = da.groupId
                        };
                        // The type blocks mirror those of the on-screen path and wire the same
                        // handlers, so the stored bubble behaves the same when it is shown later.
                        if (da.fileType == 0)
                        {
                            im.contentMes = da.content;
                            im.Duoxuan.Click += DuoxuanClick;
                            im.Copy.Tag = im;
                            im.zhuanfa.Tag = im;
                            im.shanchu.Tag = im;
                            im.Copy.Click += CopyClick;
                            im.zhuanfa.Click += zhuanfaClickAsync;
                            im.shanchu.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 1)
                        {
                            im.coins = da.coinsNum.ToString();
                            im.xingbiFname = "赠送给 " + surfaceName;
                            im.Copy.Tag = im;
                            im.zhuanfa.Tag = im;
                            im.shanchuX.Tag = im;
                            im.DuoxuanX.Click += DuoxuanClick;
                            im.shanchuX.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 2)
                        {
                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.otWend.Tag = da.fileName + "|" + da.fileUrl;
                            im.sewend.Tag = da.fileName + "|" + da.fileUrl;
                            im.otWend.MouseLeftButtonDown += wendangYulan;
                            im.sewend.MouseLeftButtonDown += sewendang;
                            im.DuoxuanO.Click += DuoxuanClick;
                            im.SaveO.Tag = im;
                            im.zhuanfaO.Tag = im;
                            im.shanchuO.Tag = im;
                            im.SaveO.Click += SingBao;
                            im.zhuanfaO.Click += zhuanfaClickAsync;
                            im.shanchuO.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 3)
                        {
                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.otpho.Tag = da.fileName + "|" + da.fileUrl;
                            im.sepho.Tag = da.fileName + "|" + da.fileUrl;
                            im.otpho.MouseLeftButtonDown += wendangYulan;
                            im.sepho.MouseLeftButtonDown += sewendang;
                            im.DuoxuanP.Click += DuoxuanClick;
                            im.SaveP.Tag = im;
                            im.zhuanfaP.Tag = im;
                            im.shanchuP.Tag = im;
                            im.SaveP.Click += SingBao;
                            im.zhuanfaP.Click += zhuanfaClickAsync;
                            im.shanchuP.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 4)
                        {
                            im.contentMes = "不支持的消息，可在手机上查看";
                            im.DuoxuanYp.Click += DuoxuanClick;
                            im.shanchuYp.Tag = im;
                            im.shanchuYp.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 8)
                        {

                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.seyp.Tag = da.fileName + "|" + da.fileUrl;
                            im.otyp.Tag = da.fileName + "|" + da.fileUrl;
                            im.seyp.MouseLeftButtonDown += wendangYulan;
                            im.otyp.MouseLeftButtonDown += sewendang;
                            im.Duoxuanyp.Click += DuoxuanClick;
                            im.Saveyp.Tag = im;
                            im.zhuanfayp.Tag = im;
                            im.shanchuyp.Tag = im;
                            im.Saveyp.Click += SingBao;
                            im.zhuanfayp.Click += zhuanfaClickAsync;
                            im.shanchuyp.Click += shanchuClickAsync;
                        }
                        // Here type 5 also tags otvi with the name and URL and wires it to
                        // wendangYulan.
                        if (da.fileType == 5)
                        {
                            im.contentMes = da.fileName;
                            im.contnetPho = da.thumbnail;
                            im.fileUrl = da.fileUrl;
                            im.otvide.Tag = da.fileName + "|" + da.fileUrl;
                            im.sevide.Tag = da.fileName + "|" + da.fileUrl;
                            im.otvi.Tag = da.fileName + "|" + da.fileUrl;
                            im.otvi.MouseLeftButtonDown += wendangYulan;
                            im.otvide.MouseLeftButtonDown += wendangYulan;
                            im.sevide.MouseLeftButtonDown += sewendang;
                            im.filesize = da.fileTime;
                            im.DuoxuanV.Click += DuoxuanClick;
                            im.SaveV.Tag = im;
                            im.zhuanfaV.Tag = im;
                            im.shanchuV.Tag = im;
                            im.SaveV.Click += SingBao;
                            im.zhuanfaV.Click += zhuanfaClickAsync;
                            im.shanchuV.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 6)
                        {

                            im.contentMes = da.fileName;
                            im.fileUrl = da.fileUrl;
                            im.otWend.Tag = da.fileName + "|" + da.fileUrl;
                            im.sewend.Tag = da.fileName + "|" + da.fileUrl;
                            im.otWend.MouseLeftButtonDown += wendangYulan;
                            im.sewend.MouseLeftButtonDown += sewendang;
                            im.DuoxuanO.Click += DuoxuanClick;
                            im.SaveO.Tag = im;
                            im.zhuanfaO.Tag = im;
                            im.shanchuO.Tag = im;
                            im.SaveO.Click += SingBao;
                            im.zhuanfaO.Click += zhuanfaClickAsync;
                            im.shanchuO.Click += shanchuClickAsync;
                        }
                        if (da.fileType == 7)
                        {
                            im.contentMes = da.fileName;
                            im.fileUrl = da.fileUrl;
                            im.otgif.Tag = da.fileName + "|" + da.fileUrl;
                            im.segif.Tag = da.fileName + "|" + da.fileUrl;
                            im.otgif.MouseLeftButtonDown += wendangYulan;
                            im.segif.MouseLeftButtonDown += sewendang;
                            im.DuoxuanG.Click += DuoxuanClick;
                            im.SaveG.Tag = im;
                            im.zhuanfaG.Tag = im;
                            im.shanchuG.Tag = im;
                            im.SaveG.Click += SingBao;
                            im.zhuanfaG.Click += zhuanfaClickAsync;
                            im.shanchuG.Click += shanchuClickAsync;
                        }

                        // showCAsync runs even though this bubble is not placed in any visible
                        // list.
                        im.showCAsync(0);


                        ChatIm.save(im, im.groupId);

                    }


                }
                else
                {
                    // The conversation is unknown. If the IM window is open, the list and chat
                    // panes are switched to their populated layout and a new entry is built. If
                    // the window is closed, only the bubble below is created.
                    // The entry is local, so a frame that arrives during the await below cannot
                    // replace it.
                    IMFriendRecordList lif = null;
                    // The list, the layout and the entry are handled only when the window exists;
                    // otherwise lif stays null.
                    if (MainWindow.iMWindow != null)
                    {
                        // These changes switch the panes from the empty state (gWujilu,
                        // lbimfriend, spback) to the list and chat views (sp, g1, the search
                        // borders).
                        this.bdlist.BorderThickness = new Thickness(0, 0, 1, 0);
                        MainWindow.iMWindow.bdsousuo.Visibility = Visibility.Visible;
                        MainWindow.iMWindow.bdSearch.Visibility = Visibility.Visible;
                        MainWindow.iMWindow.lbimfriend.Visibility = Visibility.Collapsed;
                        MainWindow.iMWindow.spback.Visibility = Visibility.Collapsed;
                        MainWindow.iMWindow.bdsousuo.BorderThickness = new Thickness(0, 0, 1, 0);
                        this.sp.Visibility = Visibility.Visible;
                        this.g1.Visibility = Visibility.Visible;
                        this.gWujilu.Visibility = Visibility.Collapsed;
                        // The title label takes the new sender's full name, because this
                        // conversation is opened at the end.
                        MainWindow.iMWindow.lbsurfaceName.Content = da.surfaceName;
                        // groupId.Value throws InvalidOperationException when the frame has no
                        // groupId. The name and preview use the same shortening rules as above.
                        // The entry starts with unread count 1 and badge "1", and its timestamp is
                        // not set in this initializer.
                        lif = new IMFriendRecordList()
                        {
                            Id = da.groupId.Value,
                            Time = GetTime(da.createTime),
                            Msg = da.fileType == 0 ? da.content.Length > 12 ? da.content.Substring(0, 10) + "..." : da.content : ToFileName(da.fileType),
                            FriendName = da.surfaceName.Length > 10 ? da.surfaceName.Substring(0, 8) + "..." : da.surfaceName,
                            nicheng = da.surfaceName,
                            MarkerNum = "1",
                            unReadNum = 1
                        };
                        // The entry gets the hover, click and delete handlers; the click handler
                        // is the one invoked directly at the end to open the conversation.
                        lif.MouseEnter += iMFriendRecordList_MouseEnter;
                        lif.MouseLeave += iMFriendRecordList_MouseLeave;
                        lif.MouseLeftButtonUp += iMFriendList_MouseLeftButtonUp;
                        lif.btndelRecord.MouseLeftButtonUp += btndelRecord_MouseLeftButtonUp;
                        // The new entry holds the newest message, so it goes at index 0 without
                        // sorting. It is inserted before the await, so a second frame for the
                        // same group that arrives during the download finds it.
                        this.list.Insert(0, lif);

                        // This await resumes on the UI thread because it runs inside a WPF handler
                        // context.
                        lif.ImgSource = await IMImage.GetHeadPhoto(da.headImgUrl);

                    }

                    // The bubble is built and saved even when the IM window is closed. In that
                    // case no entry is built, and the list is left as it is.
                    var im = new IMChatTextControl
                    {
                        id = da.id,
                        createUserId = 0,
                        msgType = da.fileType,
                        userId = 1,
                        myPho = da.headImgUrl,
                        oterPho = da.headImgUrl,
                        ctime = da.ctime,
                        groupId = da.groupId
                    };

                    // The type blocks again mirror the on-screen path, with the extra otvi wiring
                    // for type 5.
                    if (da.fileType == 0)
                    {
                        im.contentMes = da.content;
                        im.Duoxuan.Click += DuoxuanClick;
                        im.Copy.Tag = im;
                        im.zhuanfa.Tag = im;
                        im.shanchu.Tag = im;
                        im.Copy.Click += CopyClick;
                        im.zhuanfa.Click += zhuanfaClickAsync;
                        im.shanchu.Click += shanchuClickAsync;
                    }
                    if (da.fileType == 1)
                    {
                        im.coins = da.coinsNum.ToString();
                        im.xingbiFname = "赠送给 " + surfaceName;
                        im.Copy.Tag = im;
                        im.zhuanfa.Tag = im;
                        im.shanchuX.Tag = im;
                        im.DuoxuanX.Click += DuoxuanClick;
                        im.shanchuX.Click += shanchuClickAsync;
                    }
                    if (da.fileType == 2)
                    {
                        im.contentMes = da.fileName;
                        im.contnetPho = da.thumbnail;
                        im.fileUrl = da.fileUrl;
                        im.otWend.Tag = da.fileName + "|" + da.fileUrl;
                        im.sewend.Tag = da.fileName + "|" + da.fileUrl;
                        im.otWend.MouseLeftButtonDown += wendangYulan;
                        im.sewend.MouseLeftButtonDown += sewendang;
                        im.DuoxuanO.Click += DuoxuanClick;
                        im.SaveO.Tag = im;
                        im.zhuanfaO.Tag = im;
                        im.shanchuO.Tag = im;
                        im.SaveO.Click += SingBao;
                        im.zhuanfaO.Click += zhuanfaClickAsync;
                        im.shanchuO.Click += shanchuClickAsync;
                    }
                    if (da.fileType == 3)
                    {
                        im.contentMes = da.fileName;
                        im.contnetPho = da.thumbnail;
                        im.fileUrl = da.fileUrl;
                        im.otpho.Tag = da.fileName + "|" + da.fileUrl;
                        im.sepho.Tag = da.fileName + "|" + da.fileUrl;
                        im.otpho.MouseLeftButtonDown += wendangYulan;
                        im.sepho.MouseLeftButtonDown += sewendang;
                        im.DuoxuanP.Click += DuoxuanClick;
                        im.SaveP.Tag = im;
                        im.zhuanfaP.Tag = im;
                        im.shanchuP.Tag = im;
                        im.SaveP.Click += SingBao;
                        im.zhuanfaP.Click += zhuanfaClickAsync;
                        im.shanchuP.Click += shanchuClickAsync;
                    }
                    if (da.fileType == 4)
                    {
                        im.contentMes = "不支持的消息，可在手机上查看";
                        im.DuoxuanYp.Click += DuoxuanClick;
                        im.shanchuYp.Tag = im;
                        im.shanchuYp.Click += shanchuClickAsync;
                    }

                    if (da.fileType == 8)
                    {
                        im.contentMes = da.fileName;
                        im.contnetPho = da.thumbnail;
                        im.fileUrl = da.fileUrl;
                        im.seyp.Tag = da.fileName + "|" + da.fileUrl;
                        im.otyp.Tag = da.fileName + "|" + da.fileUrl;
                        im.seyp.MouseLeftButtonDown += wendangYulan;
                        im.otyp.MouseLeftButtonDown += sewendang;
                        im.Duoxuanyp.Click += DuoxuanClick;
                        im.Saveyp.Tag = im;
                        im.zhuanfayp.Tag = im;
                        im.shanchuyp.Tag = im;
                        im.Saveyp.Click += SingBao;
                        im.zhuanfayp.Click += zhuanfaClickAsync;
                        im.shanchuyp.Click += shanchuClickAsync;
                    }
                    // As in the background path, otvi is tagged and wired to wendangYulan
                    // alongside otvide.
                    if (da.fileType == 5)
                    {
                        im.contentMes = da.fileName;
                        im.contnetPho = da.thumbnail;
                        im.fileUrl = da.fileUrl;
                        im.otvide.Tag = da.fileName + "|" + da.fileUrl;
                        im.sevide.Tag = da.fileName + "|" + da.fileUrl;
                        im.otvi.Tag = da.fileName + "|" + da.fileUrl;
                        im.otvi.MouseLeftButtonDown += wendangYulan;
                        im.otvide.MouseLeftButtonDown += wendangYulan;
                        im.sevide.MouseLeftButtonDown += sewendang;
                        im.filesize = da.fileTime;
                        im.DuoxuanV.Click += DuoxuanClick;
                        im.SaveV.Tag = im;
                        im.zhuanfaV.Tag = im;
                        im.shanchuV.Tag = im;
                        im.SaveV.Click += SingBao;
                        im.zhuanfaV.Click += zhuanfaClickAsync;
                        im.shanchuV.Click += shanchuClickAsync;
                    }
                    if (da.fileType == 6)
                    {

                        im.contentMes = da.fileName;
                        im.fileUrl = da.fileUrl;
                        im.otWend.Tag = da.fileName + "|" + da.fileUrl;
                        im.sewend.Tag = da.fileName + "|" + da.fileUrl;
                        im.otWend.MouseLeftButtonDown += wendangYulan;
                        im.sewend.MouseLeftButtonDown += sewendang;
                        im.DuoxuanO.Click += DuoxuanClick;
                        im.SaveO.Tag = im;
                        im.zhuanfaO.Tag = im;
                        im.shanchuO.Tag = im;
                        im.SaveO.Click += SingBao;
                        im.zhuanfaO.Click += zhuanfaClickAsync;
                        im.shanchuO.Click += shanchuClickAsync;
                    }
                    if (da.fileType == 7)
                    {
                        im.contentMes = da.fileName;
                        im.fileUrl = da.fileUrl;
                        im.otgif.Tag = da.fileName + "|" + da.fileUrl;
                        im.segif.Tag = da.fileName + "|" + da.fileUrl;
                        im.otgif.MouseLeftButtonDown += wendangYulan;
                        im.segif.MouseLeftButtonDown += sewendang;
                        im.DuoxuanG.Click += DuoxuanClick;
                        im.SaveG.Tag = im;
                        im.zhuanfaG.Tag = im;
                        im.shanchuG.Tag = im;
                        im.SaveG.Click += SingBao;
                        im.zhuanfaG.Click += zhuanfaClickAsync;
                        im.shanchuG.Click += shanchuClickAsync;
                    }

                    // showCAsync again runs only after all fields are set and is not awaited.
                    im.showCAsync(0);
                    // Unlike the background path, the bubble is appended to listIMChat, and this
                    // happens whether or not the window exists.
                    listIMChat.Add(im);
                    ChatIm.save(im, im.groupId);


                    // The new entry was built and inserted only when the window is open.
                    if (MainWindow.iMWindow != null)
                    {
                        // The friend list is rebound so that the entry inserted at index 0 appears
                        // as the top row.
                        ListFriendList.ItemsSource = null;
                        ListFriendList.ItemsSource = this.list;
                        // The new conversation is opened at once by simulating a click on its
                        // row. The handler is called with a null event args, so it must not use the
                        // args.
                        iMFriendList_MouseLeftButtonUp(lif, null);
                    }
                }
            }
        }
    }
}
