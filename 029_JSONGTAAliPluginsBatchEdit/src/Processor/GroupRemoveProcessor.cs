/*
 * Computes a new group-id list by taking the current ids and removing each id given in the
 * argument. The result is wrapped in a SortReadOnlyCollection, or null when nothing is left.
 */
using JSON.GTA.Ali.Plugins.BatchEdit.Control;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Plugins.BatchEdit;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Plugins.BatchEdit.Processor
{
    internal class GroupRemoveProcessor : GroupBaseProcessor
    {
        /// <summary>
        /// Passes false to the base constructor, where GroupReplaceProcessor passes true.
        /// </summary>
        public GroupRemoveProcessor(ONLINE_SHOP currentShop)
            : base(currentShop, false)
        {
        }

        public override string Title
        {
            get
            {
                return lang.GroupRemoveProcessorTitle;
            }
        }

        protected override SortReadOnlyCollection<long> Process(SortReadOnlyCollection<long> value, IEnumerable<long> argument)
        {
            List<long> mergedValue = new List<long>();
            if (value != null && value.Count > 0)
            {
                mergedValue.AddRange(value);
            }
            if (argument != null)
            {
                foreach (long arg in argument)
                {
                    // List.Remove drops only the first match and ignores ids that are absent. For
                    // example, value {3,5,7} with argument {5,9} gives {3,7}.
                    mergedValue.Remove(arg);
                }
            }
            // An empty result is returned as null rather than as an empty collection, so removing
            // every id yields null.
            if (mergedValue.Count > 0)
            {
                return new SortReadOnlyCollection<long>(mergedValue);
            }
            else
            {
                return null;
            }
        }
    }
}
