/*
 * Sets the value of one named custom attribute in an item's attribute array. The Info argument
 * holds the attribute name and the new value, raises change notifications for binding, and reports
 * an empty-value message for either field while it is blank. Process looks up the attribute by
 * name and replaces its values with the single new one.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// 更改自定义属性处理器。
    /// </summary>
    class AlterCustomPropertiesProcessor : ProcessorBase<EbayItemAttr[], AlterCustomPropertiesProcessor.Info>
    {
        /// <summary>
        /// Title属性。
        /// </summary>
        public override string Title
        {
            get { return lang.AlterCustomPropertiesProcessor; }
        }

        /// <summary>
        /// 当在派生类中重写时，获取模版的键值。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AlterCustomPropertiesProcessor"; }
        }

        /// <summary>
        /// 获取自定义属性处理器相关参数。
        /// </summary>
        /// <returns></returns>
        protected override AlterCustomPropertiesProcessor.Info GetArgumentDefault()
        {
            return new AlterCustomPropertiesProcessor.Info();
        }

        /// <summary>
        /// 处理值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="argument">处理参数。</param>
        /// <returns>返回处理后的值。</returns>
        protected override EbayItemAttr[] Process(EbayItemAttr[] value, AlterCustomPropertiesProcessor.Info argument)
        {
            AlterCustomPropertiesProcessor.Info infoValue = argument;
            // An empty array is returned as given, and nothing is added to it.
            if (value.Length != 0)
            {
                // Uses ordinal, case-sensitive equality on Name and stops at the first match, so a
                // later attribute with the same name is left alone. When no attribute matches, the
                // array comes back unchanged and no new attribute is created.
                var item = value.FirstOrDefault(i => i.Name == infoValue.Name);
                if (item != null)
                {
                    // Previous values, however many, are replaced by a one-element array, so a
                    // multi-valued attribute becomes single-valued.
                    item.Value = new string[] { infoValue.Value };
                }
            }
            return value;
        }

        /// <summary>
        /// Adds no checks of its own; validation rests on the base implementation.
        /// </summary>
        protected override string VerifyArgument(AlterCustomPropertiesProcessor.Info argument)
        {
            return base.VerifyArgument(argument);
        }


        /// <summary>
        /// 自定义属性处理器类相关参数。
        /// </summary>
        public new class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private string _name;

            /// <summary>
            /// 获取或设置属性名称。
            /// </summary>
            public string Name
            {
                get { return _name; }
                set
                {
                    // Notifies only on a real change, as the Value setter does.
                    if (_name != value)
                    {
                        _name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }

            private string _value;

            /// <summary>
            /// 获取或设置属性值。
            /// </summary>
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

            #region IDataErrorInfo
            /// <summary>
            /// Gathers the Name and Value messages, drops the empty ones and joins the rest with CR
            /// LF; the result is an empty string when both fields are filled.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> properties = new List<string>();
                    properties.Add(this["Name"]);
                    properties.Add(this["Value"]);
                    properties.RemoveAll((string item) => { return item == String.Empty; });
                    if (properties.Count > 0)
                    {
                        return String.Join("\r\n", properties);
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
                    // Whitespace-only text counts as empty; column names other than Name and Value
                    // always pass.
                    if (columnName == "Name")
                    {
                        if (String.IsNullOrWhiteSpace(Name))
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    else if (columnName == "Value")
                    {
                        if (String.IsNullOrWhiteSpace(Value))
                        {
                            return lang.EmptyValueMessage;
                        }
                    }
                    return string.Empty;
                }
            }
            #endregion

            /// <summary>
            /// 自定义属性处理器默认描述。
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // The format text comes from the language resources, with the name as the first
                // placeholder and the value as the second.
                return string.Format(lang.AlterCustomPropertiesProcessorInfoFormat, this.Name, this.Value);
            }
        }
    }
}
