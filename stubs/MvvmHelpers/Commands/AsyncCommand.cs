// Stand-in for MvvmHelpers' AsyncCommand and AsyncCommand<T>: ICommands that run a Task.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmHelpers.Commands
{
    public class AsyncCommand : ICommand
    {
        readonly Func<Task> execute;

        public AsyncCommand(Func<Task> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public Task ExecuteAsync() => execute();

        // async void, so that the caller's SynchronizationContext keeps track of the work.
        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("AsyncCommand failed: " + ex);
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class AsyncCommand<T> : ICommand
    {
        readonly Func<T, Task> execute;

        public AsyncCommand(Func<T, Task> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public Task ExecuteAsync(T parameter) => execute(parameter);

        // async void, so that the caller's SynchronizationContext keeps track of the work.
        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(Convert(parameter));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("AsyncCommand failed: " + ex);
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        // null gives default(T); a T is passed as it is; anything else (such as the string "true"
        // from XAML for a bool) is converted.
        static T Convert(object parameter)
        {
            if (parameter == null)
                return default(T);
            if (parameter is T value)
                return value;

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum && parameter is string name)
                return (T)Enum.Parse(type, name, true);

            return (T)System.Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
