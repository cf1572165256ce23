/*
 * Hosts a Page in a titled window, modeless through Show or modal through ShowDialog, with a close
 * button that can be hidden. Both methods attach Page_Loaded to the page and pair the page with
 * its window through UI.SetTag. Once the page has loaded, Page_Loaded can then pass the window and
 * its owner to CommonEx.CenterOwner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace pelriLin.Windows {
    /// <summary>
    /// VDialogPage.xaml 的交互逻辑
    /// </summary>
    public partial class VDialogPage : Window {

        public VDialogPage() {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        public static void Show(Page page, string title, Window owner = null,
            Visibility isCloseVisible = Visibility.Visible) {
            var vd = new VDialogPage();
            vd.xTitle.Content = title;
            vd.xguanbi.Visibility = isCloseVisible;
            vd.xFrame.Navigate(page);
            // Attached on every call, so showing the same page again adds another handler.
            page.Loaded += Page_Loaded;
            UI.SetTag(page, vd);
            vd.Owner = owner;
            vd.Show();
        }

        public static bool? ShowDialog(Page page, string title, Window owner = null,
            Visibility isCloseVisible = Visibility.Visible) {
            var vd = new VDialogPage();
            vd.xTitle.Content = title;
            vd.xguanbi.Visibility = isCloseVisible;
            vd.xFrame.Navigate(page);
            page.Loaded += Page_Loaded;
            UI.SetTag(page, vd);
            vd.Owner = owner;
            return vd.ShowDialog();
        }

        /// <summary>
        /// Passes window.Owner, or VWindow.MainWindow when no owner was given, together with the
        /// window to CommonEx.CenterOwner.
        /// </summary>
        static void Page_Loaded(object sender, RoutedEventArgs e) {
            var page = sender as Page;
            var window = UI.GetTag(page) as Window;
            CommonEx.CenterOwner(window.Owner ?? VWindow.MainWindow, window);
        }

        /// <summary>
        /// Pressing the mouse on this border closes the window.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Close();
        }

        private void xFrame_Loaded(object sender, RoutedEventArgs e) {

        }

        private void xFrame_LoadCompleted(object sender, NavigationEventArgs e) {

        }
    }
}
