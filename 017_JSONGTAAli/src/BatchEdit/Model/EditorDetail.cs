/*
 * Exposes the product's DetailSourceList for batch editing through three EditorDetailProcessor
 * instances, built with "Add", "Behind" and "Replace". The collection is read and written back as
 * the same read-only type, with no conversion.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class EditorDetail : SimpleModelBase<ReadOnlyCollection<DeTailLocale>>
    {
        public override string Title
        {
            get { return "新版描述"; }
        }

        public override string Category { get; set; } = "详描";

        protected override IProcessor[] GenProcessors()
        {
            // A new processor array is built on every call; nothing is cached.
            return new IProcessor[]
            {
                new EditorDetailProcessor("Add"),
                new EditorDetailProcessor("Behind"),
                new EditorDetailProcessor("Replace"),
            };
        }

        protected override ReadOnlyCollection<DeTailLocale> GetValue(AliProduct product)
        {
            return product.DetailSourceList;
        }

        protected override bool SetValue(ref AliProduct product, ReadOnlyCollection<DeTailLocale> value)
        {
            // Any collection the processor returns, null included, is stored as is, and success is
            // always reported.
            product.DetailSourceList = value;
            return true;
        }
        
    }
}
