/*
 * Pairs an AliProduct, fixed at construction, with an image array and a source URL.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class AliProductServer
    {
        public AliProductServer(AliProduct product)
        {
            this.OwnProduct = product;
        }

        public AliProduct OwnProduct { get; private set; }
        public AliImage[] Imgs { get; set; }
        public String SourceUrl { get; set; }
    }
}
