/*
 * Confirmation window that shows the name of a friend to delete and offers cancel, close and title
 * dragging.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.tools;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMDelFriendMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winIMDelFriendMsg : System.Windows.Window
    {
        /// <summary>
        /// Set by the caller before the window loads. Window_Loaded copies it into the label once,
        /// so later changes are not shown.
        /// </summary>
        public string delFriendName = "";

        /// <summary>
        /// Stored for the caller; no code in this class reads it.
        /// </summary>
        public int friID;

        public winIMDelFriendMsg()
        {
            InitializeComponent();

        }

        private void  Window_Loaded(object sender, RoutedEventArgs e)
        {
            lbFriendName.Text = delFriendName;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
