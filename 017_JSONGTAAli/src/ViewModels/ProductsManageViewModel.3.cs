/*
 * Helpers for the product management view model. They map export column titles to value selectors
 * for price spreadsheets and flatten product data into display strings: description text, custom
 * properties, images, sources, SKU attributes, diagnosis labels, unit names and freight template
 * names. They also sum daily traffic figures. The public task entry points at the end queue work
 * on TaskEngine, passing the items selected at queue time as the worker's single argument.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Tasks;
using JSON.Translators;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using JSON.GTA.Caching;
using JSON.GTA.CaptureData;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductsManageViewModel : INotifyPropertyChanged
    {

        #region 其他


        /// <summary>
        /// Builds the export column for a title. A single selector gives one value per product. A
        /// second selector gives one value per entry in SkuPriceList, so each SKU gets its own
        /// cell. Any title not in the fixed list is treated as a country name and resolved through
        /// CountryCodeBll.
        /// </summary>
        private ExcelColumn<AliProduct> ExcelColumnForProduct_Price(ExportColumn arg)
        {
            switch (arg.Title)
            {
                #region 非国家列
                case "本地序号（必须）":
                    return new ExcelColumn<AliProduct>(arg, o => o.ID);
                case "线上ID":
                    return new ExcelColumn<AliProduct>(arg, o => o.ProductId);
                case "运费模板(不支持修改)":
                    // The freight template id is shown as the template's name. The value is null
                    // when the current shop has no matching template.
                    return new ExcelColumn<AliProduct>(arg, o => CurrentShopTransform(o.FreightTemplateId));
                case "规格属性ID（有规格属性则必填）":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).PricePropertsyID);
                case "规格1":
                    // Each 规格N column reads the Nth SKU property's DisplayAttrValue. It yields
                    // null when the list is null or too short, so a SKU with two properties fills
                    // 规格1 and 规格2 and leaves 规格3 to 规格5 empty.
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuPropertyList == null || (p as AliProductSkuPrice).SkuPropertyList.Count() < 1 ? null : (p as AliProductSkuPrice).SkuPropertyList[0].DisplayAttrValue);
                case "规格2":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuPropertyList == null || (p as AliProductSkuPrice).SkuPropertyList.Count() < 2 ? null : (p as AliProductSkuPrice).SkuPropertyList[1].DisplayAttrValue);
                case "规格3":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuPropertyList == null || (p as AliProductSkuPrice).SkuPropertyList.Count() < 3 ? null : (p as AliProductSkuPrice).SkuPropertyList[2].DisplayAttrValue);
                case "规格4":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuPropertyList == null || (p as AliProductSkuPrice).SkuPropertyList.Count() < 4 ? null : (p as AliProductSkuPrice).SkuPropertyList[3].DisplayAttrValue);
                case "规格5":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuPropertyList == null || (p as AliProductSkuPrice).SkuPropertyList.Count() < 5 ? null : (p as AliProductSkuPrice).SkuPropertyList[4].DisplayAttrValue);
                case "SKU":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuCode);
                case "售价":
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => (p as AliProductSkuPrice).SkuPrice);
                #endregion
                default:
                    // The country code is looked up once when the column is built and captured by
                    // the lambda, not looked up per row.
                    string outCode = CountryCodeBll.EnsureInstance()[arg.Title].Code;
                    return new ExcelColumn<AliProduct>(arg, o => o.SkuPriceList, p => Conver((p as AliProductSkuPrice).NationalQuotes, outCode));
            }
        }
        /// <summary>
        /// Returns the national quote stored under the given country code, or null when that code
        /// has no entry in the dictionary.
        /// </summary>
        public string Conver(Dictionary<string, string> keyValuePairs, string code)
        {
            string price;
            if (keyValuePairs.TryGetValue(code, out price))
            {
                return price;
            }
            else
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Parses the detail HTML into mobile detail items and keeps only the text items. It
        /// concatenates each item's Content followed by CRLF. Blank input, or input with no text
        /// items, returns an empty string.
        /// </summary>
        private string GetDetailTxt(string detail)
        {
            string temp = string.Empty;
            if (!string.IsNullOrWhiteSpace(detail))
            {
                var details = DetailHtmlAnalysis.GetMobileDetails(detail);
                if (details != null && details.Any())
                {
                    foreach (var item in details.Where(t => t.Type == MobileDetailType.Text))
                    {
                        // Items filtered by MobileDetailType.Text are read as MobileDetailForText.
                        var mobileItem = item as MobileDetailForText;
                        temp += mobileItem.Content + "\r\n";
                    }
                }
            }
            return temp;
        }


        /// <summary>
        /// 自定义属性解析
        /// </summary>
        /// <param name="customPropertyList"></param>
        /// <returns></returns>
        private string CustomPropertyLists(System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty> customPropertyList)
        {
            // Produces one "Name:Value" line per property, joined with CRLF, so Color/Red and
            // Size/M give "Color:Red\r\nSize:M". A null or empty collection returns null.
            if (customPropertyList != null && customPropertyList.Count > 0)
            {
                string[] customPropertyStrs = new string[customPropertyList.Count];
                for (int i = 0; i < customPropertyList.Count; i++)
                {
                    customPropertyStrs[i] = customPropertyList[i].Name + ":" + customPropertyList[i].Value;
                }
                if (customPropertyStrs != null)
                {
                    return string.Join("\r\n", customPropertyStrs);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the freight templates held for CurrentShop and returns the name of the first
        /// one whose ID matches. It returns null when there is no data or no match.
        /// </summary>
        public string CurrentShopTransform(long id)
        {
            var source = FreightTemplateBLL.EnsureInstance(CurrentShop).Datas;
            if (source != null)
            {
                foreach (var item in source)
                {
                    if (item.ID == id)
                        return item.Name;
                }
            }
            return null;
        }

        public string CurrentShopTransform()
        {
            // Delegates to AppUtility using the _currentShop field.
            return AppUtility.CurrentShopTransform(_currentShop);
        }



        /// <summary>
        /// 获取本地Guid配置文件
        /// </summary>
        /// <param name="configPath">当前用户配置目录</param>
        /// <returns></returns>
        public static string GetConfigPath(string configPath)
        {
            // Only configPath itself is created if missing; the Data subdirectory is not created
            // here. The returned path is configPath\Data\Guid.txt.
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            return Path.Combine(configPath, "Data", "Guid.txt");
        }


        /// <summary>
        /// 产品图片处理
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        public string ImagesWay(AliProductImage[] images)
        {
            // Appends each non-null ImageUri followed by a comma, so two images give "a,b," with a
            // trailing comma. An empty array gives an empty string.
            string temp = string.Empty;
            for (int i = 0; i < images.Length; i++)
            {
                if (images[i].ImageUri != null)
                {
                    temp += images[i].ImageUri + ",";
                }
            }
            return temp;
        }

        /// <summary>
        /// Supplies the category attribute definitions that PricePropertyTransform uses to resolve
        /// SKU property ids.
        /// </summary>
        public ProductCategory2BLL CategoryBLL { get; private set; }

        /// <summary>
        /// 规格属性解析
        /// </summary>
        /// <param name="jalbeLixect"></param>
        /// <param name="index">规格序号</param>
        /// <param name="rust">是否输出属性名称</param>
        /// <returns></returns>
        private string PricePropertyTransform(AliProduct jalbeLixect, int index, bool rust)
        {
            // The output lines are prepended, so they come out in reverse order of
            // SkuPropertyList.
            string temp = string.Empty;
            AliProductAttribute2ForSku[] attributes = null;
            try
            {
                // Any failure loading the category's attributes is swallowed. It leaves attributes
                // null, and the method then returns an empty string.
                attributes = CategoryBLL.GetProductAttributes(jalbeLixect.CategoryId, false, false).OfType<AliProductAttribute2ForSku>().ToArray();
            }
            catch
            {
            }
            if (attributes != null && attributes.Length != 0)
            {
                // index must be a valid position in SkuPriceList.
                foreach (var skuProperty in jalbeLixect.SkuPriceList[index].SkuPropertyList)
                {
                    // Resolving Attr and AttrValue writes them back onto the SKU property objects,
                    // so the product itself is changed as a side effect.
                    skuProperty.Attr = attributes.FirstOrDefault(i => i.Id == skuProperty.AttrId);
                    if (skuProperty.Attr != null)
                    {
                        skuProperty.AttrValue = skuProperty.Attr.Values.FirstOrDefault(i => i.Id == skuProperty.AttrValueId);
                    }
                    // When rust is true, names are written, and DisplayAttrValue is used for
                    // custom values. Otherwise raw ids are written: properties (14,771) then
                    // (5,100) give "5:100\r\n14:771\r\n".
                    if (rust)
                    {
                        if (skuProperty.CustomAttrValue != null)
                        {
                            temp = skuProperty.Attr?.ToString() + ":" + skuProperty.DisplayAttrValue + "\r\n" + temp;
                        }
                        else
                        {
                            temp = skuProperty.Attr?.ToString() + ":" + skuProperty.AttrValue?.ToString() + "\r\n" + temp;
                        }
                    }
                    else
                    {
                        temp = skuProperty.AttrId.ToString() + ":" + skuProperty.AttrValueId.ToString() + "\r\n" + temp;
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// 货源地址处理
        /// </summary>
        /// <param name="sourceList"></param>
        /// <returns></returns>
        public string SourceListTransform(AliProductSource[] sourceList)
        {
            // Joins every source Uri with CRLF. A null or empty array returns a fixed placeholder
            // text.
            if (sourceList != null && sourceList.Length != 0)
            {
                var uris = new List<string>();
                foreach (var source in sourceList)
                {
                    uris.Add(source.Uri);
                }
                return string.Join("\r\n", uris);
            }
            return "无";
        }

        /// <summary>
        /// Sums TotalPv over all days. With isSeven, it sorts by Date descending and sums only the
        /// seven most recent entries, or all of them if there are fewer than seven. A null array
        /// gives 0. The four methods below follow the same pattern for other metrics.
        /// </summary>
        private int VstCrtByrRatesumBusiness(AliProEverydayBusinessInfo[] businesss, bool isSeven = false)
        {
            int sum = 0;
            if (businesss != null)
            {
                if (isSeven)
                    sum = businesss.OrderByDescending(o => o.Date).Take(7).Sum(s => s.TotalPv);
                else
                    sum = businesss.Sum(s => s.TotalPv);
            }
            return sum;
        }

        /// <summary>
        /// Same pattern, summing ExpCnt.
        /// </summary>
        private int ExpCntrRatesumBusiness(AliProEverydayBusinessInfo[] businesss, bool isSeven = false)
        {
            int sum = 0;
            if (businesss != null)
            {
                if (isSeven)
                    sum = businesss.OrderByDescending(o => o.Date).Take(7).Sum(s => s.ExpCnt);
                else
                    sum = businesss.Sum(s => s.ExpCnt);
            }
            return sum;
        }

        /// <summary>
        /// Same pattern, summing ClickScjByrCnt.
        /// </summary>
        private int ClickScjByrCntRatesumBusiness(AliProEverydayBusinessInfo[] businesss, bool isSeven = false)
        {
            int sum = 0;
            if (businesss != null)
            {
                if (isSeven)
                    sum = businesss.OrderByDescending(o => o.Date).Take(7).Sum(s => s.ClickScjByrCnt);
                else
                    sum = businesss.Sum(s => s.ClickScjByrCnt);
            }
            return sum;
        }

        /// <summary>
        /// Same pattern, summing ClickGwcByrCnt.
        /// </summary>
        private int ClickGwcByrCntRatesumBusiness(AliProEverydayBusinessInfo[] businesss, bool isSeven = false)
        {
            int sum = 0;
            if (businesss != null)
            {
                if (isSeven)
                    sum = businesss.OrderByDescending(o => o.Date).Take(7).Sum(s => s.ClickGwcByrCnt);
                else
                    sum = businesss.Sum(s => s.ClickGwcByrCnt);
            }
            return sum;
        }

        /// <summary>
        /// Same pattern, summing OrderCnt.
        /// </summary>
        private int OrderCntRatesumBusiness(AliProEverydayBusinessInfo[] businesss, bool isSeven = false)
        {
            int sum = 0;
            if (businesss != null)
            {
                if (isSeven)
                    sum = businesss.OrderByDescending(o => o.Date).Take(7).Sum(s => s.OrderCnt);
                else
                    sum = businesss.Sum(s => s.OrderCnt);
            }
            return sum;
        }

        /// <summary>
        /// 产品诊断信息处理
        /// </summary>
        /// <param name="diagnosis"></param>
        /// <returns></returns>
        private string[] DiagnosisTransform(AliDiagnosis diagnosis)
        {
            // Adds one label for each positive count. ImagesNumber is tested twice, so both image
            // labels appear together. A null diagnosis gives an empty array.
            if (diagnosis != null)
            {
                var builder = new StringBuilder();
                if (diagnosis.ImagesNumber > 0)
                {
                    builder.Append("主图质量不佳,");
                }
                if (diagnosis.ReqNumber > 0)
                {
                    builder.Append("必填属性缺失,");
                }
                if (diagnosis.KeyNumber > 0)
                {
                    builder.Append("关键属性缺失,");
                }
                if (diagnosis.AttrGeneralNumber > 0)
                {
                    builder.Append("普通属性缺失,");
                }
                if (diagnosis.ImagesNumber > 0)
                {
                    builder.Append("属性图质量不佳,");
                }
                // The trailing comma is trimmed before splitting. With no labels, the split yields
                // an array holding one empty string.
                if (builder.ToString().Trim(',').Split(',').Length == 0)
                {
                    return null;
                }
                return builder.ToString().Trim(',').Split(',');
            }
            return new string[0];
        }

        /// <summary>
        /// Searches _unit.Units by id for the unit's CnName. An unknown id returns a fixed error
        /// text instead of null.
        /// </summary>
        private string UnitNameSelect(int unitId)
        {
            foreach (var unit in _unit.Units)
            {
                if (unit.Id == unitId)
                    return unit.CnName;
            }
            return "单位错误";
        }




        /// <summary>
        /// 刷新当前指定产品的侵权状态，刷新后对应的产品状态一定有改变！！！
        /// </summary>
        public void RefreshProductSupplyState()
        {
            // Queues a background task that runs _productBLL.RefreshProductSupplyState on the
            // current selection.
            TaskEngine.AddTask(new GTATask("执行刷新货源状态...", new Action<AliProductItem[],GTATask>(_productBLL.RefreshProductSupplyState), true, false, new object[] { this.GetSelectedItems() }));
        }
        public void BatchBannedWord()
        {
            // Queues the private BatchBannedWord worker below on the current selection.
            TaskEngine.AddTask(new GTATask("去除产品中的违禁词...", new Action<AliProductItem[], GTATask>(BatchBannedWord), true, false, new object[] { this.GetSelectedItems() }));
        }
        /// <summary>
        /// Processes the products one by one and reports progress through the task. For each
        /// product, it detects prohibited words and removes them, then calls EnsureLocalLatest. A
        /// failure on one product does not stop the loop.
        /// </summary>
        private void BatchBannedWord(AliProductItem[] products, GTATask task)
        {
            int success = 0;
            int all = products.Length;
            var prolist = new List<string>();
            // The white word list is loaded before the loop, ahead of any prohibited-word check.
            ProductBLL.GetWhiteWords();
            for (int i = 0; i < all; i++)
            {
                var product = ProductBLL.GetLocalProductById(products[i].ID, false);

                try
                {
                    // Found words are reported by a thrown ProhibitedException rather than by a
                    // return value, so the removal happens in the catch.
                    ProductBLL.FindAeProductProhibitedWords(product,true);
                }
                catch (ProhibitedException exp)
                {
                    // Records the product ID and the primary words before ClearWord removes them,
                    // for the final summary.
                    prolist.Add(string.Format("产品ID：{0}删除了以下违禁词:{1}.", products[i].ID
                    , string.Join(",", exp.Details.Select(o => o.PrimaryWord))));
                    ProductBLL.ClearWord(product, exp);
                }
                catch (Exception ex)
                {
                    // Any other error is shown to the user, and the loop moves on to the next
                    // product.
                    UserInterfaceFactory.Message.ShowMessage(string.Format("查询侵权关键词时出错：{0}", ex.Message));
                }
                // Lets a paused task wait here between products.
                task.CheckIsPause();
                task.Message = string.Format("正在去除第 {0}/{1} 个产品的违禁词…", i + 1, products.Length);
                // EnsureLocalLatest runs for every product, whether or not words were found. Only
                // products where it returns true are counted as successes.
                if (_productBLL.EnsureLocalLatest(
                    product, false, true, false
                ))
                {
                    ++success;
                }
            }
            // The summary reports the selection size, the success count and the removal notes for
            // each product.
            task.Message = string.Format("已经去除【{0}】个产品的违禁词，成功【{1}】个,{2}", products.Length, success, string.Join(",", prolist));
        }
        public void DownloadProductMarks()
        {
            // Queues DownloadProductMarksTask on the current selection.
            TaskEngine.AddTask(new GTATask("同步产品云服务器标记...", new Action<AliProductItem[], GTATask>(DownloadProductMarksTask), true, false, new object[] { this.GetSelectedItems() }));
        }
    }
}
