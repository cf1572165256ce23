/*
 * A row control with two text properties, diskName and sn, that read and write straight through to
 * two text blocks.
 */
using System.Windows.Controls;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// IMCloudPhoneListxaml.xaml 的交互逻辑：旧版“保存到云手机”的云手机行
    /// </summary>
    public partial class IMCloudPhoneListxaml : UserControl
    {
        public IMCloudPhoneListxaml()
        {
            InitializeComponent();
        }

        public string diskName { get => xName.Text; set => xName.Text = value; }
        public string sn { get => xSn.Text; set => xSn.Text = value; }
    }
}
