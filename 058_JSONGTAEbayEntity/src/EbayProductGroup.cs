/*
 * An immutable named node of a product-group tree. The constructor checks the id and name, the
 * children are exposed read-only, and a shared Ungrouped instance stands for id 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayProductGroup
    {
        public EbayProductGroup(long id, string name, List<EbayProductGroup> childGroups)
        {
            // Zero is allowed, which is the id Ungrouped uses; any negative id throws.
            if (id < 0)
            {
                throw new ArgumentOutOfRangeException("id");
            }

            // An empty name throws ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Id = id;
            this.Name = name;
            if (childGroups != null)
            {
                // Wraps the caller's list without copying it, so later changes to that list show
                // through ChildGroups.
                this.ChildGroups = new ReadOnlyCollection<EbayProductGroup>(childGroups);
            }
            else
            {
                this.ChildGroups = null;
            }
        }

        public long Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public ReadOnlyCollection<EbayProductGroup> ChildGroups
        {
            get;
            private set;
        }

        private static readonly EbayProductGroup _ungrouped = new EbayProductGroup(0, Lang.UngroupedName, null);
        public static EbayProductGroup Ungrouped
        {
            get
            {
                return _ungrouped;
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
