/*
 * Batch edit that sets the value of one named custom property on each product. Info carries the
 * property name and the new value, requires both to be non-blank through IDataErrorInfo, and is
 * saved and restored as JSON. Process copies the property collection, updates the first property
 * whose name matches, and returns a new read-only collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using AliProduct = JSON.GTA.Ali.Entity.AliProduct;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterCustomPropertiesProcessor : JSON.GTA.BatchEditBase.ProcessorBase<ReadOnlyCollection<AliProductCustomProperty>, AlterCustomPropertiesProcessor.Info>
    {
        public override string Title => lang.AlterCustomPropertiesProcessor;

        public override string DataTemplateKey => "AlterCustomPropertiesProcessor";

        /// <summary>
        /// Argument bound to the editor. Name and Value raise change notifications only when they
        /// actually change.
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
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
            private string _name;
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
            private string _value;

            public string Error
            {
                get
                {
                    // Gathers the messages for both columns, drops the empty ones and joins the
                    // rest with CRLF. An empty string means the argument is valid.
                    List<string> listError = new List<string>();
                    listError.Add(this["Name"]);
                    listError.Add(this["Value"]);
                    listError.RemoveAll(item => item == string.Empty);
                    if (listError.Count > 0)
                    {
                        return string.Join("\r\n", listError);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }

            public string this[string columnName]
            {
                get
                {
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
                // The display format comes from the lang resources, with Name as the first
                // argument and Value as the second.
                return string.Format(lang.AlterCustomPropertiesProcessorInfoFormat, this.Name, this.Value);
            }

            public override string SerializeObject()
            {
                return base.SerializeObject(new { Name, Value });
            }

            /// <summary>
            /// Reads back the Name and Value keys written by SerializeObject.
            /// </summary>
            public override void DeserializeObject(string Data)
            {
                var json = JObject.Parse(Data);
                this.Name = json.Value<string>("Name");
                this.Value = json.Value<string>("Value");
            }

        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        /// <summary>
        /// Names are compared with ==, so the match is exact and case-sensitive. Only the first
        /// match changes. With no match, the same items come back and no property is added, and a
        /// null collection returns null. Example: [Color=Red, Size=M] with Name Color and Value
        /// Blue gives [Color=Blue, Size=M].
        /// </summary>
        protected override ReadOnlyCollection<AliProductCustomProperty> Process(ReadOnlyCollection<AliProductCustomProperty> value, Info argument)
        {
            var info = argument;
            var items = value?.ToList();
            if(items != null)
            {
                var item = items.FirstOrDefault(item2 => item2.Name == info.Name);
                if(item != null)
                {
                    // The matching property object is changed directly rather than replaced with a
                    // new one.
                    item.Value = info.Value;
                }
            }
            if (items == null)
                return null;
            // A new read-only wrapper is returned even when nothing matched.
            return new ReadOnlyCollection<AliProductCustomProperty>(items);
        }
    }
}
