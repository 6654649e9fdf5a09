using System;
using GalaSoft.MvvmLight.Command;

namespace LANBEREX.IDM.Mobile.Utils.MVVMLight
{
    /// <summary>
    /// Implements an exclusive realy command, letting the VM decide if the UI should be locked
    /// while the command has execution in progress.
    /// </summary>
    public class ExclusiveRelayCommand<T> : RelayCommand<T>
    {
        /// <summary>
        /// Lock
        /// </summary>
        public bool Lock
        {
            get;
            // Only Execute changes Lock; view models can only read it.
            private set;
        }

        /// <summary>
        /// Constructor without canExecute.
        /// </summary>
        public ExclusiveRelayCommand(Action<T> action) : base(action, false) { }
        /// <summary>
        /// Constructor with canExecute.
        /// </summary>
        public ExclusiveRelayCommand(Action<T> action, Func<T, bool> canExecute) : base(action, canExecute, false) { }

        /// <summary>
        /// Override to execute the action as an exclusive command.
        /// </summary>
        public override void Execute(object parameter)
        {
            // Lock covers only the synchronous base.Execute call. An async lambda releases it when
            // it reaches its first await, not when its work finishes.
            if (!Lock)
            {
                Lock = true;
                base.Execute(parameter);
                Lock = false;
            }
        }
    }

    /// <summary>
    /// Implements an exclusive relay command without a parameter, with the same Lock as
    /// <see cref="ExclusiveRelayCommand{T}"/>.
    /// </summary>
    public class ExclusiveRelayCommand : RelayCommand
    {
        /// <summary>
        /// Lock
        /// </summary>
        public bool Lock
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor without canExecute.
        /// </summary>
        public ExclusiveRelayCommand(Action action) : base(action, false) { }

        /// <summary>
        /// Override to execute the action as an exclusive command.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (!Lock)
            {
                Lock = true;
                base.Execute(parameter);
                Lock = false;
            }
        }
    }
}
