/*
 * Offers a drop-down of inventory reduction strategies for batch assignment. It reads the
 * product's current strategy, lists options from Product.ReduceStrategyList, and compares
 * strategies with ==. SetValue reports whether the strategy actually changed.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using control = JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class ReduceStrategy : ComboModelBase<AliReduceStrategy>
    {
        public override string Category { get; set; } = "价格与库存";

        #region Title

        public override string Title
        {
            get { return "库存扣减策略"; }
        }
 
        #endregion

        #region Get/Set Value

        protected override AliReduceStrategy GetValue(AliProduct product)
        {
            return product.ReduceStrategy;
        }

        /// <summary>
        /// isChanged holds "already equal", so the negated result is true only when the new
        /// strategy differs. The assignment happens either way.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliReduceStrategy value)
        {
            bool isChanged = product.ReduceStrategy == value;
            product.ReduceStrategy = value;

            return !isChanged;
        }

        #endregion

        protected override Func<AliReduceStrategy, AliReduceStrategy, bool> CreateCompareMethod()
        {
            return (arg1, arg2) => arg1 == arg2;
        }

        /// <summary>
        /// Reading and refreshing both return the same Product.ReduceStrategyList, so a refresh
        /// brings no reload of its own.
        /// </summary>
        protected override Func<IEnumerable<AliReduceStrategy>> CreateReadItemsMethod()
        {
            return () => Product.ReduceStrategyList;
        }

        protected override Func<IEnumerable<AliReduceStrategy>> CreateRefreshItemsMethod()
        {
            return () => Product.ReduceStrategyList;
        }
    }
}
