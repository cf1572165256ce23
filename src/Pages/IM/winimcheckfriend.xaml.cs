/*
 * Window whose only actions are closing, through its close icon or cancel button, and being
 * dragged by its title; its load handler does nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
//添加好友确认验证信息
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMCheckFriend.xaml 的交互逻辑
    /// </summary>
    public partial class winIMCheckFriend : System.Windows.Window
    {
        public winIMCheckFriend()
        {
            InitializeComponent();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Bound to a mouse-button event, unlike btnCancel_Click, which takes routed button clicks;
        /// both just close.
        /// </summary>
        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }



        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



    }

}
