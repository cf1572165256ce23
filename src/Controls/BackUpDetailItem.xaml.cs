/*
 * Code-behind for a WPF user control whose content is defined entirely by its XAML markup.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

#endregion

namespace pelriLin.Controls
{
    /// <summary>
    /// Interaction logic for BackUpDetailItem.xaml
    /// </summary>
    public partial class BackUpDetailItem : UserControl
    {
        #region constructor

        public BackUpDetailItem()
        {
            // Loads the XAML markup; named elements are unavailable until this call runs.
            this.InitializeComponent();
        }

        #endregion
    }
}
