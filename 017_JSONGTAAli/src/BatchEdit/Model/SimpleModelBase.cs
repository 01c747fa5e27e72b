/*
 * Narrows the two-type model base to a single value type, so the value read from a product,
 * processed and written back all share type T.
 */
using JSON.GTA.Ali.Entity;
using System.ComponentModel;
using System.Data.Common;
using System.Xml.Serialization;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    abstract class SimpleModelBase<T> : ModelBase<T, T>
    {
        public abstract override string Title { get; }
        public abstract override string Category { get; set; }

        protected abstract override BatchEditBase.IProcessor[] GenProcessors();

        protected override T Process(T value, BatchEditBase.IProcessor processor, object argument)
        {
            // Casting through dynamic converts by the runtime type of the processor's result. A
            // boxed int can therefore become a double here, where a direct unboxing cast would
            // throw.
            return (T)(dynamic)processor.Process(value, argument);
        }

        protected abstract override T GetValue(AliProduct product);
        protected abstract override bool SetValue(ref AliProduct product, T value);
    }
}
