/*
 * Builds a new Magento product from an Ali product and returns null for any other input. It copies
 * the title, keywords, price, weight, images and sources, and builds an HTML description from
 * attribute pairs followed by the product detail text. SKU properties become required dropdown
 * options. Stock, status, tax class, visibility and quantity get fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;

namespace JSON.GTA.Magento.DataConverters
{
    using Entity = JSON.GTA.Entity;
    using Ali = JSON.GTA.Ali.Entity;
    using Mgt = JSON.GTA.Magento.Entity;
    using Plugins = JSON.GTA.Plugins;

    /// <summary>
    /// 从阿里到Magento
    /// </summary>
    public class AliToMagentoConverter : BaseConverter, Plugins.IProductConverter
    {
        /// <summary>
        /// 转出的店铺类型
        /// </summary>
        public override int FromShopType
        {
            get
            {
                return (int)JSON.GTA.API.Contract.ShopType.Ali;
            }
        }

        /// <summary>
        /// Target platform of this converter, paired with FromShopType above.
        /// </summary>
        public override int ToShopType
        {
            get
            {
                return (int)JSON.GTA.API.Contract.ShopType.Magento;
            }
        }

        public override Entity.ICrossPlatform ConvertFrom(Entity.ICrossPlatform sourceProduct)
        {
            // The "as" cast yields null for non-Ali input, so such input skips all mapping and
            // reaches the null return at the end.
            var aliProduct = sourceProduct as Ali.AliProduct;
            if (aliProduct != null)
            {
                var magentoProduct = new Mgt.MgtProduct();

                magentoProduct.Subject = aliProduct.Subject;
                // Subject serves as both the product name and the short description.
                magentoProduct.ShortDescription = aliProduct.Subject;
                magentoProduct.MetaKeyword = aliProduct.Keyword;                

                // NameValueCollection merges same-name entries: adding "Color"/"Red" and then
                // "Color"/"Blue" gives one key whose value reads "Red,Blue", so the table gets a
                // single row for it.
                var dict = new System.Collections.Specialized.NameValueCollection();
                if (aliProduct.PropertyList != null)
                {
                    //属性
                    foreach (var item in aliProduct.PropertyList)
                    {
                        if (item.Attribute != null)
                        {
                            if (item.AttributeValue != null)
                            {
                                // A value flagged IsOther drops the whole entry, because the
                                // else-if branch with the free-text AttrValue is then never
                                // reached.
                                if (item.AttributeValue.IsOther == false)
                                    dict.Add(item.Attribute.Names.NameEn, item.AttributeValue.Names.NameEn);
                            }
                            else if (string.IsNullOrWhiteSpace(item.AttrValue) == false)
                            {
                                dict.Add(item.Attribute.Names.NameEn, item.AttrValue);
                            }
                        }
                    }
                }
                if (aliProduct.CustomPropertyList != null && aliProduct.CustomPropertyList.Count > 0)
                {
                    foreach (var item in aliProduct.CustomPropertyList)
                    {
                        // Custom pairs go into the same collection after the standard attributes,
                        // so a custom name equal to an attribute name merges into that row.
                        dict.Add(item.Name, item.Value);
                    }
                }

                // Matches a whole href attribute with either quote style, with the backreference
                // requiring the same closing quote. Singleline lets the lazy match cross line
                // breaks. For example, <a href="x.html">Go</a> becomes <a #>Go</a>.
                var tmpRegex = new Regex(@"href\s*=\s*(['""]).*?\1", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                if (dict.Count > 0)
                {
                    //详细说明
                    var desPropBuilder = new StringBuilder();
                    desPropBuilder.AppendLine("<Table>");
                    foreach (var key in dict.AllKeys)
                    {
                        // Both cells are HTML-encoded, so markup in attribute names or values
                        // shows as text.
                        desPropBuilder.AppendLine(string.Format("    <TR><TD>{0}</TD><TD>{1}</TD></TR>", HttpUtility.HtmlEncode(key), HttpUtility.HtmlEncode(dict[key])));
                    }
                    desPropBuilder.AppendLine("</Table>");
                    // Detail must not be null, as Regex.Replace throws on null input in either
                    // branch.
                    desPropBuilder.Append(tmpRegex.Replace(aliProduct.Detail, "#"));
                    magentoProduct.Description = desPropBuilder.ToString();
                }
                else
                {
                    magentoProduct.Description = tmpRegex.Replace(aliProduct.Detail, "#");
                }

                // Quantity is fixed, and Price takes the source's MaxPrice.
                magentoProduct.Quantity = 10000;
                magentoProduct.Price = aliProduct.MaxPrice;

                //规格属性
                if (aliProduct.SkuPropertyList != null && aliProduct.SkuPropertyList.Count > 0)
                {
                    var tmps = new List<Mgt.MgtProductOption>();
                    // Entries lacking Attr or AttrValue are dropped, and one option is made for
                    // each distinct Attr.
                    foreach (var group in aliProduct.SkuPropertyList.Where(s => s.Attr != null && s.AttrValue != null).GroupBy(s => s.Attr))
                    {
                        tmps.Add(new Mgt.MgtProductOption
                        {
                            Title = ((Ali.AliProductAttribute2)group.Key).Names.NameEn,
                            Type = Mgt.MgtProductOptionType.DropDown,
                            IsRequire = true,
                            Fields = group.Select(tmp => new Mgt.MgtProductOptionField(true)
                            {
                                Title = string.IsNullOrWhiteSpace(tmp.CustomAttrValue) ? tmp.AttrValue.Names.NameEn : tmp.CustomAttrValue
                            }).ToArray()
                        });
                    }
                    magentoProduct.Options = tmps.ToArray();
                }

                //SKU
                if (aliProduct.SkuPriceList != null && aliProduct.SkuPriceList.Count > 0)
                {
                    // Takes the first non-blank SkuCode, or null if all are blank. The
                    // product-level SkuCode is used only when the price list is missing or empty.
                    magentoProduct.Sku = aliProduct.SkuPriceList.Select(tmp => tmp.SkuCode).Where(tmp => string.IsNullOrWhiteSpace(tmp) == false).FirstOrDefault();
                }
                else
                {
                    magentoProduct.Sku = aliProduct.SkuCode;
                }
                magentoProduct.Stock = Mgt.MgtProductStock.InStock;
                magentoProduct.Status = Mgt.MgtProductStatus.Enabled;
                magentoProduct.TaxClassId = Mgt.MgtProductTaxClass.None;
                magentoProduct.Visibility = Mgt.MgtProductVisibility.CategoryAndSearch;
                magentoProduct.Weight = aliProduct.GrossWeight;
                magentoProduct.LocalStatus = Mgt.MgtProductLocalStatus.New;

                //产品类型 从一个店铺转换而来
                magentoProduct.FromShopType = JSON.GTA.API.Contract.ShopType.Ali;

                if (aliProduct.Images != null && aliProduct.Images.Length > 0)
                {
                    var tmpImageNewList = new Mgt.MgtProductAttributeMedia[aliProduct.Images.Length];
                    for (var i = 0; i < tmpImageNewList.Length; i++)
                    {
                        tmpImageNewList[i] = new Mgt.MgtProductAttributeMedia() { Uri = aliProduct.Images[i].ImageUri };
                    }
                    // The first image becomes the main image and alone gets the image, small_image
                    // and thumbnail roles.
                    magentoProduct.Image = tmpImageNewList[0].Uri;
                    tmpImageNewList[0].Types = new[] { "image", "small_image", "thumbnail" };
                    magentoProduct.Images = tmpImageNewList;
                }

                if (aliProduct.SourceList != null)
                {
                    // Sources mirror the source list one to one, and a null list leaves Sources
                    // unset.
                    magentoProduct.Sources = new Mgt.MgtProductSource[aliProduct.SourceList.Length];
                    for (var i = 0; i < aliProduct.SourceList.Length; i++)
                    {
                        magentoProduct.Sources[i] = new Mgt.MgtProductSource()
                        {
                            Title = aliProduct.SourceList[i].Title,
                            Uri = aliProduct.SourceList[i].Uri,
                            Remark = aliProduct.SourceList[i].Remark
                        };
                    }
                }

                return magentoProduct;
            }
            return null;
        }
    }
}
