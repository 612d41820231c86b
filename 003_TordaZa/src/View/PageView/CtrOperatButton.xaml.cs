/*
 * Shows the operation buttons, bound to a command model that starts with the locally saved file
 * view type, and tags the favorite and unfavorite menu items with name strings.
 */
using System.Windows;
using System.Windows.Controls;

namespace TordaZa.View.PageView
{
    /// <summary>
    /// CtrOperatButton.xaml 的交互逻辑
    /// </summary>
    public partial class CtrOperatButton : UserControl
    {
        public CommandModel _commandModel = new CommandModel();

        public CtrOperatButton()
        {
            InitializeComponent();
            _commandModel.FileViewType = LocalSetting.FileViewType;
            // The view type is copied in before the model becomes the DataContext, so the first
            // binding pass already sees the saved value.
            this.DataContext = _commandModel;

            menu_Favorite.CommandParameter = "FavoriteCommand";
            menu_UnFavorite.CommandParameter = "UnfavoriteCommand";
        }
    }
}
