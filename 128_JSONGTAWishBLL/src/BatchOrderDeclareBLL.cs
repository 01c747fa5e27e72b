/*
 * Keeps one object per shop, holding a list of product customs declarations that is loaded from
 * the order DAL by SKU and can be round-tripped through an Excel sheet with seven fixed columns.
 * GetDeclareInfoByWishProductListNotRepeat must run first, because ImportCustomInfoExcel and
 * SaveData both walk DeclareList, and a null list makes them throw. Import reads the first sheet
 * into a string DataTable through GenerateDataFromExcel and then copies each row onto the items
 * with the same SKU. ExportData writes any array of declarations in the same column order.
 * Property setters raise PropertyChanged so bound views refresh.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.IDAL;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using JSON.GTA.Wish.APIFactory;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;
#endregion

namespace JSON.GTA.Wish.BLL
{
    public class BatchOrderDeclareBLL:INotifyPropertyChanged
    {
        /// <summary>
        /// Cache keyed by ShopId and filled only by CreateInstances under a lock. Nothing shown
        /// here removes entries, so each shop's object lives for the whole process.
        /// </summary>
        private static readonly Dictionary<long, BatchOrderDeclareBLL> _instances = new Dictionary<long, BatchOrderDeclareBLL>();
        /// <summary>
        /// Replaced by GetDeclareInfoByWishProductListNotRepeat; read by ImportCustomInfoExcel and
        /// SaveData.
        /// </summary>
        private ObservableCollection<ProductDeclare> _declareList;
        private int _selectSkuQuantity;
        private IOrderDAL orderDAL;
        public BatchOrderDeclareBLL(OnlineShop currentShop)
        {
            // The DAL is chosen once per shop, so every load and save of this object goes to that
            // shop's store.
            this.orderDAL = DALFactory.CreateOrderDAL(currentShop);
        }
        public ObservableCollection<ProductDeclare> DeclareList
        {
            get { return this._declareList; }
            set
            {
                // Compares by reference, so assigning the same collection again raises no event.
                if (this._declareList != value)
                {
                    this._declareList = value;
                    this.OnPropertyChanged("DeclareList");
                }
            }
        }

        public int SelectSkuQuantity
        {
            get { return _selectSkuQuantity; }
            set 
            { 
                // Raises the event only on a real change.
                if(_selectSkuQuantity!=value)
                {
                    _selectSkuQuantity = value;
                    this.OnPropertyChanged("SelectSkuQuantity");
                }
            }
        
        }

        public List<ProductDeclare> GetDeclareInfoByWishProductListNotRepeat(List<string> listSku)
        {
            List<string> nullSku = new List<string>();
            
            //判断是否重复
            List<ProductDeclare> productDeclareInfos = new List<ProductDeclare>();
            // The DAL may return several declarations for one SKU, which is why the loop below
            // keeps only the first.
            List<ProductDeclare> productDeclareInfos1 = orderDAL.LoadOrderDeclare(listSku);
            foreach (var item in productDeclareInfos1)
            {
                // Linear search per item, so this is quadratic in the result size. For DAL output
                // A, B, A the result is A, B, and the second A goes to nullSku.
                if (productDeclareInfos.FirstOrDefault(p => p.SKU == item.SKU) == null)
                {
                    productDeclareInfos.Add(item);
                }
                else
                {
                    nullSku.Add(item.SKU);
                }
            }


            // A new collection is created, so bindings get one DeclareList change rather than
            // per-item events. The returned list holds the same objects.
            this.DeclareList = new ObservableCollection<ProductDeclare>(productDeclareInfos);
            return productDeclareInfos;
        }


        public void ImportCustomInfoExcel(string fileUrl)
        {
            var books= ExcelHelper.ReadTemplateWorkbook(fileUrl);
            DataTable objData = GenerateDataFromExcel(books);
            List<ProductDeclare> listNotValue = new List<ProductDeclare>();
            //检查数据是否存在相同的
            ProductDeclare currentDeclare;
            for (int i = 0; i < objData.Rows.Count; i++)
            {
                currentDeclare = new ProductDeclare();
                // Columns are read by index. Index 0 to 6 follow GetExcelHead's order because
                // GenerateDataFromExcel builds the table in that order.
                currentDeclare.SKU = objData.Rows[i][0].ToString();
              
                    // Updates every item with a matching SKU. Sheet rows whose SKU is not in
                    // DeclareList are skipped without notice.
                    foreach (var item in DeclareList)
                    {
                        if (item.SKU == currentDeclare.SKU)
                        {
                            item.DeclarePrice = Convert.ToDouble(objData.Rows[i][1].ToString());
                            item.DeclareWeight = Convert.ToDouble(objData.Rows[i][2].ToString());
                            item.DeclareCost = Convert.ToDouble(objData.Rows[i][3].ToString());
                            item.DeclareTradeNameCN = objData.Rows[i][4].ToString();
                            item.DeclareTradeName = objData.Rows[i][5].ToString();
                            item.DeclareRemark = objData.Rows[i][6].ToString();

                        }
                    }
            }
          
        }




        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            DataTable table = new DataTable("importTable");
            ISheet sheetData = workbook.GetSheetAt(0);
            #region 检查该excel中的表头是否
            List<string> columns = new List<string>();
            List<string> templateColumns = this.GetExcelHead();
            // Header names come from row 0 and are trimmed on both sides of the comparison.
            foreach (var headerCell in sheetData.GetRow(0).Cells)
            {
                columns.Add(headerCell.StringCellValue.Trim());
            }
            foreach (string templateColumn in templateColumns)
            {
                // This check only proves each template header exists somewhere. Data is still
                // mapped by position, so the sheet's columns must be in template order.
                if (!columns.Contains(templateColumn.Trim()))
                {
                    throw new Exception(string.Format(WishLang.NotFoundTheColumn, templateColumn));
                }
            }
            #endregion
            foreach (string templateColumn in templateColumns)
            {
                DataColumn dataColumn = new DataColumn(templateColumn, typeof(string));
                table.Columns.Add(dataColumn);
            }

            // Starts at 1 to skip the header. The bound is the count of physical rows, so the data
            // rows are assumed to be contiguous.
            for (int i = 1;i<sheetData.PhysicalNumberOfRows;i++)
            {
                int cellIndex = 0;
                IRow row = sheetData.GetRow(i);
                if (row != null)
                {
                    // LastCellNum is one past the last cell index. It is capped at the seven
                    // template columns, so extra columns are ignored.
                    int cellCount = row.LastCellNum;
                    if(cellCount>templateColumns.Count)
                    {
                        cellCount = templateColumns.Count;
                    }
                    if (cellCount > 0)
                    {
                        DataRow rowData = table.NewRow();
                        for (int j = 0; j < cellCount; j++)
                        {
                            ICell currentCell = row.GetCell(j);
                            if (currentCell == null)
                            {
                                // Advances cellIndex anyway so later cells stay aligned with their
                                // columns. The skipped field stays DBNull.
                                cellIndex++;
                                continue;
                            }
                            else
                            {
                                try
                                {
                                    switch (currentCell.CellType)
                                    {
                                        case CellType.Boolean:
                                            // Every column is typed string, so the DataTable
                                            // stores the text form of booleans and numbers.
                                            rowData[templateColumns[cellIndex]] = currentCell.BooleanCellValue;
                                            break;
                                        case CellType.Error:
                                            rowData[templateColumns[cellIndex]] = currentCell.ErrorCellValue;
                                            break;
                                        case CellType.Numeric:
                                            rowData[templateColumns[cellIndex]] = currentCell.NumericCellValue;
                                            break;
                                        case CellType.String:
                                            rowData[templateColumns[cellIndex]] = currentCell.StringCellValue;
                                            break;
                                        case CellType.Formula:
                                            // A formula is read as its numeric result. If the
                                            // result is text, this throws, and the catch falls
                                            // back to StringCellValue.
                                            rowData[templateColumns[cellIndex]] = currentCell.NumericCellValue;
                                            break;
                                        default:
                                            rowData[templateColumns[cellIndex]] = currentCell.StringCellValue;
                                            break;
                                    }
                                }
                                catch
                                {
                                    // If StringCellValue also throws here, the exception leaves
                                    // the method and the import stops.
                                    rowData[templateColumns[cellIndex]] = currentCell.StringCellValue;
                                }
                                cellIndex++;
                            }
                        }
                        table.Rows.Add(rowData);
                    }
                }
            }
            return table;
        }

        public List<string> GetExcelHead()
        {

            // The order of these names fixes the column indexes used by import. It must match
            // GenerateHead, which repeats the same list.
            return new List<string> { "SKU码", "报关价格", "报关重量", "成本", "报关品名中文", "报关品名英文", "备注" };
        }

        public void ExportData(string file,ProductDeclare[] products)
        {
            // An existing file is removed first, so a failed write below leaves no file at all.
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            try
            {
                HSSFWorkbook workbook = new HSSFWorkbook();
                ExcelHelper.InitializeWorkbook(workbook);
                ISheet s1 = workbook.CreateSheet("Sheet1");
                this.GenerateHead(s1);
                // Row 0 holds the header, hence i + 1.
                for (int i = 0; i < products.Count(); i++)
                {
                    IRow row = s1.CreateRow(i + 1);
                    row.CreateCell(0).SetCellValue(products[i].SKU);
                    row.CreateCell(1).SetCellValue(products[i].DeclarePrice.ToString());
                    row.CreateCell(2).SetCellValue(products[i].DeclareWeight.ToString());
                    row.CreateCell(3).SetCellValue(products[i].DeclareCost.ToString());
                    row.CreateCell(4).SetCellValue(products[i].DeclareTradeNameCN);
                    row.CreateCell(5).SetCellValue(products[i].DeclareTradeName);
                    row.CreateCell(6).SetCellValue(products[i].DeclareRemark);

                }
                // Any exception during building or writing is swallowed, so the caller gets no
                // sign of failure.
                ExcelHelper.WriteToFile(workbook, file);
            }
            catch
            {
                
            }

        }
        
        /// <summary>
        /// Writes the same seven headers as GetExcelHead into row 0, one per cell.
        /// </summary>
        private void GenerateHead(ISheet s1)
        {
            List<string> exportHeads = new List<string>();
            exportHeads.Add("SKU码");
            exportHeads.Add("报关价格");
            exportHeads.Add("报关重量");
            exportHeads.Add("成本");
            exportHeads.Add("报关品名中文");
            exportHeads.Add("报关品名英文");
            exportHeads.Add("备注");
            IRow row = s1.CreateRow(0);
            for (int i = 0; i < exportHeads.Count; i++)
            {
                row.CreateCell(i).SetCellValue(exportHeads[i]);
            }
        }
        
        public void SaveData()
        {
            // Sends the whole list, including items that import did not touch.
            orderDAL.SaveOrderDeclare(DeclareList.ToArray());
        }

        public ProductDeclare GetProductDeclareBySku(string sku)
        {
            return orderDAL.GetProductDeclareBySku(sku);
        }

        public static BatchOrderDeclareBLL CreateInstances(OnlineShop currentShop)
        {
            BatchOrderDeclareBLL instances;
            // The lock makes the lookup and insert atomic when callers run on several threads.
            lock (_instances)
            {
                // A later call with the same ShopId returns the cached object even for a different
                // OnlineShop instance, so its DAL stays the first one made.
                if (!_instances.TryGetValue(currentShop.ShopId,out instances))
                {
                    instances = new BatchOrderDeclareBLL(currentShop);
                    _instances[currentShop.ShopId] = instances;
                }
            }
            return instances;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raises the event only if someone has subscribed, passing the given property name.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
