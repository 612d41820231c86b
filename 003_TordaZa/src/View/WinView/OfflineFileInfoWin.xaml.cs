using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// OfflineFileInfoWin.xaml の相互作用ロジック
    /// </summary>
    public partial class OfflineFileInfoWin : Window
    {
        /// <summary>
        /// コンストラクタ①
        /// </summary>
        public OfflineFileInfoWin()
        {
            // Only the XAML is built here, so the named text blocks stay empty until something
            // else assigns them.
            InitializeComponent();
        }

        /// <summary>
        /// [閉じる]ボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
