/*
 * Three values computed when read: category attributes from the current selection, the business
 * object's offline products, and the first account authorized to the collect service, which is
 * fetched once and cached.
 */
using System.Collections.Generic;
using System.Linq;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.OfflineProduct;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// What only the SKU-picture and white-background pieces of the page (ProductsManage.9/.4) read.
    /// </summary>
    public partial class ProductsManageViewModel
    {
        private AlibabaMember _authInfo;

        /// <summary>
        /// 所选产品（第一个有类目的）的类目属性；没有选产品时为空
        /// </summary>
        public AliProductAttribute2[] ProductAttribute2s
        {
            get
            {
                // Items with CategoryId 0 or less are skipped and only the first remaining item is
                // used, so a selection spanning several categories shows just that one's
                // attributes.
                var item = GetSelectedItems().FirstOrDefault(i => i.CategoryId > 0);
                return item == null ? new AliProductAttribute2[0] : _productBLL.GetAttrs(item.CategoryId);
            }
        }

        /// <summary>
        /// 离线发布的产品（定时发布列表的数据源）
        /// </summary>
        public IEnumerable<OfflineProduct> ProductListSource
        {
            get { return _productBLL.OfflineProducts; }
        }

        /// <summary>
        /// 授权给采集服务的 1688 账号（第一个）；没有授权的账号时为空账号（AliId 为 0）
        /// </summary>
        public AlibabaMember AuthInfo
        {
            get
            {
                // Fetched only on first read and kept in _authInfo afterwards; a null or empty
                // account list yields a new default member, so the property never returns null.
                if (_authInfo == null)
                    _authInfo = (CollectAPI.CreateInstance().GetAlibabaMembers() ?? new AlibabaMember[0]).FirstOrDefault() ?? new AlibabaMember();
                return _authInfo;
            }
        }
    }
}
