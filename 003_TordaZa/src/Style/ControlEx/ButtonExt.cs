using System.Windows.Controls;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// The button that the windows and pages place; it takes the standard Button properties.
    /// </summary>
    public class ButtonExt : Button
    {
    }
}
