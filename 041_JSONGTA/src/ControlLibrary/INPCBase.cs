/*
 * Base for view models that notify bindings of changes. NotifyChanged takes one or more property
 * names and raises a separate PropertyChanged event for each, in the order given. Nothing is
 * raised when no handler is attached.
 */
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    public abstract class INPCBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected INPCBase()
        {
        }

        public virtual void NotifyChanged(params string[] propertyNames)
        {
            foreach (string name in propertyNames)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(name));
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
    }
}
