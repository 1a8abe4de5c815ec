// Stand-in for Prism (Prism.Commands, Prism.Mvvm, Prism.Events): the members the application uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;

        public DelegateCommand(Action<T> execute) => this.execute = execute ?? throw new ArgumentNullException(nameof(execute));

        /// <summary>
        /// Handlers are dropped and never called in this stub, unlike Prism, where
        /// RaiseCanExecuteChanged notifies them.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }
}

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

namespace Prism.Events
{
    /// <summary>Handed in by the host through the service locator; the application only passes it on.</summary>
    public interface IEventAggregator
    {
    }

    /// <summary>
    /// Empty in this stub, unlike Prism, whose aggregator hands out events through GetEvent.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
    }
}
