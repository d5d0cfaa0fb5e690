// Stand-in for the TalroNex MVVM library's commands (not the real library, which is not served here):
// a RelayCommand runs its delegate; CanExecute asks the canExecute delegate (true when none), and WPF
// asks again on CommandManager's requery or RaiseCanExecuteChanged.
using System.Windows.Input;

namespace TalroNex.MVVM.ViewModel;

public class RelayCommand : ICommand
{
    private readonly Func<Task> _asyncAction;
    private readonly Func<bool> _canExecute;

    public RelayCommand(Func<Task> asyncAction, Func<bool> canExecute = null)
    {
        _asyncAction = asyncAction;
        _canExecute = canExecute;
    }

    public RelayCommand(Action action, Func<bool> canExecute = null)
        : this(() => { action(); return Task.CompletedTask; }, canExecute)
    {
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

    public async void Execute(object parameter) => await ExecuteAsync();

    public Task ExecuteAsync() => _asyncAction();

    public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
}

public class RelayCommand<T> : ICommand
{
    private readonly Func<T, Task> _asyncAction;
    private readonly Func<T, bool> _canExecute;

    public RelayCommand(Func<T, Task> asyncAction, Func<T, bool> canExecute = null)
    {
        _asyncAction = asyncAction;
        _canExecute = canExecute;
    }

    public RelayCommand(Action<T> action, Func<T, bool> canExecute = null)
        : this(parameter => { action(parameter); return Task.CompletedTask; }, canExecute)
    {
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter) => _canExecute?.Invoke(Convert(parameter)) ?? true;

    public async void Execute(object parameter) => await _asyncAction(Convert(parameter));

    private static T Convert(object parameter) => parameter is null ? default : (T)parameter;
}
