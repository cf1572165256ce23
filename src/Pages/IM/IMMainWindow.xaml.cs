/*
 * Runs the chat main window. A column of menu borders drives a navigation frame, and the header
 * row is switched between several layouts by public methods that the hosted pages call. A search
 * box matches friends through a remote lookup and messages through a local lookup. A new-friend
 * badge is refreshed when the window loads and whenever an "applyAddFriend" message arrives. Menu
 * selection state lives in xCurrentBorder and in the flag read and written through UI.GetIs and
 * UI.SetIs. The hover, leave and click handlers all check that flag before changing colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelriLin.Business;
using pelriLin.Pages.IM.IMClass;
using pelriLin.Pages.IM.IMCommon;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IMMainWindow : Window
    {
        /// <summary>
        /// Holds the menu border that is currently selected, and is null until the first selection.
        /// xBorder_MouseLeftButtonDown reads it to clear the previous border's flag and colours
        /// before it marks a new one.
        /// </summary>
        private Border xCurrentBorder = null;

        /// <summary>
        /// Looked up through SR&lt;IMHandler&gt;.Instace on every access instead of being kept in a
        /// field.
        /// </summary>
        private IMHandler iMHandler { get { return SR<IMHandler>.Instace; } }

        public IMMainWindow()
        {
            InitializeComponent();
            // The rest of the setup waits for Loaded, so it runs once the window has been loaded.
            this.Loaded += IMMainWindow_Loaded;
        }

        /// <summary>
        /// 当聊天主窗口首次载入时，请求本地聊天记录数据，并注册接收新消息的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IMMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Called before SetTouxiang, which then starts the remote avatar download.
            IMImage.DeleteTouxiang();//首次加载时，删除本地头像文件
            SetTouxiang();//初始化头像
            // Every message result reaches the handler, and it ignores all types except
            // "applyAddFriend".
            iMHandler.OnIMMessageReturnResult += IMHandler_OnIMMessageReturnResult;
            // The badge load and the avatar load both run as async void calls without being
            // awaited. After them, the message menu is selected with a synthetic left click.
            // Because those event args are not null, the click also navigates the frame.
            LoadNewFriendCount();//加载新好友数量

            //加载消息
            xBorder_MouseLeftButtonDown(xMessageBox, new MouseButtonEventArgs(Mouse.PrimaryDevice, 1000, MouseButton.Left));
        }

        /// <summary>
        /// The header avatar is set once the download finishes. If the frame already shows an
        /// IMMessageBox, each message in its list whose SendOrReceive is 0 then refreshes its own
        /// avatar.
        /// </summary>
        public async void SetTouxiang()
        {
            //读取远程最新头像
            xTouxiang.Source = await Get();

            /*****如果聊天窗口已打开过，登录后拉取到最新头像，需要设置已打开过的聊天窗口显示*****/
            if (xFrame.Content is IMMessageBox v)
            {
                // Every list item is cast to IMMessageBase, so the list must hold only that type
                // for the loop to work.
                if (v.MessageList == null) return;
                foreach (IMMessageBase item in v.MessageList.Where(x => ((IMMessageBase)x).IMMessage.SendOrReceive == 0))
                {
                    item.SetTouxiang();
                }
            }
        }

        /// <summary>
        /// 获取头像
        /// </summary>
        /// <returns></returns>
        private async ValueTask<ImageSource> Get()
        {
            // The request adds a phone query taken from VContext.User.username2. An empty stream
            // falls back to the bundled default icon, and any other stream is decoded through
            // AsJpeg.
            var stream = await Http.DownloadStream(ApiUri.UserHeadImg + "?phone=" + VContext.User.username2, null, null, null);
            if (stream.Length == 0)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
            }
            return stream.AsJpeg();
        }

        /// <summary>
        /// 接收到新消息时刷新清空 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IMHandler_OnIMMessageReturnResult(object sender, ApiResult<IMMessageReturnData> e)
        {
            // The badge depends only on friend requests, so other message types are skipped.
            // Invoke runs the refresh on the window's dispatcher, because LoadNewFriendCount
            // writes to controls.
            if (e.type != "applyAddFriend") return;
            this.Dispatcher.Invoke(() =>
            {
                LoadNewFriendCount();//加载新好友数量
            });
        }

        #region 窗体事件

        /// <summary>
        /// 窗体最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgZuixiaohua_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 非关闭按钮区域，拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held down, and this handler is only wired to
            // left-button-down.
            this.DragMove();
        }

        /// <summary>
        /// 鼠标移入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            var xb = sender as Border;
            if (UI.GetIs(xb)) return;
        }

        /// <summary>
        /// 鼠标移动离开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the idle colours of a border that is not selected, but only if its Tag is
            // not blank. Its Child is expected to be a VIconFont.
            var xb = sender as Border;
            var icon = xb.Child as VIconFont;
            if (UI.GetIs(xb)) return;
            if (xb.Tag != null && !string.IsNullOrWhiteSpace(xb.Tag.ToString()))
            {
                xb.Background = CommonEx.Brush("#BECDF7");
                icon.Foreground = CommonEx.Brush("#8997BF");
            }
        }

        private void xBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The selected background is set for every clicked border, including borders with no
            // Tag.
            var xb = sender as Border;
            xb.Background = CommonEx.Brush("#3666F2");
            var icon = xb.Child as VIconFont;
            if (xCurrentBorder != null && !object.ReferenceEquals(xCurrentBorder, xb))
            {
                // The flag is cleared first, because the leave handler returns early while GetIs
                // is still true and the old colours would stay.
                UI.SetIs(xCurrentBorder, false);
                xBorder_MouseLeave(xCurrentBorder, e);
            }
            UI.SetIs(xb, true);
            if (xb.Tag != null && !string.IsNullOrWhiteSpace(xb.Tag.ToString()))
            {
                icon.Foreground = CommonEx.Brush("#FFFFFF");
            }
            // When e is null, as in SelectedMenu, the border is only highlighted and the frame
            // stays on its current page.
            if (e != null) xFrame.Navigate(new Uri(UI.GetUrl(xb), UriKind.Relative));
            xCurrentBorder = xb;
        }
        #endregion

        #region
        /// <summary>
        /// 设置好友名字
        /// </summary>
        /// <param name="name"></param>
        public void SetFriendNickname(string name)
        {
            xFriendNickname.Text = name;
        }

        /// <summary>
        /// 设置沙漏显示 
        /// </summary>
        /// <param name="isShow"></param>
        public void IsNoneMessageRecord(bool isShow)
        {
            // When isShow is true, the top border, the empty-record placeholder and the record
            // title are visible, and the search box and friend nickname are collapsed. When it is
            // false, those two groups swap.
            var vis = isShow ? Visibility.Visible : Visibility.Collapsed;
            xTopBorder.Visibility = vis;
            gNoneMessageRecord.Visibility = vis;
            xMessageRecordText.Visibility = vis;

            vis = !isShow ? Visibility.Visible : Visibility.Collapsed;
            xSearch.Visibility = vis; 
            xFriendNickname.Visibility = vis;
        }

        /// <summary>
        /// 设置发送七星币面板显示
        /// </summary>
        /// <param name="isShow"></param>
        public void IsSendStarCoin(bool isShow)
        {
            // Showing the star coin panel hides the top border, the search box and the nickname,
            // and hiding the panel brings them back.
            var vis = isShow ? Visibility.Visible : Visibility.Collapsed;
            xSendStarCoin.Visibility = vis;

            vis = !isShow ? Visibility.Visible : Visibility.Collapsed;
            xTopBorder.Visibility = vis;
            xSearch.Visibility = vis;
            xFriendNickname.Visibility = vis;
        }

        /// <summary>
        /// 搜索框显示
        /// </summary>
        /// <param name="isShow"></param>
        public void IsSearchBox(bool isShow)
        {
            // The search box and top border follow isShow. The placeholder, record title and
            // nickname get the opposite visibility.
            var vis = isShow ? Visibility.Visible : Visibility.Collapsed;
            xSearch.Visibility = vis;
            xTopBorder.Visibility = vis;
            vis = !isShow ? Visibility.Visible : Visibility.Collapsed;
            gNoneMessageRecord.Visibility = vis;
            xMessageRecordText.Visibility = vis;
            xFriendNickname.Visibility = vis;
        }

        /// <summary>
        /// Resets the search results to the same empty state as TextChanged does for empty text,
        /// except that gFriends is left as it is.
        /// </summary>
        public void SetNoneSearch()
        {
            spFriends.Visibility = Visibility.Collapsed;
            spNoneFriends.Visibility = Visibility.Visible;

            xFriendCount.Text = "0";
            xMessageCount.Text = "0";

            xFriends.ItemsSource = null;
            xFriendMessages.ItemsSource = null;
        }

        /// <summary>
        /// 是否显示标题栏
        /// </summary>
        /// <param name="isShow"></param>
        public void IsShowTitle(bool isShow, string title = null,Brush fontColor =null, bool show = false)
        {
            // The title text, its visibility and the arrow change only when title is given. The
            // arrow follows show, not isShow, and a null fontColor keeps the current colour. The
            // top border always follows isShow, and the nickname, search box and placeholder get
            // the inverse.
            var vis = isShow? Visibility.Visible:Visibility.Collapsed;
            if (title != null)
            {
                xMessageRecordText.Visibility = vis;
                xMessageRecordText.Text = title;
                if (fontColor != null)
                {
                    xMessageRecordText.Foreground = fontColor;
                    
                }
                xJiantou.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
            xTopBorder.Visibility = vis;
            vis = !isShow ? Visibility.Visible : Visibility.Collapsed;
            xFriendNickname.Visibility = vis;
            xSearch.Visibility = vis;
            gNoneMessageRecord.Visibility = vis;
        }
        #endregion

        /// <summary>
        /// 获取新朋友的数量
        /// </summary>

        public async void LoadNewFriendCount()
        {
            // The count is read from "data.applyCount", and the badge is hidden when the count is
            // zero or less. If the call fails or data is null, the badge and its number stay
            // unchanged.
            var api = await VLogic.FindNewFriendCount();
            if (api.IsSuccess)
            {
                if (api.data != null)
                {
                    int count = api.As<int>("data.applyCount");
                    lbNewFriendApplyNum.Content = count;
                    if (count > 0)
                    {
                        xNewFriendApply.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        xNewFriendApply.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Passing null event args highlights the border without navigating. The enter call only
        /// reads the flag and returns.
        /// </summary>
        public void SelectedMenu(Border border)
        {
            xBorder_MouseLeftButtonDown(border, null);
            xBorder_MouseEnter(border, null);
        }

        #region 搜索界面的

        /// <summary>
        /// 获取到焦点的时候，显示码子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // The clear icon appears on focus only when there is text to clear.
            if (txtSearch.Text.Length > 0)
            {
                imgqc.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 失去焦点的时候，隐藏码子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            imgqc.Visibility = Visibility.Collapsed;
        }

        private async void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text empties both result lists and shows the no-result panel, before
            // any lookup is made.
            imgqc.Visibility = (txtSearch.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed);

            if (txtSearch.Text.Length == 0)
            {
                spFriends.Visibility = gFriends.Visibility = Visibility.Collapsed;
                spNoneFriends.Visibility = Visibility.Visible;
                xFriends.ItemsSource = null;
                xFriendMessages.ItemsSource = null;
                return;
            }
            
            gFriends.Visibility = Visibility.Visible;

            // Both lookups use the trimmed text: friends come from VLogic and matching messages
            // come from the local IMHandler store. A null friend list is treated as empty.
            var api = await VLogic.GetFriendsByName(txtSearch.Text.Trim());
            var msgs = await iMHandler.FindNativeMessageByContent(txtSearch.Text.Trim());

            var friendList = api.As();
            if (friendList == null)
                friendList = new List<IMFriendInfo>();

            if ((friendList != null && friendList.Count > 0) || (msgs != null && msgs.Count >0 ))
            {
                spFriends.Visibility = Visibility.Visible;
                spNoneFriends.Visibility = Visibility.Collapsed;

                foreach (var item in friendList)
                {
                    // Splits the display name around the first match so the keyword can be shown
                    // on its own. For example, "Alice Wang" with "Wang" gives index 6, so Before
                    // is "Alice ", Keyword is "Wang" and After is "". With no match, the index
                    // becomes 0 and After is the name without its first keyword-length characters.
                    var name = string.IsNullOrWhiteSpace(item.remarkName) ? item.surfaceName : item.remarkName;
                    var index = name.IndexOf(txtSearch.Text.Trim());
                    if (index < 0) index = 0;
                    item.BeforeName = name.Substring(0, index);
                    item.KeywordName = txtSearch.Text.Trim();
                    item.AfterName = name.Substring(Math.Min(name.Length, index + txtSearch.Text.Trim().Length));
                    // Each avatar is awaited one after another before the list is bound.
                    item.HeadImage = await IMImage.GetHeadPhoto(item.headImgUrl);
                }
                xFriends.ItemsSource = friendList;

                foreach (var item in msgs)
                {
                    item.HeadImage = await IMImage.GetHeadPhoto(item.headImgUrl);
                }
                xFriendMessages.ItemsSource = msgs;

                xFriendCount.Text = friendList.Count.ToString();
                xMessageCount.Text = msgs.Count.ToString();
            }
            else
            {
                spFriends.Visibility = Visibility.Collapsed;
                spNoneFriends.Visibility = Visibility.Visible;

                xFriendCount.Text = "0";
                xMessageCount.Text = "0";

                xFriends.ItemsSource = null;
                xFriendMessages.ItemsSource = null;
            }
        }

        private void imgqc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Emptying the text fires TextChanged, which resets the results.
            txtSearch.Text = "";
        }

        private async void Go_MessageBoxFriend_Click(object sender, MouseButtonEventArgs e)
        {
            // If the frame does not show a chat page, a local friend entry is created for a
            // non-friend, with empty content, no unread messages and the current timestamp. A new
            // chat page is then opened on that username. If a chat page is already open, the
            // friend is just selected in it.
            var xb = sender as Border;
            var info = xb.DataContext as IMFriendInfo;
            var chat= xFrame.Content as IMMessageBox;
            if (chat==null)
            {
                var isFriend = await iMHandler.IsIMFriend(info.username);
                if (!isFriend)
                {
                    var data = new IMFriendData();
                    data.Username = info.username;
                    data.createUserId = info.userId;
                    data.groupId = (int)info.groupId;
                    data.content = "";
                    data.ctime = IMHandler.GetTimeStamp();
                    data.surfaceName = info.surfaceName;
                    
                    data.headImgUrl = info.headImgUrl;
                    data.UnreadNumber = 0;
                    data.remarkName = info.remarkName;
                    iMHandler.InsertIMFriendData(data);

                }

                xFrame.Navigate(new IMMessageBox() { LoadedFriendUsername = info.username });
            }
            else
            {
                chat.SelectMessageBoxFriend(info);
            }
            // Clearing the search afterwards also hides the result lists through TextChanged.
            txtSearch.Text = "";
        }

        /// <summary>
        /// Works the same way as the friend-result click, but for message results, whose data
        /// context is IMFriendData2.
        /// </summary>
        private async void Go_MessageBoxFriend_Click1(object sender, MouseButtonEventArgs e)
        {
            var xb = sender as Border;
            var info = xb.DataContext as IMFriendData2;
            var chat = xFrame.Content as IMMessageBox;
            if (chat == null)
            {
                var isFriend = await iMHandler.IsIMFriend(info.Username);
                if (!isFriend)
                {
                    var data = new IMFriendData();
                    data.Username = info.Username;
                    data.createUserId = info.createUserId;
                    data.groupId = info.groupId;
                    data.content = "";
                    data.ctime = IMHandler.GetTimeStamp();
                    data.surfaceName = info.surfaceName;

                    data.headImgUrl = info.headImgUrl;
                    data.UnreadNumber = 0;
                    data.remarkName = info.remarkName;
                    iMHandler.InsertIMFriendData(data);

                }

                xFrame.Navigate(new IMMessageBox() { LoadedFriendUsername = info.Username });
            }
            else
            {
                // An open chat page expects an IMFriendInfo, so one is built from the name, user
                // id, username, avatar URL and group of the message result.
                chat.SelectMessageBoxFriend(new IMFriendInfo() { surfaceName = info.surfaceName, userId = info.createUserId, username = info.Username, headImgUrl = info.headImgUrl, groupId = info.groupId });
            }
            txtSearch.Text = "";
        }
        #endregion
    }
}
