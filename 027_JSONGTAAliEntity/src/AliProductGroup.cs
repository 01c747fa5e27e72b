/*
 * Describes a product group that may hold nested groups, with Empty standing for products that are
 * in no group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品分组（可带子分组）
    /// </summary>
    public class AliProductGroup
    {
        /// <summary>
        /// 空分组（"未分组"）
        /// </summary>
        public static readonly AliProductGroup Empty = new AliProductGroup(0, string.Empty, null);

        public AliProductGroup()
        {
        }

        public AliProductGroup(long id, string name, List<AliProductGroup> childGroups)
        {
            this.Id = id;
            this.Name = name;
            // The list is wrapped, not copied, so later edits to the passed list show through
            // ChildGroups; a null list leaves ChildGroups null, as in Empty.
            this.ChildGroups = childGroups == null ? null : new ReadOnlyCollection<AliProductGroup>(childGroups);
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public ReadOnlyCollection<AliProductGroup> ChildGroups { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
