/*
 * Model that runs a product's multilingual translation through one processor built for the current
 * shop; the value handed around is the AliProduct itself.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class TranslationMultilingual : SimpleModelBase<AliProduct>
    {
        public override string Category { get; set; } = "基本信息";
        private readonly OnlineShop _currentShop;
        public TranslationMultilingual(OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }
        public override string Title
        {
            get { return "翻译多语言"; }
        }

        /// <summary>
        /// A new processor array is built on every call, not cached.
        /// </summary>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] {
                new TranslationMultilingualProcessor(_currentShop)
            };
        }

        protected override AliProduct GetValue(AliProduct product)
        {
            return product;
        }

        protected override bool SetValue(ref AliProduct product, AliProduct value)
        {
            // Assigning through ref replaces the caller's product with value, and true is returned
            // unconditionally.
            product = value;
            return true;
        }
    }
}
