/*
 * Pairs a category id with a support flag and a list of id-name entries; the constructor sets only
 * the id, leaving the list null.
 */
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    public class ProductMsrEuInfo
    {
        public ProductMsrEuInfo(long categoryId)
        {
            this.CategoryId = categoryId;
        }
        public long CategoryId { get; set; }
        public bool Support { get; set; }
        public List<MsrEuInfo> MsrEuInfos { get; set; }
    }
    public class MsrEuInfo
    {
        public long MsrEuId { get; set; }

        public string Name { get; set; }
    }
}
