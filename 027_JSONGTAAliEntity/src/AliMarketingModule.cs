using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 营销模块
    /// </summary>
    public class AliMarketingModule
    {
        /// <summary>
        /// 营销编号
        /// </summary>
        public Guid MarketingID { get; set; }

        /// <summary>
        /// 店铺ID
        /// </summary>
        public int ShopID { get; set; }

        /// <summary>
        /// 模块名称  MarketingModuleTitle  商品推荐  店铺推荐
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// 是否显示标题
        /// </summary>
        public bool IsShowTitle { get; set; } = true;

        /// <summary>
        /// 标题名称
        /// </summary>
        public string TitleName { get; set; }

        /// <summary>
        /// 标题颜色
        /// </summary>
        public string TitleColor { get; set; }

        /// <summary>
        /// 标题背景颜色
        /// </summary>
        public string TitleBackgroundColor { get; set; }

        /// <summary>
        /// 内容背景颜色
        /// </summary>
        public string ContentBackgroundColor { get; set; }

        /// <summary>
        /// content 内容节点对应的商品或店铺
        /// </summary>
        public int MarketingProductId { get; set; }
        
        /// <summary>
        /// 显示行数
        /// </summary>
        public int RowShowNumber { get; set; }
        
        /// <summary>
        /// 推荐样式
        /// </summary>
        public int MarketingProductStyleId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime { get; set; }
        
        /// <summary>
        /// 营销商品集合
        /// </summary>
        public AliMarketingProduct[] Products { get; set; }
    }

}
