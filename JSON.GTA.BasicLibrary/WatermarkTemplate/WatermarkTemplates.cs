using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Utilities;
using Newtonsoft.Json;

namespace JSON.GTA.WatermarkTemplate
{
    /// <summary>
    /// 水印模板的种类：普通水印（WatermarkSetting）或营销水印（WatermarkPromotion）；Default 表示没有
    /// </summary>
    public enum WatermarkType : byte
    {
        Default = 0,
        /// <summary>
        /// 普通水印（文字或图片，WatermarkSetting）
        /// </summary>
        CaiNiao = 1,
        /// <summary>
        /// 营销水印（WatermarkPromotion）
        /// </summary>
        Promotion = 2,
    }

    /// <summary>
    /// 水印模板列表中的一项：普通水印与营销水印合在一个列表里
    /// </summary>
    public class WatermarlTemplat
    {
        public int Id { get; set; }

        public string TemplateName { get; set; }

        public WatermarkType WatermarkType { get; set; }

        /// <summary>
        /// 列表中是否勾选
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// 普通水印在前，营销水印在后；为空的列表略过
        /// </summary>
        public static List<WatermarlTemplat> CreateDatas(List<WatermarkSetting> settings, List<WatermarkPromotion> promotions = null)
        {
            var datas = new List<WatermarlTemplat>();
            if (settings != null)
                datas.AddRange(settings.Select(s => new WatermarlTemplat { Id = s.Id, TemplateName = s.TemplateName, WatermarkType = WatermarkType.CaiNiao }));
            if (promotions != null)
                datas.AddRange(promotions.Select(p => new WatermarlTemplat { Id = p.Id, TemplateName = p.TempName, WatermarkType = WatermarkType.Promotion }));
            return datas;
        }
    }

    /// <summary>
    /// 店铺的默认水印：上传图片时自动加的水印模板，及加在哪些图片上
    /// </summary>
    public class WatermarkSettingDefault
    {
        public int ShopId { get; set; }

        public int WatermarkTemplateId { get; set; }

        public WatermarkType WatermarkType { get; set; }

        public bool AutoWatermark { get; set; }

        /// <summary>
        /// 主图加水印
        /// </summary>
        public bool MainFigureWatermark { get; set; }

        /// <summary>
        /// SKU 图片加水印
        /// </summary>
        public bool SKUWatermark { get; set; }

        /// <summary>
        /// 描述图片加水印
        /// </summary>
        public bool DescribeWatermark { get; set; }

        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 加水印的图片类别（由上面三项得出，不保存）
        /// </summary>
        [JsonIgnore]
        public string[] ImagePeciess { get; set; }

        public WatermarkSettingDefault Clone()
        {
            var value = (WatermarkSettingDefault)MemberwiseClone();
            value.ImagePeciess = ImagePeciess?.ToArray();
            return value;
        }
    }

    /// <summary>
    /// 营销水印的样式：StyleFilePath 为样式内容，ImageUrl 为样式预览图，Count 为被使用的次数
    /// </summary>
    public class MarketingWatermarkStyle
    {
        public int Id { get; set; }

        public int Count { get; set; }

        public string ImageUrl { get; set; }

        public Marketing_Style StyleFilePath { get; set; }
    }
}
