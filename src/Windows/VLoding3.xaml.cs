/*
 * Keeps one shared loading window in a static property and shows or closes it on request. Every
 * Loading overload resolves an owner window and forwards to the full overload. That overload
 * replaces the instance if it has been disposed, applies the optional text and size, attaches the
 * owner, then shows or closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace pelriLin.Windows
{
    public partial class VLoding2 : Window
    {
        /// <summary>
        /// Created once when the type is first used; Loading swaps in a new instance after this one
        /// has been disposed.
        /// </summary>
        public static VLoding2 LoadingWindow { get; private set; } = new VLoding2();

        public VLoding2()
        {
            InitializeComponent();
            Loaded += VLoading_Loaded;
            SizeChanged += VLoading_SizeChanged;
        }

        private void VLoading_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void VLoading_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public static bool? Loading(Window owner, bool isLoading, string text = null, int width = 0, int height = 0)
        {
            // Reads Window's non-public IsDisposed flag through reflection, because a disposed
            // window cannot be shown again and has to be replaced.
            if ((bool)typeof(Window)
                .GetProperty("IsDisposed",
                System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Instance)
                .GetValue(LoadingWindow))
            {
                LoadingWindow = new VLoding2();
            }

            if (text != null)
            {
                LoadingWindow.lbl.Content = text;
            }
            // The size changes only when both values are positive, so the default of 0 keeps the
            // current size.
            if (width > 0 && height > 0)
            {
                LoadingWindow.Width = width;
                LoadingWindow.Height = height;
            }
            try
            {
                // The caller's window owns the overlay; a window never shown cannot own it.
                LoadingWindow.Owner = owner;
            }
            catch (Exception)
            {
                LoadingWindow.Owner = null;
            }
            
            // 关闭
            if (!isLoading)
            {
                LoadingWindow.Close();
            }
            else
            {
                LoadingWindow.Show();
            }
            
            return LoadingWindow.DialogResult;
        }

        public static bool? Loading(Page owner, bool isLoading)
        {
            // When the page is not hosted in a window, GetWindow yields null and the overlay is
            // shown without an owner.
            return Loading(GetWindow(owner), isLoading);
        }

        public static bool? Loading(bool isLoading = true)
        {
            return Loading(Application.Current.MainWindow, isLoading);
        }

        public static bool? Loading(bool isLoading, string text)
        {
            return Loading(Application.Current.MainWindow, isLoading, text);
        }
    }
}
