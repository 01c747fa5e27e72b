/*
 * Offers a drop-down of units for batch assignment to products. The items come from
 * UnitBLL.Instance.Units and are matched by Id. SetValue writes the chosen unit's Id onto the
 * product and reports whether it differed. No current value is read from the product, and no
 * refresh method is supplied.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using control = JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class ProductUnit : ComboModelBase<AliUnit>
    {
        private JSON.GTA.Entity.OnlineShop _currentShop;
        public override string Category { get; set; } = "基本信息";

        public ProductUnit(JSON.GTA.Entity.OnlineShop currentShop)
        {
             _currentShop=currentShop;
        }
        #region Title

        public override string Title
        {
            get { return lang.ProductUnit; }
        }

        #endregion

        #region Get/Set Value

        protected override AliUnit GetValue(AliProduct product)
        {
            return null;
        }

        /// <summary>
        /// Compares before assigning so the result tells whether the unit actually changed. For
        /// example, a move from 3 to 3 returns false and a move from 3 to 5 returns true.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliUnit value)
        {
            var isChanged = product.UnitID != value.Id;
            product.UnitID = value.Id;

            return isChanged;
        }
        #endregion

        /// <summary>
        /// Two units count as the same item when their Id values match; other fields are ignored.
        /// </summary>
        protected override Func<AliUnit, AliUnit, bool> CreateCompareMethod()
        {
            Func<AliUnit, AliUnit, bool> func = (AliUnit obj1, AliUnit obj2) =>
            {
                return obj1.Id == obj2.Id;
            };
            return func;
        }

        /// <summary>
        /// Items are read from the shared UnitBLL instance each time the method runs.
        /// </summary>
        protected override Func<IEnumerable<AliUnit>> CreateReadItemsMethod()
        {
            Func<IEnumerable<AliUnit>> funRead = () => UnitBLL.Instance.Units;
            return funRead;
        }

        /// <summary>
        /// Returns null instead of a refresh method.
        /// </summary>
        protected override Func<IEnumerable<AliUnit>> CreateRefreshItemsMethod()
        {
            return null;
        
        }


    }


}
