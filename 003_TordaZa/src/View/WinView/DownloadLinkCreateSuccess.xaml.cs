/*
 * Shows the result of creating or updating a share link: the constructor copies fields from a
 * CreateSuccesResult into text blocks and renders the link as a QR code image. Missing values get
 * placeholder text from resources. The click handlers close the window, open the link, or copy the
 * link or password to the clipboard and show a short toast. Every step catches its own exceptions
 * and logs them, so a failure leaves part of the window empty instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using TordaZa.Utils;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace TordaZa.View.WinView
{
    /// <summary>
    ///     创建分享链接成功界面（与回复修改共用界面）
    /// </summary>
    public partial class DownloadLinkCreateSuccess
    {
        public DownloadLinkCreateSuccess(CreateSuccesResult createSucces)
        {
            InitializeComponent();
            try
            {
                // An operType of 1 selects the updated message; any other value selects the made
                // message.
                if (createSucces.operType == 1)
                    txb_tip.Text = FindResource("DownloadLink_Updated").ToString();
                else
                    txb_tip.Text = FindResource("DownloadLink_Made").ToString();


                txb_LinkAddress.Text = createSucces.url;
                txb_FileName.Text = createSucces.fileName;
                txb_EffectiveTime.Text = createSucces.expireDate;

                // A limit of "0", null or empty shows the no-limit text; any other value, such as
                // "5", is shown unchanged.
                if ("0".Equals(createSucces.limitCount) || string.IsNullOrEmpty(createSucces.limitCount))
                    txb_TimeLimitCount.Text = FindResource("Msg_LimitZero").ToString();
                else
                    txb_TimeLimitCount.Text = createSucces.limitCount;

                // A whitespace-only password counts as unset, and the copy button is hidden so the
                // placeholder text cannot be copied.
                if (string.IsNullOrWhiteSpace(createSucces.password))
                {
                    txb_Password.Text = FindResource("Msg_PasswordNotSet").ToString();
                    btn_PsdCopy.Visibility = Visibility.Hidden;
                }
                else
                {
                    txb_Password.Text = createSucces.password;
                    btn_PsdCopy.Visibility = Visibility.Visible;
                }

                // Renders a 140 by 140 pixel QR code of the link; CreateQrCode returns null on
                // failure, which leaves the image blank.
                img_QRCode.Source = CreateQrCode(createSucces.url, 140, 140);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            // Set outside the try, so XAML bindings still get the result when filling the text
            // blocks throws part way.
            DataContext = createSucces;
        }

        /// <summary>
        ///     关闭页面
        /// </summary>
        private void LinkSuccessClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     下载链接
        /// </summary>
        private void DownloadLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Assumes the sender is a Hyperlink; any other sender throws an
                // InvalidCastException, which is logged. Process.Start hands the URI to its
                // default handler.
                Process.Start(((System.Windows.Documents.Hyperlink) sender).NavigateUri.ToString());
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        ///     复制链接
        /// </summary>
        private void LinkCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty link copies nothing and shows no toast.
                if (!string.IsNullOrEmpty(txb_LinkAddress.Text))
                {
                    Clipboard.SetDataObject(txb_LinkAddress.Text);
                    LocalSetting.ToastMessageShow(FindResource("Msg_Copied").ToString(), false, 3000);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        ///     复制密码
        /// </summary>
        private void Btn_PsdCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies whatever text is shown; the three-second toast appears only when that
                // text is non-empty.
                Clipboard.SetDataObject(txb_Password.Text);
                if (!string.IsNullOrEmpty(txb_Password.Text)) LocalSetting.ToastMessageShow(FindResource("Msg_Copied").ToString(), false, 3000);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }
        }

        /// <summary>
        ///     生产二维码
        /// </summary>
        private ImageSource CreateQrCode(string content, int width, int height)
        {
            try
            {
                // Margin 0 drops the quiet-zone border, and UTF-8 lets non-ASCII links encode.
                var options = new QrCodeEncodingOptions
                {
                    DisableECI = true, CharacterSet = "UTF-8", Width = width, Height = height, Margin = 0
                };
                var writer = new BarcodeWriter {Format = BarcodeFormat.QR_CODE, Options = options};
                using (var bitmap = writer.Write(content))
                {
                    // GetHbitmap creates a GDI handle that garbage collection does not free; the
                    // finally deletes it after WPF has built the BitmapSource from it.
                    var hbitmap = bitmap.GetHbitmap();
                    try
                    {
                        var imageSource = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        return imageSource;
                    }
                    finally
                    {
                        DeleteObject(hbitmap);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
            }

            // Reached only when an exception was caught and logged.
            return null;
        }

        /// <summary>
        /// GDI DeleteObject frees the handle created by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
