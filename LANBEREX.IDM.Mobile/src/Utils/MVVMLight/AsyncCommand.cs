using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LANBEREX.IDM.Mobile.Utils.MVVMLight
{
    /// <summary>
    /// Deprecated, just use a normal ICommand with async, there is not reason to use this class
    /// </summary>
    [Obsolete("There is not reason to use this class.  Either just use a normal ICommand with an async method or use ExclusiveAsyncCommand for proper handling of the CanExecute state")]
    public class AsyncCommand : ICommand
    {
        private Func<Task> action;
        private object _lock = new object();
        private bool _canExecute = true;

        public AsyncCommand(Func<Task> action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        /// <summary>
        /// async void: callers cannot await this, and control returns to them at the first await
        /// inside the action.
        /// </summary>
        public async void Execute(object parameter)
        {
            if (action == null)
                return;

            // The test and the clear happen under one lock, so two overlapping calls cannot both
            // see true and both start the action.
            lock (_lock)
            {//control reentrance. We don't want the user to click twice by accident.
                if (!_canExecute)
                    return;
                _canExecute = false;
            }
            // The flag stays false until the task completes, so taps made during the await return
            // at the check above.
            try
            {
                await action();
            }
            finally
            {
                _canExecute = true;
            }
        }
    }

    /// <summary>
    /// Deprecated, just use a normal ICommand with async, there is not reason to use this class
    /// </summary>
    [Obsolete("There is not reason to use this class.  Either just use a normal ICommand with an async method or use ExclusiveAsyncCommand for proper handling of the CanExecute state")]
    public class AsyncCommand<T> : ICommand
    {
        private Func<T, Task> action;
        private object _lock = new object();
        private bool _canExecute = true;

        public AsyncCommand(Func<T, Task> action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        /// <summary>
        /// The type check runs before the lock, so a wrong parameter throws without changing the
        /// flag. A null parameter always throws, even when T is a reference type.
        /// </summary>
        public async void Execute(object parameter)
        {
            // Check whether we got the expected parameter
            if (!(parameter is T))
                throw new ArgumentException("[AsyncCommand] - Cannot execute command: Expected " + typeof(T).Name + ", got " + (parameter?.GetType().Name ?? "null"));


            if (action == null)
                return;

            lock (_lock)
            {//control reentrance. We don't want the user to click twice by accident.
                if (!_canExecute)
                    return;
                _canExecute = false;
            }

            try
            {
                T parameterT = (T)parameter;

                await action(parameterT);
            }
            finally
            {
                _canExecute = true;
            }
        }
    }
}
