/*
 * Presents the product's main images and SKU-property pictures as editable views for image
 * replacement, with Identity as the name for uploaded images. ImagesInfo is created once per
 * instance and then kept. The SKU views (SkuProperties, Skus, Attributes) are rebuilt on every
 * read from SkuPropertyList through StoredSkuProperties, which skips null entries. Writes go
 * through AliImagesInfo.Imgs into Images, and through ImageRef.ImageUri into the CustomImage or
 * SkuImages of the property object each ImageRef was built from.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// The product seen as the SKU-picture replacement (017 ProductsManage.9) reads it: its images
    /// (ImagesInfo: main images and the extra images uploaded for SKUs), its SKU pictures by attribute
    /// and value (Skus, Attributes, SkuProperties) and its identity. Nothing here is stored on its own:
    /// each view reads and writes the product's Images and SkuPropertyList, which the local store keeps.
    /// </summary>
    public partial class AliProduct
    {
        /// <summary>
        /// Built on the first read of ImagesInfo and kept afterwards, so ExtendImages is a snapshot
        /// of the SKU custom images at that moment; later changes to SkuPropertyList do not refresh
        /// it.
        /// </summary>
        private AliImagesInfo _imagesInfo;

        /// <summary>
        /// 商品标识（上传图片时的名称）：导入时的唯一标识，没有时为本地序号
        /// </summary>
        [JsonIgnore]
        public string Identity
        {
            // A whitespace-only ProductIdentity counts as missing: for example, ProductIdentity "
            // " with ID 12 gives "12".
            get { return string.IsNullOrWhiteSpace(this.ProductIdentity) ? this.ID.ToString() : this.ProductIdentity; }
        }

        /// <summary>
        /// 主图（Imgs，写回 Images）与 SKU 图片（ExtendImages，取自 SKU 属性的自定义图片）
        /// </summary>
        [JsonIgnore]
        public AliImagesInfo ImagesInfo
        {
            get { return this._imagesInfo ?? (this._imagesInfo = new AliImagesInfo(this)); }
        }

        /// <summary>
        /// SKU 属性（每个属性值一项），其图片写回 SkuPropertyList
        /// </summary>
        [JsonIgnore]
        public SkuPropertyImages[] SkuProperties
        {
            // New wrappers are created on every read, so nothing is cached, but their ImageRef
            // objects still write through to the stored properties.
            get { return this.StoredSkuProperties().Select(p => new SkuPropertyImages(p)).ToArray(); }
        }

        /// <summary>
        /// 每个 SKU 属性值一项；OldImages 为它现在的图片（没有图片时为空）
        /// </summary>
        [JsonIgnore]
        public SkuImage[] Skus
        {
            get
            {
                // OldImages comes from the custom image only, not from SkuImages; a property
                // without a custom image gives null.
                return this.StoredSkuProperties()
                    .Select(p => new SkuImage { AttrId = p.AttrId, AttrValueId = p.AttrValueId, OldImages = p.CustomImage == null ? null : p.CustomImage.ImageUri })
                    .ToArray();
            }
        }

        /// <summary>
        /// SKU 属性（按属性分组），每个属性值带它的图片
        /// </summary>
        [JsonIgnore]
        public SkuAttribute[] Attributes
        {
            get
            {
                // Entries are grouped by attribute and then by value. When several stored entries
                // share an AttrId/AttrValueId pair, only the first is wrapped, and its custom
                // image (not its SKU images) is the one that is read and written.
                return this.StoredSkuProperties()
                    .GroupBy(p => p.AttrId)
                    .Select(g => new SkuAttribute
                    {
                        Id = g.Key,
                        Values = g.GroupBy(p => p.AttrValueId).Select(v => new SkuAttributeValue { Id = v.Key, Image = new ImageRef(v.First(), false) }).ToArray()
                    })
                    .ToArray();
            }
        }

        private IEnumerable<AliProductSkuProperty> StoredSkuProperties()
        {
            // Every view relies on this: a null list yields an empty sequence and null entries are
            // dropped, so callers need no null checks.
            return this.SkuPropertyList == null ? new AliProductSkuProperty[0] : this.SkuPropertyList.Where(p => p != null);
        }

        /// <summary>
        /// 一张商品图片：Img 为图片银行的地址，OrigImage 为它的原图（本地文件或下载地址），origImgPath 为上传时的图片标识
        /// </summary>
        public class AliImages
        {
            public string Img { get; set; }

            public string OrigImage { get; set; }

            public string origImgPath { get; set; }

            public byte SortOrder { get; set; }

            /// <summary>
            /// 只有这一张图片的一组图片
            /// </summary>
            public AliImages[] ToArray()
            {
                return new[] { this };
            }
        }

        /// <summary>
        /// 商品的图片：Imgs 为主图（读写 Images），ExtendImages 为 SKU 用的其余图片（起初为各 SKU 属性的自定义图片）
        /// </summary>
        public class AliImagesInfo
        {
            private readonly AliProduct _product;

            public AliImagesInfo(AliProduct product)
            {
                this._product = product;
                // Collects the distinct, non-blank custom image URIs in list order; for example,
                // three properties with URIs a, a and b give two entries, both with SortOrder 0.
                this.ExtendImages = product.StoredSkuProperties()
                    .Where(p => p.CustomImage != null && !string.IsNullOrWhiteSpace(p.CustomImage.ImageUri))
                    .Select(p => p.CustomImage.ImageUri)
                    .Distinct()
                    .Select(uri => new AliImages { Img = uri, SortOrder = 0 })
                    .ToArray();
            }

            public AliImages[] Imgs
            {
                get
                {
                    // SortOrder is the position among the non-null images, cast to byte, so it is
                    // recomputed on each read rather than stored.
                    return (this._product.Images ?? new AliProductImage[0])
                        .Where(i => i != null)
                        .Select((i, index) => new AliImages { Img = i.ImageUri, SortOrder = (byte)index })
                        .ToArray();
                }
                set
                {
                    // Setting replaces Images as a whole. Entries are ordered by SortOrder (ties
                    // keep their input order) and only Img is kept; a null value passes an empty
                    // list.
                    this._product.Images = AliProductImage.Create((value ?? new AliImages[0]).OrderBy(i => i.SortOrder).Select(i => i.Img).ToList());
                }
            }

            /// <summary>
            /// Can be set independently, and nothing in this class writes it back to the SKU
            /// properties.
            /// </summary>
            public AliImages[] ExtendImages { get; set; }
        }

        /// <summary>
        /// 一个 SKU 属性值的图片：CustomImage 为自定义图片，Image 为它的第一张 SKU 图片（没有时为 null）
        /// </summary>
        public class SkuPropertyImages
        {
            public SkuPropertyImages(AliProductSkuProperty property)
            {
                this.AttrId = property.AttrId;
                this.AttrValueId = property.AttrValueId;
                this.CustomImage = property.CustomImage == null ? null : new ImageRef(property, false);
                // Image is created only when SkuImages contains at least one non-null entry;
                // otherwise it stays null.
                this.Image = property.SkuImages == null || !property.SkuImages.Any(i => i != null) ? null : new ImageRef(property, true);
            }

            public long AttrId { get; private set; }

            public long AttrValueId { get; private set; }

            public ImageRef CustomImage { get; private set; }

            public ImageRef Image { get; private set; }
        }

        /// <summary>
        /// SKU 属性值图片的地址：读写 SKU 属性的自定义图片（或第一张 SKU 图片）
        /// </summary>
        public class ImageRef
        {
            private readonly AliProductSkuProperty _property;
            private readonly bool _skuImage;

            public ImageRef(AliProductSkuProperty property, bool skuImage)
            {
                this._property = property;
                this._skuImage = skuImage;
            }

            public string ImageUri
            {
                get
                {
                    // In SKU-image mode this reads the first non-null entry, which is the same
                    // entry the setter replaces.
                    var image = this._skuImage ? (this._property.SkuImages ?? new AliProductImage[0]).FirstOrDefault(i => i != null) : this._property.CustomImage;
                    return image == null ? null : image.ImageUri;
                }
                set
                {
                    if (!this._skuImage)
                    {
                        this._property.CustomImage = AliProductImage.Create(value);
                        return;
                    }
                    // Works on a copy so the first non-null entry can be found, and nulls are then
                    // filtered out before the list is assigned back. For example, [null, x, y]
                    // with the new value z becomes [z, y], and an empty or null list becomes [z].
                    var images = (this._property.SkuImages ?? new AliProductImage[0]).ToList();
                    int index = images.FindIndex(i => i != null);
                    if (index < 0)
                        images.Insert(0, AliProductImage.Create(value));
                    else
                        images[index] = AliProductImage.Create(value);
                    // A new array is assigned, which drops every null entry that was in the
                    // original list.
                    this._property.SkuImages = images.Where(i => i != null).ToArray();
                }
            }
        }

        /// <summary>
        /// 一个 SKU 属性值及其现在的图片
        /// </summary>
        public class SkuImage
        {
            public long AttrId { get; set; }

            public long AttrValueId { get; set; }

            public string OldImages { get; set; }
        }

        public class SkuAttribute
        {
            public long Id { get; set; }

            public SkuAttributeValue[] Values { get; set; }
        }

        public class SkuAttributeValue
        {
            public long Id { get; set; }

            /// <summary>
            /// 该属性值的图片（SKU 属性的自定义图片；没有时地址为空）
            /// </summary>
            public ImageRef Image { get; set; }
        }
    }
}
