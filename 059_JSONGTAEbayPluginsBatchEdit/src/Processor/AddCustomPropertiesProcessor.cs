/*
 * Inserts one custom name/value attribute into an eBay item's attribute array at a chosen position
 * among the existing custom attributes. Process splits the array into non-custom and custom
 * attributes and places the new attribute inside the custom group. It then rebuilds the array with
 * the non-custom group first. Info is the bindable argument: it raises change notifications for
 * Name, Value and Position, and reports a blank Name or Value through IDataErrorInfo.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class AddCustomPropertiesProcessor : ProcessorBase<EbayItemAttr[], AddCustomPropertiesProcessor.Info>
    {
        public override string Title
        {
            get { return Entity.lang.AddCustomPropertiesProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AddCustomPropertiesProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override EbayItemAttr[] Process(EbayItemAttr[] value, Info argument)
        {
            // A null argument returns the input unchanged, even a null array. A null array with an
            // argument is treated as empty, so the result holds only the new attribute.
            if (argument != null)
            {
                List<EbayItemAttr> ret = new List<EbayItemAttr>();
                List<EbayItemAttr> custom = new List<EbayItemAttr>();
                if (value != null)
                {
                    ret.AddRange(value.Where(v => !v.IsCustom));
                    custom.AddRange(value.Where(v => v.IsCustom));
                }
                EbayItemAttr temp = new EbayItemAttr();
                temp.Name = argument.Name;
                // The attribute stores its value as an array, so the single argument value becomes
                // its only element.
                temp.Value = new string[] { argument.Value };
                temp.IsCustom = true;

                // Position counts only custom attributes, and a position not below the custom
                // count appends. Example: with 3 custom attributes, Position 9 makes the new one
                // the fourth, while Position 1 makes it the second.
                if (custom.Count > argument.Position)
                {
                    custom.Insert(argument.Position, temp);
                }
                else
                {
                    custom.Add(temp);
                }


                // Non-custom attributes come first in their original order, followed by the custom
                // group, so any earlier interleaving of the two kinds is not kept.
                ret.AddRange(custom);
                return ret.ToArray();

            }
            return value;
        }


        #region MyRegion

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Starts at 9, so with a default argument the new attribute is appended unless at
            /// least ten custom attributes already exist.
            /// </summary>
            int _position = 9;
            #region INotifyPropertyChanged 成员
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
            private string _name;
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

            private string _value;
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


            public int Position
            {
                get
                {
                    return _position;
                }
                set
                {
                    if (_position != value)
                    {
                        _position = value;
                        OnPropertyChanged("Position");
                    }
                }
            }

            #region IDataErrorInfo 成员

            /// <summary>
            /// Joins the Name and Value messages with CRLF and drops the empty ones. Position is
            /// never checked, so an empty result means both texts are non-blank.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> ret = new List<string>();
                    ret.Add(this["Name"]);
                    ret.Add(this["Value"]);
                    ret.RemoveAll(item => item == string.Empty);
                    if (ret.Count > 0)
                    {
                        return string.Join("\r\n", ret);
                    }
                    return string.Empty;
                }
            }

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
            #endregion

            public override string ToString()
            {
                // Only Name and Value are shown, through a localized format; Position does not
                // appear.
                return string.Format(lang.AlterCustomPropertiesProcessorInfoFormat, Name, Value);
            }
        }
        #endregion


    }
}
