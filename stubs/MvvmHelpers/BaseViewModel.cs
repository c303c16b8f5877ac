// Stand-in for MvvmHelpers' BaseViewModel: Title and IsBusy with property change notification.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MvvmHelpers
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        string title = string.Empty;
        bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        // Sets the field and raises PropertyChanged when the value changes; returns whether it did.
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
