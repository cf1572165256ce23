/*
 * A display-only control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace pelriLin.Controls
{
    /// <summary>
    /// 工单对话中客服的一条回复
    /// </summary>
    public partial class FeedBackKefuItem : UserControl
    {
        public FeedBackKefuItem()
        {
            InitializeComponent();
        }
    }
}
