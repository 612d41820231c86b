/*
 * Builds a modal message box with a Yes button and an optional No button. The caption and button
 * labels are chosen from the button kind, and ResultType records which button closed it. The
 * window is centered on its owner when one is given, otherwise on the screen.
 */
using TordaZa.Utils;
using System.Windows;

namespace TordaZa.View.WinView
{
    /// <summary>
    /// MessageBoxCustomWin.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxCustomWin : Window
    {
        public int ResultType { get; set; }
        public MessageBoxCustomWin(Window owner, string message, string title, MessageBoxButtonEnum messageBoxButton, string yesText = "", string noTest = "")
        {
            InitializeComponent();

            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.Title = title;
            this.txt_content.Text = message;

            if (owner != null)
            {
                this.Owner = owner;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Compares the enum's name as a string. Only "None" uses both custom texts and hides
            // No when its text is empty, "OK" uses a custom Yes text when one is given, and any
            // other value keeps the labels from the XAML.
            switch (messageBoxButton.ToString())
            {
                case "None":
                    btn_Yes.Content = yesText;
                    btn_No.Content = noTest;
                    btn_No.Visibility = string.IsNullOrEmpty(noTest) ? Visibility.Collapsed : Visibility.Visible;
                    break;
                case "OK":
                    btn_Yes.Content = string.IsNullOrEmpty(yesText) ? LocalSetting.GetLanguageResources("Btn_Msg_OK") : yesText;
                    btn_No.Content = "";
                    btn_No.Visibility = Visibility.Collapsed;
                    break;
                case "OKCancel":
                    btn_Yes.Content = LocalSetting.GetLanguageResources("Btn_Msg_Confirm");
                    btn_No.Content = LocalSetting.GetLanguageResources("Btn_Msg_Cancel");
                    btn_No.Visibility = Visibility.Visible;
                    break;
                case "YesNo":
                    btn_Yes.Content = LocalSetting.GetLanguageResources("Btn_Msg_Yes");
                    btn_No.Content = LocalSetting.GetLanguageResources("Btn_Msg_No");
                    btn_No.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Closing the window without using a button leaves ResultType at its default of 0.
        /// </summary>
        private void Btn_No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.ResultType = (int)MessageBoxResultType.Cancel;
            this.Close();
        }

        private void Btn_Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.ResultType = (int)MessageBoxResultType.OK;
            this.Close();
        }
    }
}
