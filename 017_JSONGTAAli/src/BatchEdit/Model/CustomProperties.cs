/*
 * Defines two batch-edit models over AliProduct fields. CustomProperties covers the custom
 * property list with add, alter and remove processors; MobileDetailModel covers the old mobile
 * detail blocks with two EditMobileDetailProcessor instances. Each model supplies a category, a
 * localized title, a read of its field and a write that reports whether the product counts as
 * changed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 自定义属性：添加、修改、删除
    /// </summary>
    class CustomProperties : SimpleModelBase<ReadOnlyCollection<AliProductCustomProperty>>
    {
        public override string Category { get; set; } = "属性";

        public override string Title
        {
            get { return lang.CustomProperties; }
        }

        /// <summary>
        /// Processor order defines SelectedProcessorIndex, which ActionItem stores and the window
        /// restores when editing, so reordering changes which processor existing items point at.
        /// </summary>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new AddCustomPropertiesProcessor(),
                new AlterCustomPropertiesProcessor(),
                new RemoveCustomPropertiesProcessor(),
            };
        }

        protected override ReadOnlyCollection<AliProductCustomProperty> GetValue(AliProduct product)
        {
            return product.CustomPropertyList;
        }

        protected override bool SetValue(ref AliProduct product, ReadOnlyCollection<AliProductCustomProperty> value)
        {
            var old = product.CustomPropertyList;
            product.CustomPropertyList = value;
            // A null list on either side is compared as an empty collection, so replacing null
            // with an empty list counts as unchanged. SequenceEqual compares elements in order, so
            // [a, b] replaced by [b, a] counts as a change.
            return !(old ?? new ReadOnlyCollection<AliProductCustomProperty>(new AliProductCustomProperty[0]))
                .SequenceEqual(value ?? new ReadOnlyCollection<AliProductCustomProperty>(new AliProductCustomProperty[0]));
        }
    }

    /// <summary>
    /// 无线详描（旧版手机描述）：前面/后面添加描述块
    /// </summary>
    class MobileDetailModel : SimpleModelBase<JSON.GTA.Ali.Entity.MobileDetail[]>
    {
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;
        private readonly System.Func<string> _selectOnlineImage;

        /// <summary>
        /// The shop and the online-image picker are stored for the processors created in
        /// GenProcessors.
        /// </summary>
        public MobileDetailModel(JSON.GTA.Entity.OnlineShop currentShop, System.Func<string> selectOnlineImage)
        {
            this._currentShop = currentShop;
            this._selectOnlineImage = selectOnlineImage;
        }

        public override string Category { get; set; } = "详描";

        public override string Title
        {
            get { return lang.MobileDetail; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new EditMobileDetailProcessor(_currentShop, _selectOnlineImage, "PreviousAdd"),
                new EditMobileDetailProcessor(_currentShop, _selectOnlineImage, "BehindAdd"),
            };
        }

        protected override JSON.GTA.Ali.Entity.MobileDetail[] GetValue(AliProduct product)
        {
            return product.MobileDetail;
        }

        protected override bool SetValue(ref AliProduct product, JSON.GTA.Ali.Entity.MobileDetail[] value)
        {
            product.MobileDetail = value;
            // Always reports a change, even when the same array is assigned back.
            return true;
        }
    }
}
