/*
 * Replaces a product's group ids with exactly the ids in the argument.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Ali.Converter;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class GroupReplaceProcessor : GroupBaseProcessor
    {
        public GroupReplaceProcessor(OnlineShop currentShop)
            : base(currentShop, true)
        {
        }

        public override string DataTemplateKey
        {
            get
            {
                return "GroupReplaceProcessor";
            }
        }
        public override string Title
        {
            get { return lang.GroupReplaceProcessorTitle; }
        }

        protected override SortReadOnlyCollection<Int64> Process(SortReadOnlyCollection<Int64> value, IEnumerable<Int64> argument)
        {
            // The current value is ignored: value [1, 2] with argument [7] gives [7], and the ids
            // are copied into a new list, so later changes to the argument do not reach the
            // result.
            List<Int64> list = new List<long>();
            if (argument != null)
            {
                list.AddRange(argument);
            }

            if (list.Count > 0)
            {
                return new SortReadOnlyCollection<Int64>(list);
            }
            // A null or empty argument gives null, clearing the groups.
            return null;
        }
    }
}
