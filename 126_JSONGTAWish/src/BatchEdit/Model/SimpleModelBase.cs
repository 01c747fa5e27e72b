/*
 * Narrows ModelBase to fields whose stored value and processed value share one type T, and applies
 * the chosen processor to the value directly.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    public abstract class SimpleModelBase<T> : ModelBase<T, T>
    {
        public abstract override string Title { get; }

        protected abstract override IProcessor[] GenProcessors();

        protected abstract override T GetValue(WishProduct product);

        protected abstract override void SetValue(ref WishProduct product, T value);

        /// <summary>
        /// The object result is cast to T, so a result of any other type throws
        /// InvalidCastException.
        /// </summary>
        protected override T Process(T value, IProcessor processor, object argument)
        {
            return (T)processor.Process(value, argument);
        }
    }
}
