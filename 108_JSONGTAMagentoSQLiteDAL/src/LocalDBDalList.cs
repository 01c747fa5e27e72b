/*
 * Describes the SQLite data-access layer to a factory that works through IDALList. Each property
 * returns a fixed string: either the provider key or the namespace-qualified name of a DAL class
 * in this assembly.
 */
using JSON.GTA.Magento.IDAL;


namespace JSON.GTA.Magento.SQLiteDAL
{
    /// <summary>
    /// sqlite数据库访问实例
    /// </summary>
    public class LocalDBDalList : IDALList
    {
        public string DBClass
        {
            get
            {
                // The class-name properties below follow this pattern. If a class is renamed or
                // moved, its string here must change to match.
                return "JSON.GTA.Magento.SQLiteDAL.DB";
            }
        }
        /// <summary>
        /// 数据库标识
        /// </summary>
        public string DBProviderKey
        {
            get
            {
                return "LocalDB";
            }
        }

        /// <summary>
        /// 分类
        /// </summary>
        public string CategoryClass
        {
            get { return "JSON.GTA.Magento.SQLiteDAL.MgtCategoryDAL"; }
        }
        /// <summary>
        /// 商品属性集
        /// </summary>
        public string ProductAttributeSetClass
        {
            get { return "JSON.GTA.Magento.SQLiteDAL.MgtProductAttributeSetDAL"; }
        }
        /// <summary>
        /// 站点
        /// </summary>
        public string WebsiteClass
        {
            get { return "JSON.GTA.Magento.SQLiteDAL.MgtWebsiteDAL"; }
        }
        /// <summary>
        /// 商品
        /// </summary>
        public string ProductClass
        {
            get { return "JSON.GTA.Magento.SQLiteDAL.MgtProductDAL"; }
        }
    }
}
