/*
 * A loading overlay shared by all callers through one static VLoding instance. Loading shows or
 * closes it, gives it the caller's window as owner (none if that window cannot own it yet)
 * and then activates the main window. The Page and no-window overloads pass the call on to the
 * Window overload.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace pelriLin.Windows
{
    /// <summary>
    /// VLoadingIM.xaml 的交互逻辑
    /// </summary>
    public partial class VLoding : Window
    {
        /// <summary>
        /// One shared instance, so at most one overlay exists at a time.
        /// </summary>
        static VLoding _loading = new VLoding();

        public static VLoding LoadingWindow
        {
            get { return _loading; }
            private set { _loading = value; }
        }

        public VLoding()
        {
            InitializeComponent();
            this.Loaded += VLoading_Loaded;
            this.SizeChanged += VLoading_SizeChanged;
        }

        private void VLoading_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }


        private void VLoading_Loaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 显示或隐藏Loading界面
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="isLoading">true则显示，false则隐藏</param>
        /// <returns></returns>
        public static bool? Loading(Window owner, bool isLoading = true)
        {
            // Reads Window's non-public IsDisposed through reflection; a closed WPF window cannot
            // be shown again, so a new VLoding replaces it.
            if ((bool)typeof(Window).GetProperty("IsDisposed", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod).GetValue(LoadingWindow))
            {
                LoadingWindow = new VLoding();
            }
            try
            {
                LoadingWindow.Owner = owner;
            }
            catch
            {
                // 尚未显示过的窗口不能作为所有者
                LoadingWindow.Owner = null;
            }

            if (isLoading == false)
            {
                // Hiding closes the overlay, so the next show goes through the IsDisposed check
                // above and creates a fresh one.
                LoadingWindow.Close();
            }
            else
            {
                LoadingWindow.Show();
            }
            VWindow.MainWindow.Activate();
            return LoadingWindow.DialogResult;
        }

        public static bool? Loading(Page owner, bool isLoading)
        {
            return VLoding.Loading(Window.GetWindow(owner), isLoading);
        }


        public static bool? Loading(bool isLoading = true)
        {
            return VLoding.Loading(Application.Current.MainWindow, isLoading);
        }
    }
}
