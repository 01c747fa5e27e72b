/*
 * Numbers the platforms explicitly from 0 to 19, each with a Display name used as its label.
 * CollectManager.GetPlatForm maps URL hosts onto six of them.
 */
using System.ComponentModel.DataAnnotations;

namespace GTA.Collect.Model
{
    /// <summary>
    /// 采集（或导入）商品的来源平台，也是采集映射的目标平台；数值随采集数据保存
    /// </summary>
    public enum PlatFormType
    {
        /// <summary>
        /// Being 0, None is the value of every PlatFormType field that is left unset.
        /// </summary>
        [Display(Name = "不支持")]
        None = 0,
        [Display(Name = "淘宝")]
        Taobao = 1,
        [Display(Name = "速卖通")]
        AliExpress = 2,
        [Display(Name = "1688")]
        Alibaba = 3,
        [Display(Name = "阿里巴巴国际站")]
        Trade = 4,
        [Display(Name = "天猫")]
        Tmall = 5,
        [Display(Name = "一号店")]
        Yhd = 6,
        [Display(Name = "敦煌网")]
        DHGate = 7,
        [Display(Name = "eBay")]
        Ebay = 8,
        [Display(Name = "亚马逊")]
        Amazon = 9,
        [Display(Name = "京东")]
        JD = 10,
        [Display(Name = "Wish")]
        Wish = 11,
        [Display(Name = "Lazada")]
        Lazada = 12,
        [Display(Name = "Excel")]
        Excel = 13,
        [Display(Name = "淘宝全球")]
        TaobaoGlobal = 14,
        [Display(Name = "淘宝列表")]
        TaobaoList = 15,
        [Display(Name = "Mecshopping")]
        Mecshopping = 16,
        [Display(Name = "Mesaudacosmetics")]
        Mesaudacosmetics = 17,
        [Display(Name = "乐天")]
        Rakuten = 18,
        [Display(Name = "雅虎")]
        Yahoo = 19,
    }
}
