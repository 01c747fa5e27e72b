/*
 * Base for per-shop business objects. It holds the shop given to the constructor, raises
 * PropertyChanged for subclasses, and hands out one AutoResetEvent per shop name from a static
 * dictionary guarded by obj. Every caller using the same name therefore shares the same gate.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace JSON.GTA.Ebay.BLL
{
    public class BaseBLL : INotifyPropertyChanged
    {
        public static object obj = new object();
        public static Dictionary<string, AutoResetEvent> DBLock = new Dictionary<string, AutoResetEvent>();

        public BaseBLL(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get;private set; }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static AutoResetEvent GetCurrentDBLock(string shopName)
        {
            lock (BaseBLL.obj)
            {
                if (!DBLock.ContainsKey(shopName))
                {
                    // Created signaled, so the first WaitOne passes at once. After that, each
                    // WaitOne admits one thread until Set is called.
                    DBLock.Add(shopName, new AutoResetEvent(true));
                }
                return DBLock[shopName];
            }
        }
    }
}
