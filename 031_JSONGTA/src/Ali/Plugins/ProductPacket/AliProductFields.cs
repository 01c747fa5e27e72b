/*
 * Maps spreadsheet cells onto an AliProduct, with one nested FieldInfo<AliProduct> subclass per
 * product field. Each constructor passes a display name, a multi-column flag and the shop to the
 * base class. It then binds the field to its column or columns, read from ExcelAliProduct.Default;
 * the flag is true exactly for the two fields that set MultiColumnNames instead of ColumnName.
 * ParseValue receives the cell text for that field and writes the result into the product passed
 * by ref. Every ParseValue returns without touching the product when the value array is null or
 * empty, and the numeric parsers swallow conversion errors so that a bad cell leaves the property
 * at its prior value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Plugins.CrossPlatform;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Text.RegularExpressions;
using JSON.GTA.Plugins;

namespace JSON.GTA.Ali.Plugins.ProductPacket
{
    /// <summary>
    /// Holds no state of its own; each nested field class is built per shop and used on its own.
    /// </summary>
    class AliProductFields
    {
        /// <summary>
        /// 产品标题
        /// </summary>
        internal class ProductTitle : FieldInfo<AliProduct>
        {
            public ProductTitle(ONLINE_SHOP currentShop)
                : base("产品标题", false, currentShop)
            {
                // Single-column field: the column name comes from the ExcelAliProduct.Default
                // settings, so a change of spreadsheet layout is made in that setting.
                this.ColumnName = ExcelAliProduct.Default.ProductTitle;
            }

            /// <summary>
            /// Receives the cell text for this field and writes directly into the product passed by
            /// ref.
            /// </summary>
            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                // A null or empty array means there is no cell to read, so the product is left as
                // it is.
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Only the first cell is used, copied verbatim, so an empty cell still overwrites
                // Subject.
                t.Subject = value[0];
            }
        }


        /// <summary>
        /// 关键字
        /// </summary>
        internal class ProductKeyWord : FieldInfo<AliProduct>
        {
            public ProductKeyWord(ONLINE_SHOP currentShop)
                : base("关键字", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductKeyWord;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Verbatim copy of the first cell, as for the title; no trimming or length check
                // happens here.
                t.Keyword = value[0];
            }
        }


        /// <summary>
        /// 类目名称或ID
        /// </summary>
        internal class ProductCategory : FieldInfo<AliProduct>
        {
            public ProductCategory(ONLINE_SHOP currentShop)
                : base("类目名称或ID", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductCategory;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                try
                {
                    if (value == null || value.Length == 0)
                    {
                        return;
                    }
                    // Only plain digit strings pass: "123" is accepted, while " 123", "-5" or
                    // "Toys" fail and leave CategoryId untouched, so a category given by name is
                    // ignored here.
                    Regex reg = new Regex("^\\d+$");
                    if (!reg.IsMatch(value[0])) return;

                    // int.Parse can still throw for digit strings beyond Int32 range, such as
                    // "3000000000"; the empty catch below swallows that and CategoryId stays
                    // unchanged.
                    int num = int.Parse(value[0]);
                    // The pattern rules out a minus sign, so num is at least 0, and the else
                    // branch is reached only for all-zero input such as "0" or "000".
                    if (num > 0)
                    {
                        t.CategoryId = num;
                    }
                    else
                    {
                        t.CategoryId = 0;
                    }

                }
                catch { }

            }
        }


        /// <summary>
        /// 更多关键字1
        /// </summary>
        internal class ProductKeyWord1 : FieldInfo<AliProduct>
        {
            public ProductKeyWord1(ONLINE_SHOP currentShop)
                : base("更多关键字1", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductKeyWord1;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Same verbatim first-cell copy as ProductKeyWord, into the first extra keyword
                // slot.
                t.ProductMoreKeywords1 = value[0];
            }
        }

        /// <summary>
        /// 更多关键字2
        /// </summary>
        internal class ProductKeyWord2 : FieldInfo<AliProduct>
        {
            public ProductKeyWord2(ONLINE_SHOP currentShop)
                : base("更多关键字2", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductKeyWord2;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Same verbatim first-cell copy, into the second extra keyword slot.
                t.ProductMoreKeywords2 = value[0];
            }
        }


        /// <summary>
        /// 产品展示图
        /// </summary>
        internal class ProductImages : FieldInfo<AliProduct>
        {
            public ProductImages(ONLINE_SHOP currentShop)
                : base("产品展示图", true, currentShop)
            {
                string cellIndexs = ExcelAliProduct.Default.ProductImages;
                // The setting is a comma-separated list, so "A,B,C" gives three columns whose
                // cells arrive together in ParseValue's value array. Split does not trim, so
                // spaces around commas stay part of each name.
                string[] cellIndex = cellIndexs.Split(',');
                this.MultiColumnNames = cellIndex;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Collects image paths from all cells in order; duplicates are kept.
                List<string> imgs = new List<string>();

                // Gate check: a cell is scanned only if it contains gif, jpg or png somewhere,
                // ignoring case; other cells are skipped entirely.
                Regex pattern = new Regex(@".*?(.gif|jpg|png)", RegexOptions.IgnoreCase);
                foreach (string multiImages in value)
                {
                    if (!string.IsNullOrEmpty(multiImages) && pattern.IsMatch(multiImages))
                    {
                        // Each lazy match runs from where the previous one ended up to the next
                        // jpg, png or gif, so one cell can hold several paths. For "a.jpg;b.png"
                        // the matches are "a.jpg" and ";b.png". Any text after the last extension
                        // is dropped.
                        Regex itemIDRegex = new Regex(@".*?(jpg|png|gif)", RegexOptions.IgnoreCase);
                        var matches = itemIDRegex.Matches(multiImages);
                        foreach (Match m in matches)
                        {
                            // Trim removes semicolons only at the two ends of a match; other
                            // separators stay, so "a.jpg, b.png" yields ", b.png" as the second
                            // path.
                            imgs.Add(m.Value.Trim(';'));
                        }
                    }
                }

                // Images is replaced on every call with a non-empty array, even when no cell
                // matched and imgs is empty.
                t.Images = AliProductImage.Create(imgs);
            }
        }



        /// <summary>
        /// 计量单位
        /// </summary>
        internal class ProductProductUnit : FieldInfo<AliProduct>
        {
            public ProductProductUnit(ONLINE_SHOP currentShop)
                : base("计量单位", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductProductUnit;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // An empty cell keeps the existing UnitID. Non-numeric or out-of-range text makes
                // Convert.ToInt32 throw, which is swallowed with the same result.
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        t.UnitID = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 是否打包
        /// </summary>
        internal class ProductPackageType : FieldInfo<AliProduct>
        {
            public ProductPackageType(ONLINE_SHOP currentShop)
                : base("是否打包", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductPackageType;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Only "true" in any case, or "1", counts as yes after trimming. Any other text,
                // such as "yes" or "0", sets false rather than keeping the old value.
                if (value[0].ToLower().Trim() == "true" || value[0].Trim() == "1") { t.PackageType = true; }
                else { t.PackageType = false; }
            }
        }


        /// <summary>
        /// 零售价
        /// </summary>
        internal class ProductProductPrice : FieldInfo<AliProduct>
        {
            public ProductProductPrice(ONLINE_SHOP currentShop)
                : base("零售价", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductProductPrice;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        t.ProductPrice = Convert.ToDouble(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 是否支持批发
        /// </summary>
        internal class ProductIsBulk : FieldInfo<AliProduct>
        {
            public ProductIsBulk(ONLINE_SHOP currentShop)
                : base("是否支持批发", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductIsBulk;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Same truth rule as ProductPackageType: trimmed "true" ignoring case, or "1",
                // means yes, and anything else means false.
                if (value[0].ToLower().Trim() == "true" || value[0].Trim() == "1") { t.IsBulk = true; }
                else { t.IsBulk = false; }
            }
        }


        /// <summary>
        /// 起批数量
        /// </summary>
        internal class ProductBulkOrder : FieldInfo<AliProduct>
        {
            public ProductBulkOrder(ONLINE_SHOP currentShop)
                : base("起批数量", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductBulkOrder;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Whole numbers only: "10.5" throws a FormatException that is swallowed,
                        // leaving BulkOrder unchanged.
                        t.BulkOrder = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 批发折扣
        /// </summary>
        internal class ProductBulkDiscount : FieldInfo<AliProduct>
        {
            public ProductBulkDiscount(ONLINE_SHOP currentShop)
                : base("批发折扣", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductBulkDiscount;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Parsed as an integer like the counts; no range is checked here, and a
                        // fractional entry is ignored.
                        t.BulkDiscount = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 发货期（1-60）
        /// </summary>
        internal class ProductDeliveryTime : FieldInfo<AliProduct>
        {
            public ProductDeliveryTime(ONLINE_SHOP currentShop)
                : base("发货期", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductDeliveryTime;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Convert.ToByte limits the value only to 0–255. "300" overflows and is
                        // swallowed, while 0 or 61 are stored as given, so the 1–60 range in the
                        // summary is not enforced here.
                        t.DeliveryTime = Convert.ToByte(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 商品编码
        /// </summary>
        internal class ProductSkuCode : FieldInfo<AliProduct>
        {
            public ProductSkuCode(ONLINE_SHOP currentShop)
                : base("商品编码", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductSkuCode;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                t.SkuCode = value[0];
            }
        }


        /// <summary>
        /// 详细描述
        /// </summary>
        internal class ProductDetail : FieldInfo<AliProduct>
        {
            public ProductDetail(ONLINE_SHOP currentShop)
                : base("详细描述", true, currentShop)
            {
                string cellIndexs = ExcelAliProduct.Default.ProductDetail;
                // Several columns from a comma-separated setting; each becomes one block of the
                // description, in column order.
                this.MultiColumnNames = cellIndexs.Split(',');

            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                // Builds HTML by concatenation: each non-empty cell is appended followed by
                // "<br/>", and empty cells add nothing, so all-empty input yields an empty Detail.
                string details = "";
                // Unlike the image field, this pattern is anchored and case-sensitive. The whole
                // cell must end in "jpg" or "png", or in any character followed by "gif": "a.jpg"
                // matches, while "a.JPG" and "a.jpg " do not.
                Regex pattern = new Regex(@"^.*?(.gif|jpg|png)$");
                foreach (string m in value)
                {
                    if (!string.IsNullOrEmpty(m))
                    {
                        string v = m;
                        // A short cell that looks like an image path becomes an img tag, so
                        // "a.jpg" turns into "<img src='a.jpg'>" followed by "<br/>". Cells of 500
                        // characters or more are always kept as text, even when they end in an
                        // extension.
                        if (m.Length < 500 && pattern.IsMatch(m))
                        {
                            v = string.Format("<img src='{0}'>", m);
                        }
                        details += v;
                        details += "<br/>";
                    }
                }

                // Detail is overwritten whenever the array is non-empty, even with an empty
                // string.
                t.Detail = details;
            }
        }


        /// <summary>
        /// 产品包装后的重量
        /// </summary>
        internal class ProductgrossWeight : FieldInfo<AliProduct>
        {
            public ProductgrossWeight(ONLINE_SHOP currentShop)
                : base("产品包装后的重量", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductgrossWeight;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Culture-dependent double parse, as for the price; a failure leaves
                        // GrossWeight unchanged.
                        t.GrossWeight = Convert.ToDouble(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 产品包装后的长
        /// </summary>
        internal class ProductPackageLength : FieldInfo<AliProduct>
        {
            public ProductPackageLength(ONLINE_SHOP currentShop)
                : base("产品包装后的长", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductPackageLength;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Package dimensions accept whole numbers only; a value such as "12.5" is
                        // dropped silently and the old length stays.
                        t.PackageLength = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 产品包装后的宽
        /// </summary>
        internal class ProductPackageWidth : FieldInfo<AliProduct>
        {
            public ProductPackageWidth(ONLINE_SHOP currentShop)
                : base("产品包装后的宽", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductPackageWidth;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Same integer rule as the package length.
                        t.PackageWidth = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 产品包装后的高
        /// </summary>
        internal class ProductPackageHeight : FieldInfo<AliProduct>
        {
            public ProductPackageHeight(ONLINE_SHOP currentShop)
                : base("产品包装后的高", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductPackageHeight;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Same integer rule as the package length.
                        t.PackageHeight = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 运费模板ID
        /// </summary>
        internal class ProductFreightTemplateId : FieldInfo<AliProduct>
        {
            public ProductFreightTemplateId(ONLINE_SHOP currentShop)
                : base("运费模板ID", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductFreightTemplateId;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // The ID must parse as a 64-bit integer and also exist among the freight
                        // templates; an unknown ID leaves FreightTemplateId as it was.
                        long id = Convert.ToInt64(value[0]);
                        // Searches the Datas list of the freight-template BLL instance for this
                        // field's CurrentShop, matching by ID.
                        var template = BLL.FreightTemplateBLL.EnsureInstance(CurrentShop).Datas.FirstOrDefault(s => s.ID == id);
                        if (template != null)
                        {
                            t.FreightTemplateId = id;
                        }
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// 产品组ID
        /// </summary>
        internal class ProductGroupID : FieldInfo<AliProduct>
        {
            public ProductGroupID(ONLINE_SHOP currentShop)
                : base("产品组ID", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductGroupID;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                }
            }
        }


        /// <summary>
        /// 有效期（1-30）
        /// </summary>
        internal class ProductWsValidNum : FieldInfo<AliProduct>
        {
            public ProductWsValidNum(ONLINE_SHOP currentShop)
                : base("有效期（1-30）", false, currentShop)
            {
                this.ColumnName = ExcelAliProduct.Default.ProductWsValidNum;
            }

            public override void ParseValue(ref AliProduct t, params string[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(value[0]))
                {
                    try
                    {
                        // Integer parse; the 1–30 range in the display name is not checked, so any
                        // Int32 is stored and unparsable text is ignored.
                        t.WsValidNum = Convert.ToInt32(value[0]);
                    }
                    catch { }
                }
            }
        }
    }

}
