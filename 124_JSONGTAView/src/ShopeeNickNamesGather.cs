/*
 * Wraps one OnlineShop so its nickname can be edited in a bound view. It raises PropertyChanged on
 * edits and reports validation through IDataErrorInfo. The blank-nickname error is reported only
 * when IsError was passed as true; otherwise every column validates as empty.
 */
using JSON.GTA.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.View
{
    public class ShopeeNickNamesGather : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Handlers are kept in this field so NonSerialized can exclude them from serialization;
        /// the event accessors forward to it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _nickname;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public OnlineShop OnlineShop { get; private set; }

        public bool IsError { get; private set; }

        public ShopeeNickNamesGather(OnlineShop onlineShop, bool isError)
        {
            OnlineShop = onlineShop;
            // Goes through the setter, which writes only _nickname, so later edits change this
            // object and not OnlineShop.Nickname.
            Nickname = onlineShop.Nickname;
            IsError = isError;
        }



        public string Nickname
        {
            get
            {
                return _nickname;
            }
            set
            {
                if (_nickname != value)
                {
                    _nickname = value;
                    OnPropertyChanged("Nickname");
                }
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Nickname" && string.IsNullOrWhiteSpace(Nickname) && IsError)
                {
                    return "店铺名不能为空";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The object-level error is just the Nickname check, so it is empty exactly when that
        /// column validates.
        /// </summary>
        public string Error => this["Nickname"];
    }
}
