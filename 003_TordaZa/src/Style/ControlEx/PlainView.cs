using System.Windows;
using System.Windows.Controls;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// The tile view of the file lists: each item drawn with ItemTemplate. Its style key is the
    /// ComponentResourceKey "PlainViewDSK" that the pages define and look up.
    /// </summary>
    public class PlainView : ViewBase
    {
        public static readonly DependencyProperty ItemTemplateProperty =
            ItemsControl.ItemTemplateProperty.AddOwner(typeof(PlainView));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        protected override object DefaultStyleKey
        {
            get { return new ComponentResourceKey(GetType(), "PlainViewDSK"); }
        }

        /// <summary>
        /// Draws each item with this view's template, where the page's style does not.
        /// </summary>
        protected override void PrepareItem(ListViewItem item)
        {
            base.PrepareItem(item);
            if (ItemTemplate != null)
            {
                item.ContentTemplate = ItemTemplate;
            }
        }
    }
}
