/*
 * Builds the fixed filter tree for product management from nodes that match products by local
 * status.
 */
using JSON.GTA.BLL;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.BLL
{
    public partial class MgtProductSearchItem
    {
        /// <summary>
        /// 商品管理的筛选树：在线、待发布（新增、修改、发布失败）、已删除
        /// </summary>
        public static MgtProductSearchItem CreateInstance()
        {
            var root = new MgtProductSearchItem();
            // Each node takes a title, a tree key, its child nodes (null for leaves) and then the
            // statuses it matches. Update is listed under both the online node and the
            // to-be-announced node, so an updated product shows under each. The to-be-announced
            // parent matches New and Update, the union of its two status leaves. All three of its
            // children share the ToBeAnnounced key.
            root.Children = new SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>[]
            {
                new MgtProductSearchItemForLocalStatus(lang.ProductOnlineTitle, MgtProductTreeKey.Online, null, MgtProductLocalStatus.Online, MgtProductLocalStatus.Update),
                new MgtProductSearchItemForLocalStatus(lang.ProductToBeAnnouncedTitle, MgtProductTreeKey.ToBeAnnounced, new SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>[]
                {
                    new MgtProductSearchItemForLocalStatus(lang.ProductAddTitle, MgtProductTreeKey.ToBeAnnounced, null, MgtProductLocalStatus.New),
                    new MgtProductSearchItemForLocalStatus(lang.ProductUpdateTitle, MgtProductTreeKey.ToBeAnnounced, null, MgtProductLocalStatus.Update),
                    new MgtProductSearchItemForPublishFail(),
                }, MgtProductLocalStatus.New, MgtProductLocalStatus.Update),
                new MgtProductSearchItemForLocalStatus(lang.ProductDeleteTitle, MgtProductTreeKey.Delete, null, MgtProductLocalStatus.Delete),
            };
            // Every call builds a new tree, so callers never share nodes.
            return root;
        }
    }
}
