/*
 * Dialog that can be cancelled, closed or dragged by its title and loads no data. Alongside it is
 * SendStarCoins, a plain settable record of an id, content text, coin amount and message type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMDelRecord.xaml 的交互逻辑
    /// </summary>
    public partial class winIMDelRecord : System.Windows.Window
    {
        public winIMDelRecord()
        {
            InitializeComponent();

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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }

    public class SendStarCoins
    {
        public int id { get; set; }
        public string content { get; set; }
        /// <summary>
        /// The coin amount is a string, not a number; nothing here parses or checks it.
        /// </summary>
        public string coinsNum { get; set; }

        public int msgType { get; set; }


    }
}
