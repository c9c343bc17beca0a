/*
 * Base data contract that raises PropertyChanged. Subclasses pass the property's name to
 * OnPropertyChanged, and nothing is raised when no handler is attached.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DataTransfer.DTO
{
    [DataContract]
    public class DTOBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
