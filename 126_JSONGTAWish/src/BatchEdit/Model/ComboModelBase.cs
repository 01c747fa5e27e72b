/*
 * Base for fields edited by picking from a list. Subclasses supply how two values compare, how the
 * list is read and how it is refreshed, and a single ComboProcessor is built from those three
 * delegates.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    internal abstract class ComboModelBase<T> : SimpleModelBase<T>
    {
        public abstract override string Title { get; }

        protected abstract override T GetValue(WishProduct product);

        protected abstract override void SetValue(ref WishProduct product, T value);

        protected abstract Func<T, T, bool> CreateCompareMethod();

        protected abstract Func<IEnumerable<T>> CreateReadItemsMethod();

        protected abstract Func<IEnumerable<T>> CreateRefreshItemsMethod();

        /// <summary>
        /// Each factory method runs once per model, because ModelBase caches the array this
        /// returns.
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
