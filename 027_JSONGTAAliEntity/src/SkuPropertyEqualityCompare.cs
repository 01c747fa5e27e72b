/*
 * Comparer that treats two SKU properties as equal when both their PropertyValueId and their
 * SkuAttributeId match, whatever their identity.
 */
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    public class SkuPropertyEqualityCompare : IEqualityComparer<AliProduct.ProductSku.SkuProperty>
    {

        #region IEqualityComparer<SkuProperty> Members

        public bool Equals(AliProduct.ProductSku.SkuProperty x, AliProduct.ProductSku.SkuProperty y)
        {
            // A null argument raises NullReferenceException, because both are dereferenced without
            // a check.
            if (x.PropertyValueId == y.PropertyValueId && x.SkuAttributeId == y.SkuAttributeId)
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(AliProduct.ProductSku.SkuProperty obj)
        {
            return obj.GetHashCode();
        }

        #endregion
    }
}
