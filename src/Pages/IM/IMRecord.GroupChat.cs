/*
 * Loads a group's chat history into the RecordLists list box, stepping back through server pages
 * with the LoadId field as a cursor, and passes list-box mouse-down events to a shared navigation
 * helper. If the shown history is stale, the list and cursor are reset before fetching. Each
 * record gets sender data and a head image before it is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.AccessControl;
using System.Windows.Interop;
using vClientManage.Common;
using PK.Http;
using System.Windows.Threading;
using pelriLin.Controls;
using vClientManage.DataHelper;
using vClientManage.Network;
using Formatting = Newtonsoft.Json.Formatting;
using Size = System.Drawing.Size;

namespace pelriLin.Pages.IM {
    /// <summary>
    /// IMRecord.xaml 的交互逻辑
    /// </summary>
    public partial class IMRecord : Page {
        public async Task LoadFriendsRecord(WebAllFriendInfo da) {
            Title = $"{da.GroupInfo.groupName}聊天记录";
            if (RecordLists.Items.Count != 0) {
                var LastRecord = RecordLists.Items.Cast<IMFriendRecordList>().Last();
                var MinDate = DateTime.Parse(LastRecord.timestamp.Replace("[", "").Replace("]", ""));
                // If the last item's timestamp, with brackets stripped, is over three days old,
                // clearing and resetting LoadId to 0 restarts the load.
                if (MinDate < DateTime.Now.AddDays(-3)) {
                    RecordLists.Items.Clear();
                    LoadId = 0;
                }
            }

            // Fetches at most four pages per call and stops early on an empty page or one with
            // fewer than 20 records.
            for (int i = 0; i < 4; i++) {
                var chats = LafToolsPK.GetChatRecordPK(da.GroupInfo.groupId, LoadId);
                if (chats.Count() == 0)
                    break;
                var moreRecordOnServer = chats.Count() == 20;
                // The page's smallest id becomes the cursor for the next request.
                LoadId = chats.Min(d => d.id);

                Dictionary<int, WebAllUserList> BaseInfos = new Dictionary<int, WebAllUserList>();
                // Only sender ids above zero are looked up, in IMMyGroupList's member list;
                // duplicates are skipped.
                var Ids = chats.Select(d => d.from_user_id).Distinct().Where(d => d > 0).ToList();
                var r = IMMyGroupList.GroupInfo.groupUserList.Where(d => Ids.Contains(d.userId));
                foreach (var a in r) {
                    if (!BaseInfos.ContainsKey(a.userId))
                        BaseInfos.Add(a.userId, a);
                }

                // Records are sorted newest first and chat_type 0 is dropped; for type 1 the user
                // id comes from self_user_id, otherwise from from_user_id.
                var list = (from d in chats
                    orderby d.get_time descending
                    select new IMChatTextControl() { WebAllFriendInfo = da, chat = d, baseinfo = BaseInfos }
                    into m where m.chat.chat_type != 0
                    select new IMFriendRecordList() {
                        IMChatTextControl = m, headimg = da.headimg,timestamp = m.chat.get_time, Name = m.chat.nick_name,
                        IsRight=da.IsRight,time=LafToolsPK.GetFriendlyDate(m.chat.get_time),
                        IsGroup=true,Id = da.groupId??0,
                        UserId = m.chat.chat_type ==1? m.chat.self_user_id : m.chat.from_user_id,

                        chat_type = m.chat.chat_type
                       
                    }).ToList();
                foreach (IMFriendRecordList item in list) {
                    // A type 2 record with no user id is credited to the group and addressed to
                    // its owner; the last matching member's groupNick, or else nickName, becomes
                    // ToName.
                    if (item.UserId == null && item.chat_type == 2)
                    {
                        item.UserId = da.GroupInfo.groupId;
                        item.ToUserId = da.GroupInfo.owner_id;
                        foreach (var user in da.GroupInfo.groupUserList) {
                            if (user.userId == item.ToUserId)
                                item.ToName = user.groupNick ?? user.nickName;
                        }
                    }
                    item.HeadImgBitmap = await LafTools.GetBitImage.GetImageAsync(item.headimg);
                    // Inserting each newest-first item at index 0 puts 10:03 above 10:05, and
                    // older pages land above earlier ones.
                    RecordLists.Items.Insert(0, item);
                }

                if (moreRecordOnServer == false)
                    break;
            }
        }

        private void LbContact_PreviewMouseLeftButtonDown(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e) {
            // If sender is not a ListBox, the cast gives null.
            Utilities.UpdateNavigationMode(sender as ListBox);
        }
    }
}
