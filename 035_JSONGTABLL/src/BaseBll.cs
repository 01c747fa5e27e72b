/*
 * Base for business classes that raise PropertyChanged and hold the shop they work on. Send runs a
 * callback on the application's stored synchronization context.
 */
using System;
using System.Threading;

namespace JSON.GTA.BLL
{
    public abstract class BaseBll : System.ComponentModel.INotifyPropertyChanged
    {
        protected BaseBll()
        {
        }

        protected void Send(SendOrPostCallback callBack, object state)
        {
            // Send blocks until the callback has run on the context held by
            // AppContext.asyncOperation.
            AppContext.asyncOperation.SynchronizationContext.Send(callBack, state);
        }

        /// <summary>
        /// 当前操作的店铺
        /// </summary>
        public JSON.GTA.Entity.OnlineShop CurrentShop
        {
            get;
            // Only derived classes can change which shop is current.
            protected set;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when there are subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    }
}
