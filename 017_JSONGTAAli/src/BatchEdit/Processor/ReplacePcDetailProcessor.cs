/*
 * Copies each locale's mobile description into its web detail description across a batch of
 * products. The string argument is a fixed label with no settings, and the list is changed in
 * place and returned.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 把手机描述转换成详情描述
    /// </summary>
    class ReplacePcDetailProcessor : ProcessorBase<List<DeTailLocale>, string>
    {
        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }
        public override string Title
        {
            get { return "批量把手机描述转换成详情描述"; }
        }
        protected override string GetArgumentDefault()
        {
            return "把手机描述转换成详情描述";
        }
        protected override List<DeTailLocale> Process(
            List<DeTailLocale> value, String argument)
        {
            // For each locale, a new list is built from Copy() of every mobile item. WebDetail is
            // replaced only when that new list passes the same IsEmptyAndGreaterThanZero check
            // that is applied to the input list.
            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in value)
                {
                    List<ProductDetailNew> _mdetail = new List<ProductDetailNew>();
                    foreach (var mItem in item.MobileDetail)
                    {
                        _mdetail.Add(mItem.Copy());
                    }
                    if (_mdetail.IsEmptyAndGreaterThanZero())
                    {
                       item.WebDetail = _mdetail;
                    }
                }
            }
            return value;
        }
    }
}
