using Prism.Commands;
using System.Windows.Controls;
using TordaZa.ViewModel;

namespace TordaZa.Style.ControlEx
{
    /// <summary>
    /// One segment of the path bar: clicking it runs the page's navigation command with the
    /// segment's path.
    /// </summary>
    public class PathBtn : Button
    {
        public PathBtn(DelegateCommand<PathViewModel> command, PathViewModel pathView, string text)
        {
            Command = command;
            CommandParameter = pathView;
            Content = text;
        }

        public PathBtn(DelegateCommand<string> command, string key, string text)
        {
            Command = command;
            CommandParameter = key;
            Content = text;
        }
    }
}
