/*
 * Shows a window with text supplied by the caller. Its button shuts down the whole application,
 * and pressing on its border lets the user drag the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Pages.Main
{
    /// <summary>
    /// MaintenanceUpgrade.xaml 的交互逻辑
    /// </summary>
    public partial class MaintenanceUpgrade : Window
    {
        public MaintenanceUpgrade(string content)
        {
            InitializeComponent();
            // Tabs become two spaces, "<br/>" becomes a newline and "&emsp;" becomes three spaces,
            // so markup-style text shows as plain lines; for example, "a<br/>b" shows on two
            // lines.
            xcontent.Text = content.Replace("\t", "  ").Replace("<br/>", "\n").Replace("&emsp;", "   ");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown(0);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
