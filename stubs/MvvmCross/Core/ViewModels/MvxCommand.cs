// A small stand-in for MvvmCross written for this project: commands that run synchronously.

using System;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public class MvxCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Never raised by this stand-in; present for ICommand.</summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>The parameter is ignored.</summary>
        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        /// <summary>Runs the action if CanExecute.</summary>
        public void Execute()
        {
            if (CanExecute())
            {
                _execute();
            }
        }

        /// <summary>The parameter is ignored.</summary>
        public void Execute(object parameter)
        {
            Execute();
        }
    }

    public class MvxCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>Never raised by this stand-in; present for ICommand.</summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return CanExecute(default(T));
        }

        public bool CanExecute(T parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public bool CanExecute(object parameter)
        {
            return CanExecute(Cast(parameter));
        }

        public void Execute()
        {
            Execute(default(T));
        }

        /// <summary>Runs the action with the parameter if CanExecute.</summary>
        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        /// <summary>The parameter must be a T or null (null gives default(T)).</summary>
        public void Execute(object parameter)
        {
            Execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
