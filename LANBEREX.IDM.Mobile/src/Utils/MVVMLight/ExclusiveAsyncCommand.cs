using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LANBEREX.IDM.Mobile.Utils.MVVMLight
{
    /// <summary>
    /// Command for an async action: CanExecute is false while an execution is running, so a bound
    /// button is disabled until the task completes. Execute called directly still runs.
    /// </summary>
    public class ExclusiveAsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> action;
        private int running;

        public ExclusiveAsyncCommand(Func<T, Task> action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return running == 0;
        }

        public async void Execute(object parameter)
        {
            running++;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await action(parameter == null ? default(T) : (T)parameter);
            }
            finally
            {
                running--;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// <see cref="ExclusiveAsyncCommand{T}"/> with an untyped parameter.
    /// </summary>
    public class ExclusiveAsyncCommand : ExclusiveAsyncCommand<object>
    {
        public ExclusiveAsyncCommand(Func<object, Task> action) : base(action)
        {
        }
    }
}
