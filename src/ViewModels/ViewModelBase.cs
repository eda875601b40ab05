using System.ComponentModel;

namespace BRANOBEX.ViewModels
{
    /// <summary>
    /// Base of every view model. Raises PropertyChanged so that bindings follow a changed property.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
