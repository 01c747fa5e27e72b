/*
 * Manages customs declaration data per SKU for one shop: price, weight, Chinese and English trade
 * names, and a remark. It exposes DeclareList and a selected-SKU count, both raising
 * PropertyChanged for UI binding. Declarations load through the product data layer, export to a
 * six-column .xls sheet, re-import from one, and save back. Saving can also copy the new values
 * into the orders of given invoices and refresh the order logic's cached invoices. Import and save
 * work only on entries already in DeclareList, so it must be set first. CreateInstances caches one
 * instance per shop id.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.IDAL;
using JSON.GTA.Wish.Entity;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;


#endregion

namespace JSON.GTA.Wish.BLL
{
    public class ProductDeclareBLL : INotifyPropertyChanged
    {
        private IProductDAL productDAL;
        private IOrderDAL _dal;
        /// <summary>
        /// Keyed by ShopId, so two shop objects with the same id share one instance.
        /// </summary>
        private static readonly Dictionary<long, ProductDeclareBLL> _instances = new Dictionary<long, ProductDeclareBLL>();
        private ObservableCollection<ProductDeclare> _declareList;
        private int _selectSkuQuantity;
        public ProductDeclareBLL(OnlineShop currentShop)
        {
            this._dal = DALFactory.CreateOrderDAL(currentShop);
            this.productDAL = DALFactory.CreateProductDAL(currentShop);
        }

        public ObservableCollection<ProductDeclare> DeclareList
        {
            get
            {
                return this._declareList;
            }
            set
            {
                // Raises a change only when a different collection is assigned; editing items
                // inside the collection raises nothing here.
                if (this._declareList != value)
                {
                    this._declareList = value;
                    this.OnPropertyChanged("DeclareList");
                }
            }
        }

        public int SelectSkuQuantity
        {
            get
            {
                return this._selectSkuQuantity;
            }
            set
            {
                if (this._selectSkuQuantity != value)
                {
                    this._selectSkuQuantity = value;
                    this.OnPropertyChanged("SelectSkuQuantity");
                }
            }
        }

        /// <summary>
        /// Keeps the first record for each SKU in load order, using a linear search per item.
        /// Example: loaded [A1, B, A2] gives [A1, B].
        /// </summary>
        public List<ProductDeclare> GetDeclareInfoByWishProductListNotRepeat(List<string> listSku)
        {
            List<ProductDeclare> list = new List<ProductDeclare>();

            foreach (var item in this.productDAL.LoadProductDeclare(listSku))
            {
                if (list.FirstOrDefault(p => p.SKU == item.SKU) == null)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        public ProductDeclare GetProductDeclareBySku(string sku)
        {
            return this.productDAL.GetProductDeclareBySku(sku);
        }

        #region 导入导出

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="fileUrl"></param>
        public void ImportCustomInfoExcel(string fileUrl)
        {
            var wk = ExcelHelper.ReadTemplateWorkbook(fileUrl);

            var dtInfo = GenerateDataFromExcel(wk);

            var list = new List<ProductDeclare>();

            ProductDeclare record;
            for (int i = 0; i < dtInfo.Rows.Count; i++)
            {
                record = new ProductDeclare();
                record.SKU = dtInfo.Rows[i][0].ToString();
                foreach (var item in DeclareList)
                {
                    if (item.SKU == record.SKU)
                    {
                        item.DeclarePrice = Convert.ToDouble(dtInfo.Rows[i][1].ToString());
                        item.DeclareWeight = Convert.ToDouble(dtInfo.Rows[i][2].ToString());
                        item.DeclareTradeNameCN = dtInfo.Rows[i][3].ToString();
                        item.DeclareTradeName = dtInfo.Rows[i][4].ToString();
                        item.DeclareRemark = dtInfo.Rows[i][5].ToString();
                    }
                }
            }
        }

        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            // Reads the first sheet, with row 0 as the header and later rows as data, into a table
            // of string columns named by GetExcelHead.
            DataTable dataTable = new DataTable("importTable");
            ISheet sheet1 = workbook.GetSheetAt(0);

            // header
            List<string> existingHead = new List<string>();
            foreach (ICell cell in sheet1.GetRow(0).Cells)
            {
                existingHead.Add(cell.StringCellValue.Trim());
            }

            List<string> newHead = GetExcelHead();
            foreach (string h in newHead)
            {
                // Every expected header must appear somewhere in row 0, in any order, and extra
                // headers are allowed. Data cells are still read by position in GetExcelHead
                // order.
                if (!existingHead.Contains(h.Trim()))
                {
                    throw new Exception(string.Format(WishLang.NotFoundTheColumn, h));
                }
            }

            foreach (string str in this.GetExcelHead())
            {
                DataColumn column = new DataColumn(str, typeof(string));
                dataTable.Columns.Add(column);
            }

            // data
            for (int j = 1; j < sheet1.PhysicalNumberOfRows; j++)
            {
                int columnIndex = 0;
                IRow row = sheet1.GetRow(j);
                if (row != null)
                {
                    // LastCellNum is one past the last cell index; capping it at six drops any
                    // columns beyond the expected ones.
                    int cellCount = row.LastCellNum;
                    if (cellCount > newHead.Count)
                    {
                        cellCount = newHead.Count;
                    }

                    if (cellCount > 0)
                    {
                        var newRow = dataTable.NewRow();
                        for (int k = 0; k < cellCount; k++)
                        {
                            var cell = row.GetCell(k);
                            // A missing cell leaves its column DBNull but still advances
                            // columnIndex, so later cells keep their positions.
                            if (cell == null)
                            {
                                columnIndex++;
                                continue;
                            }

                            try
                            {
                                var cellType = cell.CellType;
                                // Values land in string columns, so a numeric 12.5 is stored as
                                // "12.5". A formula is read as a number, and one that yields text
                                // throws and falls back to the catch.
                                switch (cellType)
                                {
                                    case CellType.Boolean:
                                        newRow[newHead[columnIndex]] = cell.BooleanCellValue;
                                        break;
                                    case CellType.Error:
                                        newRow[newHead[columnIndex]] = cell.ErrorCellValue;
                                        break;
                                    case CellType.Numeric:
                                        newRow[newHead[columnIndex]] = cell.NumericCellValue;
                                        break;
                                    case CellType.String:
                                        newRow[newHead[columnIndex]] = cell.StringCellValue;
                                        break;
                                    case CellType.Formula:
                                        newRow[newHead[columnIndex]] = cell.NumericCellValue;
                                        break;
                                    default:
                                        newRow[newHead[columnIndex]] = cell.StringCellValue;
                                        break;
                                }
                            }
                            catch
                            {
                                // Falls back to the cell's string value; if that read also throws,
                                // the exception leaves the method.
                                newRow[newHead[columnIndex]] = cell.StringCellValue;
                            }

                            columnIndex++;
                        }
                        dataTable.Rows.Add(newRow);
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Order matters: import reads columns 0 to 5 by these positions, and GenerateHead writes
        /// the same six names.
        /// </summary>
        public List<string> GetExcelHead()
        {
            return new List<string>()
            {
                "SKU码",
                "报关价格",
                "报关重量",
                "报关品名中文",
                "报关品名英文",
                "备注"
            };
        }

        /// <summary>
        /// An existing file is deleted before writing. Any later exception is swallowed, so a
        /// failed export leaves no file and reports nothing.
        /// </summary>
        public void ExportData(string file, ProductDeclare[] products)
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            try
            {
                HSSFWorkbook workbook = new HSSFWorkbook();
                ExcelHelper.InitializeWorkbook(workbook);

                ISheet s1 = workbook.CreateSheet("Sheet1");

                GenerateHead(s1);

                for (int j = 0; j < products.Count(); j++)
                {
                    IRow row = s1.CreateRow(j + 1);
                    row.CreateCell(0).SetCellValue(products[j].SKU);
                    row.CreateCell(1).SetCellValue(products[j].DeclarePrice.ToString());
                    row.CreateCell(2).SetCellValue(products[j].DeclareWeight.ToString());
                    row.CreateCell(3).SetCellValue(products[j].DeclareTradeNameCN);
                    row.CreateCell(4).SetCellValue(products[j].DeclareTradeName);
                    row.CreateCell(5).SetCellValue(products[j].DeclareRemark);

                }
                ExcelHelper.WriteToFile(workbook, file);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Repeats the GetExcelHead names in the same order; the two lists must change together or
        /// exported files fail the import header check.
        /// </summary>
        private void GenerateHead(ISheet s1)
        {
            List<string> head = new List<string>();
            head.Add("SKU码");
            head.Add("报关价格");
            head.Add("报关重量");
            head.Add("报关品名中文");
            head.Add("报关品名英文");
            head.Add("备注");
            IRow row1 = s1.CreateRow(0);
            for (int i = 0; i < head.Count; i++)
            {
                row1.CreateCell(i).SetCellValue(head[i]);
            }
        }

        #endregion

        public void SaveData(WishInvoice[] data = null)
        {
            // With an empty DeclareList nothing is saved and the invoices are left untouched.
            if (this.DeclareList.Count == 0)
            {
                return;
            }

            this.productDAL.SaveProductDeclare(DeclareList.ToArray());

            // 修改报关信息后需同时修改填单表的报关信息
            if (data != null)
            {
                // Uses the order logic of AppContext.CurrentShop, not the shop this instance was
                // created with.
                OrderBLL orderbll = OrderBLL.CreateInstance(AppContext.CurrentShop);
                foreach (var invoice in data)
                {
                    foreach (var order in invoice.OrderList)
                    {
                        // Each order whose SKU has a declaration gets the five declare fields
                        // copied in and is saved under its invoice's sequence id.
                        var temp = this.DeclareList.FirstOrDefault(d => d.SKU == order.SKU);
                        if (temp != null)
                        {
                            order.DeclareCost = temp.DeclareCost;
                            order.DeclarePrice = temp.DeclarePrice;
                            order.DeclareTradeName = temp.DeclareTradeName;
                            order.DeclareTradeNameCN = temp.DeclareTradeNameCN;
                            order.DeclareWeight = temp.DeclareWeight;

                            this._dal.UpdateOrder(invoice.InvoiceSeqID, order);
                        }
                    }
                    // Every passed invoice is inserted or replaced in the order cache by
                    // InvoiceSeqID, even when none of its orders matched.
                    orderbll.Datas.InsertOrReplaceForThread(invoice, (i, k) => i.InvoiceSeqID == k.InvoiceSeqID);
                }
            }
        }

        public static ProductDeclareBLL CreateInstances(OnlineShop currentShop)
        {
            // Locks the shared dictionary so concurrent callers for one shop id get the same
            // instance.
            lock (ProductDeclareBLL._instances)
            {
                ProductDeclareBLL bLL;
                if (!ProductDeclareBLL._instances.TryGetValue(currentShop.ShopId, out bLL))
                {
                    bLL = new ProductDeclareBLL(currentShop);
                    ProductDeclareBLL._instances[currentShop.ShopId] = bLL;
                }
                return bLL;
            }
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
