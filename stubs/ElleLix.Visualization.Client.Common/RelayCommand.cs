// Stand-in for the ElleLix visualization client's common library (ElleLix.Visualization.Client.Common),
// which is not available here: only the members that the layout library calls.
namespace ElleLix.Visualization.Client.Common
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that calls delegates; CanExecuteChanged follows <see cref="CommandManager.RequerySuggested"/>.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        private readonly Func<T, bool> canExecute;

        protected RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Creates the command into <paramref name="field"/> the first time and returns it.
        /// </summary>
        public static ICommand Create(ref ICommand field, Action<T> execute, Func<T, bool> canExecute = null)
        {
            return field ?? (field = new RelayCommand<T>(execute, canExecute));
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            this.execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter is T value ? value : default(T);
        }
    }

    /// <summary>
    /// A command without a parameter that calls delegates.
    /// </summary>
    public sealed class RelayCommand : RelayCommand<object>
    {
        private RelayCommand(Action execute, Func<bool> canExecute)
            : base(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }

        /// <summary>
        /// Creates the command into <paramref name="field"/> the first time and returns it.
        /// </summary>
        public static ICommand Create(ref ICommand field, Action execute, Func<bool> canExecute = null)
        {
            return field ?? (field = new RelayCommand(execute, canExecute));
        }
    }
}
