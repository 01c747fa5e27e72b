/*
 * Specialises ModelBase for models whose processed value has the same type as the product
 * property, handing that value and the argument straight to the processor and returning its
 * result.
 */
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    public abstract class SimpleModelBase<T> : ModelBase<T, T> {
        public abstract override string Title {
            get;
        }

        protected abstract override IProcessor[] GenProcessors() ;

        protected abstract override T GetValue(Entity.WishProduct product);

        protected abstract override void SetValue(ref Entity.WishProduct product, T value);

        protected override T Process(T value, IProcessor processor, object argument) {
            return processor.Process(value, argument);
        }
    }
}
