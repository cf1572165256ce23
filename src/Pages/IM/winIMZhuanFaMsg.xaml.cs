/*
 * Code-behind for a draggable WPF window with a friend search box. Typing in the box shows a clear
 * icon and a blue border. Clicking the icon empties the box, and the text-changed handler then
 * restores the idle look.
 */
using System.Net.Http;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMZhuanFaMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winIMZhuanFaMsg : Window
    {

        public winIMZhuanFaMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           

        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is held down, so this belongs on a
            // left-button press.
            DragMove();


        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void txtSearchFriend_TextChanged(object sender, TextChangedEventArgs e)
        {
            clearImage.Visibility = this.txtSearchFriend.Text.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            // The border turns blue on every change and goes back to light gray when the text is
            // empty, so the highlight shows only while text is present.
            this.bdSearch.BorderBrush = new SolidColorBrush(Color.FromRgb(54, 102, 242));
            if (this.txtSearchFriend.Text.Length == 0)
            {
                this.bdSearch.BorderBrush = new SolidColorBrush(Color.FromRgb(244, 244, 244));


            }
        
            
        }

        private void TxtSearchFriend_PreviewKeyDown(object sender, KeyEventArgs e)
        {


        }

        private void ClearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing raises TextChanged, which hides the clear image and resets the border.
            txtSearchFriend.Clear();


        }
    }
}
