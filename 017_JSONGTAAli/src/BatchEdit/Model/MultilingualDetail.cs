/*
 * Exposes a product's multilingual detail descriptions to batch editing as a pair: the product's
 * DetailSourceList and the locale to process. GetValue pairs the product's list with the current
 * LocaleType, and the eighteen processors transform that pair. SetValue writes only the list half
 * back; the locale half is not stored on the product. Image-related processors receive the shop
 * and the online-image picker from the constructor, while the text, HTML and module processors
 * take no shop at all.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 详细描述（多语言的新版描述，按所选语言或全部语言 "-1" 处理）：文字、信息模块和图片的处理方式。
    /// 第 5、6 个处理方式是前面/后面添加信息模块（ActionItem 按这两个序号还原模块参数）
    /// </summary>
    class MultilingualDetail : SimpleModelBase<KeyValuePair<ReadOnlyCollection<DeTailLocale>, string>>
    {
        private readonly OnlineShop _currentShop;
        private readonly System.Func<string> _selectOnlineImage;

        public MultilingualDetail(OnlineShop currentShop, System.Func<string> selectOnlineImage)
        {
            this._currentShop = currentShop;
            this._selectOnlineImage = selectOnlineImage;
            // Starts on all locales ("-1") with an empty locale list, so LocaleTypes is not null
            // right after construction.
            this.LocaleType = "-1";
            this.LocaleTypes = new List<string>();
        }

        public override string Category { get; set; } = "详描";

        public override string Title
        {
            get { return lang.Detail; }
        }

        public override bool IsMultilingual { get { return true; } }

        /// <summary>
        /// 处理的语言（Locale 的名称；"-1" 为全部语言）
        /// </summary>
        public string LocaleType { get; set; }

        public List<string> LocaleTypes { get; set; }

        protected override IProcessor[] GenProcessors()
        {
            // FrontAddProductDetailModuleProcessor and BehindAddProductDetailModuleProcessor sit
            // at zero-based indexes 5 and 6, which the class summary says saved actions use to
            // restore module arguments. A new processor inserted before them would shift those
            // indexes.
            return new IProcessor[]
            {
                new DetailNewText(1),
                new DetailNewText(2),
                new DetailNewText(3),
                new FindAndReplaceHtmlProcessor(),
                new RemoveHtmlCharactersProcessor(true),
                new FrontAddProductDetailModuleProcessor(),
                new BehindAddProductDetailModuleProcessor(),
                new ReplaceProductDetailModuleProcessor(),
                new RemoveProductDetailModuleProcessor(),
                new RemoveHtmlCharactersProcessor(false),
                new FrontAddImageInDetailProcessor(_currentShop, _selectOnlineImage),
                new BehindAddImageInDetailProcessor(_currentShop, _selectOnlineImage),
                new RemoveImageInDetailProcessor(_currentShop),
                new ReplaceImageInDetailProcessor(_currentShop),
                new RemoveImageInDetailFirst(),
                new RemoveImageInDetailLast(),
                new AddImageHttpsDetailProcessor(_currentShop),
                new DeleteHttpsDetailProcessor(),
            };
        }

        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> GetValue(AliProduct product)
        {
            return new KeyValuePair<ReadOnlyCollection<DeTailLocale>, string>(product.DetailSourceList, LocaleType);
        }

        protected override bool SetValue(ref AliProduct product, KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value)
        {
            // Only the list is written back, and a change is always reported, even when the
            // processors returned the very same list.
            product.DetailSourceList = value.Key;
            return true;
        }
    }
}
