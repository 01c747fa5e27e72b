/*
 * Computes a new group-id list that is just a copy of the argument ids, so the existing ids are
 * replaced outright. The result is wrapped in a SortReadOnlyCollection, or null when empty.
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
    internal class GroupReplaceProcessor : GroupBaseProcessor
    {
        public GroupReplaceProcessor(ONLINE_SHOP currentShop)
            : base(currentShop, true)
        {
        }

        public override string Title
        {
            get
            {
                return lang.GroupReplaceProcessorTitle;
            }
        }

        /// <summary>
        /// The current value is never read. For example, value {1,2} with argument {4} gives {4}.
        /// </summary>
        protected override SortReadOnlyCollection<long> Process(SortReadOnlyCollection<long> value, IEnumerable<long> argument)
        {
            List<long> mergedValue = new List<long>();
            if (argument != null)
            {
                mergedValue.AddRange(argument);
            }
            // A null or empty argument yields null, so replacing with nothing yields null.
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
