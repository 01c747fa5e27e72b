/*
 * Holds one selectable SKU for an order product line: its image, price, store code and property
 * array, all fixed at construction. ToString renders the properties for display, and the two
 * CompareTo overloads decide whether two SKUs are the same by comparing property ids rather than
 * object references. The view model uses this comparison to match a stored SKU against a freshly
 * loaded list.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.ViewModel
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

        public string ImageUri
        {
            get;
            private set;
        }

        public double Price
        {
            get;
            private set;
        }

        public string StoreCode
        {
            get;
            private set;
        }

        public SkuEntity[] SkuPropertyList
        {
            get;
            private set;
        }

        public override string ToString()
        {
            if (SkuPropertyList == null)
            {
                return string.Empty;
            }

            // Each property becomes "name:value" on its own line, e.g. {Color, Red} and {Size, L}
            // give "Color:Red" and "Size:L" on two lines.
            return string.Join(Environment.NewLine, SkuPropertyList.Select(s => string.Format("{0}:{1}", s.PName, s.PValue)));
        }

        #region IComparable<AliOrderProductSkuProperty> 成员

        public int CompareTo(AliOrderProductSkuProperty other)
        {
            if (other != null)
            {
                // Delegates to the array overload, so an instance and a bare SkuEntity[] (such as
                // an order product's parsed SKU) are compared by the same rules.
                return this.CompareTo(other.SkuPropertyList);
            }

            return -1;
        }

        public int CompareTo(SkuEntity[] skuPropertyList)
        {
            // Null handling: both lists null compare as 0, only the argument null gives -1, only
            // this list null gives 1.
            if (skuPropertyList == null)
            {
                if (this.SkuPropertyList == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (this.SkuPropertyList == null)
                {
                    return 1;
                }
            }

            // A shorter list sorts first without looking at entries: 2 properties against 3 gives
            // -1.
            int result = this.SkuPropertyList.Length.CompareTo(skuPropertyList.Length);

            if (result == 0)
            {
                // Equal lengths are compared position by position, Pid before PValueId. Names and
                // display values are ignored, so entries with the same ids but different text
                // compare as 0.
                for (int i = 0; i < this.SkuPropertyList.Length; i++)
                {
                    result = this.SkuPropertyList[i].Pid.CompareTo(skuPropertyList[i].Pid);

                    if (result != 0)
                    {
                        return result;
                    }

                    result = this.SkuPropertyList[i].PValueId.CompareTo(skuPropertyList[i].PValueId);

                    if (result != 0)
                    {
                        return result;
                    }
                }
            }

            // Reaching here means every pair matched, or both arrays were empty, so the result is
            // 0.
            return result;
        }

        #endregion
    }
}
