/*
 * Converts the product's read-only DetailSourceList into a mutable List for the single
 * ReplacePcDetailProcessor. When storing, the result is wrapped back into a read-only collection,
 * or cleared to null.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class PcDetailExtract : SimpleModelBase<List<DeTailLocale>>
    {
        public override string Title {
            get {
                return "批量生成详情描述(覆盖当前详情描述)";
            }
        }

        protected override List<DeTailLocale> GetValue(AliProduct product) {
            var value = product.DetailSourceList;
            // A missing list passes through as null rather than as an empty list.
            if (value == null) {
                return null;
            } else {
                return value.ToList();
            }            
        }

        protected override bool SetValue(ref AliProduct product, List<DeTailLocale> value) {
            // The list is wrapped only when IsEmptyAndGreaterThanZero holds for it; otherwise the
            // product's list is set to null.
            if (value.IsEmptyAndGreaterThanZero()) {
                // ReadOnlyCollection wraps the list without copying it, so later changes to value
                // show through.
                product.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(value);
            } else {
                product.DetailSourceList = null;
            }
            return true;
        }

        /// <summary>
        /// Filled on the first GenProcessors call and reused afterward, so the same processor
        /// instance serves every later call.
        /// </summary>
        IProcessor[] processors;

        protected override IProcessor[] GenProcessors() {
            if (processors == null) {
                processors = new IProcessor[] {
                    new ReplacePcDetailProcessor(),
                };
            }
            return processors;
        }

        public override string Category { get; set; } = "详描";
    }
}
