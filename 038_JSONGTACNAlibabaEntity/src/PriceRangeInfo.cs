/*
 * One tiered-price band, a quantity range and its price, held by CNAlibabaProduct.PriceRanges.
 */
using System;

namespace JSON.GTA.CNAlibaba.Entity
{
    public class PriceRangeInfo
    {
        public int MinQuantity { get; set; }
        public int MaxQuantity { get; set; }
        public Double Price { get; set; }
    }
}
