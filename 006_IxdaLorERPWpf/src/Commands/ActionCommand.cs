/*
 * Wraps a parameterless delegate as a WPF ICommand that is always enabled.
 */
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.Commands
{
    /// <summary>A command that runs an action.</summary>
    public class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action) => _action = action;

        /// <summary>
        /// Handlers are dropped because CanExecute never changes, so no one needs to be told.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action();
    }
}
