using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// Base of the plain view models (SOAP notes, daily notes): raises PropertyChanged for the bindings.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
