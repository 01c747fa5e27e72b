/*
 * Abstract base for models that edit a single string field. Subclasses supply Title, GetValue and
 * SetValue, and IsMultiline picks one of two fixed processor sets.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    internal abstract class TextModelBase : SimpleModelBase<string>
    {
        /// <summary>
        /// Static and readonly, so every subclass instance shares these same processor objects; the
        /// two arrays differ only in the boolean passed to each constructor.
        /// </summary>
        public static readonly IProcessor[] ProcessorsForMultiline =
            new IProcessor[]
            {
                new FrontAddTextProcessor(true),
                new BehindAddTextProcessor(true),
                new FrontRemoveTextProcessor(true),
                new BehindRemoveTextProcessor(true),
                new FindAndReplaceTextProcessor(true), 
                new ReplaceAllTextProcessor(true)
            };

        public static readonly IProcessor[] ProcessorsForSingle =
            new IProcessor[]
            {
                new FrontAddTextProcessor(false),
                new BehindAddTextProcessor(false),
                new FrontRemoveTextProcessor(false),
                new BehindRemoveTextProcessor(false),
                new FindAndReplaceTextProcessor(false), 
                new ReplaceAllTextProcessor(false)
            };

        public abstract override string Title { get; }

        /// <summary>
        /// Defaults to false; a subclass overrides it to get the multiline set.
        /// </summary>
        public virtual bool IsMultiline
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the shared arrays themselves, not copies, so changing an element affects every
        /// model.
        /// </summary>
        protected override IProcessor[] GenProcessors()
        {
            if (IsMultiline)
            {
                return ProcessorsForMultiline;
            }
            return ProcessorsForSingle;
        }
        protected abstract override string GetValue(AliProduct product);

        protected abstract override bool SetValue(ref AliProduct product, string value);
    }
}
