/*
 * Base for batch-edit models whose value is chosen from a list: subclasses supply value access
 * plus compare, read-items and refresh-items delegates, and GenProcessors wires them into one
 * ComboProcessor.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    abstract class ComboModelBase<T> : SimpleModelBase<T>
    {
        public override abstract string Title { get; }

        protected override abstract T GetValue(AliProduct product);

        protected override abstract bool SetValue(ref AliProduct product, T value);

        protected abstract Func<T, T, bool> CreateCompareMethod();

        protected abstract Func<IEnumerable<T>> CreateReadItemsMethod();

        protected abstract Func<IEnumerable<T>> CreateRefreshItemsMethod();

        /// <summary>
        /// The three factory methods are called anew on each GenProcessors call.
        /// </summary>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new ComboProcessor<T>(CreateCompareMethod(),CreateReadItemsMethod(),CreateRefreshItemsMethod())
            };
        }
    }
}
