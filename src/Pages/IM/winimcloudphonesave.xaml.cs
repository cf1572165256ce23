/*
 * Window whose only working code loads its XAML. Every mouse, hover and selection handler has an
 * empty body, so those events change nothing in the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMCloudPhoneSave.xaml 的交互逻辑
    /// </summary>
    public partial class winIMCloudPhoneSave : Window
    {
        public winIMCloudPhoneSave()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the title handlers of the other dialogs here, this one does not call DragMove, so
        /// pressing the title does not move the window.
        /// </summary>
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
           
        }

        private void EntryImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          
        }

        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
           
        }

        private void xList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          
        }
    }
}
