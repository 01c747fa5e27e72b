/*
 * Plain holder for a category's two name strings; either may be null.
 */
using JSON.GTA.API.Contract;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.DHGate.Entity
{
    public class DHProductCategory
    {
        public string Name { get; set; }
        public string NameCN { get; set; }
    }
}
