using System.Windows.Controls;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// The waiting indicator shown while a call runs: a bar that keeps moving.
    /// </summary>
    public class SprocketWaitControl : ProgressBar
    {
        public SprocketWaitControl()
        {
            IsIndeterminate = true;
        }
    }
}
