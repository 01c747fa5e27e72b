/*
 * Images window subclass whose second constructor hooks Closing to hand every language's checked
 * images to a callback, only when the dialog closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// 替换时（窗口关闭前）把各语言勾选的图片交给 callback 保存
        /// </summary>
        public SelectTranslateImages(Dictionary<LanguagesEnum, string[]> images, ShopType shopType, Action<List<ImagesData>> callback)
            : this(images, shopType)
        {
            this.Closing += (s, e) =>
            {
                if (this.DialogResult == true && callback != null)
                {
                    // Flattens each language's checked list into one list and skips any language
                    // whose list is null.
                    callback(this.datas.Where(d => d.SelectChecked != null).SelectMany(d => d.SelectChecked).ToList());
                }
            };
        }
    }
}
