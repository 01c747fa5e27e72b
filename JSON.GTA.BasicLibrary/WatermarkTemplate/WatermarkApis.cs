/*
 * Two client classes for the member's watermark services, each bound at construction to a service
 * name and the current member info. Each method calls the remote operation of the same name
 * through Invoke. List reads return an empty list in place of null; bool results pass through
 * unchanged.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.Utilities;

namespace JSON.GTA.WatermarkTemplate
{
    /// <summary>
    /// 会员的普通水印模板与店铺默认水印（服务 WatermarkTemplate）
    /// </summary>
    public class WatermarkTemplateApi : ApiClientBase
    {
        public WatermarkTemplateApi()
            : base("WatermarkTemplate", ApiClient.GetMemberInfo())
        { }

        public List<WatermarkSetting> GetWatermarkSettings()
        {
            // Callers can enumerate the result without a null check.
            return Invoke<List<WatermarkSetting>>("GetWatermarkSettings") ?? new List<WatermarkSetting>();
        }

        public bool AddWatermarkSettings(WatermarkSetting setting)
        {
            // The anonymous object's property name comes from the variable name, so renaming a
            // parameter changes the name passed to Invoke.
            return Invoke<bool>("AddWatermarkSettings", new { setting });
        }

        public bool UpdateWatermarkSettings(WatermarkSetting setting)
        {
            return Invoke<bool>("UpdateWatermarkSettings", new { setting });
        }

        public bool DeleteWatermarkSettings(WatermarlTemplat[] templates)
        {
            // The whole array goes in one call, not one call per template.
            return Invoke<bool>("DeleteWatermarkSettings", new { templates });
        }

        public WatermarkSettingDefault GetDefaultWatermarkSetting(int shopId)
        {
            // Unlike the list getters, a null result is returned as is.
            return Invoke<WatermarkSettingDefault>("GetDefaultWatermarkSetting", new { shopId });
        }

        public bool DefaultWatermarkSetting(WatermarkSettingDefault setting)
        {
            return Invoke<bool>("DefaultWatermarkSetting", new { setting });
        }

        /// <summary>
        /// 把本地的旧水印设置存为模板，并设为店铺的默认水印
        /// </summary>
        public bool MigrationSetting(WatermarkSetting setting, WatermarkSettingDefault settingDefault)
        {
            // The template and the shop default are sent together in one call.
            return Invoke<bool>("MigrationSetting", new { setting, settingDefault });
        }
    }

    /// <summary>
    /// 会员的营销水印与营销水印样式（服务 MarketingWatermark）
    /// </summary>
    public class MarketingWatermarkApi : ApiClientBase
    {
        public MarketingWatermarkApi()
            : base("MarketingWatermark", ApiClient.GetMemberInfo())
        { }

        public List<MarketingWatermarkStyle> GetStyleList()
        {
            return Invoke<List<MarketingWatermarkStyle>>("GetStyleList") ?? new List<MarketingWatermarkStyle>();
        }

        public List<WatermarkPromotion> GetList()
        {
            return Invoke<List<WatermarkPromotion>>("GetList") ?? new List<WatermarkPromotion>();
        }

        public bool Save(WatermarkPromotion promotion)
        {
            return Invoke<bool>("Save", new { promotion });
        }

        public bool Update(WatermarkPromotion promotion)
        {
            return Invoke<bool>("Update", new { promotion });
        }

        public bool Delete(int id)
        {
            return Invoke<bool>("Delete", new { id });
        }

        /// <summary>
        /// 样式的使用次数加一
        /// </summary>
        public bool AddStyleCount(int id)
        {
            // Takes the style's id, the same kind of id that Delete takes for a promotion.
            return Invoke<bool>("AddStyleCount", new { id });
        }
    }
}
