// Stand-in for Prism.Commands.DelegateCommand<T> (Prism is not served by NuGet here): a command
// that runs its action with the command parameter. TordaZa gives no can-execute condition, so
// the command can always run.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        // ICommand requires the event; with no can-execute condition it is never raised.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            Execute((T)parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }
    }
}
