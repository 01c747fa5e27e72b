/*
 * Adapts a bool product field to the generic combo model. Subclasses supply getValue and setValue,
 * which the overrides forward to; values are compared by plain equality, and the combo always
 * offers true, then false.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// A yes/no field picked from a two-item combo; subclasses read and write the field.
    /// </summary>
    abstract class BooleanComboModelBase : ComboModelBase<bool>
    {
        protected abstract bool getValue(AliProduct product);

        protected abstract bool setValue(ref AliProduct product, bool value);

        protected override bool GetValue(AliProduct product)
        {
            return getValue(product);
        }

        protected override bool SetValue(ref AliProduct product, bool value)
        {
            return setValue(ref product, value);
        }

        protected override Func<bool, bool, bool> CreateCompareMethod()
        {
            return (x, y) => x == y;
        }

        protected override Func<IEnumerable<bool>> CreateReadItemsMethod()
        {
            return () => new[] { true, false };
        }

        /// <summary>
        /// Returns null instead of a refresh method, because the two items never change.
        /// </summary>
        protected override Func<IEnumerable<bool>> CreateRefreshItemsMethod()
        {
            return null;
        }
    }
}
