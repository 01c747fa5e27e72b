/*
 * Imports a regional pricing spreadsheet for one online shop and writes per-country quotes and SKU
 * prices into locally stored products. CanImprot checks on its own that a path ends in .xlsx and
 * has non-empty readable content; Import does not call it. Import first queues itself as a GTATask
 * when called without one, then, inside the task, asks ImportExeclMapping to map the sheet's
 * headers onto the columns built by GetExcelMappingColumn. The mapped rows are read twice, as
 * CustomColumn price rows and CustomColumns product rows at the same positions. Rows are then
 * grouped per product, turned into a NationalQuoteConfiguration and SKU or product prices, and
 * saved through the shop's BLL.Product instance.
 */
using GTA.AliTranslate.SdkModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.Libraries.ExcelTemplate;
using JSON.Trackers;
using JSON.GTA.Tasks;
using Newtonsoft.Json;
using NPOI.SS.Formula.Functions;
using PdfPrintingNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Caching;
using JSON.GTA.Ali.Controls;
using System.Web.UI;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// 地区定价数据包
    /// </summary>
    public class RegionalPricingDataPacket
    {
        /// <summary>
        /// 判断一个文件能否被导入
        /// </summary>
        /// <param name="packetFile"></param>
        public bool CanImprot(string packetFile)
        {
            // The path is kept only when its extension is exactly ".xlsx", and the comparison is
            // case-sensitive. Any other path leaves fileName empty, so the StreamReader
            // constructor throws and the catch below returns false.
            string fileName = "";
            if (Path.GetExtension(packetFile) == ".xlsx")
            {
                fileName = packetFile;
            }

            try
            {
                // The workbook is read as text only to see whether it has any content; its cells
                // are not parsed here.
                using (StreamReader sr = new StreamReader(fileName))
                {
                    string strlist = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(strlist))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                // Any failure while opening or reading the file, such as a missing file, a locked
                // file or an empty path, counts as "cannot import".
                return false;
            }
        }

        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            List<ExcelMappingColumn> mappingList = new List<ExcelMappingColumn>();
            CustomColumn customColumn = new CustomColumn();
            CustomColumns customColumns = new CustomColumns();
            // The ID column is the only one built with the fourth argument set to true. Import
            // relies on this column to split rows into products.
            mappingList.Add(new ExcelMappingColumn("本地序号（必须）", "ID", null, true));
            mappingList.Add(new ExcelMappingColumn("线上ID", "ProductID", null));
            mappingList.Add(new ExcelMappingColumn("规格属性ID（有规格属性则必填）", "SpecificationID", null));
            mappingList.Add(new ExcelMappingColumn("规格1", "Specification_1", null));
            mappingList.Add(new ExcelMappingColumn("规格2", "Specification_2", null));
            mappingList.Add(new ExcelMappingColumn("规格3", "Specification_3", null));
            mappingList.Add(new ExcelMappingColumn("规格4", "Specification_4", null));
            mappingList.Add(new ExcelMappingColumn("规格5", "Specification_5", null));
            mappingList.Add(new ExcelMappingColumn("规格6", "Specification_6", null));
            mappingList.Add(new ExcelMappingColumn("规格7", "Specification_7", null));
            // SKU, price and the per-country columns below all share the same trailing flag set.
            mappingList.Add(new ExcelMappingColumn("SKU", "SpecificationSKU", null, false, false, false, true));
            mappingList.Add(new ExcelMappingColumn("售价", "SpecificationPrice", null, false, false, false, true));
            // Each supported country adds one more header, named by that country's CnName. All of
            // them map to Multiple_S, and Import later reads that property as ';'-separated
            // "key:price" entries.
            var supportCountries = NationalQuoteConfigurationSettings.Current.SupportCountries;
            for (int i = 0; i < supportCountries.Count; i++)
            {
                mappingList.Add(new ExcelMappingColumn(CountryCodeBll.EnsureInstance()[supportCountries[i]].CnName, "Multiple_S", null, false, false, false, true));
            }
            return mappingList;
        }

        /// <summary>
        /// 导入地区定价数据包
        /// </summary>
        /// <param name="task"></param>
        public void Import(string packetFile, OnlineShop currentShop, int index, GTATask task = null)
        {
            // Without a task, the method only schedules itself and returns. The queued task calls
            // Import again with the same arguments plus the task, and the real work happens in
            // that second call.
            if (task == null)
            {
                task = new GTATask(currentShop.ToString() + " -导入产品修改区域调价", new Action<string, OnlineShop,int, GTATask>(Import), true);//导入产品
                // The parameters are added in the same order as the method signature (file, shop,
                // index), so the queued call receives them in matching positions.
                task.AddMethodParas(packetFile);
                task.AddMethodParas(currentShop);
                task.AddMethodParas(index);
                TaskEngine.AddTask(task);
                return;
            }

            // If the mapping dialog returns null, nothing is imported and the task message is left
            // unchanged.
            var tabdata = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportExcelData", packetFile,Visibility.Collapsed);//选择字段对应
            if (tabdata != null)
            {
                try
                {
                    //运营模式国家或者地区
                    NationalQuoteConfigurationType type = NationalQuoteConfigurationType.Absolute;
                    // An index of 1, 2 or 3 picks the configuration type. Any other value (0: the
                    // options window's 直接报价) keeps Absolute.
                    switch (index)
                    {
                        case 1:
                            type = NationalQuoteConfigurationType.Percentage;
                            break;
                        case 2:
                            type = NationalQuoteConfigurationType.Relative;
                            break;
                        case 3:
                            type = NationalQuoteConfigurationType.Absolute;
                            break;
                    }

                    ImportExcelBLL bll = new ImportExcelBLL();
                    // The same table is read into two row types. The entries of orginColumns and
                    // columns at the same index describe the same sheet row, and the loops below
                    // depend on both arrays having the same length.
                    CustomColumn[] orginColumns = bll.GetTableSource<CustomColumn>(tabdata.Item1, tabdata.Item2);//全部的价格
                    CustomColumns[] columns = bll.GetTableSource<CustomColumns>(tabdata.Item1, tabdata.Item2);//外面的导入值


                    // This holds the index of the row that started the current product. If the
                    // first row has ID 0, it is still -5, the lookup below throws, and the outer
                    // catch reports the error.
                    int index_outer = -5;
                    List<string> oklist = new List<string>();

                    // Grouping example: rows with IDs 5, 0, 0, 8 give row 0 a SkuPriceList of rows
                    // 0, 1 and 2, and give row 3 a list holding only row 3.
                    for (int i = 0; i < orginColumns.Length; i++)
                    {
                        //如果产品id不为0证明新的产品开始加，不为0且!=index_outer 证明id改变  如果==0 则判定是同一个产品的下一个价格
                        if (columns[i].ID != 0)
                        {
                            index_outer = i;
                            var ls = new List<CustomColumn> { orginColumns[i] };
                            columns[i].SkuPriceList = ls;
                        }
                        else
                        {
                            // A continuation row (ID 0) is appended to the price list of the most
                            // recent product row.
                            if (columns[index_outer].SkuPriceList == null)
                                columns[index_outer].SkuPriceList = new List<CustomColumn>();
                            columns[index_outer].SkuPriceList.Add(orginColumns[i]);
                        }
                    }
                    // Each product is saved as soon as it is processed. A later failure stops the
                    // loop, but products saved before it stay saved.
                    foreach (var column in columns)
                    {
                        // Every exception is rethrown, so the first failing product ends the whole
                        // import, and the outer catch reports it.
                        try
                        {
                            if (column.ID != 0)
                            {
                                // The product is looked up by its local ID. A missing product
                                // raises the "不存在" error below and stops the import.
                                var tearPro = BLL.Product.EnsureInstance(currentShop).GetAndStatisticalProductByLocalId(column.ID);//依据id查询当前产品
                                if (tearPro != null)
                                {
                                    tearPro.SelectNationalQuoteType = NationalQuoteType.New;
                                    if (column.SkuPriceList.IsEmptyAndGreaterThanZero())
                                    {
                                        // This collects every key that has a non-blank price in at
                                        // least one SKU row of the product. For example,
                                        // "美国:12;英国:" adds only 美国. An entry with no ':' throws
                                        // here, and that exception is not caught inside the loop.
                                        List<string> exitCountryList = new List<string>();//存在的国家列表
                                        foreach (CustomColumn sku in column.SkuPriceList)
                                        {
                                            if (!string.IsNullOrWhiteSpace(sku.Multiple_S))
                                            {
                                                var s = sku.Multiple_S.Split(';');
                                                for (int i = 0; i < s.Length; i++)
                                                {
                                                    var country = s[i];
                                                    if (!string.IsNullOrWhiteSpace(country.Split(':')[1]) && exitCountryList.FirstOrDefault(o => o == country.Split(':')[0]) == null) //国家对应的地区名字 与  每项 判断是否存在
                                                        exitCountryList.Add(country.Split(':')[0]);
                                                }
                                            }
                                        }

                                        //如果有国家或者地区
                                        if (exitCountryList.IsEmptyAndGreaterThanZero())
                                        {
                                            // A new configuration of the chosen type replaces any
                                            // existing one on the product. The product then gets
                                            // one item per SKU row for each collected key.
                                            NationalQuoteConfiguration config = new NationalQuoteConfiguration(type);//根据模式
                                            foreach (CustomColumn sku in column.SkuPriceList)
                                            {
                                                // An error in one SKU row is swallowed. Items
                                                // already added for that row remain, its other keys
                                                // are skipped, and the next row is still processed.
                                                try
                                                {
                                                    var s = sku.Multiple_S.Split(';');//导入取一次
                                                    foreach (var item in exitCountryList)
                                                    {
                                                        NewNationalQuoteConfigurationItem nqc = new NewNationalQuoteConfigurationItem(config);

                                                        // The key from Multiple_S is looked up in
                                                        // CountryCodeBll; the null-conditional gives a null
                                                        // CountryCode if that lookup returns null.
                                                        nqc.CountryCode = CountryCodeBll.EnsureInstance()[item]?.Code;//赋值国家siteid

                                                        string sp = string.Empty;
                                                        // SpecificationID holds one "attrId:valueId" per
                                                        // line. Splitting it, reversing the parts and
                                                        // dropping blanks puts the last line first. For
                                                        // example, "a:1\nb:2\nc:3\n" gives c:3, b:2, a:1, so
                                                        // Specification_1 takes c:3.
                                                        var spArray = sku.SpecificationID?.Split('\n')?.AsEnumerable().Reverse()?.Where(p => !string.IsNullOrWhiteSpace(p));//根据价格的sku去分割 去掉空  反向循环

                                                        //属性\测试规格1:1111111111\n测试规格2:2222222222\n测试规格3:3333333\n   
                                                        //内容序列 3 2 1
                                                        if (!string.IsNullOrEmpty(sku.Specification_1) && sku.Specification_1 != "0")
                                                        {
                                                            // Specification_1 equal to "0" marks a product
                                                            // without specifications, so no SKU property is set.
                                                            // That same marker drives the single-price branch
                                                            // further down.
                                                            sp = spArray?.ElementAt(0);
                                                            nqc.SkuProperty1 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }
                                                        if (!string.IsNullOrEmpty(sku.Specification_2))
                                                        {
                                                            sp = spArray?.ElementAt(1);
                                                            nqc.SkuProperty2 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }
                                                        if (!string.IsNullOrEmpty(sku.Specification_3))
                                                        {
                                                            sp = spArray?.ElementAt(2);
                                                            nqc.SkuProperty3 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }
                                                        if (!string.IsNullOrEmpty(sku.Specification_4))
                                                        {
                                                            sp = spArray?.ElementAt(3);
                                                            nqc.SkuProperty4 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }
                                                        if (!string.IsNullOrEmpty(sku.Specification_5))
                                                        {
                                                            sp = spArray?.ElementAt(4);
                                                            nqc.SkuProperty5 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }
                                                        if (!string.IsNullOrEmpty(sku.Specification_6))
                                                        {
                                                            sp = spArray?.ElementAt(5);
                                                            nqc.SkuProperty6 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }
                                                        if (!string.IsNullOrEmpty(sku.Specification_7))
                                                        {
                                                            sp = spArray?.ElementAt(6);
                                                            nqc.SkuProperty7 = new SkuAttribute { AttributeId = long.Parse(sp.Split(':')[0]), AttributeValueId = long.Parse(sp.Split(':')[1]) };
                                                        }

                                                        // The price comes from the current SKU row's own
                                                        // Multiple_S. If this row has no entry for the key,
                                                        // find is null, and the exception skips the rest of
                                                        // the row's keys.
                                                        var find = s.FirstOrDefault(o => o.Split(':')[0] == item);//国家本身
                                                        // The quote keeps the raw text after ':', which may
                                                        // be empty when this row left the cell blank.
                                                        nqc.QuotePrice = find.Split(':')[1];//赋值国家值

                                                        config.NewNationalQuotes.Add(nqc);
                                                    }
                                                }
                                                catch (Exception)
                                                {

                                                }
                                            }
                                            tearPro.NationalQuoteConfiguration = config;
                                        }

                                        // SKU prices are copied only when the product already has
                                        // exactly as many SKUs as the sheet has rows for it.
                                        // Otherwise, they fall through to the single-price case or
                                        // are left unchanged.
                                        var exitSkuList = tearPro.SkuPriceList?.ToList();
                                        //多值赋值
                                        if (exitSkuList.IsEmptyAndGreaterThanZero() && exitSkuList.Count == column.SkuPriceList.Count)
                                        {
                                            foreach (var val in exitSkuList)
                                            {
                                                try
                                                {
                                                    var outerlist = column.SkuPriceList;
                                                    foreach (var skuProperty in val.SkuPropertyList)
                                                    {
                                                        // Each of the SKU's properties narrows the candidate
                                                        // rows to those whose SpecificationID contains
                                                        // "attrId:valueId\n". The trailing newline means
                                                        // every pair, including the last one, must end with
                                                        // a line break to match.
                                                        outerlist = outerlist.Where(o => o.SpecificationID.Contains(string.Format("{0}:{1}\n", skuProperty.AttrId, skuProperty.AttrValueId))).ToList();
                                                    }
                                                    if (outerlist.Count() > 0)
                                                    {
                                                        // The first remaining row supplies the price. A
                                                        // price that cannot be parsed as a double ends up in
                                                        // the catch below.
                                                        val.SkuPrice = double.Parse(outerlist.FirstOrDefault().SpecificationPrice);
                                                    }
                                                }
                                                catch
                                                {
                                                    // Any error while matching a SKU is replaced by a
                                                    // message naming the product's local ID. This ends
                                                    // the whole import.
                                                    throw new Exception(string.Format("产品id {0} 规格异常", column.ID));
                                                }
                                            }

                                            // The product's SKU list is replaced with a read-only
                                            // wrapper around the updated list.
                                            tearPro.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(exitSkuList);
                                        }
                                        else if (column.SkuPriceList.Count == 1 && column.SkuPriceList.FirstOrDefault().Specification_1 == "0")
                                        {
                                            // A product whose only row has Specification_1 "0" has
                                            // its product-level price set instead of SKU prices.
                                            tearPro.ProductPrice = double.Parse(column.SkuPriceList.FirstOrDefault().SpecificationPrice);
                                        }

                                        // The product is saved, and it is counted as changed, only
                                        // when its price list passed the check above; products
                                        // that fail the check are neither saved nor counted.
                                        BLL.Product.EnsureInstance(currentShop).EnsureLocalLatest(tearPro, false, true);
                                        oklist.Add(tearPro.ID.ToString());

                                    }
                                }
                                else
                                {
                                    throw new Exception(string.Format("修改失败:产品本地id {0} 不存在", column.ID));
                                }
                            }
                        }
                        catch(Exception)
                        {
                            throw;
                        }

                    }
                    // The count covers only products that reached EnsureLocalLatest.
                    task.Message = $"已成功修改{oklist.Count}个产品";//提示
                }
                catch (Exception e)
                {
                    // Any error ends the import. Its message is stored on the task and also shown
                    // in a message box.
                    task.Message = e.Message;
                    MessageBoxHelper.ShowMessage(e.Message);
                }

            }
        }

        /// <summary>
        /// One sheet row as a price row: specification values, SKU, price and the combined
        /// per-country text in Multiple_S.
        /// </summary>
        class CustomColumn
        {
            /// <summary>
            /// 规格ID
            /// </summary>
            public string SpecificationID { get; set; }
            /// <summary>
            /// 规格1
            /// </summary>
            public string Specification_1 { get; set; }
            /// <summary>
            /// 规格2
            /// </summary>
            public string Specification_2 { get; set; }
            /// <summary>
            /// 规格3
            /// </summary>
            public string Specification_3 { get; set; }
            /// <summary>
            /// 规格4
            /// </summary>
            public string Specification_4 { get; set; }
            /// <summary>
            /// 规格5
            /// </summary>
            public string Specification_5 { get; set; }
            /// <summary>
            /// 规格6
            /// </summary>
            public string Specification_6 { get; set; }
            /// <summary>
            /// 规格7
            /// </summary>
            public string Specification_7 { get; set; }
            /// <summary>
            /// SKU
            /// </summary>
            public string SpecificationSKU { get; set; }

            /// <summary>
            /// 售价
            /// </summary>
            public string SpecificationPrice { get; set; }
            /// <summary>
            /// 多值
            /// </summary>
            public string Multiple_S { get; set; }

        }

        /// <summary>
        /// The same sheet row seen as a product row. SkuPriceList is not among the mapped columns
        /// and is filled only by the grouping loop in Import.
        /// </summary>
        class CustomColumns
        {
            /// <summary>
            /// A non-zero ID starts a new product and is its local ID. Import treats 0 as a further
            /// price row of the product above.
            /// </summary>
            public int ID { get; set; }
            /// <summary>
            /// 产品ID
            /// </summary>
            public long ProductID { get; set; }
            /// <summary>
            /// UI使用 sku价格list
            /// </summary>
            public List<CustomColumn> SkuPriceList { get; set; }
        }


    }
}
