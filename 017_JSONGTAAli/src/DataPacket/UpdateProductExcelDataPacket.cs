/*
 * Updates products already in the local store from an Excel sheet; it never exports. Import queues
 * itself as a background task, checks the sheet against a Guid.txt file beside the program, and
 * shows a column-mapping dialog. It reads each row into two parallel row objects, one for product
 * fields and one for per-SKU fields. Continuation rows with local ID 0 are folded into the product
 * row above them. Each product is then loaded by local ID, patched only where a cell is non-blank,
 * and written back to the local store.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace JSON.GTA.Ali.DataPacket
{
    /// <summary>
    /// Import-only packet: rows are matched to existing local products by their local ID, and only
    /// non-blank cells overwrite values, so blank cells keep what the product already has.
    /// </summary>
    public class UpdateProductExcelDataPacket : ProductDataPacket
    {
        #region 工具类对象

        private DataPacketHelper _dataHelper = new DataPacketHelper();

        #endregion

        /// <summary>
        /// 这个数据包只用于导入（导出总用 AliProductDataPacket）
        /// </summary>
        protected override void Export(string savePath, JSON.GTA.Ali.Entity.AliProductItem[] productList, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            throw new NotSupportedException();
        }

        #region 文件检查

        /// <summary>
        /// 只支持Excel格式
        /// </summary>
        /// <param name="packetFile"></param>
        /// <returns></returns>
        protected override bool CanImprot(string packetFile)
        {

            string excelPath = "";
            // The extension test is case-sensitive, so only a lowercase ".xlsx" sets the path. Any
            // other file keeps the empty path, the StreamReader constructor throws, and the catch
            // returns false.
            if (Path.GetExtension(packetFile) == ".xlsx")
            {
                excelPath = packetFile;
            }
            try
            {
                using (StreamReader sr = new StreamReader(excelPath))
                {
                    // The file is only read as raw text to prove it exists and has content; a
                    // zero-byte .xlsx returns false.
                    string data = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(data))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
        #endregion
        #region 导入逻辑

        #region 导出模板，暂时该写产品导入模板
        /// <summary>
        /// Each entry pairs a sheet header with a property name of CustomColumn or CustomColumns,
        /// which is how the mapped table is later turned into those row objects.
        /// </summary>
        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            List<ExcelMappingColumn> result = new List<ExcelMappingColumn>();
            CustomColumn ccc = new CustomColumn();
            CustomColumns ccs = new CustomColumns();
            // ID, PricePropertys and Guid carry "not editable" headers because Import matches
            // products by ID, SKUs by PricePropertys and the whole sheet by Guid.
            result.Add(new ExcelMappingColumn("本地序号(不可修改)", "ID", true, true));
            result.Add(new ExcelMappingColumn("标题", "Subject"));
            result.Add(new ExcelMappingColumn("图片路径", "ImagesCC"));
            result.Add(new ExcelMappingColumn("类目", "CategoryId"));
            result.Add(new ExcelMappingColumn("产品分组", "GroupIdsCC"));
            result.Add(new ExcelMappingColumn("系统属性", "PropertyListCC"));
            result.Add(new ExcelMappingColumn("自定义属性", "CustomPropertyListCC"));
            result.Add(new ExcelMappingColumn("销售方式", "PackageTypeCC"));
            result.Add(new ExcelMappingColumn("打包数量", "LotNum"));
            result.Add(new ExcelMappingColumn("是否批发销售", "IsBulk"));
            result.Add(new ExcelMappingColumn("批发最小数量", "BulkOrder"));
            result.Add(new ExcelMappingColumn("来源", "AliProductSource"));
            result.Add(new ExcelMappingColumn("计量单位", "UnitID"));
            result.Add(new ExcelMappingColumn("批发优惠百分比", "BulkDiscount"));
            result.Add(new ExcelMappingColumn("发货期", "DeliveryTimeCC"));
            result.Add(new ExcelMappingColumn("零售价", "Retailprice"));
            result.Add(new ExcelMappingColumn("日常促销价", "MinDiscountPrice"));
            result.Add(new ExcelMappingColumn("商家编码", "SkuCode"));
            result.Add(new ExcelMappingColumn("运费模板", "FreightTemplateId"));
            result.Add(new ExcelMappingColumn("产品包装后的重量", "GrossWeight"));
            result.Add(new ExcelMappingColumn("产品包装尺寸(长)", "PackageLength"));
            result.Add(new ExcelMappingColumn("产品包装尺寸(宽)", "PackageWidth"));
            result.Add(new ExcelMappingColumn("产品包装尺寸(高)", "PackageHeight"));
            result.Add(new ExcelMappingColumn("有效期", "WsValidNum"));
            result.Add(new ExcelMappingColumn("库存", "IpmSkuStock"));
            result.Add(new ExcelMappingColumn("白底图(链接)", "WhiteBaseMap"));
            result.Add(new ExcelMappingColumn("场景图(链接)", "SceneMap"));
            result.Add(new ExcelMappingColumn("规格属性-库存", "Property_IpmSkuStock"));
            result.Add(new ExcelMappingColumn("规格属性-价格", "Property_Price"));
            result.Add(new ExcelMappingColumn("规格属性-日常促销价", "Property_SkuDiscountPrice"));
            result.Add(new ExcelMappingColumn("规格属性-商家编码", "Property_Sku"));
            result.Add(new ExcelMappingColumn("规格属性ID(不可修改)", "PricePropertys", false, true));
            result.Add(new ExcelMappingColumn("标识(不可修改)", "Guid", true, true));
            return result;
        }

        //单位选择
        private int UnitNameSelect(string unitId)
        {
            // Matches the cell text exactly against each unit's Chinese name and returns the first
            // hit's Id, or 0 when no unit has that name.
            foreach (AliUnit Unit in UnitBLL.Instance.Units)
            {
                if (Unit.CnName == unitId)
                {
                    return Unit.Id;
                }
            }
            return 0;
        }
        #region 运费模板
        /// <summary>
        /// Turns a freight template name from the sheet into its ID for this shop. The first
        /// template with an exactly equal name wins, and 0 is returned when none matches.
        /// </summary>
        public long CurrentShopTransform(string name, OnlineShop currentShop)
        {
            FreightTemplateBLL FTBLL = FreightTemplateBLL.EnsureInstance(currentShop);

            foreach (AliFreightTemplate FT in FTBLL.Datas)
            {
                if (FT.Name == name)
                {
                    return FT.ID;
                }
            }
            return 0;
        }
        #endregion
        #endregion
        /// <summary>
        /// 导入
        /// </summary>
        protected override void Import(string packetFile, OnlineShop currentShop, GTATask task)
        {
            // With no task, Import wraps itself and its two arguments in a GTATask, queues it and
            // returns. The task engine later calls Import again with that task, and the real work
            // happens on that second call.
            if (task == null)
            {
                task = new GTATask(currentShop.ToString() + " - 导入产品", new Action<string, OnlineShop, GTATask>(Import));
                task.AddMethodParas(packetFile);
                task.AddMethodParas(currentShop);
                TaskEngine.AddTask(task);
                return;
            }

            // The file is ExecPath/Platforms/Ali/Data/Guid.txt. Without it the import stops before
            // any dialog is shown, since the sheet's Guid column cannot be checked.
            string guidPath = Path.Combine(Path.Combine(JSON.GTA.AppUtility.ExecPath, "Platforms", "Ali"), "Data", "Guid.txt");
            if (!File.Exists(guidPath))
            {
                task.Message = "导入修改失敗，该导入只能修改本地數據";
                return;
            }
            task.Message = "正在读取Excel数据";
            //导入Excel匹配界面，返回匹配后的配置项和匹配后的数据表
            Tuple<List<ExcelMappingColumn>, DataTable> result = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportExcelData", packetFile);
            if (result != null)
            {
                ImportExcelBLL importExcelBLL = new ImportExcelBLL();
                // Both arrays are built from the same mapped table, so data1[j] and data2[j]
                // describe the same sheet row; the merge loop below relies on that index pairing.
                CustomColumn[] data1 = importExcelBLL.GetTableSource<CustomColumn>(result.Item1, result.Item2);   //匹配修改字段
                CustomColumns[] data2 = importExcelBLL.GetTableSource<CustomColumns>(result.Item1, result.Item2);   //匹配复制字段 

                IList<AliProduct> AliProducts = new List<AliProduct>();
                try
                {
                    // Only the first row's Guid is checked. It must equal the lowercase MD5 hex of
                    // the Guid.txt text, a "/", and the shop's string form. An empty table makes
                    // data2[0] throw, and the outer catch shows that as a message box.
                    string textGuid = File.ReadAllText(guidPath);
                    if (FormsAuthentication.HashPasswordForStoringInConfigFile(textGuid + "/" + currentShop, "MD5").ToLower() == data2[0].Guid)
                    {
                        #region 规格属性赋值问题

                        // If any column whose header mentions spec attributes is mapped, the
                        // PricePropertys column must be mapped too, because SKU rows can only be
                        // matched to existing SKUs by their value IDs.
                        if (result.Item1.Where(o => o.DisplayName.Contains("规格属性") && o.AttrValue != null).Count() > 0)
                        {
                            if (result.Item1.First(o => o.AttrName == "PricePropertys").AttrValue == null)
                            {
                                task.Message = "导入失败，修改规格属性的数据，必须导入规格属性ID!";
                                return;
                            }
                        }
                        // k holds the index of the last row with a non-zero ID; the negative start
                        // value means no product row has been seen yet.
                        int k = -5;
                        for (int j = 0; j < data1.Length; j++)   //判断这是如果直接按照复制的数据来的，复制的一个ID下如果有两个规格属性，那么有一个规格属性的ID是默认为0的
                        {
                            // A non-zero ID starts a product. For rows [ID 7, IDs {1,2}], [ID 0,
                            // IDs {1,3}], [ID 9, no IDs], product 7 gets a two-entry SkuPriceList.
                            // Product 9 has its Property_ cells copied onto its own stock, code
                            // and price fields.
                            if (data2[j].ID != 0)
                            {
                                k = j;
                                if (data1[j].PricePropertys == null)
                                {
                                    // Without SKU IDs the row's spec cells act as product-level
                                    // values and override the matching product columns, but only
                                    // when they are non-blank.
                                    if (!string.IsNullOrWhiteSpace(data1[j].Property_IpmSkuStock))
                                    {
                                        data2[j].IpmSkuStock = data1[j].Property_IpmSkuStock;
                                    }
                                    if (!string.IsNullOrWhiteSpace(data1[j].Property_Sku))
                                    {
                                        data2[j].SkuCode = data1[j].Property_Sku;
                                    }
                                    if (!string.IsNullOrWhiteSpace(data1[j].Property_Price))
                                    {
                                        data2[j].Retailprice = data1[j].Property_Price;
                                    }
                                    if (!string.IsNullOrWhiteSpace(data1[j].Property_SkuDiscountPrice))
                                    {
                                        data2[j].MinDiscountPrice = data1[j].Property_SkuDiscountPrice;
                                    }
                                }
                                else
                                {
                                    // The product row itself becomes the first SKU entry; any
                                    // following ID-0 rows are appended to this same list.
                                    List<CustomColumn> ccs = new List<CustomColumn>();
                                    ccs.Add(data1[j]);
                                    data2[j].SkuPriceList = ccs;
                                }
                            }
                            else
                            {
                                // An ID-0 row before any product row cannot be attached to a
                                // product, so the whole import is aborted through the outer catch.
                                if (k < 0)
                                {
                                    task.Message = "请检查列对应是否有误，重新对应后导入！!";
                                    throw new Exception(task.Message);
                                }
                                if (data2[k].SkuPriceList == null)
                                {
                                    data2[k].SkuPriceList = new List<CustomColumn>();
                                }
                                data2[k].SkuPriceList.Add(data1[j]);
                            }
                        }
                        #endregion
                        // Continuation rows have now been merged into their product rows, so only
                        // product rows are kept for the update loop.
                        data2 = data2.Where(o => o.ID != 0).ToArray();
                        int count = 0;
                        foreach (CustomColumns info in data2)
                        {
                            count++;
                            task.Message = string.Format("正在修改第{0}个产品,总共{1}个产品", count, data2.Count());
                            if (info.ID != 0)
                            {
                                //填充
                                AliProduct alp = Product.EnsureInstance(currentShop, false).GetAndStatisticalProductByLocalId(info.ID);
                                if (alp != null)
                                {
                                    #region 赋值
                                    // A single price is written only when the product's highest
                                    // and lowest prices are equal. With Min 10 and Max 12 the cell
                                    // is ignored, because one price cannot stand for differing SKU
                                    // prices.
                                    if (!string.IsNullOrWhiteSpace(info.Retailprice) && alp.MaxPrice == alp.MinPrice)  //出高价后者低价维护的单价都会出问题
                                    {
                                        // Parse failures here and in the fields below are not
                                        // caught locally. A bad cell ends the whole loop through
                                        // the outer catch, and products written before it stay
                                        // written.
                                        alp.ProductPrice = Convert.ToDouble(info.Retailprice);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.MinDiscountPrice) && alp.MaxDiscountPrice == alp.MinDiscountPrice)
                                    {
                                        alp.DiscountPrice = Convert.ToDouble(info.MinDiscountPrice);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.Subject))
                                    {
                                        alp.Subject = info.Subject;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.PackageTypeCC))  //销售方式，打包销售为true，否则为false
                                    {
                                        // Any text other than "打包销售" sets PackageType to false,
                                        // and any text other than "是" sets IsBulk to false.
                                        alp.PackageType = info.PackageTypeCC == "打包销售" ? true : false;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.IsBulk))  //是否为批发，为true或者false
                                    {
                                        alp.IsBulk = info.IsBulk == "是" ? true : false;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.BulkDiscount))   //批发折扣
                                    {
                                        alp.BulkDiscount = int.Parse(info.BulkDiscount);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.SkuCode))      //商家sku编码
                                    {
                                        alp.SkuCode = info.SkuCode;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.GrossWeight))       //产品包装后的重量
                                    {
                                        alp.GrossWeight = Double.Parse(info.GrossWeight);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.PackageLength))           //长包装尺寸
                                    {
                                        // Package dimensions are parsed as doubles and then
                                        // truncated, so "12.7" becomes 12.
                                        alp.PackageLength = (int)Double.Parse(info.PackageLength);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.PackageWidth))         //宽包装尺寸
                                    {
                                        alp.PackageWidth = (int)Double.Parse(info.PackageWidth);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.PackageHeight))               //高包装尺寸
                                    {
                                        alp.PackageHeight = (int)Double.Parse(info.PackageHeight);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.WsValidNum))         //有效期
                                    {
                                        alp.WsValidNum = Int32.Parse(info.WsValidNum);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.IpmSkuStock))        //库存
                                    {
                                        alp.IpmSkuStock = long.Parse(info.IpmSkuStock);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.ImagesCC))       //产品主图
                                    {
                                        // The cell is a comma-separated list of paths, and it
                                        // replaces the whole main image list.
                                        alp.Images = Image(info.ImagesCC);                   //写资源图片路径，因为主图是本地路径
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.WhiteBaseMap))       //白底图
                                    {
                                        // Index 1 of MarketImages receives the white-background
                                        // image and index 0 the scene image; both entries must
                                        // already exist on the loaded product.
                                        alp.MarketImages[1].Value = info.WhiteBaseMap;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.SceneMap))       //场景图
                                    {
                                        alp.MarketImages[0].Value = info.SceneMap;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.CategoryId))         //类目名
                                    {
                                        alp.CategoryName = info.CategoryId;
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.UnitID))       //计量单位
                                    {
                                        // A unit name with no match stores 0 rather than leaving
                                        // the old unit in place.
                                        alp.UnitID = UnitNameSelect(info.UnitID);
                                    }   
                                    if (!string.IsNullOrWhiteSpace(info.DeliveryTimeCC))     //发货期  
                                    {
                                        // Delivery time must fit in a byte (0–255); larger values
                                        // throw and end the import.
                                        alp.DeliveryTime = byte.Parse(info.DeliveryTimeCC);
                                    }                         
                                    if (!string.IsNullOrWhiteSpace(info.BulkOrder))         //批发最小数量
                                    {
                                        alp.BulkOrder = Int32.Parse(info.BulkOrder);
                                    }                                            
                                    if (!string.IsNullOrWhiteSpace(info.PropertyListCC))      //系统属性
                                    {
                                        // The literal text "null" passes the blank test, and
                                        // PropertyListParse turns it into a null property list.
                                        alp.PropertyList = PropertyListParse(info.PropertyListCC);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.CustomPropertyListCC))    //ae自定义属性
                                    {

                                        alp.CustomPropertyList = Customs(info.CustomPropertyListCC);
                                    }
                                    if (!string.IsNullOrWhiteSpace(info.LotNum))   //打包数量
                                    {
                                        alp.LotNum = UInt32.Parse(info.LotNum);
                                    }
                                    // Cells reading "无" are skipped like blank ones, so existing
                                    // sources are left untouched.
                                    if (!string.IsNullOrWhiteSpace(info.AliProductSource) && info.AliProductSource != "无")
                                    {

                                        
                                        List<AliProductSource> liAliProductSource = alp.SourceList == null ? null : alp.SourceList.ToList();
                                        // When the extension check on the current list fails, a
                                        // fresh empty list is used, so no source is added onto a
                                        // null list.
                                        if (!liAliProductSource.IsEmptyAndGreaterThanZero())
                                        {
                                            liAliProductSource = new List<AliProductSource>();
                                        }


                                        // Several sources can share one cell, one per line. Each
                                        // URL already in the list, including one added earlier
                                        // from the same cell, is skipped, so duplicates never pile
                                        // up.
                                        string[] liProductSource = info.AliProductSource.Split('\n');                                       
                                        for (int m = 0; m < liProductSource.Length; m++) //主要单元格内换行
                                        {
                                            //判断根据单元格中的多个源连接判断是不是同一个源，如果有就不再添加，以免重复
                                            string url = liProductSource[m];
                                            if (liAliProductSource.FirstOrDefault(o => o.Uri == url) == null)
                                            {
                                                //新的源连接产品，我们要更新到数据库中
                                                string tempTitle = string.Empty;
                                                Regex regOutofUrl = new Regex(@"[\s\S]+?\.com");
                                                if (regOutofUrl.IsMatch(url))
                                                {
                                                    tempTitle = regOutofUrl.Match(url).Value;
                                                }
                                                else
                                                {
                                                    tempTitle = "默认";
                                                    
                                                }
                                                liAliProductSource.Add(new AliProductSource { Title = tempTitle, Uri = url });
                                            }
                                        }
                                        alp.SourceList = liAliProductSource.ToArray();

                                    }
                                    if(!string.IsNullOrWhiteSpace(info.FreightTemplateId))
                                    {
                                        // An unknown template name stores 0 rather than leaving
                                        // the old template in place.
                                        alp.FreightTemplateId = CurrentShopTransform(info.FreightTemplateId, currentShop);
                                    }

                                    #endregion
                                    #region 获取规格属性进行修改
                                    // Only SKUs already on the product are updated; sheet rows
                                    // whose value IDs match no existing SKU are ignored and no SKU
                                    // is created.
                                    if (alp.SkuPriceList != null && info.SkuPriceList != null)
                                    {
                                        foreach (AliProductSkuPrice ASKUP in alp.SkuPriceList)
                                        {
                                            long[] PricePropertys = new long[ASKUP.SkuPropertyList.Count];
                                            for (int i = 0; i < ASKUP.SkuPropertyList.Count; i++)
                                            {
                                                // The existing SKU's value IDs are collected and
                                                // sorted ascending, so a sheet row matches only when
                                                // its PricePropertys list holds the same IDs in
                                                // ascending order.
                                                PricePropertys[i] = long.Parse(ASKUP.SkuPropertyList[i].AttrValueId.ToString());
                                            }
                                            Array.Sort(PricePropertys);
                                            foreach (CustomColumn Info in info.SkuPriceList)
                                            {
                                                if (Info.PricePropertys != null && PricePropertys.SequenceEqual(Info.PricePropertys))
                                                {
                                                    // Price and discount-price parse errors are
                                                    // discarded here, leaving the old value. A bad stock
                                                    // value below still throws and ends the import.
                                                    try
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(Info.Property_Price))
                                                        {
                                                            ASKUP.SkuPrice = double.Parse(Info.Property_Price);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(Info.Property_SkuDiscountPrice))
                                                        {
                                                            ASKUP.SkuDiscountPrice = double.Parse(Info.Property_SkuDiscountPrice);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(Info.Property_IpmSkuStock))
                                                    {
                                                        ASKUP.IpmSkuStock = long.Parse(Info.Property_IpmSkuStock);
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(Info.Property_Sku))
                                                    {
                                                        ASKUP.SkuCode = Info.Property_Sku;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    //重新写入
                                    Product.EnsureInstance(currentShop, false).EnsureLocalLatest(alp, false);//写入本地库
                                    // The list only feeds the success count in the final message.
                                    AliProducts.Add(alp);
                                }
                                else
                                {
                                    MessageBoxHelper.ShowMessage(string.Format("本地ID {0} 的产品不存在", info.ID));
                                }
                            }
                        }
                        task.Message = String.Format("已成功修改{0}个产品", AliProducts.Count);
                    }

                    else
                    {
                        // A Guid mismatch stops the import before any product is read or changed.
                        task.Message = "导入修改失敗，该导入只能修改本地数据";
                    }
                }
                catch (Exception ex)
                {
                    // Every failure inside the try, including the ID-0 ordering error, ends up
                    // only as a message box; task.Message keeps whatever it last said.
                    MessageBoxHelper.ShowMessage(ex.Message);
                }

            }
        }
        /// <summary>
        /// 系统属性修改，和规格类目属性不一样
        /// </summary>
        /// <param name="propertyListCC"></param>
        /// <returns></returns>
        private ReadOnlyCollection<AliProductProperty> PropertyListParse(string propertyListCC)
        {
            if (propertyListCC != null && propertyListCC != "null")
            {
                var list = new List<AliProductProperty>();
                var arr = JArray.Parse(propertyListCC);
                foreach (var item in arr)
                {
                    var jobj = JObject.Parse(item.ToString());
                    var attrId = jobj["AttrId"].ToString();
                    var attrValueID = jobj["AttrValueId"].ToString();
                    var attrValue = jobj["AttrValue"].ToString();
                    var attrValueUnit = (jobj["AttrValueUnit"] == null) ? null : jobj["AttrValueUnit"].ToString();
                    // Entries without an attribute ID, or with neither a value ID nor a text
                    // value, are dropped without error.
                    if (!string.IsNullOrWhiteSpace(attrId))
                    {
                        AliProductProperty apc = null;
                        // A value ID is preferred over free text:
                        // {"AttrId":"2","AttrValueId":"10"} gives an ID pair. An empty AttrValueId
                        // with AttrValue "cotton" gives a text value, and only that text form
                        // takes the unit.
                        if (!string.IsNullOrWhiteSpace(attrValueID))
                        {
                            apc = new AliProductProperty(long.Parse(attrId), long.Parse(attrValueID));
                        }
                        else if (!string.IsNullOrWhiteSpace(attrValue))
                        {
                            apc = new AliProductProperty(long.Parse(attrId), attrValue);
                            apc.AttrValueUnit = attrValueUnit;
                        }
                        if (apc != null)
                        {
                            list.Add(apc);
                        }
                    }
                }
                return new ReadOnlyCollection<AliProductProperty>(list);
            }
            return null;
        }

        /// <summary>
        /// AE自定义属性
        /// </summary>
        /// <param name="customPropertyListCC"></param>
        /// <returns></returns>
        private ReadOnlyCollection<AliProductCustomProperty> Customs(string customPropertyListCC)
        {
            if (customPropertyListCC != null)
            {
                string[] CPLcc = customPropertyListCC.Split('\n');
                if(CPLcc != null)
                {
                    List<AliProductCustomProperty> alpCP = new List<AliProductCustomProperty>();
                    foreach(string Cus in CPLcc)
                    {
                        if (Cus.Contains(":"))
                        {
                            AliProductCustomProperty alpC = new AliProductCustomProperty();
                            alpC.Name = Cus.Split(':')[0];
                            alpC.Value = Cus.Split(':')[1];
                            alpCP.Add(alpC);
                        }
                    }
                    // The list is always created, so a cell with no usable lines returns an empty
                    // collection, not null, which clears the product's custom properties.
                    if(alpCP != null)
                    {
                        return new ReadOnlyCollection<AliProductCustomProperty>(alpCP);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 主图路径赋值
        /// </summary>
        /// <param name="imagesCC"></param>
        /// <returns></returns>
        private AliProductImage[] Image(string imagesCC)
        {
            if (imagesCC != null)
            {
                return AliProductImage.Create(imagesCC.Split(','));
            }
            return null;
        }
        /// <summary>
        /// 分组修改
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        private SortReadOnlyCollection<long> GroupIds(string[] v)
        {
            if (v != null)
            {
                long[] data = new long[v.Length];
                for (int i = 0; i < v.Length; i++)
                {
                    if (v != null)
                    {
                        data[i] = long.Parse(v[i]);
                    }
                }
                SortReadOnlyCollection<long> material = new SortReadOnlyCollection<long>(data.ToList());
                if (material != null)
                {
                    return material;
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// 这两个类是贴合产品导入，获取源连接，根据前缀分别保存
        /// </summary>
        private class CustomColumn
        {
            /// <summary>
            /// The attribute value IDs of one SKU. They are compared in order against the SKU's
            /// sorted value IDs, and null on a product row means its spec cells apply to the
            /// product itself.
            /// </summary>
            public long[] PricePropertys { get; set; }
            public string Property_IpmSkuStock { get; set; }
            public string Property_Price { get; set; }
            public string Property_SkuDiscountPrice { get; set; }
            public string Property_Sku { get; set; }
        }
        /// <summary>
        /// 这两个类是用来储存导入的数据的。方便根据自己的需求来该产品
        /// </summary>
        private class CustomColumns
        {
            public string PropertyListCC { get; set; }
            public string CustomPropertyListCC { get; set; }
            public string FreightTemplateId { get; set; }
            /// <summary>
            /// The local product ID; 0 marks a continuation row holding another SKU of the product
            /// above.
            /// </summary>
            public int ID { get; set; }
            public string Subject { get; set; }
            public string PackageTypeCC { get; set; }
            public string ImagesCC { get; set; }
            public string CategoryId { get; set; }
            public string GroupIdsCC { get; set; }
            public string UnitID { get; set; }
            public string AliProductSource { get; set; }
            public string DeliveryTimeCC { get; set; }
            public string IsBulk { get; set; }
            public string BulkOrder { get; set; }
            public string BulkDiscount { get; set; }
            public string SkuCode { get; set; }
            public string GrossWeight { get; set; }
            public string Retailprice { get; set; }
            public string MinDiscountPrice { get; set; }
            public string PackageLength { get; set; }
            public string PackageWidth { get; set; }
            public string PackageHeight { get; set; }
            public string WsValidNum { get; set; }
            public string IpmSkuStock { get; set; }
            /// <summary>
            /// Only the first row's value is compared with the hash built from Guid.txt and the
            /// shop.
            /// </summary>
            public string Guid { get; set; }
            public string LotNum { get; set; }
            /// <summary>
            /// Not read from the sheet; filled during the row merge with the SKU rows that belong
            /// to this product.
            /// </summary>
            public List<CustomColumn> SkuPriceList { get; set; }
            public string WhiteBaseMap { get; set; }
            public string SceneMap { get; set; }
        }

    }
}
