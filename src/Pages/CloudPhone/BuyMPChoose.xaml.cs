/*
 * Declares a plain holder of string properties for disk renewal figures, and a page whose
 * constructor only builds the controls defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;

namespace pelriLin.Pages.CloudPhone
{
    class RenewDiskRule
    {
        public string rbdMoney { get; set; }
        public string starNum { get; set; }
        public string rbdType { get; set; }
        public string exceptTime { get; set; }
    }


    /// <summary>
    /// BuyMPChoose.xaml 的交互逻辑
    /// </summary>
    public partial class BuyMPChoose : Page
    {
        public BuyMPChoose()
        {
            InitializeComponent();
        }
    }
}
