using System.Windows.Controls;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// The text box that the windows and pages place; it takes the standard TextBox properties.
    /// </summary>
    public class TextBoxExt : TextBox
    {
    }
}
