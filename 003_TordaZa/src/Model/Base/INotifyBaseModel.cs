using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TordaZa.Model.Base
{
    /// <summary>
    /// Base of the models that the views bind to: raises PropertyChanged for a named property,
    /// or for the calling property when no name is given.
    /// </summary>
    public class INotifyBaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
