/*
 * Batch-edit step that swaps one product detail module for another in product descriptions. Info
 * holds the module to find (Source) and its replacement (Target), reports missing values through
 * IDataErrorInfo, and saves each module as its own nested JSON string. Convert changes each detail
 * item in place: dynamic-module items whose ModuleId equals Source.Id take Target's type, id and
 * name, and HTML items have every match of Source.Reg replaced with Target.ToHtml(). Process hands
 * multilingual locale-and-text pairs, with the same argument, to the Convert that takes such a
 * pair.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ReplaceProductDetailModuleProcessor : DetailMultilingual<ReplaceProductDetailModuleProcessor.Info>
    {
        public ReplaceProductDetailModuleProcessor()
        {

        }
        /// <summary>
        /// Argument object for this processor; Error is empty only once both modules are set.
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
            #region CreateReplaceModule

            private ProductDetailModuleInfo _source;
            public ProductDetailModuleInfo Source
            {
                get
                {
                    return _source;
                }
                set
                {
                    if (_source!=value)
                    {
                        _source = value;                        
                        this.OnPropertyChanged("Source");
                    }
                }
            }

            private ProductDetailModuleInfo _target;
            public ProductDetailModuleInfo Target
            {
                get
                {
                    return _target;
                }
                set
                {
                    if (_target!=value)
                    {
                        _target = value;
                        this.OnPropertyChanged("Target");
                    }
                }
            }

            #endregion

            #region 数据验证

            public string Error
            {
                get
                {
                    List<string> list = new List<string>();
                    list.Add(this["Source"]);
                    list.Add(this["Target"]);
                    // Drops the empty strings the indexer returns for valid properties, so only
                    // real messages are joined.
                    list.RemoveAll(val => { return string.IsNullOrWhiteSpace(val); });
                    if (list.Count > 0)
                    {
                        return string.Join(Environment.NewLine, list);
                    }
                    return string.Empty;
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Each known name returns a fixed message when its module is null; any other
                    // name reports no error.
                    switch (columnName)
                    {
                        case "Source":
                            if (Source == null)
                            {
                                return "查找的信息模块不能为空";
                            }
                            break;
                        case "Target":
                            if (Target == null)
                            {
                                return "替换为的信息模块不能为空";
                            }
                            break;

                    }
                    return string.Empty;
                }
            }

            #endregion

            #region ToString

            public override string ToString()
            {
                // Uses each module's string form for the summary text.
                return string.Format("将信息模块“{0}”替换为“{1}”", Source, Target);
            }

            #endregion

            #region Serialize Object

            public override string SerializeObject()
            {
                // Each module is turned into a JSON string first, so the outer object holds two
                // strings. DeserializeObject reads them back as strings and parses each one
                // separately.
                return base.SerializeObject(new
                {
                    Source = Newtonsoft.Json.JsonConvert.SerializeObject(Source),
                    Target = Newtonsoft.Json.JsonConvert.SerializeObject(Target)
                });
            }

            #endregion

            #region Deserialize Object

            public override void DeserializeObject(string Data)
            {
                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(Data);
                // These keys match the ones written by SerializeObject.
                string SourceData = jo.Value<string>("Source");
                Source = Newtonsoft.Json.JsonConvert.DeserializeObject<ProductDetailModuleInfo>(SourceData);
                string TargetData = jo.Value<string>("Target");
                Target = Newtonsoft.Json.JsonConvert.DeserializeObject<ProductDetailModuleInfo>(TargetData);
            }
            #endregion
        }

        public override string Title
        {
            get { return lang.ReplaceProductDetailModuleProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "ReplaceProductDetailModuleProcessor"; }
        }
        protected override Info GetArgumentDefault()
        {
            return new Info();
        }
        protected override System.Collections.Generic.List<ProductDetailNew> Convert(System.Collections.Generic.List<ProductDetailNew> value, Info argument)
        {
            // Without both modules, the list passes through unchanged.
            if (argument == null || argument.Source == null || argument.Target == null)
            {
                return value;
            }
            // The list is walked only when IsEmptyAndGreaterThanZero holds; otherwise it is
            // returned as given.
            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in value)
                {
                    if (item is ProductDetailNewForDynamic)
                    {
                        ProductDetailNewForDynamic module = item as ProductDetailNewForDynamic;
                        // Modules are matched by id only. A match takes over Target's marketing
                        // type, id and name.
                        if (argument.Source.Id == module.ModuleId)
                        {
                            module.MarketingType = argument.Target.Type;
                            module.ModuleId = argument.Target.Id;
                            module.ModuleName = argument.Target.Name;
                        }
                    }

                    // For HTML items, Source.Reg is used as a regular expression, matched
                    // case-insensitively in multiline mode, and every match is replaced by
                    // Target's HTML.
                    if (item is ProductDetailNewForHtml)
                    {
                        (item as ProductDetailNewForHtml).Contents = Regex.Replace((item as ProductDetailNewForHtml).Contents, argument.Source.Reg, argument.Target.ToHtml(), RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    }
                }
            }
            // Items are changed in place and the same list instance is returned.
            return value;
        }
        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, Info argument)
        {
            // The same argument drives the per-locale text conversion.
            return Convert(value, argument);
        }
    }
}
