/*
 * Hands the product's DetailSourceList to a single EmptyDetailProcessor and stores whatever it
 * returns. The list's type is not converted on the way in or out.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class EmptyDetail : SimpleModelBase<ReadOnlyCollection<DeTailLocale>>
    {
        public override string Title
        {
            get { return "清空详情描述"; }
        }

        public override string Category { get; set; } = "更多功能";

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new EmptyDetailProcessor(),
            };
        }

        protected override ReadOnlyCollection<DeTailLocale> GetValue(AliProduct product)
        {
            return product.DetailSourceList;
        }

        protected override bool SetValue(ref AliProduct product, ReadOnlyCollection<DeTailLocale> value)
        {
            // A null result also replaces the product's list, and SetValue always reports success.
            product.DetailSourceList = value;
            return true;
        }        
    }
}
