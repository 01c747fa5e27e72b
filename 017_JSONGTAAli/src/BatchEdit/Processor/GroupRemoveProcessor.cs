/*
 * Removes the argument's group ids from a product's current group ids.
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
    class GroupRemoveProcessor : GroupBaseProcessor
    {
        public GroupRemoveProcessor(OnlineShop currentShop)
            : base(currentShop, false)
        {
        }


        public override string DataTemplateKey
        {
            get
            {
                return "GroupRemoveProcessor";
            }
        }

        public override string Title
        {
            get { return lang.GroupRemoveProcessorTitle; }
        }

        protected override SortReadOnlyCollection<Int64> Process(SortReadOnlyCollection<Int64> value, IEnumerable<Int64> argument)
        {
            List<Int64> list = new List<long>();
            if (value != null && value.Count > 0)
            {
                list.AddRange(value);
            }

            if (argument != null)
            {
                foreach (var item in argument)
                {
                    // List.Remove drops only the first match and ignores absent ids: with value
                    // [1, 2, 2, 3] and argument [2, 5] the result is [1, 2, 3].
                    list.Remove(item);
                }
            }

            if (list.Count > 0)
            {
                return new SortReadOnlyCollection<Int64>(list);
            }
            // An emptied list comes back as null rather than an empty collection, so removing
            // every group leaves the product with no group value.
            return null;
        }
    }
}
