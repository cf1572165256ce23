/*
 * Shows one chat conversation's history on this page and handles what the user can do with each
 * message. Clicking a conversation entry loads the stored records and then the server's reply.
 * Each message becomes a chat control with handlers chosen by its msgType. Controls are collected
 * in listIMChat, which is bound to the list view sp, while SinglelistIMChat holds the records for
 * the current load. Preview handlers pass a "name|url" tag to yulanAsync, which downloads the file
 * to a per-user folder and opens it. Multi-select mode keeps the checked boxes in listChe, capped
 * at nine, and single-message save reuses that path with a one-box listChe.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using vClientManage.Common;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Windows;
using DateTime = System.DateTime;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// Record.xaml 的交互逻辑
    /// </summary>
    public partial class IMRecord : Page
    {
        /// <summary>
        /// myImgData, friendImgData, surfaceName and friendId are overwritten from the server reply
        /// each time a conversation is opened. surfaceName also feeds the label of coin messages
        /// built below.
        /// </summary>
        public string myImgData { get; set; }
        public string friendImgData { get; set; }
        public string surfaceName { get; set; }
        public int? friendId { get; set; }
        public string username { get; set; }
        public string friendName { get; set; }

        ///
        ///  当前页加载数量
        /// 
        public int CurPages()
        {
            // Moves every record of the current load into the bound list. Each record is rendered,
            // gets the menu and preview handlers for its msgType, and is then inserted at the
            // front of listIMChat. Because each one goes to index 0, the order reverses: records
            // [a, b, c] end up as c, b, a, ahead of anything listIMChat already held.
            foreach (var ch in SinglelistIMChat)
            {
                ch.showCAsync();
                if (ch.msgType == 0)
                {
                    // Each menu item's Tag holds the control itself, so the shared click handlers
                    // can tell which message was clicked.
                    ch.Duoxuan.Click += DuoxuanClick;
                    ch.Copy.Tag = ch;
                    ch.zhuanfa.Tag = ch;
                    ch.shanchu.Tag = ch;
                    ch.Copy.Click += CopyClick;
                    ch.zhuanfa.Click += zhuanfaClickAsync;
                    ch.shanchu.Click += shanchuClickAsync;
                }

                if (ch.msgType == 1)
                {
                    // The coin label uses surfaceName as it stands when this runs. For this type
                    // only multi-select and delete get click handlers.
                    ch.xingbiFname = "赠送给 " + surfaceName;
                    ch.Copy.Tag = ch;
                    ch.zhuanfa.Tag = ch;
                    ch.shanchuX.Tag = ch;
                    ch.DuoxuanX.Click += DuoxuanClick;
                    ch.shanchuX.Click += shanchuClickAsync;
                }
                if (ch.msgType == 2)
                {
                    // Preview tags use the "name|url" format that yulanAsync splits. Both images
                    // carry the same tag, and each opens the preview only on a double-click.
                    ch.otWend.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.sewend.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otWend.MouseLeftButtonDown += wendangYulan;
                    ch.sewend.MouseLeftButtonDown += sewendang;
                    ch.DuoxuanO.Click += DuoxuanClick;
                    ch.SaveO.Tag = ch;
                    ch.zhuanfaO.Tag = ch;
                    ch.shanchuO.Tag = ch;
                    ch.SaveO.Click += SingBao;
                    ch.zhuanfaO.Click += zhuanfaClickAsync;
                    ch.shanchuO.Click += shanchuClickAsync;
                }
                if (ch.msgType == 8)
                {
                    // Type 8 has its own set of elements. It also matches the 4-or-8 block below,
                    // so it gets both the yp and the Yp handlers.
                    ch.seyp.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otyp.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.seyp.MouseLeftButtonDown += wendangYulan;
                    ch.otyp.MouseLeftButtonDown += sewendang;
                    ch.Duoxuanyp.Click += DuoxuanClick;
                    ch.Saveyp.Tag = ch;
                    ch.zhuanfayp.Tag = ch;
                    ch.shanchuyp.Tag = ch;
                    ch.Saveyp.Click += SingBao;
                    ch.zhuanfayp.Click += zhuanfaClickAsync;
                    ch.shanchuyp.Click += shanchuClickAsync;
                }
                if (ch.msgType == 3)
                {
                    ch.otpho.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.sepho.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otpho.MouseLeftButtonDown += wendangYulan;
                    ch.sepho.MouseLeftButtonDown += sewendang;
                    ch.DuoxuanP.Click += DuoxuanClick;
                    ch.SaveP.Tag = ch;
                    ch.zhuanfaP.Tag = ch;
                    ch.shanchuP.Tag = ch;
                    ch.SaveP.Click += SingBao;
                    ch.zhuanfaP.Click += zhuanfaClickAsync;
                    ch.shanchuP.Click += shanchuClickAsync;
                }
                // Types 4 and 8 share this multi-select and delete wiring. Type 4 gets nothing
                // else.
                if (ch.msgType== 4 || ch.msgType==8)
                {
                    ch.DuoxuanYp.Click += DuoxuanClick;
                    ch.shanchuYp.Tag = ch;
                    ch.shanchuYp.Click += shanchuClickAsync;
                }
                if (ch.msgType == 5)
                {
                    // For video, the otvi Border opens the preview on a single press through
                    // Click, unlike the images, which need a double-click.
                    ch.otvide.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.sevide.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otvide.MouseLeftButtonDown += wendangYulan;
                    ch.otvi.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otvi.MouseLeftButtonDown += Click;
                    ch.sevide.MouseLeftButtonDown += sewendang;
                    ch.sevidd.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.sevidd.MouseLeftButtonDown += sewendang;
                    ch.DuoxuanV.Click += DuoxuanClick;
                    ch.SaveV.Tag = ch;
                    ch.zhuanfaV.Tag = ch;
                    ch.shanchuV.Tag = ch;
                    ch.SaveV.Click += SingBao;
                    ch.zhuanfaV.Click += zhuanfaClickAsync;
                    ch.shanchuV.Click += shanchuClickAsync;
                }
                if (ch.msgType == 6)
                {
                    // Type 6 reuses the same elements and handlers as type 2.
                    ch.otWend.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.sewend.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otWend.MouseLeftButtonDown += wendangYulan;
                    ch.sewend.MouseLeftButtonDown += sewendang;
                    ch.DuoxuanO.Click += DuoxuanClick;
                    ch.SaveO.Tag = ch;
                    ch.zhuanfaO.Tag = ch;
                    ch.shanchuO.Tag = ch;
                    ch.SaveO.Click += SingBao;
                    ch.zhuanfaO.Click += zhuanfaClickAsync;
                    ch.shanchuO.Click += shanchuClickAsync;
                }
                if (ch.msgType == 7)
                {
                    ch.otgif.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.segif.Tag = ch.contentMes + "|" + ch.fileUrl;
                    ch.otgif.MouseLeftButtonDown += wendangYulan;
                    ch.segif.MouseLeftButtonDown += sewendang;
                    ch.DuoxuanG.Click += DuoxuanClick;
                    ch.SaveG.Tag = ch;
                    ch.zhuanfaG.Tag = ch;
                    ch.shanchuG.Tag = ch;
                    ch.SaveG.Click += SingBao;
                    ch.zhuanfaG.Click += zhuanfaClickAsync;
                    ch.shanchuG.Click += shanchuClickAsync;
                }

                // 加入全局
                this.listIMChat.Insert(0, ch);
            }
            // Returns the size of the loaded page, not the number of items now in listIMChat.
            return SinglelistIMChat.Count;
        }

        /// <summary>
        /// 加载聊天记录
        /// </summary>
        public async void iMFriendList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs when a conversation entry is clicked. It does nothing until the IM window
            // exists, because several steps write to that window's title label.
            if (MainWindow.iMWindow == null)
            {
                return;
            }

            this.Dispatcher.Invoke(() => { txtMsg.Clear(); });

            // Called with null arguments, so that handler must not use its sender or event args.
            imgGuanbi_MouseLeftButtonDown(null, null);

            // The title label is shown only when list has entries.
            if (list.Count != 0)
            {
                MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Visible;
            }
            else
            {
                MainWindow.iMWindow.lbsurfaceName.Visibility = Visibility.Hidden;
            }
           
            gWujilu.Visibility = Visibility.Collapsed;
            duoxuan.Visibility = Visibility.Collapsed;
            this.sendMes.Visibility = Visibility.Visible;
            spchat.Visibility = Visibility.Visible;
            // The sender is expected to be the clicked IMFriendRecordList. Its nicheng becomes the
            // window title.
            IMFriendRecordList rdlist = sender as IMFriendRecordList;
            MainWindow.iMWindow.lbsurfaceName.Content = rdlist.nicheng;
            // Both lists are emptied first so the view shows only the new conversation. quer then
            // loads this conversation's stored records with arguments 0 and 20.
            listIMChat.Clear();
            SinglelistIMChat.Clear();
            SinglelistIMChat = ChatIm.quer(rdlist.Id, 0, 20);


            // For entries with nf == 6, a record with id 0 is added only when none is already
            // present. It is built with both timestamps set to now, then rendered, saved locally
            // and shown. Loads that already return an id-0 record skip this step.
            if (rdlist.nf == 6 && SinglelistIMChat != null)
            {
                if (SinglelistIMChat.Count(x => x.id == 0) == 0)
                {
                    IMChatTextControl wel = new IMChatTextControl()
                    {
                        times = GetTimeStamp(),
                        NewFriname = rdlist.nicheng,
                        groupId = rdlist.Id,
                        id = 0,
                        time = GetTimeStamp()
                    };
                    wel.showCAsync();
                    ChatIm.save(wel, wel.groupId);
                    listIMChat.Add(wel);
                    rdlist.unReadNum = 0;
                }
            }
            //当前页
            pages = 1;
            // pages, gundong and loc are reset so paging and scrolling start fresh for this
            // conversation.
            gundong = 0;
            loc = 0;

            // 无本地记录但有未读（离线）消息时走下面的分支，由它读取服务器的消息
            if (SinglelistIMChat.Count == 0 && rdlist.unReadNum == 0)
            {
                // In this branch the reply is used only for the conversation's identity (names,
                // ids, avatars). Its messages are not turned into controls here.
                userMsg = await tools.CloudPhoneBLL.FindUserMsgById(rdlist.Id, 1);
                // The unread counters are zeroed whether or not the request succeeded.
                rdlist.unReadNum = 0;
                rdlist.MarkerNum = "0";
                if (userMsg != null && userMsg.status == 0)
                {
                    var user = userMsg.data;
                    this.receiver = user.friendName;

                    this.groupId = user.groupId;
                    userId = user.userId;
                    myImgData = user.myImgData;
                   
                    friendImgData = user.friendImgData;
                    surfaceName = user.surfaceName;
                    friendId = user.friendId;

                    //离线消息 单人
                    sp.ItemsSource = null;
                    // Setting ItemsSource to null before reassigning it makes the view re-read
                    // listIMChat.
                    sp.ItemsSource = listIMChat;
                    
                    
                    sp.Visibility = Visibility.Visible;
                    gWujilu.Visibility = Visibility.Collapsed;
                    // lianxuHuadong records how many items are now shown.
                    lianxuHuadong = listIMChat.Count;
                    // The view scrolls to the newest item only when it holds more than four.
                    if (sp.Items.Count > 4)
                    {
                        sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
                       
                        
                    }
                    
                }
                g1.Visibility = Visibility.Visible;
                txtMsg.Focus();
            }
            else
            {
                // Stored records go into listIMChat first, so the server messages below are
                // appended after them.
                CurPages();

                userMsg = await tools.CloudPhoneBLL.FindUserMsgById(rdlist.Id, 1);

                rdlist.unReadNum = 0;
                rdlist.MarkerNum = "0";
                // Unlike the other branch, this one also hides the unread marker on the entry.
                rdlist.xCornerMarker.Visibility = Visibility.Collapsed;
                if (userMsg != null && userMsg.status == 0)
                {
                    var user = userMsg.data;
                    var messsage = user.data;
                    this.receiver = user.friendName;
                    this.groupId = user.groupId;
                    userId = user.userId;
                    myImgData = user.myImgData;
                  
                    friendImgData = user.friendImgData;
                    surfaceName = user.surfaceName;
                    friendId = user.friendId;
                    var qunimz = messsage.list;
                    // createTimess is the timestamp of the last message that started a new time
                    // group. It is empty until the first message.
                    string createTimess = "";
                    foreach (var me in qunimz)
                    {
                        // times starts as the message's ctime and keeps that value unless changed
                        // below.
                        IMChatTextControl ImMesg = new IMChatTextControl()
                        {
                            id = me.id,
                            createUserId = me.createUserId,
                            msgType = me.msgType,
                            userId = user.userId,
                            myPho = user.myImgData,
                            oterPho = user.friendImgData,
                            ctime = me.ctime.ToString(),
                            groupId = user.groupId,
                            times = me.ctime.ToString()
                        };
                        // Grouping works like this: the anchor createTimess moves only when a
                        // message is more than 130 seconds after it. For stamps 1000, 1100 and
                        // 1200, the anchor starts at 1000. 1100 is 100 s later, so the anchor
                        // stays. 1200 is 200 s later, so it becomes the anchor.
                        if (createTimess == "")
                        {
                            ImMesg.times = me.ctime.ToString();
                            createTimess = me.ctime.ToString();
                            
                        }
                        else
                        {
                            // Both stamps go through StampToDateTime, so millisecond stamps are
                            // compared at whole-second precision.
                            TimeSpan ts = (StampToDateTime(ImMesg.times) - StampToDateTime(createTimess));
                            if (ts.TotalSeconds>130)
                            {
                                createTimess = me.ctime.ToString();
                                ImMesg.times = me.ctime.ToString();
                            }
                        }

                        //文本
                        if (me.msgType == 0)
                        {
                            ImMesg.contentMes = me.content;
                            ImMesg.Duoxuan.Click += DuoxuanClick;
                            ImMesg.Copy.Tag = ImMesg;
                            ImMesg.zhuanfa.Tag = ImMesg;
                            ImMesg.shanchu.Tag = ImMesg;
                            ImMesg.Copy.Click += CopyClick;
                            ImMesg.zhuanfa.Click += zhuanfaClickAsync;
                            ImMesg.shanchu.Click += shanchuClickAsync;
                        }                        
                        //星币
                        if (me.msgType == 1)
                        {
                            // A coin message displays the coin amount as its content.
                            ImMesg.contentMes = me.coinsNum;
                            ImMesg.xingbiFname = "赠送给 " + surfaceName;
                            ImMesg.Copy.Tag = ImMesg;
                            ImMesg.zhuanfa.Tag = ImMesg;
                            ImMesg.shanchuX.Tag = ImMesg;
                            ImMesg.DuoxuanX.Click += DuoxuanClick;
                            ImMesg.shanchuX.Click += shanchuClickAsync;
                        }                        
                        //文档
                        if (me.msgType == 2)
                        {
                            // File-based types copy name, thumbnail, URL and size. The tags below
                            // are built from the raw fileName and fileUrl.
                            ImMesg.contentMes = me.fileName;
                            ImMesg.contnetPho = me.thumbnail;
                            ImMesg.fileUrl = me.fileUrl;
                            ImMesg.filesize = me.fileSize;
                            ImMesg.otWend.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.sewend.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.otWend.MouseLeftButtonDown += wendangYulan;
                            ImMesg.sewend.MouseLeftButtonDown += sewendang;
                            ImMesg.DuoxuanO.Click += DuoxuanClick;
                            ImMesg.SaveO.Tag = ImMesg;
                            ImMesg.zhuanfaO.Tag = ImMesg;
                            ImMesg.shanchuO.Tag = ImMesg;
                            ImMesg.SaveO.Click += SingBao;
                            ImMesg.zhuanfaO.Click += zhuanfaClickAsync;
                            ImMesg.shanchuO.Click += shanchuClickAsync;
                        }
                        //手机图片
                        if (me.msgType == 3)
                        {
                            ImMesg.contentMes = me.fileName;
                            ImMesg.contnetPho = me.thumbnail;
                            ImMesg.fileUrl = me.fileUrl;
                            ImMesg.filesize = me.fileSize;
                            ImMesg.otpho.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.sepho.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.otpho.MouseLeftButtonDown += wendangYulan;
                            ImMesg.sepho.MouseLeftButtonDown += sewendang;
                            ImMesg.DuoxuanP.Click += DuoxuanClick;
                            ImMesg.SaveP.Tag = ImMesg;
                            ImMesg.zhuanfaP.Tag = ImMesg;
                            ImMesg.shanchuP.Tag = ImMesg;
                            ImMesg.SaveP.Click += SingBao;
                            ImMesg.zhuanfaP.Click += zhuanfaClickAsync;
                            ImMesg.shanchuP.Click += shanchuClickAsync;
                        }
                        //未知表情
                        if (me.msgType == 4)
                        {
                            // This type shows fixed placeholder text instead of the message
                            // content.
                            ImMesg.contentMes = "不支持的消息，可在手机上查看";
                            ImMesg.DuoxuanYp.Click += DuoxuanClick;
                            ImMesg.shanchuYp.Tag = ImMesg;
                            ImMesg.shanchuYp.Click += shanchuClickAsync;
                        }
                        //手机兼容客户端图片
                        if (me.msgType == 8)
                        {
                            ImMesg.contentMes = me.fileName;
                            ImMesg.contnetPho = me.thumbnail;
                            ImMesg.fileUrl = me.fileUrl;
                            ImMesg.filesize = me.fileSize;
                            ImMesg.seyp.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.otyp.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.seyp.MouseLeftButtonDown += wendangYulan;
                            ImMesg.otyp.MouseLeftButtonDown += sewendang;
                            ImMesg.Duoxuanyp.Click += DuoxuanClick;
                            ImMesg.Saveyp.Tag = ImMesg;
                            ImMesg.zhuanfayp.Tag = ImMesg;
                            ImMesg.shanchuyp.Tag = ImMesg;
                            ImMesg.Saveyp.Click += SingBao;
                            ImMesg.zhuanfayp.Click += zhuanfaClickAsync;
                            ImMesg.shanchuyp.Click += shanchuClickAsync;
                        }
                        //视频
                        if (me.msgType == 5)
                        {
                            ImMesg.contentMes = me.fileName;
                            ImMesg.contnetPho = me.thumbnail;
                            ImMesg.fileUrl = me.fileUrl;
                            // For video this size is replaced by fileTime further down, so the
                            // bubble shows the duration.
                            ImMesg.filesize = me.fileSize;
                            ImMesg.otvide.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.sevide.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.otvide.MouseLeftButtonDown += wendangYulan;
                            ImMesg.sevide.MouseLeftButtonDown += sewendang;
                            ImMesg.sevidd.Tag = me.fileName + "|" + me.fileUrl; 
                            ImMesg.sevidd.MouseLeftButtonDown += sewendang;
                            //视频
                            ImMesg.DuoxuanV.Click += DuoxuanClick;
                            ImMesg.SaveV.Tag = ImMesg;
                            ImMesg.zhuanfaV.Tag = ImMesg;
                            ImMesg.shanchuV.Tag = ImMesg;
                            ImMesg.SaveV.Click += SingBao;
                            ImMesg.zhuanfaV.Click += zhuanfaClickAsync;
                            ImMesg.shanchuV.Click += shanchuClickAsync;
                        }
                        //名片
                        if (me.msgType == 6)
                        {
                            // The card type reuses the document elements and handlers but has no
                            // thumbnail.
                            ImMesg.contentMes = me.fileName;
                            ImMesg.fileUrl = me.fileUrl;
                            ImMesg.filesize = me.fileSize;
                            ImMesg.otWend.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.sewend.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.otWend.MouseLeftButtonDown += wendangYulan;
                            ImMesg.sewend.MouseLeftButtonDown += sewendang;
                            ImMesg.DuoxuanO.Click += DuoxuanClick;
                            ImMesg.SaveO.Tag = ImMesg;
                            ImMesg.zhuanfaO.Tag = ImMesg;
                            ImMesg.shanchuO.Tag = ImMesg;
                            ImMesg.SaveO.Click += SingBao;
                            ImMesg.zhuanfaO.Click += zhuanfaClickAsync;
                            ImMesg.shanchuO.Click += shanchuClickAsync;
                        }
                        //动图
                        if (me.msgType == 7)
                        {
                            //动图
                            ImMesg.contentMes = me.fileName;
                            // The animated-image type sets no file size.
                            ImMesg.fileUrl = me.fileUrl;
                            ImMesg.otgif.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.segif.Tag = me.fileName + "|" + me.fileUrl;
                            ImMesg.otgif.MouseLeftButtonDown += wendangYulan;
                            ImMesg.segif.MouseLeftButtonDown += sewendang;
                            ImMesg.DuoxuanG.Click += DuoxuanClick;
                            ImMesg.SaveG.Tag = ImMesg;
                            ImMesg.zhuanfaG.Tag = ImMesg;
                            ImMesg.shanchuG.Tag = ImMesg;
                            ImMesg.SaveG.Click += SingBao;
                            ImMesg.zhuanfaG.Click += zhuanfaClickAsync;
                            ImMesg.shanchuG.Click += shanchuClickAsync;
                        }
                        //视频气泡显示的是时长
                        if (me.msgType == 5)
                        {
                            ImMesg.filesize = me.fileTime;
                        }
                        // Each message is rendered and shown, saved locally under its groupId, and
                        // added to SinglelistIMChat. Later code reading either list sees the
                        // server messages too.
                        ImMesg.showCAsync();
                        listIMChat.Add(ImMesg);
                        ChatIm.save(ImMesg, ImMesg.groupId);
                        SinglelistIMChat.Add(ImMesg);
                    }
                    // The view is rebound after the loop so it picks up every appended control at
                    // once.
                    sp.Visibility = Visibility.Visible;
                    sp.ItemsSource = null;
                    gWujilu.Visibility = Visibility.Collapsed;
                    sp.ItemsSource = listIMChat;
                    
                
                    lianxuHuadong = listIMChat.Count;
                    if (sp.Items.Count > 4)
                    {
                        sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
                    }
                }
            }
            // Runs after either branch, including when the request failed.
            g1.Visibility = Visibility.Visible;
            txtMsg.Focus();
            // dt2 records when this conversation finished loading.
            dt2 = DateTime.Now;
        }
        public DateTime StampToDateTime(string timeStamp)
        {
            // Digits past the tenth are dropped, so a 13-digit millisecond stamp becomes a
            // 10-digit seconds stamp.
            if (timeStamp.Length > 10 && timeStamp != null)
            {
                timeStamp = timeStamp.Substring(0, 10);
            }
            // The Unix epoch, converted to local time so the result is local time.
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies seconds by 10^7, giving ticks of 100 ns. For
            // example, "1000" becomes 10000000000 ticks, which is 1000 seconds after the epoch.
            // Non-digit input makes long.Parse throw.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }  

        private void sewendang(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the preview. The sender is expected to be an Image whose
            // Tag is "name|url".
            if (e.ClickCount == 2)
            {
                var tage = sender as Image;

                yulanAsync(tage.Tag + "");
            }
           
        }

        /**********文档预览
         **************/
        private void wendangYulan(object sender, MouseButtonEventArgs e)
        {
            // Same behaviour as sewendang. The two are wired to the two image elements of each
            // message type.
            if (e.ClickCount == 2)
            {
                var tage = sender as Image;

                yulanAsync(tage.Tag + "");
            }
        }

        /**********视频预览
         **************/
        private void Click(object sender, MouseButtonEventArgs e)
        {
            // Opens the preview on any press. The sender is expected to be a Border carrying a
            // "name|url" tag.
            var tage = sender as Border;

            yulanAsync(tage.Tag + "");
        }

        /// <summary>
        /// 文档预览
        /// </summary>
        public async void yulanAsync(string file)
        {
            try
            {
                // ret becomes true once the file is on disk, whether it was already cached or just
                // downloaded.
                bool ret = false;
              
                // A tag without the separator makes nfile[1] throw. The catch below only logs it.
                string[] nfile = file.Split('|');
                string filename, furl;
                filename = nfile[0];
                furl = nfile[1];
                // Files are cached in a per-user folder under the current working directory. The
                // folder is created on first use.
                var savePath = string.Format("{0}\\{1}\\{2}\\{3}", Directory.GetCurrentDirectory(), "Users", VContext.User.username, "fiels");
                if (!Directory.Exists(savePath))
                {
                   
                    Directory.CreateDirectory(savePath);
                }
                // Only the last segment of the name is kept. Two messages whose files share a name
                // map to one cached file, and the second is opened without being downloaded.
                savePath = Path.Combine(savePath, Path.GetFileName(filename));
                // The loading indicator is turned off after the try/catch, so it also clears when
                // an exception is thrown.
                pelriLin.Windows.VLoding.Loading(true);
                if (!File.Exists(savePath))
                {
                    // furl is appended to the query unencoded. The result is cast to MemoryStream,
                    // and any other stream type throws into the catch.
                    var stream = (MemoryStream)await Http.DownloadStream(ApiUri.downloadLocalFile + "?fileUrl=" + furl, null, VContext.AuthorizationHeader);
                    if (stream != null)
                    {
                        
                        dowloadStre(stream, savePath);

                        // ret is set only when a stream came back. A null stream leads to the
                        // failure toast.
                        ret = true;
                    }
                }
                else
                {
                    ret = true;
                }
                if (ret)
                {
                    // 只直接打开聊天认得的文档、视频、图片、动图和音频（与发送时的分类相同）；其他文件（可能是可执行文件）只在文件夹中选中
                    string extension = Path.GetExtension(savePath).ToUpper();
                    // The checks are substring matches on the upper-cased extension, so ".DOCX"
                    // matches "DOC" and ".XLSX" matches "XLS".
                    if (extension.Contains("TXT") || extension.Contains("DOC") || extension.Contains("XLS") || extension.Contains("PDF") ||
                        FileExtensions.ppt.Contains(extension) || FileExtensions.video.Contains(extension) || FileExtensions.photo.Contains(extension) ||
                        extension.Contains(".GIF") || FileExtensions.mp3.Contains(extension))
                    {
                        Process.Start(savePath);
                    }
                    else
                    {
                        // explorer.exe with /select opens the folder with the file highlighted.
                        // The path is quoted so that spaces survive.
                        Process.Start("explorer.exe", "/select,\"" + savePath + "\"");
                    }
                }
                else
                {
                    VToastBox.Show("文件预览失败", 60, 170, 2000, VToastState.None);
                }

            }
            catch (Exception e)
            {
                // Any failure, including a bad tag or a failed download, is only logged. The user
                // sees no message.
                VLoggin.Log(e);
            }
            pelriLin.Windows.VLoding.Loading(false);
        }

        /// <summary>
        /// 复制
        /// </summary>
        private void CopyClick(object sender, RoutedEventArgs e)
        {
            // The Tag was set to the chat control when the message's handlers were wired.
            var item = (sender as MenuItem).Tag as IMChatTextControl;
            
            // Only text messages are copied. Other types fall through with no feedback.
            if (item.msgType == 0)
            {
                System.Windows.Clipboard.SetText(item.contentMes);
                VToastBox.Show(MainWindow.iMWindow, "复制成功", 60, 170, 2000, VToastState.Success);
            }
        }

        //保存单条
        public void SingBao(object sender, RoutedEventArgs e)
        {
            // Wraps the message in a new CheckBox so btnSave_Click sees a one-element listChe,
            // just as after multi-select. Clearing listChe first drops any earlier selection.
            var tage = sender as MenuItem;
            CheckBox ch = new CheckBox();
            ch.Tag = tage.Tag;
            listChe.Clear();
            listChe.Add(ch);
            btnSave_Click(null, null);
        }

        /// <summary>
        ///多选
        /// </summary>
        private void DuoxuanClick(object sender, RoutedEventArgs e)
        {
            // Enters multi-select mode: the send area is hidden and the selection bar is shown.
            this.sendMes.Visibility = Visibility.Collapsed;
            duoxuan.Visibility = Visibility.Visible;
            // The action buttons stay disabled until CheckList runs for the first checked box.
            btnSave.IsEnabled = false;
            btnTransmit.IsEnabled = false;
            btndel.IsEnabled = false;
            listChe.Clear();
            for (int i = 0; i < listIMChat.Count; i++)
            {
                IMChatTextControl chat = listIMChat[i];
                // The checkbox visibility is copied from the page's own visibility.
                chat.Duoxuanze.Visibility = this.Visibility;
                // The old handlers are still attached at this point. A box left checked from an
                // earlier session therefore runs UnCheckList when it is cleared here, and that
                // decrements num.
                chat.Duoxuanze.IsChecked = false;
                chat.Duoxuanze.Tag = chat;
                // Removing before adding keeps exactly one subscription per box, however many
                // times the mode is entered.
                chat.Duoxuanze.Checked -= CheckList;
                chat.Duoxuanze.Checked += CheckList;
                chat.Duoxuanze.Unchecked -= UnCheckList;
                chat.Duoxuanze.Unchecked += UnCheckList;
            }
            // A new timer is created on every entry and would call timer1_Tick every 64 ms. This
            // method does not start it.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(64);
            timer.Tick += timer1_Tick;
        }

        private void CheckList(object sender, RoutedEventArgs e)
        {
            // The buttons are enabled before the limit check, so they stay enabled when a check is
            // refused.
            btnSave.IsEnabled = true;
            btnTransmit.IsEnabled = true;
            btndel.IsEnabled = true;
            CheckBox ch = sender as CheckBox;
            // At most nine boxes can be checked: a count above 8 means nine are already in
            // listChe, so a tenth check is reverted. Unchecked is detached around the revert so
            // UnCheckList does not remove it or decrement num.
            if (listChe.Count > 8)
            {
                ch.Unchecked -= UnCheckList;
                ch.IsChecked = false;
                ch.Unchecked += UnCheckList;
                return;
            }
            listChe.Add(ch);
            num++;
            // Marking the event handled stops the Checked event from bubbling to parent elements.
            e.Handled = true;
        }
        private void UnCheckList(object sender, RoutedEventArgs e)
        {
            CheckBox ch = sender as CheckBox;
            // Mirrors CheckList: the box is removed and num goes down by one.
            listChe.Remove(ch);
            num--;
            // Clearing the last checked box disables the action buttons again.
            if (listChe.Count == 0)
            {
                btnSave.IsEnabled = false;
                btnTransmit.IsEnabled = false;
                btndel.IsEnabled = false;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The predicate assigns IsEnabled = true and returns true for each item. Enumerating
            // the whole list therefore enables every checkbox, and the count is thrown away.
            this.listIMChat.Count(t => t.Duoxuanze.IsEnabled = true);
        }

        #region//单选区域

        private void DuoxuanMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion

        private void TxtSearchFriend_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
        }

        private void InitTimer()
        {
            // Builds a timer that would call PopAction once a second. It is not started here.
            popTimer = new DispatcherTimer();
            popTimer.Interval = new TimeSpan(0, 0, 1);
            popTimer.Tick += new EventHandler(PopAction);
        }
    }
}
