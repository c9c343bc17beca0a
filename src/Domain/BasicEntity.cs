/*
 * A lighter change-notifying base with auto-properties for Id, TimeStamp and Caption. Its setters
 * raise nothing, so subclasses call Notify themselves.
 */
using System.ComponentModel;

namespace Domain
{
    public class BasicEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual int Id { get; set; }

        public virtual byte[] TimeStamp { get; set; }

        public virtual string Caption { get; set; }

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
