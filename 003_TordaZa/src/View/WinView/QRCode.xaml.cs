/*
 * Shows a QR code for the URL given to the constructor, drawn at 150 by 150 pixels. ZXing renders
 * the code into a GDI bitmap, which is then copied into a WPF BitmapSource for the image control.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// QRCode.xaml の相互作用ロジック
    /// </summary>
    public partial class QRCode : Window
    {
        public QRCode(string url)
        {
            InitializeComponent();
            img_QRCode.Source = CreateQrCode(url, 150, 150);
        }


        /// <summary>  
        /// 根据内容生成二维码  
        /// </summary>  
        /// <param name="content">二维码存储的内容</param>
        private ImageSource CreateQrCode(string content,int width,int height)
        {
            // Margin 0 leaves no blank border around the code; text is encoded as UTF-8 without an
            // ECI marker.
            EncodingOptions options = new QrCodeEncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 0,
                DisableECI = true,
                CharacterSet = "UTF-8",
            };

            var barcodeWriter = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = options,
            };

            var bitmap = barcodeWriter.Write(content);

            // GetHbitmap makes a GDI handle that garbage collection does not free, so it is
            // released with DeleteObject once WPF has copied the pixels.
            var hBitmap = bitmap.GetHbitmap();
            var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            bitmap.Dispose();
            return bitmapSource;
        }

        /// <summary>
        /// Win32 GDI call that frees the bitmap handle made in CreateQrCode.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
