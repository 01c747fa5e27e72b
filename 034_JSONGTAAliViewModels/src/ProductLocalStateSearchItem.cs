/*
 * A search-tree node that filters products by their local editing state. The constructor maps each
 * SearchLocalType to a display tag, a LocalState to match and, for Changed and PublishFail, a list
 * view. The ToBeAnnounced type also builds three child nodes. SelfFilter compares the product's
 * LocalState with that state, except for types mapped to NotAvaliable, which use combined rules
 * keyed on ItemType. These nodes never offer a data refresh.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Language;

namespace JSON.GTA.Ali.ViewModels
{
    internal class ProductLocalStateSearchItem : ProductSearchItem
    {
        private LocalState? _localState;

        public ProductLocalStateSearchItem(SearchLocalType type)
        {
            ItemType = type;
            switch (type)
            {
                case SearchLocalType.ToBeAnnounced:
                    Tag = Lang.ToBeAnnouncedProductSearchItemTag;
                    // Here NotAvaliable acts as a marker, telling SelfFilter to apply the
                    // type-specific rules instead of a direct state match.
                    _localState = LocalState.NotAvaliable;

                    ChildNodes.Add(new ProductLocalStateSearchItem(SearchLocalType.LocalAdd));
                    ChildNodes.Add(new ProductLocalStateSearchItem(SearchLocalType.Changed));
                    ChildNodes.Add(new ProductLocalStateSearchItem(SearchLocalType.PublishFail));
                    break;
                case SearchLocalType.LocalAdd:
                    Tag = Lang.LocalAddProductSearchItemTag;
                    _localState = LocalState.NotAvaliable;
                    break;
                case SearchLocalType.Changed:
                    Tag = Lang.ModifiedProductSearchItemTag;
                    _localState = LocalState.Changed;
                    View = ProductListView.Changed;
                    break;
                case SearchLocalType.Draft:
                    Tag = Lang.DraftProductSearchItemTag;
                    _localState = LocalState.Draft;
                    break;
                case SearchLocalType.Delete:
                    Tag = Lang.RecycleProductSearchItemTag;
                    _localState = LocalState.Deleted;
                    break;
                case SearchLocalType.PublishFail:
                    Tag = Lang.PublicFailProductSearchItemTag;
                    _localState = LocalState.PublicFail;
                    View = ProductListView.PublicFail;
                    break;
                default:
                    // Unlisted types get an empty tag and reach SelfFilter's default branch, so
                    // they match no product.
                    Tag = string.Empty;
                    _localState = LocalState.NotAvaliable;
                    break;
            }
        }

        public override bool CanRefreshDatas
        {
            get { return false; }
        }

        public SearchLocalType ItemType { get; private set; }

        protected override bool SelfFilter(AliProduct product)
        {
            if (_localState == LocalState.NotAvaliable)
            {
                switch (ItemType)
                {
                    case SearchLocalType.ToBeAnnounced:
                        // This is the union of its children's rules. A product matches if it is
                        // publish-failed, or changed, or has no ProductId and is neither draft nor
                        // deleted.
                        return product.LocalState == LocalState.PublicFail ||
                            product.LocalState == LocalState.Changed ||
                            (product.ProductId == null &&
                            product.LocalState != LocalState.Draft &&
                            product.LocalState != LocalState.Deleted);
                    case SearchLocalType.LocalAdd:
                        // A product with no ProductId counts as locally added unless it is a draft
                        // or in the recycle bin.
                        return (product.ProductId == null &&
                            product.LocalState != LocalState.Draft &&
                            product.LocalState != LocalState.Deleted);
                    default:
                        return false;
                }
            }
            else
            {
                // Every constructor branch sets _localState, so this is a plain state match. For
                // example, the Draft node matches only Draft products.
                return product.LocalState == _localState;
            }
        }
    }
}
