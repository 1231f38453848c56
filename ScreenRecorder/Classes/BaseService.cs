using System.ComponentModel;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// Base of the shared services that bindings watch for property changes.
    /// </summary>
    public class BaseService : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
