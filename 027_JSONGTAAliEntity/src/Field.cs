/*
 * Describes one editable product field as a display label, a SmtName, a DBName and a byte Index.
 * The static factory builds the fixed list of product fields. The two configuration strings are
 * used only inside the labels of the multilingual description and multilingual title entries.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品编辑各个字段
    /// </summary>
    public class Field
    {
        public string DisplayName { get; private set; }

        public string SmtName { get; private set; }

        public string DBName { get; private set; }
        public byte Index { get; private set; }

        /// <summary>
        /// Stores the values as given, with no validation.
        /// </summary>
        public Field(string displayName, string smtName, string dbName, byte index)
        {
            this.DisplayName = displayName;
            this.SmtName = smtName;
            this.DBName = dbName;
            this.Index = index;
        }

        /// <summary>
        /// Returns a new array of 18 fields on every call, so callers may change their copy freely.
        /// Index values follow neither array order nor a contiguous range: for example, subject is
        /// 254 and imageURLs is 18.
        /// </summary>
        public static Field[] CreateProductFields(string configurationTitle, string configurationDescribe)
        {
            // Several labels end with a space and are kept as written. With configurationDescribe
            // "en", the description label ends with ":en)". A null argument is formatted as an
            // empty string.
            return new Field[]
            {
                new Field("标题(仅英文)","subject","SUBJECT",254),
                new Field("产品主图","imageURLs","ImageURLs",18),
                new Field("产品分组","GroupIds","GroupIds",1),
                new Field("尺码表","sizechartId","SizeChartId",2),
                new Field("物流包装后长度 ","packageLength","PACKAGE_LENGTH",3),
                new Field("物流包装后宽度 ","packageWidth","PACKAGE_WIDTH",6),
                new Field("物流包装后高度 ","packageHeight","PACKAGE_HEIGHT",7),
                new Field("物流重量 ","grossWeight","GROSS_WEIGHT",8),
                new Field("发货期","deliveryTime","DELIVERY_TIME",10),
                new Field("产品类目、属性、规格属性(系统属性只支持修改与添加，不支持删除)","categoryId","categoryId",13),
                new Field("系统属性(系统属性只支持修改与添加，不支持删除)","productCategoryAttributes","productCategoryAttributes",14),
                new Field("库存扣减策略","reduceStrategy","ReduceStrategy",15),
                new Field("运费模版 ","freightTemplateId","TEMPLATE_ID",16),
                new Field("服务模板","promiseTemplateId","PromiseTemplateId",19),
                new Field("库存","IpmSkuStock","IpmSkuStock",21),
                new Field("价格","PRODUCT_PRICE","PRODUCT_PRICE",22),
                new Field(string.Format("多语言描述(根据产品描述语种配置更新语种,当前语种:{0})",configurationDescribe),"DetailSourceList","DetailSourceList",255),
                new Field(string.Format("多语言标题(根据产品标题语种配置更新语种,当前语种:{0})",configurationTitle),"SubjectList","SubjectList",253),
            };
        }
    }
}
