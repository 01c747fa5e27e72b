/*
 * Exports a set of Ali products to an Excel workbook file and reports progress through a GTATask.
 * Export_fresh fetches each product by its local ID, may count the distinct custom-valued SKU
 * attributes per product, and calls SkuSpecification. SkuSpecification rewrites the product's
 * SkuPriceList in place into the string fields that sheet columns read. When column 601 is
 * selected, extra header columns are inserted before the sheet writes every product through
 * FuncAliProduct. GetNationalQuotes decides which national quotes belong to one SKU.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Tasks;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Collections.ObjectModel;
using JSON.GTA.Ali;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductsManageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 进行快速导出
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="saveFile"></param>
        /// <param name="data"></param>
        /// <param name="task"></param>
        /// <param name="Specification">产品SKU拆分为单行</param>
        public void Export_fresh(ExportSheet sheet, string saveFile, AliProductItem[] data, bool Specification,GTATask task)
        {

            // Holds the largest number of distinct custom-valued attribute IDs found on any one
            // product. It is only updated when column 601 is selected.
            int max = 0;//记录最大值，方便后续 规格属性自定义输出
            var tradeSpace = sheet.SelectedColumns.Where(o => o.Id == 601).Any();
            // Selecting any column with one of these IDs makes every product go through
            // SkuSpecification.
            int[] SKUSpecificaIds = new int[] { 530, 580, 540, 550, 560, 570, 590, 601 };//SKU设置
            var outputData = new List<AliProduct>();
            //单独获取每个产品数据，速度缓慢，但是确保能取到准确值
            for (var i = 0; i < data.Count(); i++)
            {
                // The product is fetched one at a time by local ID instead of using the passed
                // item, so the SKU lists are complete.
                var product = ProductBLL.GetAndStatisticalProductByLocalId(data[i].ID);
                if (tradeSpace && product.SkuPropertyList.IsEmptyAndGreaterThanZero())
                {
                    // Counts attribute IDs, not values. Example: SKU properties with custom values
                    // on AttrId 5, 5 and 9 give a count of 2.
                    var lstSpecifications = product.SkuPropertyList.Where(o => o.CustomAttrValue != null).Select(b => b.AttrId).Distinct();
                    var count = lstSpecifications.Count();
                    if (count > max)
                    {
                        max = count;
                    }
                }

                // The lambda yields true only for a column whose Id is in SKUSpecificaIds.
                // FirstOrDefault returns 0 when the Id is missing, which works because no listed
                // ID is 0. SkuSpecification mutates the product in place, so it must run before
                // the product is queued for output.
                if (sheet.SelectedColumns.Contains(z => SKUSpecificaIds.FirstOrDefault(p => p == z.Id) != 0) || product.SkuPriceList == null || FuncAliProduct == ExcelColumnForProduct_Price)
                {
                    //处理SKU价格计算获取SKU集合数据
                    SkuSpecification(product, Specification);
                }

                outputData.Add(product);
                // The count is taken before this product is counted as done. With 5 products, the
                // first message says 5 remain.
                task.Message = string.Format("正在查询产品数据,还剩余{0}个产品数据....", data.Count() - i);
            }

            //添加表头
            if (tradeSpace)
            {
                // Adds max - 1 columns. Example: max 3 inserts titles (1) at index 78 and (2) at
                // index 79, each right after the previous one.
                for (int i = 1; i < max; i++)
                {
                    // Invoke runs each insert synchronously on the application's dispatcher
                    // thread, so the columns exist before the export below reads sheet.Columns.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        sheet.Columns.Insert(77 + i, new ExportColumn(ExcelColumnType.String)
                        {
                            Title = string.Format("规格属性-自定义名称（{0}）", i),
                            IsSelected = true,
                            ChildObj = ChildType.Specification
                        });
                    });
                }

            }
            //处理 子集 数据进行合并产品表格单元格
            using (var fs = new FileStream(saveFile, FileMode.Create))
            {
                // The workbook format is chosen from the save file's extension.
                var workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                // Passed by ref to the sheet export, which may fill it with merge information.
                var MergerOptions = new Dictionary<string, int>();
                if (sheet.SelectedColumns?.Length > 0)
                {
                    if (task != null)
                    {
                        task.Message = "正在导出产品数据,请稍后....";
                    }

                    // All products are written in one call, using FuncAliProduct to pick each cell
                    // value.
                    sheet.Export<AliProduct>(
                        workbook,
                        outputData.ToArray(),
                        ref MergerOptions,
                            FuncAliProduct
                        ,
                        false
                        ) ;
                }
                // The workbook is written even when no columns are selected, which gives a file
                // with no exported data.
                workbook.Write(fs);
                workbook.Close();
                if (task != null)
                {
                    task.Message = "导出产品信息完成";
                    task.Title = "导出结束";
                }
            }
        }

        /// <summary>
        /// 解析自定义属性
        /// </summary>
        /// <param name="jalbeLixect"></param>
        /// <param name="isSpecifications">是否进行SKU特殊处理，拆分</param>
        public void SkuSpecification(AliProduct jalbeLixect, bool isSpecifications)
        {
            // SKU-based products take the first branch. Products without SKU prices only get a
            // synthetic single SKU when splitting is requested or the price column function is
            // active.
            if (jalbeLixect.SkuPriceList.IsEmptyAndGreaterThanZero())
            {
                var lstProductAttributes = CategoryBLL.GetProductAttributes(jalbeLixect.CategoryId, false, false).OfType<AliProductAttribute2ForSku>().ToArray();
                // Picks the first category attribute flagged CustomizedPic. Its presence on the
                // product decides whether SKUs are merged by SkuCode.
                var AliProductAttribute2ForSku = lstProductAttributes.FirstOrDefault(o => o.CustomizedPic);
                var newskuPriceList = new List<AliProductSkuPrice>();
                // Distinct attribute IDs that carry custom values, in order of first appearance.
                // Index 0 feeds ProductCustomAttrValue and index 1 feeds ProductCustomAttrValues.
                var count = jalbeLixect.SkuPropertyList.Where(o => o.CustomAttrValue != null).Select(b => b.AttrId).Distinct().ToArray();
                if (isSpecifications && AliProductAttribute2ForSku != null && jalbeLixect.SkuPropertyList.FirstOrDefault(o => o.AttrId == AliProductAttribute2ForSku.AttributeId) != null)
                {

                    for (int i = 0; i < jalbeLixect.SkuPriceList.Count; i++)
                    {
                        jalbeLixect.SkuPriceList[i].PricePropertsy = this.PricePropertyTransform(jalbeLixect, i, true);
                        jalbeLixect.SkuPriceList[i].PricePropertsyID = this.PricePropertyTransform(jalbeLixect, i, false);
                        jalbeLixect.SkuPriceList[i].ProductSkuPrice = jalbeLixect.SkuPriceList[i].SkuPrice.ToString();
                        jalbeLixect.SkuPriceList[i].ProductSkuDisPrice = jalbeLixect.SkuPriceList[i].SkuDiscountPrice.ToString();
                        jalbeLixect.SkuPriceList[i].ProductIpmSkuStock = jalbeLixect.SkuPriceList[i].IpmSkuStock.ToString();
                        jalbeLixect.SkuPriceList[i].ProductCustomAttrValue = jalbeLixect.SkuPriceList[i].SkuPropertyList.First().CustomAttrValue?.ToString();
                        foreach (var item in jalbeLixect.SkuPriceList[i].SkuPropertyList)
                        {
                            if (item.CustomImage != null)
                            {
                                jalbeLixect.SkuPriceList[i].ProductImage += item.CustomImage.ImageUri;
                            }
                        }

                        // SKUs sharing a SkuCode collapse into the first one seen. Later ones
                        // append their values after a "\r\n". Example: codes A, A, B give two
                        // rows, and row A's price reads "10\r\n12".
                        var ob = newskuPriceList.FirstOrDefault(p => p.SkuCode == jalbeLixect.SkuPriceList[i].SkuCode);
                        if (ob != null)
                        {
                            // ob is the original SKU object kept in newskuPriceList, so appending
                            // here changes that SKU directly.
                            ob.PricePropertsy += "\r\n" + jalbeLixect.SkuPriceList[i].PricePropertsy;
                            ob.PricePropertsyID += "\r\n" + jalbeLixect.SkuPriceList[i].PricePropertsyID;
                            ob.ProductSkuPrice += "\r\n" + jalbeLixect.SkuPriceList[i].ProductSkuPrice;
                            ob.ProductSkuDisPrice += "\r\n" + jalbeLixect.SkuPriceList[i].ProductSkuDisPrice;
                            ob.ProductIpmSkuStock += "\r\n" + jalbeLixect.SkuPriceList[i].ProductIpmSkuStock;
                            ob.ProductCustomAttrValue += "\r\n" + jalbeLixect.SkuPriceList[i].SkuPropertyList.First().CustomAttrValue;
                        }
                        else
                        {
                            newskuPriceList.Add(jalbeLixect.SkuPriceList[i]);
                        }
                    }

                    // Replaces the product's list with the merged one. No national quote handling
                    // happens in this branch.
                    jalbeLixect.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(newskuPriceList);
                }
                else
                {
                    for (int i = 0; i < jalbeLixect.SkuPriceList.Count; i++)
                    {
                        jalbeLixect.SkuPriceList[i].PricePropertsy = this.PricePropertyTransform(jalbeLixect, i, true);
                        jalbeLixect.SkuPriceList[i].PricePropertsyID = this.PricePropertyTransform(jalbeLixect, i, false);
                        jalbeLixect.SkuPriceList[i].ProductSkuPrice = jalbeLixect.SkuPriceList[i].SkuPrice.ToString();
                        jalbeLixect.SkuPriceList[i].ProductSkuDisPrice = jalbeLixect.SkuPriceList[i].SkuDiscountPrice.ToString();
                        jalbeLixect.SkuPriceList[i].ProductIpmSkuStock = jalbeLixect.SkuPriceList[i].IpmSkuStock.ToString();
                        if (count.IsEmptyAndGreaterThanZero())
                        {
                            // Takes the custom value of this SKU's property whose AttrId is the
                            // first custom-valued ID. First() throws if this SKU has no such
                            // property.
                            jalbeLixect.SkuPriceList[i].ProductCustomAttrValue = jalbeLixect.SkuPriceList[i].SkuPropertyList.Where(o => o.AttrId == count.First()).First().CustomAttrValue?.ToString();
                        }
                        if (count.Count() > 1)
                        {
                            // Skip(1) drops the first matching property, so with values x and y on
                            // the second ID only y is kept.
                            jalbeLixect.SkuPriceList[i].ProductCustomAttrValues = jalbeLixect.SkuPriceList[i].SkuPropertyList.Where(o => o.AttrId == count[1]).Select(u => u.CustomAttrValue).Skip(1).ToArray();
                        }
                        foreach (var item in jalbeLixect.SkuPriceList[i].SkuPropertyList)
                        {
                            if (item.CustomImage != null)
                            {
                                jalbeLixect.SkuPriceList[i].ProductImage += item.CustomImage.ImageUri;
                            }
                        }
                        //处理价格数据
                        if (jalbeLixect.NationalQuoteConfiguration?.NewNationalQuotes?.Any() == true)
                        {
                            // Keeps only the quotes whose SkuPropertyIds list every
                            // attribute:value pair of this SKU.
                            var lstNationalQuote = jalbeLixect.NationalQuoteConfiguration.NewNationalQuotes.Where(o => this.GetNationalQuotes(o.SkuPropertyIds, jalbeLixect.SkuPriceList[i]));
                            if (lstNationalQuote != null && lstNationalQuote.Any())
                            {
                                foreach (var item in lstNationalQuote)
                                {
                                    //查询是否存在
                                    if (!jalbeLixect.SkuPriceList[i].NationalQuotes.Any(o => o.Key == item.CountryCode))
                                    {
                                        // The first matching quote per country wins, and later
                                        // ones for the same country code are ignored.
                                        jalbeLixect.SkuPriceList[i].NationalQuotes.Add(item.CountryCode, item.QuotePrice);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (isSpecifications || FuncAliProduct == ExcelColumnForProduct_Price)
            {
                // A product without SKUs gets one synthetic SKU carrying its own SkuCode and
                // MinPrice, so price columns still have a row.
                var newSkuPriceList = new[]
                {
                    new AliProductSkuPrice(new AliProductSkuProperty[]
                    {
                        new AliProductSkuProperty(new Guid(), 0, 0)
                    })
                    {
                        SkuCode = jalbeLixect.SkuCode, 
                        SkuPrice = jalbeLixect.MinPrice,
                    }
                };

                //新国标报价处理
                if (jalbeLixect.NationalQuoteConfiguration?.NewNationalQuotes?.Any() == true)
                {
                    foreach (var item in jalbeLixect.NationalQuoteConfiguration?.NewNationalQuotes)
                    {
                        // Duplicate country codes keep the first quote price.
                        if (!newSkuPriceList[0].NationalQuotes.ContainsKey(item.CountryCode))
                        {
                            newSkuPriceList[0].NationalQuotes.Add(item.CountryCode, item.QuotePrice);
                        }
                    }
                }

                jalbeLixect.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(newSkuPriceList);
            }
        }


        /// <summary>
        /// Returns true when each of the SKU's properties, formatted as "AttrId:AttrValueId",
        /// appears among the lines of SkuPropertyIds. Example: "14:200\r\n5:100" matches properties
        /// (14,200) and (5,100). A SKU with no properties always matches.
        /// </summary>
        public bool GetNationalQuotes(string SkuPropertyIds,AliProductSkuPrice aliProductSkuPrice)
        {
            foreach (var item in aliProductSkuPrice.SkuPropertyList)
            {
                // The ID string is split again for every property. A missing pair ends the check
                // at once.
                if (!(SkuPropertyIds.SplitExt("\r\n")).Contains(string.Format("{0}:{1}",item.AttrId, item.AttrValueId)))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
