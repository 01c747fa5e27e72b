/*
 * Two bases for string fields that pick their processors from fixed static arrays according to
 * IsMultiline. TextModelBase adds five FirstLetterToUpperTextProcessor modes to its single-line
 * list, while TextModelBaseSku adds IncreaseAddTextProcessor to both of its lists. Because the
 * arrays are static readonly, every model of a given base shares the same processor instances, and
 * ModelBase caches whichever array GenProcessors returns.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    public abstract class TextModelBase : SimpleModelBase<string>
    {
        public abstract override string Title { get; }

        protected abstract override string GetValue(WishProduct product);

        protected abstract override void SetValue(ref WishProduct product, string value);

        /// <summary>
        /// All six entries are built with true, the same flag as the first six entries of
        /// ProcessorsForSingle, so the two lists differ only by the case-change processors.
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

        /// <summary>
        /// Indexes 0 to 5 match ProcessorsForMultiline. Indexes 6 to 10 hold one case-change
        /// processor per SubjectHandle mode, each built with false.
        /// </summary>
        public static readonly IProcessor[] ProcessorsForSingle = new IProcessor[]
        {
            new FrontAddTextProcessor(true),
            new BehindAddTextProcessor(true),
            new FrontRemoveTextProcessor(true),
            new BehindRemoveTextProcessor(true),
            new FindAndReplaceTextProcessor(true),
            new ReplaceAllTextProcessor(true),
            new FirstLetterToUpperTextProcessor(false, FirstLetterToUpperTextProcessor.SubjectHandle.FirstToUpper),
            new FirstLetterToUpperTextProcessor(false, FirstLetterToUpperTextProcessor.SubjectHandle.FirstToLower),
            new FirstLetterToUpperTextProcessor(false, FirstLetterToUpperTextProcessor.SubjectHandle.FirstLetterToUpper),
            new FirstLetterToUpperTextProcessor(false, FirstLetterToUpperTextProcessor.SubjectHandle.ToLower),
            new FirstLetterToUpperTextProcessor(false, FirstLetterToUpperTextProcessor.SubjectHandle.ToUpper)
        };

        /// <summary>
        /// Defaults to false, so GenProcessors returns ProcessorsForSingle unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool IsMultiline
        {
            get
            {
                return false;
            }
        }

        protected override IProcessor[] GenProcessors()
        {
            return IsMultiline ? ProcessorsForMultiline : ProcessorsForSingle;
        }
    }

    public abstract class TextModelBaseSku : SimpleModelBase<string>
    {
        public abstract override string Title { get; }

        protected abstract override string GetValue(WishProduct product);

        protected abstract override void SetValue(ref WishProduct product, string value);

        /// <summary>
        /// Unlike TextModelBase, this multiline list passes true to every processor and the
        /// single-line list passes false. IncreaseAddTextProcessor is last in both lists, at index
        /// 6.
        /// </summary>
        public static readonly IProcessor[] ProcessorsForMultiline = new IProcessor[]
        {
            new FrontAddTextProcessor(true),
            new BehindAddTextProcessor(true),
            new FrontRemoveTextProcessor(true),
            new BehindRemoveTextProcessor(true),
            new FindAndReplaceTextProcessor(true),
            new ReplaceAllTextProcessor(true),
            new IncreaseAddTextProcessor(true)
        };

        public static readonly IProcessor[] ProcessorsForSingle = new IProcessor[]
        {
            new FrontAddTextProcessor(false),
            new BehindAddTextProcessor(false),
            new FrontRemoveTextProcessor(false),
            new BehindRemoveTextProcessor(false),
            new FindAndReplaceTextProcessor(false),
            new ReplaceAllTextProcessor(false),
            new IncreaseAddTextProcessor(false)
        };

        /// <summary>
        /// False unless overridden, so subclasses that keep it, such as MainSkuModel, get
        /// ProcessorsForSingle.
        /// </summary>
        public virtual bool IsMultiline
        {
            get
            {
                return false;
            }
        }

        protected override IProcessor[] GenProcessors()
        {
            return IsMultiline ? ProcessorsForMultiline : ProcessorsForSingle;
        }
    }
}
