/*
 * Holds a customer's login name and password as serializable data members and reports changes
 * through INotifyPropertyChanged, so a bound form refreshes when either value is replaced. Each
 * setter stores the new value first and then raises PropertyChanged with the property's own name.
 * Assigning an equal value raises nothing.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 客户账户
    /// </summary>
    [DataContract]
    public class ChinaPostClientAccount : INotifyPropertyChanged
    {
        private string _name;
        /// <summary>
        /// 用户名
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                // String != compares the text, so assigning the same text again, or null over
                // null, skips both the store and the event.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _password;
        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// NonSerialized keeps the subscriber list out of field-based serialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 触发属性改变
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and nothing is raised.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
