/*
 * Implements the batch-edit operations on product images as processors that take a text argument.
 * ImageArgument.Split turns the text into trimmed entries, and the shared base rejects an argument
 * that yields none. Each list processor maps the current images to a new array by appending,
 * replacing, removing by address or removing by position. The main-image processor edits a single
 * string instead.
 */
using System;
using System.Linq;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.BatchEdit.Processor
{
    /// <summary>
    /// Image operations of the Wish batch edit (main and additional images). The argument is the
    /// image addresses (or, for the batch delete, the 1-based positions) one per line or
    /// separated by commas or semicolons, as the batch-edit window's text editor gives them.
    /// </summary>
    internal static class ImageArgument
    {
        public static string[] Split(string argument)
        {
            // Example: "a.jpg, b.jpg;\r\n c.jpg" gives a.jpg, b.jpg, c.jpg. Entries that are only
            // spaces are dropped after trimming, and null gives an empty array.
            return (argument ?? string.Empty).Split(new[] { '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }
    }

    /// <summary>
    /// Base for the list processors: the value is the image array, and the argument is raw text
    /// edited with the text template, with an empty default.
    /// </summary>
    internal abstract class ImagesProcessorBase : ProcessorBase<string[], string>
    {
        protected ImagesProcessorBase(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        protected OnlineShop CurrentShop { get; private set; }

        public override string DataTemplateKey
        {
            get { return "TextArgumentTemplate"; }
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string VerifyArgument(string argument)
        {
            // An argument made only of separators or spaces, such as ",;", splits to nothing and
            // is rejected.
            return ImageArgument.Split(argument).Length == 0 ? "参数不能为空" : string.Empty;
        }
    }

    /// <summary>添加附图：加在已有附图之后，已有的地址不重复添加</summary>
    internal class AddImageProcessor : ImagesProcessorBase
    {
        public AddImageProcessor(OnlineShop currentShop) : base(currentShop) { }

        public override string Title { get { return "添加附图"; } }

        protected override string[] Process(string[] value, string argument)
        {
            // Distinct runs over the combined list and compares case-sensitively, so existing
            // duplicates collapse too: [a, a, b] plus "b, c" gives [a, b, c].
            return (value ?? new string[0]).Concat(ImageArgument.Split(argument)).Distinct().ToArray();
        }
    }

    /// <summary>替换附图：以给出的图片取代全部附图</summary>
    internal class ReplaceAdditionalImagesProcessor : ImagesProcessorBase
    {
        public ReplaceAdditionalImagesProcessor(OnlineShop currentShop) : base(currentShop) { }

        public override string Title { get { return "替换附图"; } }

        protected override string[] Process(string[] value, string argument)
        {
            // The current images are dropped entirely; the result keeps the argument's order and
            // any duplicates in it.
            return ImageArgument.Split(argument);
        }
    }

    /// <summary>删除附图：删除与给出地址相同的附图</summary>
    internal class DeleteAdditionalImagesProcessor : ImagesProcessorBase
    {
        public DeleteAdditionalImagesProcessor(OnlineShop currentShop) : base(currentShop) { }

        public override string Title { get { return "删除附图"; } }

        protected override string[] Process(string[] value, string argument)
        {
            var removed = ImageArgument.Split(argument);
            // Matching ignores case, so "A.JPG" removes "a.jpg". A null list gives an empty array.
            return (value ?? new string[0]).Where(uri => !removed.Contains(uri, StringComparer.OrdinalIgnoreCase)).ToArray();
        }
    }

    /// <summary>按位置批量删除附图：参数为附图的位置（从1起）</summary>
    internal class BatchDeleteAdditionalImagesProcessor : ImagesProcessorBase
    {
        public BatchDeleteAdditionalImagesProcessor() : base(null) { }

        public override string Title { get { return "按位置删除附图"; } }

        protected override string VerifyArgument(string argument)
        {
            int n;
            var positions = ImageArgument.Split(argument);
            // Every entry must be an integer of at least 1, so "2, x" or "0" rejects the whole
            // argument.
            if (positions.Length == 0 || positions.Any(p => !int.TryParse(p, out n) || n < 1))
                return "参数无效";
            return string.Empty;
        }

        protected override string[] Process(string[] value, string argument)
        {
            var positions = ImageArgument.Split(argument).Select(int.Parse).ToArray();
            // Positions are 1-based, hence i + 1. Example: [a, b, c] with "1,3" keeps only b, and
            // a position past the end, such as 9, matches nothing.
            return (value ?? new string[0]).Where((uri, i) => !positions.Contains(i + 1)).ToArray();
        }
    }

    /// <summary>替换主图</summary>
    internal class ReplaceMainImageProcessor : ProcessorBase<string, string>
    {
        private readonly OnlineShop _currentShop;

        public ReplaceMainImageProcessor(OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title { get { return "替换主图"; } }

        public override string DataTemplateKey { get { return "TextArgumentTemplate"; } }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string VerifyArgument(string argument)
        {
            return string.IsNullOrWhiteSpace(argument) ? "参数不能为空" : string.Empty;
        }

        protected override string Process(string value, string argument)
        {
            // Only surrounding whitespace is trimmed; the previous main image is replaced no
            // matter what it was.
            return argument.Trim();
        }
    }
}
