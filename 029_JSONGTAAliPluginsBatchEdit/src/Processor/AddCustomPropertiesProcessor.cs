/*
 * Inserts one user-defined name/value pair into a product's custom-property list as a batch-edit
 * step. The nested Info argument holds the name, the value and the target position, raises change
 * notifications for UI binding and reports blank fields through IDataErrorInfo. Process copies the
 * incoming list into a new List before inserting, so the read-only collection it was given is left
 * untouched, and then wraps the result as a new read-only collection.
 */
namespace JSON.GTA.Ali.Plugins.BatchEdit.Processor
{
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Plugins.BatchEditBase;

    public class AddCustomPropertiesProcessor : ProcessorBase<ReadOnlyCollection<AliProductCustomProperty>, AddCustomPropertiesProcessor.Info>
    {
        public override string Title
        {
            get { return lang.AddCustomPropertiesProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AddCustomPropertiesProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        /// <summary>
        /// A null argument returns the input as it came in. A null input list is treated as empty,
        /// so the new pair becomes the only entry.
        /// </summary>
        protected override ReadOnlyCollection<AliProductCustomProperty> Process(ReadOnlyCollection<AliProductCustomProperty> value, Info argument)
        {
            var a = argument;

            if (a != null)
            {
                var productProperties = new List<AliProductCustomProperty>();

                if (value != null)
                {
                    productProperties.AddRange(value);
                }

                var newProp = new AliProductCustomProperty();
                newProp.Name = a.Name;
                newProp.Value = a.Value;

                // Position is used as an index only when it is below Count; otherwise the pair is
                // appended. Example: with 3 existing properties, Position 1 inserts at index 1 and
                // shifts the old entries 1 and 2 to 2 and 3, while Position 9 appends the pair as
                // the fourth entry.
                if (productProperties.Count > a.Position)
                {
                    productProperties.Insert(a.Position, newProp);
                }
                else
                {
                    productProperties.Add(newProp);
                }

                return new ReadOnlyCollection<AliProductCustomProperty>(productProperties);
            }

            return value;
        }

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The handler is copied to a local first, so a subscriber removed between the null
            /// check and the call cannot cause a null invocation.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #region Properties

            string _name;

            public string Name
            {
                get { return _name; }
                set
                {
                    // Setters raise PropertyChanged only when the value actually changes, which
                    // avoids redundant UI refreshes.
                    if (_name != value)
                    {
                        _name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }

            string _value;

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

            /// <summary>
            /// A new Info starts at 9, so the pair is appended unless the product already has at
            /// least ten custom properties.
            /// </summary>
            int _position = 9;

            public int Position
            {
                get { return _position; }
                set
                {
                    if (_position != value)
                    {
                        _position = value;
                        OnPropertyChanged("Position");
                    }
                }
            }

            #endregion

            #region IDataErrorInfo Members

            /// <summary>
            /// Collects the messages for Name and Value, drops the empty ones and joins the rest
            /// with CRLF. The result is an empty string when both fields hold text.
            /// </summary>
            public string Error
            {
                get
                {
                    var errors = new List<string>();
                    errors.Add(this["Name"]);
                    errors.Add(this["Value"]);

                    errors.RemoveAll(item => item == string.Empty);

                    if (errors.Count > 0)
                    {
                        return string.Join("\r\n", errors);
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// Whitespace-only text counts as empty. Position is never validated, and any other
            /// column name yields an empty string, meaning no error.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "Name")
                    {
                        if (string.IsNullOrWhiteSpace(Name))
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    else if (columnName == "Value")
                    {
                        if (string.IsNullOrWhiteSpace(Value))
                        {
                            return lang.EmptyValueMessage;
                        }
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// The localized format receives Position, Name and Value in that order as its
            /// arguments 0, 1 and 2.
            /// </summary>
            public override string ToString()
            {
                return string.Format(lang.AddCustomPropertiesProcessorDescribeFormat,
                    this.Position, this.Name, this.Value);
            }

            #endregion
        }

    }
}
