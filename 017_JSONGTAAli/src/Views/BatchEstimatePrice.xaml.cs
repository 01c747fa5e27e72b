/*
 * Holds the code-behind for a dialog that estimates prices for a batch of products or SKUs, and
 * for exporting and importing those estimates as spreadsheets. The constructor builds a
 * BatchEstimatePriceViewModel, and every handler drives that view model: batch fill, save, export
 * and import each set IsWaiting and WaitMessage, then run through ThreadProxy.Execute. The
 * estimate type and the SKU flag decide which value columns exist. The export column titles, the
 * switch in ExcelColumnForProduct_Price and the import mapping all use the same literal titles, so
 * an exported sheet can be read back in.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchEstimatePrice.xaml 的交互逻辑
    /// </summary>
    public partial class BatchEstimatePrice : BaseWindow
    {

        /// <summary>
        /// One row read back from an imported sheet. Its property names match the target names in
        /// GetExcelMappingColumn. The values are kept as strings so that each one can be parsed on
        /// its own, and a cell that does not parse leaves the estimate unchanged.
        /// </summary>
        class CustomColumns
        {
            public int ProId { get; set; }
            public string SkuId { get; set; }
            public string CostProfitRatio { get; set; }
            public string FixedProfit { get; set; }
            public string SellingProfit { get; set; }
            public string Commission { get; set; }
            public string Cost { get; set; }
            public string Freight { get; set; }
        }

        BatchEstimatePriceViewModel _viewModel = null;
        /// <summary>
        /// Set once in the constructor. It adds the SKU id column to both the export and the import
        /// mapping, and it makes imported rows match on SKU as well as product id.
        /// </summary>
        bool _isSku = false;

        public BatchEstimatePrice(JSON.GTA.Ali.BLL.Product productBLL, SelectEstimateType estimateType, AliProductItem[] productItems, bool isSku)
        {
            this.InitializeComponent();
            _isSku = isSku;
            // The same view model instance is the binding source and the object every handler
            // below changes.
            this.DataContext = _viewModel = new BatchEstimatePriceViewModel(productBLL, estimateType, productItems, isSku);
        }


        private void BatchInput_Click(object sender, RoutedEventArgs e)
        {
            // Turns on the batch-edit state; Cancel_Click and a successful Input_Click turn it off
            // again.
            _viewModel.IsBtEdit = true;
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the exchange-rate window as a modal child of this dialog.
            var window = new JSON.GTA.ControlLibrary.ExchangeRate
            {
                Owner = this,
            };
            window.ShowDialog();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsBtEdit = false;
        }

        private void Input_Click(object sender, RoutedEventArgs e)
        {
            // The wait flags are cleared only in the completion callback, after SetValue has
            // finished or failed.
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在批量填充数据，请稍后...";
            ThreadProxy.Execute(() =>
            {
                _viewModel.SetValue();
            }, result =>
            {
                _viewModel.IsWaiting = false;
                _viewModel.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // Batch editing is left only on success, so after an error the user can correct
                // the batch values and try again.
                _viewModel.IsBtEdit = false;
            }
            );
        }

        private void cmbShipping_SelectionChaged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A zero or negative id means no freight template is chosen, so the country list is
            // left as it was.
            if (_viewModel.BtSelectFreightId > 0)
            {
                var product = OrderLogisticsRuleBLL.CreateInstances().Freights.FirstOrDefault(s => s.SeqId == _viewModel.BtSelectFreightId);
                // Repeated country codes across freight items collapse to one, e.g. items for US,
                // US, FR give [US, FR].
                _viewModel.BtCountrys = product.LogisticsFreightItems.Select(s => s.CountryCode).Distinct().ToArray();
            }
        }

        private void CommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The hyperlink carries the row in CommandParameter and the country shipping cost in
            // Tag. Both must have the expected types before the row's selected country is changed.
            var link = (System.Windows.Documents.Hyperlink)e.OriginalSource;
            var itemData = link.CommandParameter as EstimateModel;
            var costShipping = link.Tag as CountryShippingCost;
            if (itemData != null && costShipping != null)
            {
                itemData.SelectCountryCode = costShipping.CountryCode;
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and reports false to the caller.
            this.DialogResult = false;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在将估算价格保存到产品中，请稍后...";
            // DialogResult becomes true only when Save raises no error; after an error the window
            // stays open and shows the message.
            ThreadProxy.Execute(() =>
            {
                _viewModel.Save();
            }, result =>
            {
                _viewModel.IsWaiting = false;
                _viewModel.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                this.DialogResult = true;
            });
        }


        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // The local serial number column always comes first because the import matches rows on
            // it.
            var exportColumn = new List<JSON.GTA.Excel.ExportColumn>() {
                new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String){  Title="本地序号（不可修改）",                   IsSelected=true},
            };

            if (_isSku)
            {
                exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "规格属性ID（不可修改）", IsSelected = true });
            }

            exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "标题", IsSelected = true });
            exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "Sku", IsSelected = true });

            // The cost_fixed and cost_temp types export cost profit and fixed profit; every other
            // type exports selling profit. For example, sell_fixed gives selling profit plus
            // freight, and cost_temp gives both cost columns but no freight.
            if (_viewModel.EstimateType == SelectEstimateType.cost_fixed || _viewModel.EstimateType == SelectEstimateType.cost_temp)
            {
                exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "成本利润", IsSelected = true });
                exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "固定利润", IsSelected = true });
            }
            else
            {
                exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "销售利润", IsSelected = true });
            }


            exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "平台佣金", IsSelected = true });
            exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "采购成本", IsSelected = true });

            // Only the cost_fixed and sell_fixed types carry a freight cost column.
            if (_viewModel.EstimateType == SelectEstimateType.cost_fixed || _viewModel.EstimateType == SelectEstimateType.sell_fixed)
            {
                exportColumn.Add(new JSON.GTA.Excel.ExportColumn(ExcelColumnType.String) { Title = "运费成本", IsSelected = true });
            }

            this.Excel_fresh(
              new ExportSheet(ExportDataSource.All, exportColumn.ToArray()),
              _viewModel.Datas.ToArray());
        }

        /// <summary>
        /// Writes the models to the file the user picks. Cancelling the dialog does nothing, and
        /// the wait state is cleared in the callback whether or not the export fails.
        /// </summary>
        public void Excel_fresh(ExportSheet sheet, EstimateModel[] models)
        {
            string saveFile;
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out saveFile))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在导出数据，请稍后...";
                ThreadProxy.Execute(() =>
                {
                    // FileMode.Create replaces any existing file with the same name.
                    using (var stream = new FileStream(saveFile, FileMode.Create))
                    {
                        // The extension picks the workbook format, for example .xlsx or .xls,
                        // matching the dialog filters.
                        IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                        // A new empty dictionary is made for each export and handed to Export by
                        // ref.
                        var asisncDateStyles = new Dictionary<string, int>();
                        // If no column is selected, the file is still written, holding a workbook
                        // with no exported data.
                        if (sheet.SelectedColumns?.Length > 0)
                        {
                            sheet.Export(workbook, models, ref asisncDateStyles, ExcelColumnForProduct_Price);
                        }
                        workbook.Write(stream);
                        workbook.Close();
                    }
                }, (result) =>
                {
                    _viewModel.IsWaiting = false;
                    _viewModel.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    };
                });
            }
        }

        /// <summary>
        /// Maps a column title to the EstimateModel property it reads. The titles must match the
        /// ones built in Export_Click exactly, and any other title throws.
        /// </summary>
        private ExcelColumn<EstimateModel> ExcelColumnForProduct_Price(JSON.GTA.Excel.ExportColumn arg)
        {
            switch (arg.Title)
            {
                case ("本地序号（不可修改）"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.ProId);
                case ("规格属性ID（不可修改）"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.SkuId);
                case ("标题"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.Title);
                case ("Sku"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.Sku);

                case ("成本利润"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.CostProfitRatio);
                case ("固定利润"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.FixedProfit);
                case ("销售利润"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.SellingProfit);

                case ("平台佣金"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.Commission);
                case ("采购成本"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.Cost);
                case ("运费成本"):
                    return new ExcelColumn<EstimateModel>(arg, o => o.Freight);
            }

            throw new ArgumentOutOfRangeException("Id");
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.DefaultExt = "*.csv;*.xls;*.xlsx";
            fileDialog.Filter = "Excel (*.csv;*.xlsx)|*.csv;*.xlsx";
            fileDialog.Multiselect = false;
            bool? dialogReult = fileDialog.ShowDialog();
            if (dialogReult.HasValue && dialogReult.Value == true)
            {
                // The data packet only checks whether the chosen file can be imported. If it
                // cannot, the user sees the message in the else branch and nothing is loaded.
                RegionalPricingDataPacket dataPacket = new RegionalPricingDataPacket();
                if (dataPacket.CanImprot(fileDialog.FileName))
                {
                    _viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = "正在导入数据，请稍后...";
                    ThreadProxy.Execute(() =>
                    {
                        // The mapping dialog pairs sheet columns with CustomColumns properties. A
                        // null result skips the update but still clears the wait flags below.
                        Tuple<List<ExcelMappingColumn>, DataTable> tupleSource = JSON.GTA.ControlLibrary.ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportExcelData", fileDialog.FileName, Visibility.Hidden, "");

                        if (tupleSource != null)
                        {
                            ImportExcelBLL inputBLL = new ImportExcelBLL();
                            var iDatas = inputBLL.GetTableSource<CustomColumns>(tupleSource.Item1, tupleSource.Item2);

                            // Each imported row updates at most one existing estimate. Rows whose
                            // ids match nothing are ignored, and no new estimates are added.
                            for (var j = 0; j < iDatas.Length; j++)
                            {
                                var iData = iDatas[j];
                                EstimateModel estModel = null;
                                // With a SKU id, the row must match both product and SKU. Without
                                // one, it takes the first estimate for that product.
                                if (iData.SkuId != null)
                                {
                                    estModel = _viewModel.Datas.FirstOrDefault(s => s.ProId == iData.ProId && s.SkuId == iData.SkuId);
                                }
                                else
                                {
                                    estModel = _viewModel.Datas.FirstOrDefault(s => s.ProId == iData.ProId);
                                }

                                if (estModel != null)
                                {
                                    // d is reused for each field, and a field is assigned only
                                    // when its own parse succeeds. For example, a blank Freight
                                    // cell keeps the current freight while a Cost of "12.5" sets
                                    // Cost to 12.5.
                                    double d;
                                    if (double.TryParse(iData.Commission, out d))
                                    {
                                        estModel.Commission = d;
                                    }

                                    if (double.TryParse(iData.CostProfitRatio, out d))
                                    {
                                        estModel.CostProfitRatio = d;
                                    }

                                    if (double.TryParse(iData.FixedProfit, out d))
                                    {
                                        estModel.FixedProfit = d;
                                    }


                                    if (double.TryParse(iData.SellingProfit, out d))
                                    {
                                        estModel.SellingProfit = d;
                                    }

                                    if (double.TryParse(iData.Cost, out d))
                                    {
                                        estModel.Cost = d;
                                    }

                                    if (double.TryParse(iData.Freight, out d))
                                    {
                                        estModel.Freight = d;
                                    }
                                }
                            }
                        }

                        // The wait flags are reset at the end of the work delegate itself, not in
                        // a completion callback.
                        _viewModel.IsWaiting = false;
                        _viewModel.WaitMessage = "";

                    });
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage("暂不支持该数据包或数据文件正在使用！");
                }
            }
        }

        /// <summary>
        /// Builds the import mapping from the same rules as Export_Click, using the same titles.
        /// Title and Sku are left out, so those exported columns are never read back. Estimates are
        /// found by ProId and SkuId.
        /// </summary>
        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {

            List<ExcelMappingColumn> listExcelMappingColumn = new List<ExcelMappingColumn>();
            // The ProId entry is the only one whose fourth argument is true.
            listExcelMappingColumn.Add(new ExcelMappingColumn("本地序号（不可修改）", ("ProId"), null, true, false, false, false));

            if (_isSku)
            {
                listExcelMappingColumn.Add(new ExcelMappingColumn("规格属性ID（不可修改）", ("SkuId"), null, false, false, false, false));
            }

            if (_viewModel.EstimateType == SelectEstimateType.cost_fixed || _viewModel.EstimateType == SelectEstimateType.cost_temp)
            {
                listExcelMappingColumn.Add(new ExcelMappingColumn("成本利润", ("CostProfitRatio"), null, false, false, false, true));
                listExcelMappingColumn.Add(new ExcelMappingColumn("固定利润", ("FixedProfit"), null, false, false, false, true));
            }
            else
            {
                listExcelMappingColumn.Add(new ExcelMappingColumn("销售利润", ("SellingProfit"), null, false, false, false, true));
            }

            listExcelMappingColumn.Add(new ExcelMappingColumn("平台佣金", ("Commission"), null, false, false, false, true));
            listExcelMappingColumn.Add(new ExcelMappingColumn("采购成本", ("Cost"), null, false, false, false, true));

            // Freight is mapped only for the cost_fixed and sell_fixed types, just as in the
            // export.
            if (_viewModel.EstimateType == SelectEstimateType.cost_fixed || _viewModel.EstimateType == SelectEstimateType.sell_fixed)
            {
                listExcelMappingColumn.Add(new ExcelMappingColumn("运费成本", ("Freight"), null, false, false, false, true));
            }

            return listExcelMappingColumn;
        }
    }
}
