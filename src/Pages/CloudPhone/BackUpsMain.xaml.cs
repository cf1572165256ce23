/*
 * Hosts the backup list and the restore page in one frame and moves between them. Page_Loaded
 * shows a new BackUps page. That page's ToRestoreEvent builds a BackUpsRestore page from the
 * backup records and the chosen row. The restore page's back image returns through GoBack, which
 * only moves when the frame has history.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Controls;
using pelriLin.tools;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BackUpsMain.xaml 的交互逻辑
    /// </summary>
    public partial class BackUpsMain : Page
    {
        BackUps BackUps;
        BackUpsRestore BackUpsRestore;
        public BackUpsMain()
        {
            InitializeComponent();
        }

        #region 页面切换
        /// <summary>
        /// 显示页面
        /// </summary>
        /// <param name="PageObj"></param>
        public void GoPage(Page PageObj)
        {
            this.xBackUpsFrame.Navigate(PageObj);
        }

        /// <summary>
        /// 返回上一页
        /// </summary>
        public void GoBack()
        {
            if (this.xBackUpsFrame.CanGoBack)
            {
                this.xBackUpsFrame.GoBack();
            }
        }

        /// <summary>
        /// 前进到下一页
        /// </summary>
        public void GoForward()
        {
            if (this.xBackUpsFrame.CanGoForward)
            {
                this.xBackUpsFrame.GoForward();
            }
        }
        #endregion

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            BackUps = new BackUps();
            GoPage(BackUps);
            BackUps.ToRestoreEvent += BackUps_ToRestoreEvent;
        }

        
        /// <summary>
        /// 跳转到还原页面
        /// </summary>
        /// <param name="ObjList"></param>
        /// <param name="args"></param>
        private void BackUps_ToRestoreEvent(List<GetBackUpObj> ObjList, BackUpsItem args)
        {
            // The data is set before navigation because the restore page builds its rows from
            // these properties when it loads, and it shows nothing if either is null.
            BackUpsRestore = new BackUpsRestore();
            BackUpsRestore.getBackUpObjs = ObjList;
            BackUpsRestore.backUpsItem = args;
            GoPage(BackUpsRestore);
            // A new restore page is made for each request, so this subscription attaches to that
            // instance only.
            BackUpsRestore.ImgGoBack.MouseLeftButtonUp += ImgGoBack_MouseLeftButtonUp;
        }

        
        /// <summary>
        /// 返回方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgGoBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GoBack();
        }
    }
}
