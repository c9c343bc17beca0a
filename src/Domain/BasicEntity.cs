using System.ComponentModel;

namespace Domain
{
    public abstract class BasicEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract int Id { get; set; }

        public abstract byte[] TimeStamp { get; set; }

        public virtual string Caption { get; set; }

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
