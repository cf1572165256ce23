/*
 * Page whose only behavior is link handling: clicking a link element navigates the main window's
 * frame to the relative URL that UI.GetUrl reads from that element.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using pelriLin.Windows;

namespace pelriLin.Pages.StarCoins
{
    public partial class error2 : Page, IComponentConnector
    {
      
        public error2()
        {
            InitializeComponent();
        }
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }
    }
}
