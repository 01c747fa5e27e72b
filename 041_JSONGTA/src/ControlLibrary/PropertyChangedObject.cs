/*
 * Base class that gives derived models a PropertyChanged event and a protected method to raise it.
 */
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 属性变更通知基类
    /// </summary>
    public abstract class PropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread after the null
            // check cannot lead to a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
