/*
 * Gives, as fixed namespace-qualified strings, the name of the SQLite data-access class for each
 * kind of store data, plus the provider key for this set. Nothing here loads or checks the types,
 * and each property only returns its literal. A class that is renamed must therefore be renamed in
 * its string too, because the compiler will not catch the mismatch.
 */
using JSON.GTA.Ali.IDAL;
using JSON.GTA.ComponentModel;
using JSON.GTA.Utilities;


namespace JSON.GTA.Ali.SQLiteDAL {
    /// <summary>
    /// SQLite本地数据库Dal层组件列表类
    /// </summary>
    public class LocalDBDalList : IDALList {

        /// <summary>
        /// 数据库操作类名
        /// </summary>
        public string DBClass {
            // Unlike most entries, this name and ProductGroupClass carry no DAL prefix, so they
            // cannot be derived from the pattern the others follow.
            get { return "JSON.GTA.Ali.SQLiteDAL.DB"; }
        }

        /// <summary>
        /// 商品分类表操作类名
        /// </summary>
        public string ProductGroupClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.ProductGroup"; }
        }

        /// <summary>
        /// 店铺自营类目操作对象名
        /// </summary>
        public string ProductCategoryClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.DALProductCategory"; }
        }

        /// <summary>
        /// 图片空间操作对象名
        /// </summary>
        public string ImageBankClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.DALImageBank"; }
        }

        /// <summary>
        /// 运费模板操作对象名
        /// </summary>
        public string FreightTemplateClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.DALFreightTemplate"; }
        }

		/// <summary>
		/// 国家和地区操作对象名
		/// </summary>
		public string CountryClass
		{
			get { return "JSON.GTA.Ali.SQLiteDAL.DALCountry"; }
		}

        /// <summary>
        /// 商品操作对象名
        /// </summary>
        public string ProductClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.DALProduct"; }
        }

        /// <summary>
        /// 订单操作对象名
        /// </summary>
        public string OrderClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.DALOrder"; }
        }

		/// <summary>
		/// 物流对象名
		/// </summary>
		public string LogisticsClass {
			get { return "JSON.GTA.Ali.SQLiteDAL.DALLogistics"; }
		}

        /// <summary>
        /// 商品模块对象名
        /// </summary>
        public string ProductDetailModuleClass {
            get { return "JSON.GTA.Ali.SQLiteDAL.DALProductDetailModule"; }
        }

        /// <summary>
        /// 交易条款模块对象名
        /// </summary>
        public string PromiseTemplateClass {
            // Points to DALPromiseTemplate, the class that keeps trade-term templates in
            // ALI_PROMISETEMPLATE.
            get { return "JSON.GTA.Ali.SQLiteDAL.DALPromiseTemplate"; }
        }

        /// <summary>
        /// 对应数据提供者Key名称
        /// </summary>
        public string DBProviderKey {
            // Unlike the other properties, this one returns a key rather than a type name, and its
            // value tags the whole list.
            get { return "LocalDB"; }
        }
    }
}
