/*
 * Builds the ExcelColumn<AliProduct> for one export column, pairing it with a selector that reads
 * or formats that column's cell value from a product. The column is matched first by its Title
 * against the four numbered custom spec-name headers, then by its Id cast to ProductExcelColumn.
 * Most cases pass a single selector over the product. SKU cases pass SkuPriceList plus a selector
 * applied to each element after casting it to AliProductSkuPrice. Several selectors call helpers
 * of this partial class or read CurrentShop, and they do so when the selector runs, not when the
 * column is built.
 */
using System;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Converter;
using Newtonsoft.Json;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductsManageViewModel
    {
        /// <summary>
        /// A null column throws ArgumentNullException before Title is read. A matching Title or a
        /// handled Id returns a column, and any other Id throws ArgumentOutOfRangeException at the
        /// end.
        /// </summary>
        private ExcelColumn<AliProduct> GetExcelColumnForProduct_Price(ExportColumn column)
        {
            if (column == null) { throw new ArgumentNullException("column"); }
            // Title matching comes before the Id switch, so these four headers always read SKU
            // custom attribute values, whatever their Id. A Title that contains the prefix but
            // equals none of the four exact strings drops through to the Id switch.
            if (column.Title.Contains("规格属性-自定义名称"))
            {
                switch (column.Title)
                {
                    case "规格属性-自定义名称（1）":
                        // The check is negated here. When IsEmptyAndGreaterThanZero() returns
                        // false the cell is null; otherwise it takes index 0 with no length test.
                        return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => !((AliProductSkuPrice)p).ProductCustomAttrValues.IsEmptyAndGreaterThanZero() ? null : ((AliProductSkuPrice)p).ProductCustomAttrValues[0]);
                    case "规格属性-自定义名称（2）":
                        // Positions 2 to 4 need IsEmptyAndGreaterThanZero() to be true and the
                        // array long enough to hold the index. For example, with 3 values, header
                        // (3) gets index 2 and header (4) gets null.
                        return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductCustomAttrValues.IsEmptyAndGreaterThanZero() && ((AliProductSkuPrice)p).ProductCustomAttrValues.Length >= 2 ? ((AliProductSkuPrice)p).ProductCustomAttrValues[1] : null);
                    case "规格属性-自定义名称（3）":
                        return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductCustomAttrValues.IsEmptyAndGreaterThanZero() && ((AliProductSkuPrice)p).ProductCustomAttrValues.Length >= 3 ? ((AliProductSkuPrice)p).ProductCustomAttrValues[2] : null);
                    case "规格属性-自定义名称（4）":
                        return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductCustomAttrValues.IsEmptyAndGreaterThanZero() && ((AliProductSkuPrice)p).ProductCustomAttrValues.Length >= 4 ? ((AliProductSkuPrice)p).ProductCustomAttrValues[3] : null);
                }
            }

            // Column.Id is treated as a ProductExcelColumn value. Each case returns at once, so
            // only an Id with no case reaches the throw below.
            switch ((ProductExcelColumn)column.Id)
            {

                case ProductExcelColumn.Brand:
                    return new ExcelColumn<AliProduct>(column, i => i.Brand);
                case ProductExcelColumn.CurrentShop:
                    // The product argument is ignored, so every row gets the same value from
                    // CurrentShopTransform() as it stands when the cell is read.
                    return new ExcelColumn<AliProduct>(column,(o) =>  CurrentShopTransform());
                case ProductExcelColumn.CategoryName:
                    return new ExcelColumn<AliProduct>(column, i => i.CategoryName);
                case ProductExcelColumn.Categoryid:
                    return new ExcelColumn<AliProduct>(column, i => i.CategoryId);
                case ProductExcelColumn.DeliveryTime:
                    return new ExcelColumn<AliProduct>(column, i => i.DeliveryTime);
                case ProductExcelColumn.Diagnosis:
                    // A null Diagnosis gives a null cell. Otherwise the items from
                    // DiagnosisTransform are joined with commas and no spaces.
                    return new ExcelColumn<AliProduct>(column,(o) => o.Diagnosis==null? null:string.Join(",",DiagnosisTransform(o.Diagnosis)));
                case ProductExcelColumn.EffectivityDay:
                    return new ExcelColumn<AliProduct>(column, i => i.EffectivityDay);
                case ProductExcelColumn.GrossWeight:
                    return new ExcelColumn<AliProduct>(column, i => i.GrossWeight);
                case ProductExcelColumn.GroupIds:
                    // Group data is fetched through ProductGroupBLL.EnsureInstance for the
                    // CurrentShop value at the moment each product's cell is built, then handed to
                    // the converter together with that product's GroupIds.
                    return new ExcelColumn<AliProduct>(column, (o) => ProductGroupConverter2.Convert(o.GroupIds, ProductGroupBLL.EnsureInstance(CurrentShop).Datas));
                case ProductExcelColumn.Id:
                    return new ExcelColumn<AliProduct>(column, (o) => o.ID);
                case ProductExcelColumn.Image0:
                    return new ExcelColumn<AliProduct>(column, (o) => o.Images[0] == null ? null : o.Images[0].ImageUri);
                case ProductExcelColumn.ImageWay:
                    return new ExcelColumn<AliProduct>(column, (o) => ImagesWay(o.Images));
                case ProductExcelColumn.IpmSkuStock:
                    return new ExcelColumn<AliProduct>(column, i => i.IpmSkuStock);
                case ProductExcelColumn.IsBulk:
                    // The boolean is written as the literal "是" when true and "否" when false, the
                    // same pair IsTaobao uses.
                    return new ExcelColumn<AliProduct>(column, i => i.IsBulk ? "是" : "否");
                case ProductExcelColumn.IsTaobao:
                    return new ExcelColumn<AliProduct>(column, (o) =>  o.IsTaobao? "是":"否" );
                case ProductExcelColumn.LocalState:
                    // LocalState.None is written as the fixed text "与网上一致"; every other state uses
                    // its display name from DisplayHelper.
                    return new ExcelColumn<AliProduct>(column, (o) => o.LocalState == LocalState.None ? "与网上一致" : DisplayHelper.GetDisplayName(o.LocalState));
                case ProductExcelColumn.MarketPrice:
                    // With no PriceProperty the range is shown: MinPrice 10 and MaxPrice 20 give
                    // "10-20", and equal prices give just MaxPrice. When PriceProperty is set,
                    // ProductPrice is used instead of the range.
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.PriceProperty == null) { if (o.MinPrice != o.MaxPrice) { return o.MinPrice.ToString() + "-" + o.MaxPrice.ToString(); } else { return o.MaxPrice.ToString(); } } else { return o.ProductPrice.ToString(); } });
                case ProductExcelColumn.OfflineReason:
                    return new ExcelColumn<AliProduct>(column, i => i.OfflineReason);
                case ProductExcelColumn.OnlineState:
                    // A null OnlineState stays null rather than being passed to DisplayHelper.
                    return new ExcelColumn<AliProduct>(column, (o) => o.OnlineState == null ? null : DisplayHelper.GetDisplayName(o.OnlineState));
                case ProductExcelColumn.ProductCode:
                    return new ExcelColumn<AliProduct>(column, i => i.SkuCode);
                case ProductExcelColumn.ProductID:
                    return new ExcelColumn<AliProduct>(column, i => i.ProductId);
                case ProductExcelColumn.SourceList:
                    return new ExcelColumn<AliProduct>(column,(o)=> SourceListTransform( o.SourceList));
                case ProductExcelColumn.Subject:
                    return new ExcelColumn<AliProduct>(column, i => i.Subject);
                case ProductExcelColumn.UnitName:
                    return new ExcelColumn<AliProduct>(column, (o) =>  UnitNameSelect(o.UnitID));
                case ProductExcelColumn.UpdateTime:
                    return new ExcelColumn<AliProduct>(column, i => i.UpdateTime);
                case ProductExcelColumn.GmtModified:
                    return new ExcelColumn<AliProduct>(column, i => i.GmtModified);
                case ProductExcelColumn.WsOfflineDate:
                    return new ExcelColumn<AliProduct>(column, i => i.WsOfflineDate);
                case ProductExcelColumn.WsValidNum:
                    return new ExcelColumn<AliProduct>(column, o => o.WsValidNum);
                case ProductExcelColumn.OrderCntRatesum:
                    // These five rate columns pass only ProductBusinessInfo to their helpers.
                    return new ExcelColumn<AliProduct>(column, o => OrderCntRatesumBusiness(o.ProductBusinessInfo));
                case ProductExcelColumn.VstCrtByrRatesum:
                    return new ExcelColumn<AliProduct>(column, o => VstCrtByrRatesumBusiness(o.ProductBusinessInfo));
                case ProductExcelColumn.ExpCntrRatesum:
                    return new ExcelColumn<AliProduct>(column, o => ExpCntrRatesumBusiness(o.ProductBusinessInfo));
                case ProductExcelColumn.ClickScjByrCntRatesum:
                    return new ExcelColumn<AliProduct>(column, o => ClickScjByrCntRatesumBusiness(o.ProductBusinessInfo));
                case ProductExcelColumn.ClickGwcByrCntRatesum:
                    return new ExcelColumn<AliProduct>(column, o => ClickGwcByrCntRatesumBusiness(o.ProductBusinessInfo));
                case ProductExcelColumn.OrderCntRatesum_Prev:
                    // The _Prev columns reuse the same five helpers with true as the second
                    // argument, so the current and previous values come from one code path.
                    return new ExcelColumn<AliProduct>(column, o => OrderCntRatesumBusiness(o.ProductBusinessInfo, true));
                case ProductExcelColumn.VstCrtByrRatesum_Prev:
                    return new ExcelColumn<AliProduct>(column, o => VstCrtByrRatesumBusiness(o.ProductBusinessInfo, true));
                case ProductExcelColumn.ExpCntrRatesum_Prev:
                    return new ExcelColumn<AliProduct>(column, o => ExpCntrRatesumBusiness(o.ProductBusinessInfo, true));
                case ProductExcelColumn.ClickScjByrCntRatesum_Prev:
                    return new ExcelColumn<AliProduct>(column, o => ClickScjByrCntRatesumBusiness(o.ProductBusinessInfo, true));
                case ProductExcelColumn.ClickGwcByrCntRatesum_Prev:
                    return new ExcelColumn<AliProduct>(column, o => ClickGwcByrCntRatesumBusiness(o.ProductBusinessInfo, true));
                case ProductExcelColumn.UseShip:
                    // UseShip calls the CurrentShopTransform overload that takes the product's
                    // FreightTemplateId, unlike the CurrentShop column, which passes nothing.
                    return new ExcelColumn<AliProduct>(column, o => CurrentShopTransform(o.FreightTemplateId));
                case ProductExcelColumn.Num:
                    return new ExcelColumn<AliProduct>(column, o => o.LotNum.ToString());
                case ProductExcelColumn.DetailTxt:
                    return new ExcelColumn<AliProduct>(column, o => GetDetailTxt(o.DisplayDatas));
                case ProductExcelColumn.PropertyList:
                    // The list is written as Json.NET text, so a null list becomes the string
                    // "null" rather than an empty cell.
                    return new ExcelColumn<AliProduct>(column, o => JsonConvert.SerializeObject(o.PropertyList));
                case ProductExcelColumn.CustomPropertyList:
                    return new ExcelColumn<AliProduct>(column, o => CustomPropertyLists(o.CustomPropertyList));
                case ProductExcelColumn.IsPackSell:
                    return new ExcelColumn<AliProduct>(column, o => o.IsPackSell);
                case ProductExcelColumn.PackageType:
                    // A true PackageType gives "打包销售" and false gives "单件销售". IsPackSell above is
                    // written raw.
                    return new ExcelColumn<AliProduct>(column, o =>o.PackageType? "打包销售":"单件销售");
                case ProductExcelColumn.BulkOrder:
                    return new ExcelColumn<AliProduct>(column, o => o.BulkOrder);
                case ProductExcelColumn.BulkDiscount:
                    return new ExcelColumn<AliProduct>(column, o => o.BulkDiscount);
                case ProductExcelColumn.PromiseTemplateID:
                    return new ExcelColumn<AliProduct>(column, o => o.PromiseTemplateID.ToString());
                case ProductExcelColumn.AgentWeight:
                    // For pack sales the added weight is summed before formatting. AddWeight 2 and
                    // GrossWeight 3 give "5"; otherwise only GrossWeight is written.
                    return new ExcelColumn<AliProduct>(column, o => { if (o.IsPackSell) { return (o.AddWeight + o.GrossWeight).ToString(); } else { return o.GrossWeight.ToString(); } });
                case ProductExcelColumn.PackLength:
                    return new ExcelColumn<AliProduct>(column, o => o.PackageLength);
                case ProductExcelColumn.PackWidth:
                    return new ExcelColumn<AliProduct>(column, o => o.PackageWidth);
                case ProductExcelColumn.PackHeight:
                    return new ExcelColumn<AliProduct>(column, o => o.PackageHeight);
                case ProductExcelColumn.GmtCreate:
                    return new ExcelColumn<AliProduct>(column, o =>o.GmtCreate.ToString());
                case ProductExcelColumn.NationalQuoteConfiguration:
                    // The null-conditional call leaves the cell null when there is no
                    // configuration. Otherwise the JSON text depends on the product's
                    // SelectNationalQuoteType.
                    return new ExcelColumn<AliProduct>(column, o=> o.NationalQuoteConfiguration?.ToJsonString(o.SelectNationalQuoteType));
                case ProductExcelColumn.ProductRefrence:
                    // Serialized with Json.NET like PropertyList, so a missing reference is also
                    // written as "null".
                    return new ExcelColumn<AliProduct>(column, o => JsonConvert.SerializeObject(o.ProductRefrence));
                case ProductExcelColumn.ProductHyperlink:
                    // The link is built from the HrefFormats entry and the product's ProductId as
                    // text.
                    return new ExcelColumn<AliProduct>(column, o => WebUtility.GetHref(HrefFormats.Get宝贝详细信息, o.ProductId.ToString()));
                case ProductExcelColumn.Model:
                    return new ExcelColumn<AliProduct>(column, o => o.Model);
                case ProductExcelColumn.Image1:
                    // Image1 to Image5 read index n only when Images.Length is greater than n.
                    // With 3 images, Image3 to Image5 are null, and a null element at a valid
                    // index also gives null.
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 1) { return null; } return o.Images[1] == null ? null : o.Images[1].ImageUri; });
                case ProductExcelColumn.Image2:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 2) { return null; } return o.Images[2] == null ? null : o.Images[2].ImageUri; });
                case ProductExcelColumn.Image3:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 3) { return null; } return o.Images[3] == null ? null : o.Images[3].ImageUri; });
                case ProductExcelColumn.Image4:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 4) { return null; } return o.Images[4] == null ? null : o.Images[4].ImageUri; });
                case ProductExcelColumn.Image5:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 5) { return null; } return o.Images[5] == null ? null : o.Images[5].ImageUri; });
                case ProductExcelColumn.SaveImage0:
                    // SaveImage0 to SaveImage5 use the same selectors as Image0 to Image5, so each
                    // pair of columns exports the same image URI.
                    return new ExcelColumn<AliProduct>(column, (o) => o.Images[0] == null ? null : o.Images[0].ImageUri);
                case ProductExcelColumn.SaveImage1:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 1) { return null; } return o.Images[1] == null ? null : o.Images[1].ImageUri; });

                case ProductExcelColumn.SaveImage2:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 2) { return null; } return o.Images[2] == null ? null : o.Images[2].ImageUri; });
                case ProductExcelColumn.SaveImage3:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 3) { return null; } return o.Images[3] == null ? null : o.Images[3].ImageUri; });
                case ProductExcelColumn.SaveImage4:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 4) { return null; } return o.Images[4] == null ? null : o.Images[4].ImageUri; });
                case ProductExcelColumn.SaveImage5:
                    return new ExcelColumn<AliProduct>(column, (o) => { if (o.Images.Length <= 5) { return null; } return o.Images[5] == null ? null : o.Images[5].ImageUri; });
                case ProductExcelColumn.BaseUnit:
                    // Unit and added-weight fields are passed through unformatted.
                    return new ExcelColumn<AliProduct>(column, i => i.BaseUnit);
                case ProductExcelColumn.AddUnit:
                    return new ExcelColumn<AliProduct>(column, i => i.AddUnit);
                case ProductExcelColumn.AddWeight:
                    return new ExcelColumn<AliProduct>(column, i => i.AddWeight);

                case ProductExcelColumn.Skupiceproperty:
                    // SKU columns hand SkuPriceList to the column, and the second selector reads
                    // one field from each element cast to AliProductSkuPrice. An element of any
                    // other type would throw InvalidCastException.
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).PricePropertsy);
                case ProductExcelColumn.Skupriceid:
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).PricePropertsyID);
                case ProductExcelColumn.Skustock:
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductIpmSkuStock);
                case ProductExcelColumn.Skuprice:
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductSkuPrice);
                case ProductExcelColumn.Skucode:
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).SkuCode);
  
                case ProductExcelColumn.Skuimage:
                    // Skuimage passes the ProductImage object itself, while Skuimage1 below writes
                    // its ToString() text, or null when there is no image.
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductImage);
                case ProductExcelColumn.Skuimage1:
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductImage?.ToString());
                case ProductExcelColumn.Skucustomvalue:
                    // This reads the single ProductCustomAttrValue, not the array the four
                    // Title-matched headers index into.
                    return new ExcelColumn<AliProduct>(column, i => i.SkuPriceList, p => ((AliProductSkuPrice)p).ProductCustomAttrValue);

                case ProductExcelColumn.SaveImage10:
                    // SaveImage10 and SaveImage11 both return the first market image's Value, and
                    // a null MarketImages gives null.
                    return new ExcelColumn<AliProduct>(column, i => i.MarketImages == null ? null : i.MarketImages[0].Value);
                case ProductExcelColumn.SaveImage11:
                    return new ExcelColumn<AliProduct>(column, i => i.MarketImages == null ? null : i.MarketImages[0].Value);
                case ProductExcelColumn.SaveImage20:
                    // When MarketImages is null, the lifted comparison null > 1 is false, so the
                    // cell is null. A single image also gives null, and only a second element's
                    // Value is written.
                    return new ExcelColumn<AliProduct>(column, i => i.MarketImages?.Count() > 1 ? ( i.MarketImages[1] == null ? null : i.MarketImages[1].Value) : null);
                case ProductExcelColumn.SaveImage21:
                    return new ExcelColumn<AliProduct>(column, i => i.MarketImages?.Count() > 1 ? ( i.MarketImages[1] == null ? null : i.MarketImages[1].Value) : null);
            }
            // Reached only when the Title did not match a custom header and the Id has no case
            // above.
            throw new ArgumentOutOfRangeException("Id");
        }
    }
}
