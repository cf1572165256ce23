/*
 * Part of the chat page that handles sending local files and acting on messages already in the
 * chat. A send works in three stages: btnLocal_ClickAsync checks the picked files, fasong adds a
 * pending bubble for each one to listIMChat (the bubble's Lockname holds the full path), and
 * CreatIMChatText later fills that bubble in from the upload result. CreatIMChatText also wires
 * the bubble's menu items by message type and stores it through ChatIm. The same bubbles are later
 * found through menu-item Tags or the checkboxes in listChe for delete, forward and save. Every
 * change rebinds the list control sp and updates lianxuHuadong. Wheel scrolling pages older
 * history in from ChatIm in blocks of 20.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vClientManage.Common;
using pelriLin.Controls;
using pelriLin.Pages.IM;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMRecord.xaml 的交互逻辑
    /// </summary>
    public partial class IMRecord : Page
    {
        /// <summary>
        /// 本地文件发送
        /// </summary>
        private async void btnLocal_ClickAsync(object sender, RoutedEventArgs e)
        {
            // Every failure below, including a file that cannot be opened, ends in the catch and
            // is only logged, so the user sees no error.
            try
            {
                //关闭选择弹窗
                win.Close();
                //打开选择文件夹
                var FileStr = DataExtend.OpenFileDialogByPostfixMulT("*", true);
                if (FileStr == null)
                {
                    return;
                }
                // A selection of more than nine files is refused as a whole, before any file is
                // opened or shown in the chat.
                if (FileStr.Length > 9)
                {
                    new SiteTishi1()
                    {
                        ShowMsg = "最多只能选择9个文件",
                        tishi = { Content = "提示" },
                        btnOK = { Visibility = Visibility.Hidden },
                        btnBack = { Visibility = Visibility.Hidden },
                        btnhaode = { Visibility = Visibility.Visible },
                        Owner = MainWindow.iMWindow
                    }.Show();
                    return;
                }
                // All files are checked first, so one oversized or empty entry stops the whole
                // send before any bubble is created.
                for (int i = 0; i < FileStr.Length; i++)
                {
                    // An empty path ends the entire operation, not just this file.
                    if (DataExtend.IsEmpty(FileStr[i]))
                    {
                        return;
                    }
                    
                    // The file is opened only to read its length; the upload itself happens later
                    // from the path.
                    using (FileStream fs = new FileStream(FileStr[i], FileMode.Open, FileAccess.Read))
                    {
                        // The limit is 300 × 1024 × 1024 = 314,572,800 bytes; a file of exactly
                        // that size passes.
                        if (fs.Length > 300 * 1024 * 1024)
                        {
                            fs.Close();
                            new SiteTishi1()
                            {
                                ShowMsg = "发送的文件大小不能大于300MB",
                                tishi = { Content = "提示" },
                                btnOK = { Visibility = Visibility.Hidden },
                                btnBack = { Visibility = Visibility.Hidden },
                                btnhaode = { Visibility = Visibility.Visible },
                                Owner = MainWindow.iMWindow
                            }.Show();
                            return;
                        }
                    }
                }
                // A pending bubble is created for each file before any upload starts. The
                // timestamp becomes the bubble's guid, and fasong records the path as Lockname,
                // which is how the bubble is found again after the upload.
                for (int i = 0; i < FileStr.Length; i++)
                {
                    string gui = GetTimeStamp();
                    fasong(gui, FileStr[i], grouid: groupId);
                }
                // Uploads run one after another in selection order; each await finishes before the
                // next file starts.
                for (int i = 0; i < FileStr.Length; i++)
                {
                    string exten = Path.GetExtension(FileStr[i]);
                    //并上传文件
                    var result = await CloudPhoneBLL.UploadLocalAsync(FileStr[i], groupId, exten);   
                    // A null result is treated as a failed upload: the pending bubble is found by
                    // its path and moved to state 2, with no server id.
                    if (result == null)
                    {
                        var image = (from c in listIMChat
                                     where c.Lockname == FileStr[i]
                                     select c).FirstOrDefault();
                        if (image == null)
                        {
                            // If no bubble holds this path, the method returns, so the remaining
                            // files in the selection are not uploaded.
                            return;
                        }
                        // Clearing Lockname stops a later file with the same path from matching
                        // this bubble.
                        image.Lockname = "";
                        image.showCAsync(2);
                        // Setting ItemsSource to null and back makes the control rebuild its items
                        // from the list's current contents.
                        sp.ItemsSource = null;
                        sp.ItemsSource = listIMChat;
                        lianxuHuadong = listIMChat.Count;
                        //自动滚动到最后一条记录
                        if (sp.Items.Count > 4)
                        {
                            sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
                        }
                    }
                    else
                    {
                        // The path is passed as the lookup key. It does not match a guid, so
                        // CreatIMChatText falls back to matching Lockname.
                        CreatIMChatText(result, FileStr[i]);
                        // The conversation entry for this group is stamped with the current time
                        // and a summary of the file type, then moved to the top of the list.
                        var a = (from c in list
                                 where c.Id == groupId
                                 select c).FirstOrDefault();
                        a.Time = DateTime.Now.ToString("HH:mm");
                        a.timestamp = GetTimeStamp();
                        a.Msg = ToFileName(result.msgType.Value);
                        // The list is sorted newest first by timestamp, so the conversation that
                        // just sent something is shown first.
                        list = list.OrderByDescending(o => o.timestamp).ToList();
                        ListFriendList.ItemsSource = null;
                        ListFriendList.ItemsSource = list;
                    }

                }
            }
            catch (Exception ex)
            {
                VLoggin.Log2(ex.Message);
            }

        }
        /// <summary>
        /// 请求成功之后的 等待
        /// </summary>
        public async Task webreceiveAsync(WebAllFriendInfo da)
        {
            // Invoke runs the async lambda on the UI thread and returns its Task, which is then
            // awaited.
            await this.Dispatcher.Invoke(async () =>
            {
                string imgData = "";
                //是不是自己发的
                if (da.userId == userId)
                {
                    imgData = myImgData;
                }
                else
                {
                    imgData = friendImgData;
                }
            });

        }
        /// <summary>
        /// 状态更新
        /// </summary>
        /// <param name="times"></param>
        /// <param name="id"></param>
        /// <param name="fl"></param>
        public void WebsUpdat(string times, int id, bool fl = false)
        {

            // The server confirmation is matched to the pending bubble through the guid given to
            // fasong. A message with no matching bubble is ignored.
            var image = (from c in listIMChat
                         where c.guid == times
                         select c).FirstOrDefault();
            if (image == null)
            {
                return;
            }
            var sss = DateTime.Now.Subtract(dt2);
            // Storing the server id lets the delete and forward handlers act on the message.
            image.id = id;
            image.showCAsync(2);
            // The bubble is persisted only once it has its id.
            ChatIm.save(image, image.groupId);
            sp.ItemsSource = null;
            sp.ItemsSource = listIMChat;
            lianxuHuadong = listIMChat.Count;
            //自动滚动到最后一条记录
            if (sp.Items.Count > 4)
            {
                sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
            }

        }
        /// <summary>
        /// 创建发送的消息然后吧他添加到列表中
        /// </summary>
        public void CreatIMChatText(localwenJian result, string gu, bool fl = true)
        {
            // Bubbles are looked up by guid first and then by Lockname, so one method serves both
            // text sends (keyed by guid) and file uploads (keyed by path).
            var image = (from c in listIMChat
                         where c.guid == gu
                         select c).FirstOrDefault();
            if (image == null)
            {
                image = (from c in listIMChat
                         where c.Lockname == gu
                         select c).FirstOrDefault();
            }
            if (image == null)
            {
                return;
            }
            // Clearing Lockname marks the bubble as no longer waiting on an upload of that path.
            image.Lockname = "";
            // The type from the server result overrides the type fasong guessed from the
            // extension, and the blocks below follow the new value.
            image.msgType = result.msgType;
            image.id = result.msgId;
            image.userId = userId;
            image.createUserId = userId;
            image.contentMes = result.fileName;
            image.myPho = myImgData;
            image.oterPho = friendImgData;
            //消息类型为文本 0
            if (image.msgType == 0)
            {
                // Each menu item's Tag is set to the bubble so the shared handlers can get the
                // message back from the sender.
                image.Duoxuan.Click += DuoxuanClick;
                image.Copy.Tag = image;
                image.zhuanfa.Tag = image;
                image.shanchu.Tag = image;
                image.Copy.Click += CopyClick;
                image.zhuanfa.Click += zhuanfaClickAsync;
                image.shanchu.Click += shanchuClickAsync;
            }
            //金币
            if (image.msgType == 1)
            {
                // A coin message labels the gift with the current conversation partner's name.
                image.xingbiFname = "赠送给 " + this.surfaceName;
                image.Copy.Tag = image;
                image.zhuanfa.Tag = image;
                image.shanchuX.Tag = image;
                image.DuoxuanX.Click += DuoxuanClick;
                image.shanchuX.Click += shanchuClickAsync;

            }
            //文档消息 2
            if (image.msgType == 2)
            {
                image.contentMes = result.fileName;
                image.fileUrl = result.fileUrl;
                // Preview and open handlers read a "name|url" string from the Tag. For example, a
                // file a.pdf at /f/1 gives "a.pdf|/f/1".
                image.otWend.Tag = result.fileName + "|" + result.fileUrl;
                image.sewend.Tag = result.fileName + "|" + result.fileUrl;
                image.otWend.MouseLeftButtonDown += wendangYulan;
                image.sewend.MouseLeftButtonDown += sewendang;
                image.otWend.Tag = image.contentMes + "|" + image.fileUrl;
                image.sewend.Tag = image.contentMes + "|" + image.fileUrl;
                image.DuoxuanO.Click += DuoxuanClick;
                image.SaveO.Tag = image;
                image.zhuanfaO.Tag = image;
                image.shanchuO.Tag = image;
                image.SaveO.Click += SingBao;
                image.zhuanfaO.Click += zhuanfaClickAsync;
                image.shanchuO.Click += shanchuClickAsync;
            }
            //图片消息 3
            if (image.msgType == 3)
            {
                // contnetPho takes the server thumbnail so the image bubble can show a preview.
                image.contentMes = result.fileName;
                image.fileUrl = result.fileUrl;
                image.contnetPho = result.thumbnail;
                image.otpho.Tag = result.fileName + "|" + result.fileUrl;
                image.sepho.Tag = result.fileName + "|" + result.fileUrl;
                image.otpho.MouseLeftButtonDown += wendangYulan;
                image.sepho.MouseLeftButtonDown += sewendang;
                image.otpho.Tag = image.contentMes + "|" + image.fileUrl;
                image.sepho.Tag = image.contentMes + "|" + image.fileUrl;
                image.DuoxuanP.Click += DuoxuanClick;
                image.SaveP.Tag = image;
                image.zhuanfaP.Tag = image;
                image.shanchuP.Tag = image;
                image.SaveP.Click += SingBao;             
                image.zhuanfaP.Click += zhuanfaClickAsync;
                image.shanchuP.Click += shanchuClickAsync;
            }
            if (image.msgType == 4)
            {
                // Type 4 gets fixed text and only multi-select and delete actions.
                image.contentMes = "不支持的消息，可在手机上查看";
                image.DuoxuanYp.Click += DuoxuanClick;
                image.shanchuYp.Tag = image;
                image.shanchuYp.Click += shanchuClickAsync;
            }
            //视频消息5
            if (image.msgType == 5)
            {
                image.contentMes = result.fileName;
                image.fileUrl = result.fileUrl;
                image.contnetPho = result.thumbnail;
                image.otvide.Tag = result.fileName + "|" + result.fileUrl;
                image.sevidd.Tag = result.fileName + "|" + result.fileUrl;
                image.otvide.MouseLeftButtonDown += wendangYulan;
                image.sevidd.MouseLeftButtonDown += sewendang;
                image.DuoxuanV.Click += DuoxuanClick;
                image.SaveV.Tag = image;
                image.zhuanfaV.Tag = image;
                image.shanchuV.Tag = image;
                image.SaveV.Click += SingBao;               
                image.zhuanfaV.Click += zhuanfaClickAsync;
                image.shanchuV.Click += shanchuClickAsync;
            }
            // Type 6 is what fasong assigns to document extensions; it is wired the same way as
            // type 2.
            if (image.msgType == 6)
            {
                image.contentMes = result.fileName;
                image.fileUrl = result.fileUrl;
                image.otWend.Tag = result.fileName + "|" + result.fileUrl;
                image.sewend.Tag = result.fileName + "|" + result.fileUrl;
                image.otWend.MouseLeftButtonDown += wendangYulan;
                image.sewend.MouseLeftButtonDown += sewendang;
                image.otWend.Tag = image.contentMes + "|" + image.fileUrl;
                image.sewend.Tag = image.contentMes + "|" + image.fileUrl;
                image.DuoxuanO.Click += DuoxuanClick;
                image.SaveO.Tag = image;
                image.zhuanfaO.Tag = image;
                image.shanchuO.Tag = image;
                image.SaveO.Click += SingBao;
                image.zhuanfaO.Click += zhuanfaClickAsync;
                image.shanchuO.Click += shanchuClickAsync;
            }
            if (image.msgType == 7)
            {
                image.contentMes = result.fileName;
                image.fileUrl = result.fileUrl;
                image.otgif.Tag = result.fileName + "|" + result.fileUrl;
                image.segif.Tag = result.fileName + "|" + result.fileUrl;
                image.otgif.MouseLeftButtonDown += wendangYulan;
                image.segif.MouseLeftButtonDown += sewendang;
                image.DuoxuanG.Click += DuoxuanClick;
                image.SaveG.Tag = image;
                image.zhuanfaG.Tag = image;
                image.shanchuG.Tag = image;
                image.SaveG.Click += SingBao;
                image.zhuanfaG.Click += zhuanfaClickAsync;
                image.shanchuG.Click += shanchuClickAsync;
            }
            if (image.msgType == 8)
            {
                // For type 8, filesize comes from result.fileSize, whereas video reuses the field
                // for its duration below.
                image.fileUrl = result.fileUrl;
                image.filesize = result.fileSize;
                image.Duoxuanyp.Click += DuoxuanClick;
                image.Saveyp.Tag = image;
                image.zhuanfayp.Tag = image;
                image.shanchuyp.Tag = image;
                image.Saveyp.Click += SingBao;
                image.zhuanfayp.Click += zhuanfaClickAsync;
                image.shanchuyp.Click += shanchuClickAsync;
            }
            // For video, filesize holds fileTime: that is what the video bubble displays.
            if (image.msgType == 5)
            {
                image.filesize = result.fileTime;
            }
            // The bubble is saved to local history before state 0 is set, then the list is rebound
            // so the change appears.
            ChatIm.save(image, image.groupId);
            image.showCAsync(0);
            sp.ItemsSource = null;
            sp.ItemsSource = listIMChat;
            lianxuHuadong = listIMChat.Count;

            //自动滚动到最后一条记录
            if (sp.Items.Count > 4)
            {
                sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
            }

        }
        /// <summary>
        /// 发送数据录到聊天界面
        /// </summary>
        /// <param name="gui"></param>
        /// <param name="file"></param>
        /// <param name="send"></param>
        /// <param name="grouid"></param>
        public void fasong(string gui, string file, bool send = false, int? grouid = 0)
        {
            // The same avatar data is copied onto every new bubble, so whichever side a message is
            // drawn on has its image.
            IMChatTextControl result = new IMChatTextControl()
            {
                userId = userId,
                createUserId = userId,
                myPho = myImgData,
                oterPho = friendImgData,

                guid = gui,
                groupId = grouid

            };
            //与上次显示时间的间隔
            var sss = DateTime.Now.Subtract(dt2);
            // A time stamp is shown only when more than 130 seconds have passed since the last
            // shown one. For example, if the last stamp was shown at 10:00:00, a send at 10:01:30
            // (90 s) gets none, while a send at 10:02:20 (140 s) gets one and resets dt2.
            if (sss.TotalSeconds > 130)
            {
                dt2 = DateTime.Now;
                result.times = GetTimeStamp();
            }
            if (!send)
            {
                // The checks run in order and the first match wins. They use substring tests on
                // the upper-cased extension, so ".DOCX" and ".XLSX" also count as documents.
                string extension = Path.GetExtension(file);
                //判断是不是文档
                if (extension.ToUpper().Contains("txt".ToUpper()) ||
                  extension.ToUpper().Contains("doc".ToUpper()) ||
                   extension.ToUpper().Contains("xls".ToUpper()) ||
                  FileExtensions.ppt.Contains(extension.ToUpper()) ||
                  extension.ToUpper().Contains("pdf".ToUpper()))
                {
                    result.msgType = 6;
                }
                //判断是不是视频
                else if (FileExtensions.video.Contains(extension.ToUpper()))
                {
                    result.msgType = 5;
                }
                //判断是不是图片类型
                else if (FileExtensions.photo.Contains(extension.ToUpper()))
                {
                    result.msgType = 3;
                }
                else if (extension.ToUpper().Contains(".GIF"))
                {
                    result.msgType = 7;
                }
                else if (file.ToUpper().Contains(".COINS"))
                {
                    result.coins = iGiveCoin.ToString();

                    result.msgType = 1;
                }
                else if (FileExtensions.mp3.Contains(extension.ToUpper()))
                {
                    result.msgType = 8;
                }
                else
                {
                    // Any extension not matched above becomes a generic file message.
                    result.msgType = 2;
                }
                result.contentMes = Path.GetFileName(file);
                // Keeping the full path lets the upload step find this bubble again once the file
                // is on the server.
                result.Lockname = file;
            }
            else
            {
                // With send set, the file argument is the text of the message, and its menus are
                // wired at once because no upload step follows.
                result.contentMes = file;
                result.msgType = 0;
                result.Duoxuan.Click += DuoxuanClick;
                result.Copy.Tag = result;
                result.zhuanfa.Tag = result;
                result.shanchu.Tag = result;
                result.Copy.Click += CopyClick;
                result.zhuanfa.Click += zhuanfaClickAsync;               
                result.shanchu.Click += shanchuClickAsync;
            }
            // New bubbles start in state 1. The upload and confirmation paths later move them to 0
            // or 2.
            result.showCAsync(1);
            sp.ItemsSource = null;
            // The bubble goes into both listIMChat and SinglelistIMChat, and the delete handler
            // removes it from both.
            listIMChat.Add(result);
            SinglelistIMChat.Add(result);
            sp.ItemsSource = listIMChat;

            lianxuHuadong = listIMChat.Count;

            //自动滚动到最后一条记录
            if (sp.Items.Count > 4)
            {
                sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
            }
        }
        /// <summary>
        /// 聊天记录的删除（右键）
        /// </summary>
        private async void shanchuClickAsync(object sender, RoutedEventArgs e)
        {
            //右键的删除
            MenuItem item = sender as MenuItem;
            // Tag is set to the owning chat control when the menu is wired. A message the server
            // has not yet confirmed has no id to delete by, so nothing is done for it.
            var Imcahr = item.Tag as IMChatTextControl;
            if (Imcahr.id == null)
            {
                return;
            }
            // ShowDialog blocks until the user answers. The result is then read from the static
            // SiteTishi1.OK.
            new SiteTishi1()
            {
                ShowMsg = "是否删除所选信息？",
                Owner = MainWindow.iMWindow

            }.ShowDialog();
            if (SiteTishi1.OK)
            {
                // The server is asked to delete by id. Only a status of 0 removes the bubble
                // locally and from ChatIm history; any other status leaves the chat unchanged.
                var value = await CloudPhoneBLL.DelMsgByIds(new int[] { Imcahr.id.Value });
                if (value.status == 0)
                {
                    // The bubble is looked up again by id so that the removed instance is the one
                    // held in the list.
                    var ress = (from c in listIMChat
                                where c.id == Imcahr.id
                                select c).FirstOrDefault();
                    listIMChat.Remove(ress);
                    SinglelistIMChat.Remove(ress);
                    ChatIm.del(ress, ress.groupId);
                    sp.ItemsSource = null;
                    sp.ItemsSource = listIMChat;
                    lianxuHuadong = listIMChat.Count;
                    //自动滚动到最后一条记录
                    if (sp.Items.Count > 2)
                    {
                        sp.ScrollIntoView(sp.Items[sp.Items.Count - 1]);
                    }
                }
            }
        }
        /// <summary>
        /// 聊天的转发
        /// </summary>
        private async void zhuanfaClickAsync(object sender, RoutedEventArgs e)
        {
            //右键转发
            MenuItem item = sender as MenuItem;
            var Imcahr = item.Tag as IMChatTextControl;

            // Coin messages (1) and unsupported messages (4) cannot be forwarded. Every other type
            // is forwarded by its server id.
            if (Imcahr.msgType != 1 && Imcahr.msgType != 4)
            {
                // The shared send object is reused for the request, and lisend is cleared so that
                // it holds only this forward.
                lisend.Clear();
                send.type = "im";
                send.msgType = "forwardMsg";
                send.content = Imcahr.id.ToString();
                send.timestamp = GetTimeStamp();
                // The forwarded copy takes the new timestamp as its time and the original author's
                // id as its creator.
                Imcahr.ctime = send.timestamp;
                Imcahr.times = send.timestamp;
                Imcahr.createUserId = Imcahr.userId;

                zhuanfaMes.Add(Imcahr);
                lisend.Add(send);
                zhuanfa = new winIMZhuanFaMsg();
                zhuanfa.Owner = MainWindow.iMWindow;
                // The friend list has to be loaded before the dialog opens, because its size
                // decides whether the empty-state panel or the list is shown.
                await IMAllFriendList();
                if (listzhuanfa.Count == 0)
                {
                    zhuanfa.spwuhy.Visibility = Visibility.Visible;
                    zhuanfa.spfriendList.Visibility = Visibility.Collapsed;
                }
                else
                {
                    zhuanfa.spwuhy.Visibility = Visibility.Collapsed;
                    zhuanfa.spfriendList.Visibility = Visibility.Visible;
                }

                zhuanfa.txtSearchFriend.PreviewKeyUp += previewKeyDownAsync;
                zhuanfa.xList.MouseEnter += mouseEnter;
                zhuanfa.xList.MouseLeave += mouseLeave;
                zhuanfa.clos.MouseLeftButtonDown += Closezhuanfa;
                // The dialog is modal, so this handler waits until the forward window closes.
                zhuanfa.ShowDialog();
            }
            else
            {
                new SiteTishi()
                {
                    ShowMsg = "只能转发文字和文件信息",
                    Owner = MainWindow.iMWindow,
                    btnBack = { Visibility = Visibility.Hidden },
                    btnOK = { Content = "好的" }
                }.ShowDialog();
            }
        }
        /// <summary>
        /// 鼠标滚动
        /// </summary>
        private void listPhoneList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta means scrolling up, towards older messages. gundong counts the net
            // upward notches and never goes below 0.
            if (e.Delta > 0)
            {
                gundong += 1;
                //如果到达第一条记录时 追加预加载
                //比如第一条的时候 加载5条数据，
                //加载到35的时候 在加载35～40 的数据・
                //如下
                if (gundong % 5 == 0)
                {
                    // A page loads only when gundong has caught up with loc × 5. For example, with
                    // loc at 3 the count must reach 15. Scrolling down to 5 and back up to 10
                    // loads nothing, because 15 > 10.
                    if ((loc * 5) > gundong)
                    {
                        return;
                    }
                    loc += 1;
                    SinglelistIMChat.Clear();
                    // Twenty records are read from local history starting at offset loc × 20; with
                    // loc at 2 this reads from offset 40.
                    SinglelistIMChat = ChatIm.quer(groupId, loc * 20, 20);
                    if (SinglelistIMChat.Count == 0)
                    {
                        return;
                    }
                    // CurPages gives the index to scroll to after the rebind; a value of 0 stops
                    // without rebinding.
                    int allpage = CurPages();
                    if (allpage == 0)
                    {
                        return;
                    }
                    else
                    {

                        // DuoxuanClick is called while the multi-select bar is showing, before the
                        // list is rebound.
                        if (duoxuan.Visibility == Visibility.Visible)
                        {
                            DuoxuanClick(null, null);
                        }

                        sp.ItemsSource = null;
                        sp.ItemsSource = listIMChat;
                        // Scrolling to item allpage − 1 brings the view to that item after the
                        // rebind.
                        sp.ScrollIntoView(sp.Items[allpage - 1]);
                    }
                }
            }
            else
            {
                gundong -= 1;
                if (gundong <= 0)
                {
                    gundong = 0;
                }
            }
        }

        private void txtMsg_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }
        /// <summary>
        /// 多选框的取消
        /// </summary>
        private void imgGuanbi_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Leaving multi-select shows the send box again and hides every bubble's selector.
            // listChe is not cleared here, so the checked items are still available to the save
            // handlers that call this.
            this.sendMes.Visibility = Visibility.Visible;
            this.duoxuan.Visibility = Visibility.Collapsed;
            for (int i = 0; i < listIMChat.Count; i++)
            {
                listIMChat[i].Duoxuanze.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 下载保存
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A new selector is created on each click and kept in the field so the save handlers
            // can close it. The call blocks until that window is closed.
            this.winIMDialogSaveSelector = new winIMDialogSaveSelector();
            this.winIMDialogSaveSelector.Owner = MainWindow.iMWindow;
            this.winIMDialogSaveSelector.btnLocal.Click += saveLocalAsync;
            this.winIMDialogSaveSelector.btnDisk.Click += saveToDisk;
            this.winIMDialogSaveSelector.btnCloudPhone.Click += saveToCloudPhone;
            this.winIMDialogSaveSelector.ShowDialog();
        }
        /// <summary>
        /// 保存到本地
        /// </summary>
        private async void saveLocalAsync(object sender, RoutedEventArgs e)
        {
            // The selector is closed and multi-select is left before the folder prompt, and the
            // checked items in listChe are still used afterwards.
            this.winIMDialogSaveSelector.Close();
            imgGuanbi_MouseLeftButtonDown(null, null);
            string FilePath = DataExtend.saveLocal();
            // An empty path is treated as a cancelled folder choice.
            if (FilePath == "")
            {
                return;
            }
            foreach (CheckBox item in listChe)
            {
                var im = item.Tag as IMChatTextControl;
                // Only file-like types are saved: 2, 3, 5, 6, 7 and 8. Each other checked item
                // shows its own modal notice.
                if (im.msgType == 2 || im.msgType == 3 || im.msgType == 5 || im.msgType == 6 || im.msgType == 7 || im.msgType == 8)
                {
                    VLoding2.Loading(MainWindow.iMWindow, true, "正在保存文件");
                    // Each file is downloaded from the server with the current authorization
                    // header and asked for by its fileUrl. The result is used only if it is a
                    // MemoryStream.
                    var Stream = await Http.DownloadStream(ApiUri.downloadLocalFile + "?fileUrl=" + im.fileUrl, null, VContext.AuthorizationHeader, null) as MemoryStream;
                    if (Stream != null)
                    {
                        // The file name comes from contentMes, so two selected files with the same
                        // name end up in the same target path.
                        dowloadStre(Stream, FilePath + "\\" + Path.GetFileName(im.contentMes));
                        VLoding2.Loading(MainWindow.iMWindow, false, "正在保存文件");
                        // A success or failure toast is shown for each file, not once for the
                        // whole selection.
                        VToastBox.Show(MainWindow.iMWindow, "保存成功", 60, 170, 2000, VToastState.Success);
                    }
                    else
                    {
                        VLoding2.Loading(MainWindow.iMWindow, false, "正在保存文件");
                        VToastBox.Show(MainWindow.iMWindow, "保存失败", 60, 170, 2000, VToastState.Error);
                    }
                   
                }
                else
                {
                    new SiteTishi1()
                    {
                        tishi = { Content = "提示" },
                        ShowMsg = "只能保存图片、视频、文件",
                        btnBack = { Visibility = Visibility.Hidden },
                        btnOK = { Visibility = Visibility.Hidden },
                        btnhaode = { Visibility = Visibility.Visible },
                        Owner = VWindow.MainWindow
                    }.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 将内存流写入文件
        /// </summary>
        /// <param name="ms">文件内容</param>
        /// <param name="path">文件存储路径</param>
        public static void dowloadStre(MemoryStream ms, string path)
        {

            // FileMode.Create overwrites any existing file at the path, and WriteTo copies the
            // stream's whole buffer whatever its current position.
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                ms.WriteTo(fileStream);
            }
        }
        /// <summary>
        /// 保存到磁盘
        /// </summary>
        private async void saveToDisk(object sender, RoutedEventArgs e)
        {
            this.winIMDialogSaveSelector.Close();
            imgGuanbi_MouseLeftButtonDown(null, null);
            VLoding2.Loading(true);
            string ids = "";
            foreach (CheckBox item in listChe)
            {
                var im = item.Tag as IMChatTextControl;

                // Items of other types are skipped without notice, unlike the local save, which
                // warns for each one.
                if (im.msgType != 2 && im.msgType != 3 && im.msgType != 5 && im.msgType != 6 && im.msgType != 7 && im.msgType != 8)
                {
                    continue;
                }
              
                // The file URLs are joined with a trailing comma; for example, two files give
                // "u1,u2,".
                ids = ids + im.fileUrl + ",";
            }
            saveFileReachCloud result = await CloudPhoneBLL.SaveFileReachCloud(ids);
            VLoding2.Loading(false);
            // Status 0 means the files were saved and 3 means there is not enough cloud space; any
            // other status is shown as a failure.
            if (result.status == 0)
            {
                VToastBox.ShowSuccess("已保存到“/我的云盘”路径");
            }
            else if (result.status == 3)
            {
                VToastBox.ShowWarning("云盘空间不足");
            }
            else
            {
                VToastBox.ShowError("保存失败");
            }
        }
    }
}
