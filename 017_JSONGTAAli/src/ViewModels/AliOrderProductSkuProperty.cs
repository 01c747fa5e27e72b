/*
 * Holds an image URI, price, store code and SkuEntity array, and ranks instances by that array
 * alone. ToString turns the array into text, and both CompareTo overloads route through the
 * array-based one, comparing list length first and then each element's Pid and PValueId.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Linq;

namespace JSON.GTA.Ali.ViewModels
{
    internal class AliOrderProductSkuProperty : IComparable<AliOrderProductSkuProperty>
    {
        public AliOrderProductSkuProperty(string imageUri, double price, string storeCode, SkuEntity[] skuPropertyList)
        {
            this.ImageUri = imageUri;
            this.Price = price;
            this.StoreCode = storeCode;
            this.SkuPropertyList = skuPropertyList;
        }

        public string ImageUri { get; private set; }
        public double Price { get; private set; }
        public string StoreCode { get; private set; }
        public SkuEntity[] SkuPropertyList { get; private set; }

        public override string ToString()
        {
            if (SkuPropertyList == null)
            {
                return string.Empty;
            }
            // Each property becomes one "PName:PValue" line, so a two-entry list gives two lines.
            return string.Join(Environment.NewLine, SkuPropertyList.Select(s => string.Format("{0}:{1}", s.PName, s.PValue)));
        }

        public int CompareTo(AliOrderProductSkuProperty other)
        {
            if (other != null)
            {
                // Price, image and store code play no part in the ordering.
                return this.CompareTo(other.SkuPropertyList);
            }
            return -1;
        }
        public int CompareTo(SkuEntity[] skuPropertyList)
        {
            // A null list sorts after any non-null list: a null argument against a non-null own
            // list gives -1, a null own list gives 1, and two nulls are equal.
            if (skuPropertyList == null)
            {
                if (this.SkuPropertyList == null)
                {
                    return 0;
                }
                return -1;
            }
            if (this.SkuPropertyList == null)
            {
                return 1;
            }

            // The shorter list sorts first: lengths 2 and 3 give -1 without looking at any
            // element.
            int comparer = this.SkuPropertyList.Length.CompareTo(skuPropertyList.Length);
            if (comparer == 0)
            {
                for (int i = 0; i < this.SkuPropertyList.Length; i++)
                {
                    comparer = this.SkuPropertyList[i].Pid.CompareTo(skuPropertyList[i].Pid);
                    if (comparer != 0)
                    {
                        return comparer;
                    }
                    comparer = this.SkuPropertyList[i].PValueId.CompareTo(skuPropertyList[i].PValueId);
                    if (comparer != 0)
                    {
                        return comparer;
                    }
                }
            }
            // This is the length result when the lengths differ, or 0 when every Pid and PValueId
            // pair matched.
            return comparer;
        }
    }
}
