/*
 * Implements the batch-edit action that adds one custom item specific to a product's attribute
 * list. Info carries the name, value and target position the user edits, and reports blank fields
 * through IDataErrorInfo. Process keeps the non-custom attributes in their order and places the
 * new custom attribute among the existing custom ones at Position, or at the end when Position is
 * out of range.
 */
using JSON.GTA.BatchEdit;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// ActionProcess for AddCustomProperties
    /// </summary>
    class AddCustomPropertiesProcessor : ProcessorBase<EbayItemAttr[], AddCustomPropertiesProcessor.Info>
    {
        public override string Title
        {
            get { return lang.AddCustomPropertiesProcessor; }
        }

        /// <summary>
        /// Argument edited in the UI: Name and Value are required, while Position is not validated.
        /// </summary>
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private string _name;
            private string _value;
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    if (_name != value)
                    {
                        _name = value;
                        this.OnPropertyChanged("Name");
                    }
                }
            }

            public string Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    if (_value != value)
                    {
                        _value = value;
                        this.OnPropertyChanged("Value");
                    }    
                }
            }
            /// <summary>
            /// With the default of 9, the new attribute is inserted at index 9 only when more than
            /// nine custom attributes already exist; otherwise it is appended.
            /// </summary>
            private int _position = 9;
            public int Position
            {
                get { return _position; }
                set
                {
                    if (_position != value)
                    {
                        _position = value;
                        this.OnPropertyChanged("Position");
                    }
                }
            }

            /// <summary>
            /// Gathers the per-field messages from the indexer, drops the empty ones and joins the
            /// rest with CRLF; an empty string means the argument is valid.
            /// </summary>
            public string Error
            {
                get 
                {
                    List<string> list = new List<string>();
                    list.Add(this["Name"]);
                    list.Add(this["Value"]);
                    list.RemoveAll(item => item == string.Empty);

                    if (list.Count > 0)
                    {
                        return string.Join("\r\n", list);
                    }
                    return string.Empty;
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // A Name or Value that is null, empty or whitespace yields EmptyValueMessage;
                    // any other column, or a filled field, yields an empty string, which Error
                    // relies on when filtering.
                    if (columnName == "Name")
                    {
                        if (string.IsNullOrWhiteSpace(this.Name))
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    else if (columnName == "Value")
                    {
                        if (string.IsNullOrWhiteSpace(this.Value))
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    return string.Empty;
                }
            }

            public override string ToString()
            {
                return string.Format(lang.AlterCustomPropertiesProcessorInfoFormat, this.Name, this.Value);
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "AddCustomPropertiesProcessor";
            }
        }

        protected override Info GetArgumentDefault()
        {
            // A fresh argument has null Name and Value and Position 9, so it fails validation
            // until both fields are filled.
            return new Info();   
        }

        protected override EbayItemAttr[] Process(EbayItemAttr[] value, Info argument)
        {
            Info info = argument;
            // A null argument returns the input array unchanged.
            if (info != null)
            {
                List<EbayItemAttr> original = new List<EbayItemAttr>();
                List<EbayItemAttr> customProperties = new List<EbayItemAttr>();
                // A null input produces a result holding only the new custom attribute.
                if (value != null)
                {
                    original.AddRange(value.Where(v => v.IsCustom == false));
                    customProperties.AddRange(value.Where(v => v.IsCustom == true));
                }

                EbayItemAttr newCustomProperty = new EbayItemAttr();
                newCustomProperty.Name = info.Name;
                // The attribute's value is stored as a single-element array.
                newCustomProperty.Value = new string[] { info.Value };
                newCustomProperty.IsCustom = true;

                // For example, with three existing custom attributes, Position 1 inserts the new
                // one between the first and second, while Position 3, 9 or -1 appends it as the
                // fourth.
                if (info.Position >= 0 && customProperties.Count > info.Position)
                {
                    customProperties.Insert(info.Position, newCustomProperty);
                }
                else
                {
                    customProperties.Add(newCustomProperty);
                }

                // The result lists every non-custom attribute first and then the custom ones, even
                // if the input interleaved them.
                original.AddRange(customProperties);

                return original.ToArray();
            }
            return value;
        }
    }
}
