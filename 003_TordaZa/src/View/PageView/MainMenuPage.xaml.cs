using TordaZa.Utils;
using System;
using System.Windows.Controls;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// MainMenuPage.xaml の相互作用ロジック
    /// The page shown for the root tree node: the bundled logo, which MainWindow also falls back
    /// to.
    /// </summary>
    public partial class MainMenuPage : Page
    {
        public MainMenuPage()
        {
            InitializeComponent();
            img_Logo.Source = CommonUtils.GetBitmapImage("/Assets/Image/logo_main.png", UriKind.Relative);
        }
    }
}
