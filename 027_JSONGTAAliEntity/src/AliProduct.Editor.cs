/*
 * Adds the members the product editor needs: a per-instance guid, keyword change notification,
 * JSON text for detecting edits, the list of locales that can be chosen, flags and errors from
 * publish checks, and a flat list of every image URI the product references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品编辑（017 ProductViewModel / Controls.Product）用到的商品成员
    /// </summary>
    public partial class AliProduct : JSON.GTA.ComponentModel.ITranslate
    {
        /// <summary>
        /// 本实例的标识：编辑窗口记下载入时的快照属于哪个商品
        /// </summary>
        [JsonIgnore]
        public Guid guid { get; } = Guid.NewGuid();

        /// <summary>
        /// Keyword 改动时发出
        /// </summary>
        public event EventHandler KeywordChanged;

        /// <summary>
        /// 商品的 JSON 文本（比较编辑前后是否有改动）
        /// </summary>
        public string JsonString()
        {
            // ReferenceLoopHandling.Ignore skips self-referencing members instead of throwing.
            // JsonIgnore members such as guid are left out, so two instances holding equal data
            // serialize to the same text.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }

        /// <summary>
        /// 可填标题与描述的全部语种
        /// </summary>
        [JsonIgnore]
        public Locale[] Locales
        {
            // Enum values below zero are filtered out, so only the non-negative Locale members are
            // offered.
            get { return ((Locale[])Enum.GetValues(typeof(Locale))).Where(l => l >= 0).ToArray(); }
        }

        /// <summary>
        /// 发布前检查得到的错误（一行一条）
        /// </summary>
        [JsonIgnore]
        public string[] ProductError { get; set; }

        /// <summary>
        /// 运费模板列表需重新读取
        /// </summary>
        [JsonIgnore]
        public bool RefreshFreight { get; set; }

        /// <summary>
        /// 服务模板列表需重新读取
        /// </summary>
        [JsonIgnore]
        public bool RefreshPromise { get; set; }

        /// <summary>
        /// 商品的全部图片：主图、营销图、SKU 自定义图与 SKU 图
        /// </summary>
        public List<string> ProductALLImage()
        {
            // Starts from GetImages (main and marketing images) and then appends, for each
            // non-null SKU property, its custom image followed by its non-blank SKU images.
            // Duplicates are kept: a URI used both as a main image and as a custom image appears
            // twice.
            List<string> images = new List<string>(GetImages());
            if (SkuPropertyList != null)
            {
                foreach (var property in SkuPropertyList.Where(p => p != null))
                {
                    if (!string.IsNullOrWhiteSpace(property.CustomImage?.ImageUri))
                        images.Add(property.CustomImage.ImageUri);
                    if (property.SkuImages != null)
                        images.AddRange(property.SkuImages.Where(i => i != null && !string.IsNullOrWhiteSpace(i.ImageUri)).Select(i => i.ImageUri));
                }
            }
            return images;
        }
    }
}
