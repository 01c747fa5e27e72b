/*
 * Pairs a product's identifier and weight with its DHProductCategory; all three are unvalidated
 * auto-properties.
 */
using JSON.GTA.API.Contract;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.DHGate.Entity
{
    public class DHProduct
    {
        public long ProductId { get; set; }
        public DHProductCategory Category { get; set; }
        public double Weight { get; set; }
    }

}
