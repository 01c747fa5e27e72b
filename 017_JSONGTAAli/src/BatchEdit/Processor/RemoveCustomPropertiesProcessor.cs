/*
 * Batch step that removes custom properties from a product: either all of them, or the first one
 * whose name matches. The nested ArgumentInfo holds the choice, validates it for bound views,
 * describes it through ToString, and saves and restores it as flat JSON. Process applies it to the
 * product's read-only property list, building a new list instead of changing the input.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BatchEditBase;
using System.ComponentModel;
using JSON.GTA.Ali.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.API;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class RemoveCustomPropertiesProcessor : ProcessorBase<ReadOnlyCollection<AliProductCustomProperty>, RemoveCustomPropertiesProcessor.ArgumentInfo>
    {
        public class ArgumentInfo : ProcessorConvert, IDataErrorInfo
        {
            bool _isAll;
            string _attrName;

            public bool IsAll
            {
                get { return _isAll; }
                set
                {
                    if (_isAll != value)
                    {
                        _isAll = value;
                        this.OnPropertyChanged("IsAll");
                        // The validity of AttrName depends on IsAll, so the name column is
                        // notified too and its error state refreshes.
                        this.OnPropertyChanged("AttrName");
                    }
                }
            }



            public string AttrName
            {
                get { return _attrName; }
                set
                {
                    if (_attrName!=value)
	                {
		                _attrName = value;
                        this.OnPropertyChanged("AttrName");
	                }
                }
            }

            #region IDataErrorInfo
            public string Error
            {
                // Only the name column can fail, so its message is the whole error.
                get { return this["AttrName"]; }
            }

            public string this[string columnName]
            {
                get
                {
                    // The name is required only when not removing all; an empty name counts as
                    // missing just like null.
                    if (!IsAll && columnName == "AttrName" && string.IsNullOrEmpty(AttrName))
                    {
                        return "属性名不能为空";
                    }
                    return string.Empty;
                }
            }
            #endregion

            public override string ToString()
            {
                if (IsAll)
                {
                    return "移除全部自定义属性";
                }
                else
                {
                    // Fills the localized format with the property name to describe a single
                    // removal.
                    return string.Format(lang.RemoveCustomPropertiesProcessorDescribeFormat, AttrName);
                }
            }

            public override string SerializeObject()
            {
                return base.SerializeObject(new
                {
                    IsAll = this.IsAll,
                    AttrName = this.AttrName
                });
            }

            public override void DeserializeObject(string Data)
            {
                var jo = JObject.Parse(Data);
                this.IsAll = jo.Value<bool>("IsAll");
                this.AttrName = jo.Value<string>("AttrName");
            }
        }

        public override string Title
        {
            get
            {
                return lang.RemoveCustomPropertiesProcessor;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "RemoveCustomPropertiesProcessor";
            }
        }


        protected override ArgumentInfo GetArgumentDefault()
        {
            // A new argument has IsAll false and no name, so it starts invalid until a name is
            // entered or IsAll is set.
            return new ArgumentInfo();
        }

        protected override ReadOnlyCollection<AliProductCustomProperty> Process(ReadOnlyCollection<AliProductCustomProperty> value, ArgumentInfo argument)
        {
            if (argument.IsAll)
            {
                // Returning null clears all custom properties, whatever the current value holds.
                return null;
            }

            if (value!=null)
            {
                // Names are compared with ordinal, case-sensitive string equality, and only the
                // first match is removed: with properties A, B, A and name A the result is B, A.
                var p = value.FirstOrDefault(item => item.Name == argument.AttrName);
                if (p!=null)
                {
                    var newlist = new List<AliProductCustomProperty>(value);
                    newlist.Remove(p);
                    return new ReadOnlyCollection<AliProductCustomProperty>(newlist);
                }
            }
            // When nothing matches, or the product has no properties, the same collection instance
            // is returned unchanged.
            return value;
        }
    }
}
