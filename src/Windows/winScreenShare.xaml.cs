/*
 * Shows a QR code for a screen-mirroring link to one phone and lets the user copy that link. The
 * link is built from the share endpoint, the phone's SN and the signed-in user's name, so SN must
 * be set and a user must be logged in before Loaded runs. The close image and the close button
 * both end the window without returning a result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using vClientManage.Common;
using pelriLin.tools;

namespace pelriLin.Windows
{
    /// <summary>
    /// winScreenShare.xaml 的交互逻辑
    /// </summary>
    public partial class winScreenShare : Window
    {
        public string SN { get; set; }
        public winScreenShare()
        {
            InitializeComponent();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp

            DragMove();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {

            Close();
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {

            Close();
        }
        /// <summary>
        /// Used to free the GDI bitmap handle that GetHbitmap creates, which the .NET garbage
        /// collector does not release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Link format: share endpoint + "/" + SN + "/" + username, so SN "X" and user "u" give
            // ".../X/u".
            var qrImage = DataExtend.UrlToQRImage(ApiUri.CPhoneShareON + "/" + SN + "/" + VContext.User.username);
            var bmp = qrImage.GetHbitmap();
            BitmapSource qrBitmap = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // CreateBitmapSourceFromHBitmap copies the pixels, so the handle can be freed right
            // after the copy while the image keeps showing.
            DeleteObject(bmp);
            qrImage.Dispose();
            imgshare.Source = qrBitmap;
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Builds exactly the same string as the QR code, so the copied link and the scanned
            // one match.
            Clipboard.SetDataObject(ApiUri.CPhoneShareON + "/" + SN + "/" + VContext.User.username);
            VToastBox.Show(this, "屏幕镜像链接已复制", 60, 170, 2000, VToastState.Success);
        }

        private void btnSaveImg_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
