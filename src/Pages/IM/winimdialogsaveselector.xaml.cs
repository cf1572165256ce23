/*
 * Window listing save destinations: local, cloud phone, disk and a further disk option. Only the
 * close image and the drag on the grid have code; the four destination buttons and the second
 * image handler have empty bodies.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMDialogSaveSelector.xaml 的交互逻辑
    /// </summary>
    public partial class winIMDialogSaveSelector : Window
    {

        public winIMDialogSaveSelector()
        {
            InitializeComponent();

        }



        private void btnLocal_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCloudPhone_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnDisk_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnZentaliaDisk_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }



        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Dragging starts from any left press on this grid, not from a title handler.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
