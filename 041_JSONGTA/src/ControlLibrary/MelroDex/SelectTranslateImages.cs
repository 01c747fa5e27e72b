using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// 选择要翻译的图片并翻译：Images 窗口（选图、翻译，结果在 datas 中按语言取）
    /// </summary>
    public class SelectTranslateImages : Images
    {
        public SelectTranslateImages(Dictionary<LanguagesEnum, string[]> images, ShopType shopType)
            : base(images, shopType)
        {
        }
    }
}
