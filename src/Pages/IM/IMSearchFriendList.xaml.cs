/*
 * Row control for a friend in the forward list. FriendName and ImgSource read and write the XAML
 * elements directly; the other properties are plain values kept for the caller.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMSearchFriendList.xaml 的交互逻辑：旧版转发时的好友行
    /// </summary>
    public partial class IMSearchFriendList : UserControl
    {
        public IMSearchFriendList()
        {
            InitializeComponent();
        }

        public string headU { get; set; }
        public string FriendName { get => xName.Text; set => xName.Text = value; }
        public string username { get; set; }
        public string number { get; set; }
        public int Id { get; set; }
        public int? userId { get; set; }
        public ImageSource ImgSource { get => xImg.Source; set => xImg.Source = value; }
    }
}
