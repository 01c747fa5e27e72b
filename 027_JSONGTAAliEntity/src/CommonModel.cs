/*
 * Holds a name and a value that report each change through PropertyChanged, and turns a list of
 * such pairs into JSON text. Each setter raises the event only when the new string differs from
 * the stored one, so assigning the same value twice notifies once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class CommonModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The handlers live in a plain field behind custom event accessors, which lets the field
        /// carry NonSerialized so formatters honouring that attribute leave subscribers out.
        /// </summary>
        [NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;
        private string _name;
        private string _value;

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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if ((_propertyChanged != null))
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public CommonModel(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Json.NET writes each entry as an object of its public properties, e.g.
        /// [{"Name":"a","Value":"1"}]; a null list yields the text null.
        /// </summary>
        public static string ToJsonString(List<CommonModel> models)
        {
            return JsonConvert.SerializeObject(models);
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
    }
}
