/*
 * Gives text models one of two static processor sets, chosen by IsMultiline, which defaults to
 * false. Both sets hold the same six text processors in the same order and differ only in the true
 * or false flag passed to each constructor.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    public abstract class TextModelBase : SimpleModelBase<string> {
        public abstract override string Title {
            get;
        }



        protected abstract override string GetValue(WishProduct product);

        protected abstract override void SetValue(ref WishProduct product, string value);

        public virtual bool IsMultiline { get { return false; } }

        protected override IProcessor[] GenProcessors() {
            // IsMultiline is read only once per model, when Processors is first accessed, because
            // ModelBase caches the array.
            return IsMultiline ? ProcessorsForMultiline : ProcessorsForSingle;
        }

        /// <summary>
        /// These are static readonly, so every text model of any subclass shares the same processor
        /// instances.
        /// </summary>
        public static readonly IProcessor[] ProcessorsForMultiline = new IProcessor[]
        {
            new FrontAddTextProcessor(true),
            new BehindAddTextProcessor(true),
            new FrontRemoveTextProcessor(true),
            new BehindRemoveTextProcessor(true),
            new FindAndReplaceTextProcessor(true),
            new ReplaceAllTextProcessor(true)
        };

        public static readonly IProcessor[] ProcessorsForSingle = new IProcessor[]
        {
            new FrontAddTextProcessor(false),
            new BehindAddTextProcessor(false),
            new FrontRemoveTextProcessor(false),
            new BehindRemoveTextProcessor(false),
            new FindAndReplaceTextProcessor(false),
            new ReplaceAllTextProcessor(false)
        };
    }
}
