/*
 * Code-behind for a pager control: the constructor loads the XAML layout, and click handlers are
 * provided for the first, last, next and previous page buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// PagerBtn.xaml の相互作用ロジック
    /// </summary>
    public partial class PagerBtn : UserControl
    {
        public PagerBtn()
        {
            InitializeComponent();
        }

        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
