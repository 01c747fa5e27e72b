/*
 * Adds one custom product property, built from a user-edited Name, Value and Position argument,
 * into a product's read-only property list during a batch edit. Process copies the incoming items
 * into a new List, inserts or appends the new item, and wraps the result in a new
 * ReadOnlyCollection, so the input collection itself is not modified. The nested Info class is the
 * argument: its setters raise change notifications only on a real change, its IDataErrorInfo
 * members require a non-blank Name and Value, and SerializeObject and DeserializeObject round-trip
 * the three properties through JSON keys of the same names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 批量操作：在指定位置增加商品属性。
    /// </summary>
    class AddCustomPropertiesProcessor : ProcessorBase<ReadOnlyCollection<AliProductCustomProperty>, AddCustomPropertiesProcessor.Info>
    {
        public override string Title
        {
            get
            {
                return JSON.GTA.Ali.BatchEdit.lang.AddCustomPropertiesProcessor;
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
            return new Info();
        }

        /// <summary>
        /// Returns the input unchanged when no argument is given. A null input list is treated as
        /// empty, so the new property becomes the only item.
        /// </summary>
        protected override ReadOnlyCollection<AliProductCustomProperty> Process(ReadOnlyCollection<AliProductCustomProperty> value, Info argument)
        {
            Info input = argument;
            if (input != null)
            {
                List<AliProductCustomProperty> result = new List<AliProductCustomProperty>();
                if (value != null)
                {
                    result.AddRange(value);
                }
                AliProductCustomProperty item = new AliProductCustomProperty();
                item.Name = input.Name;
                item.Value = input.Value;
                // Position is a zero-based index that falls back to the end. With three existing
                // items, Position 1 inserts at index 1 and shifts old items 1 and 2 to 2 and 3,
                // while Position 3 or the default 9 fails this test and appends at index 3.
                // Position must not be negative, because a negative value passes this test and
                // List.Insert then throws ArgumentOutOfRangeException.
                if (result.Count > input.Position)
                {
                    result.Insert(input.Position, item);
                }
                else
                {
                    result.Add(item);
                }
                return new ReadOnlyCollection<AliProductCustomProperty>(result);
            }
            return value;
        }

        /// <summary>
        /// 增加商品属性参数
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
            private string _name;
            /// <summary>
            /// 名称
            /// </summary>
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
            private string _value;
            /// <summary>
            /// 值。
            /// </summary>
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
            /// Defaults to 9, so a fresh argument appends unless the list already holds more than
            /// nine properties.
            /// </summary>
            private int _position = 9;
            /// <summary>
            /// 位置。
            /// </summary>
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
                        this.OnPropertyChanged("Position");
                    }
                }
            }

            public string Error
            {
                get
                {
                    // Collects the per-column messages for Name and Value, drops the empty ones
                    // and joins the rest with CRLF. Position is not checked, and when both fields
                    // are blank the empty-value message appears twice.
                    List<String> errors = new List<string>();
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

            public string this[string columnName]
            {
                get
                {
                    // Name and Value count as missing when null, empty or whitespace only; any
                    // other column name yields an empty string, meaning no error.
                    if (columnName == "Name")
                    {
                        if (string.IsNullOrWhiteSpace(this.Name))
                        {
                            return JSON.GTA.Ali.BatchEdit.lang.EmptyValueMessage;
                        }
                    }
                    else if (columnName == "Value" && string.IsNullOrWhiteSpace(this.Value))
                    {
                        return JSON.GTA.Ali.BatchEdit.lang.EmptyValueMessage;
                    }
                    return string.Empty;
                }
            }

            public override string ToString()
            {
                return string.Format(JSON.GTA.Ali.BatchEdit.lang.AddCustomPropertiesProcessorDescribeFormat, this.Position, this.Name, this.Value);
            }

            public override string SerializeObject()
            {
                // The key names come from the anonymous object's property names, which
                // DeserializeObject reads back as "Name", "Value" and "Position".
                return base.SerializeObject(new { this.Name, this.Value, this.Position });
            }
            public override void DeserializeObject(string Data)
            {
                JObject jsonModel = JObject.Parse(Data);
                this.Name = jsonModel.Value<string>("Name");
                this.Value = jsonModel.Value<string>("Value");
                this.Position = jsonModel.Value<Int32>("Position");
            }
        }
    }
}
