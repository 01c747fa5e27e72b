/*
 * Batch-edit step that rewrites the value of one named custom attribute in each item's attribute
 * array. The nested Info argument holds the target name and the new value. It raises change
 * notifications for the bound form and reports blank fields through IDataErrorInfo. Process then
 * finds the first attribute whose name matches and replaces its values with the single new value,
 * returning the same array.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Controls;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.BatchEditBase;
using JSON.GTA.UserInterfaceFactory;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 修改买家定制的属性值
    /// </summary>
    internal class AlterCustomPropertiesProcessor : ProcessorBase<EbayItemAttr[], AlterCustomPropertiesProcessor.Info>
    {
        #region Overrides of ProcessorBase<EbayItemAttr[],Info>

        public override string Title
        {
            get { return lang.AlterCustomPropertiesProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterCustomPropertiesProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        /// <summary>
        /// Works in place on the array it was given. Only the first attribute whose Name equals
        /// argument.Name is changed, using ordinal, case-sensitive matching, and its earlier values
        /// are dropped. For example, Color = {Red, Blue} with argument Name Color and Value Green
        /// becomes Color = {Green}. If no name matches, the array comes back untouched.
        /// </summary>
        protected override EbayItemAttr[] Process(EbayItemAttr[] value, Info argument)
        {
            if (value.Length > 0)
            {
                var item = value.FirstOrDefault((p) => p.Name == argument.Name);
                if (item != null)
                {
                    item.Value = new string[] { argument.Value };
                }
            }
            return value;
        }

        protected override string VerifyArgument(Info argument)
        {
            return base.VerifyArgument(argument);
        }

        #endregion
        /// <summary>
        /// Argument bound to the editing form; Name picks the attribute and Value is the
        /// replacement text.
        /// </summary>
        public class Info:INotifyPropertyChanged,IDataErrorInfo
        {
            #region Implements of INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            public string Name
            {
                get { return _name; }
                // Notification is raised only on a real change, so assigning the same string again
                // does not refire PropertyChanged.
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
            #region Implements of IDataErrorInfo

            /// <summary>
            /// Gathers the messages of both columns, drops the empty ones and joins the rest with
            /// CRLF. An empty result means the argument passes validation.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> strs = new List<string>();
                    strs.Add(this["Name"]);
                    strs.Add(this["Value"]);
                    strs.RemoveAll(item => item == string.Empty);
                    if (strs.Count > 0)
                    {
                        return string.Join("\r\n", strs);
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Name and Value are both required. Null, empty or whitespace-only text yields the
            /// empty-value message, and any other column name yields no error.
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

            #endregion
            /// <summary>
            /// Display text built from the localized format, with Name and Value as its two
            /// arguments.
            /// </summary>
            public override string ToString()
            {
                return string.Format(lang.AlterCustomPropertiesProcessorInfoFormat, this.Name, this.Value);
            }
            private string _name;
            private string _value;
        }
    }
}
