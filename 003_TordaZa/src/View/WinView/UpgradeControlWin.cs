using System.Windows;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// The upgrade prompt: a MessageBoxCustomWin that names the version on offer. ShowDialog
    /// returns true for "update now". When UpgradeCancel is false the update cannot be put off,
    /// so the "next time" button is hidden.
    /// </summary>
    public class UpgradeControlWin : MessageBoxCustomWin
    {
        public string UpgradeVersion { get; set; }

        public bool UpgradeCancel { get; set; }

        public UpgradeControlWin(Window owner, string message, string title, MessageBoxButtonEnum messageBoxButton, string yesText, string noText)
            : base(owner, message, title, messageBoxButton, yesText, noText)
        {
            Loaded += UpgradeControlWin_Loaded;
        }

        private void UpgradeControlWin_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(UpgradeVersion))
            {
                txt_content.Text += "\n\nVer:" + UpgradeVersion;
            }
            if (!UpgradeCancel)
            {
                btn_No.Visibility = Visibility.Collapsed;
            }
        }
    }
}
