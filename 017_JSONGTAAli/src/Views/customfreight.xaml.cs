/*
 * Window for editing the rows of one freight template, each row keyed by country code, start
 * weight and end weight. Rows arrive one at a time from the FreightEdit dialog, or in bulk from
 * the first sheet of an Excel file. Both paths go through FreightDataConvetr, which normalises the
 * country and then adds, overwrites or rejects a row whose key already exists. Saving hands
 * CustomFreightViewModel.Save to ThreadProxy.Execute, and DefaultCallBack closes the window only
 * on a true result. The country list in _datas is static, so the first window loads it and later
 * windows reuse it.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity.Logistics;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
using JSON.GTA.Ali.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using Microsoft.Win32;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 自定义运费模版
    /// </summary>
    public partial class CustomFreight : BaseWindow
    {
        #region - Field -
        /// <summary>
        /// Bundled blank template under the executable's Platforms/Ali/Setting folder, copied out
        /// by DownloadCustomTemplate_Click.
        /// </summary>
        private static String CustomTemplateUrl = Path.Combine(AppUtility.ExecPath, "Platforms", ShopType.Ali.ToString(), "Setting", "自定义运费模板.xlsx");
        private CustomFreightViewModel _viewModel = null;
        /// <summary>
        /// Shared by all instances; set on the first construction and not replaced afterwards.
        /// </summary>
        private static JSON.GTA.BLL.CountryCodeBll _datas;
        #endregion
        #region - Constructs -
        public CustomFreight(LogisticsFreight datas = null)
        {
            InitializeComponent();
            if (_datas == null) _datas = JSON.GTA.BLL.CountryCodeBll.EnsureInstance();

            //默认运费模板不允许修改 添加 删除 保存
            if (null != datas)
            {
                // MemberId 0 collapses the _ccc column to zero width, makes the name read-only and
                // hides the add, import and save buttons; a null argument starts a new, editable
                // template.
                if (datas.MemberId == 0)
                {
                    _ccc.Width = 0;
                    _name.IsReadOnly = true;
                    AddFreight.Visibility = System.Windows.Visibility.Collapsed;
                    ImportExcel.Visibility = System.Windows.Visibility.Collapsed;
                    btnSave.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            this.DataContext = _viewModel = new CustomFreightViewModel(datas);
        }
        #endregion
        #region - Event Handle -
        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            // The listed object itself goes to FreightEdit and the dialog result is not checked
            // here, so any change the dialog makes lands on that row directly, with no
            // duplicate-key check.
            LogisticsFreightItem data = (sender as Hyperlink).Tag as LogisticsFreightItem;
            FreightEdit efrm = new FreightEdit(data);
            efrm.ShowDialog();
        }
        private void AddFreight_Click(object sender, RoutedEventArgs e)
        {
            FreightEdit efrm = new FreightEdit();
            // Only a confirmed dialog yields a row; it is merged with overwrite off, so a
            // duplicate key is reported instead of replacing the existing row.
            if (true == efrm.ShowDialog())
                this.FreightDataConvetr(efrm.FreightData);
        }
        /// <summary>
        /// Merges one row into FreightDatas. GB is first rewritten to UK, then the country is
        /// looked up by code or by Chinese name; a row matching neither is dropped with no message.
        /// A new key adds the row with its country replaced by the canonical code. An existing key
        /// either has its fields overwritten when isRepele is true or shows the duplicate message.
        /// </summary>
        private void FreightDataConvetr(LogisticsFreightItem d, bool isRepele = false)
        {
            //英国必须为 UK 统一省略存储 GB
            if (d.CountryCode == "GB")
            {
                d.CountryCode = "UK";
            }
            var countryInfo = _datas.CountryCodes.FirstOrDefault(c => c.Code == d.CountryCode || c.CnName == d.CountryCode);
            if (countryInfo != null)
            {
                // Example: if a row for a country with StartWeight 0 and EndWeight 500 is listed,
                // another 0 to 500 row for it is a duplicate, while 0 to 499 is a new key.
                var idx = _viewModel.FreightDatas.IndexOf(t => t.CountryCode == countryInfo.Code && t.StartWeight == d.StartWeight && t.EndWeight == d.EndWeight);
                //如果不包含则添加

                if (idx == -1)
                {
                    if (countryInfo != null)
                    {
                        d.CountryCode = countryInfo.Code;
                        _viewModel.FreightDatas.AddForThread(d);
                    }
                }
                else//否则修改
                {
                    if (isRepele)
                    {
                        // Overwriting copies values into the listed object rather than swapping it
                        // out, so the row keeps its place in the list.
                        _viewModel.FreightDatas[idx].CountryCode = countryInfo.Code;
                        _viewModel.FreightDatas[idx].ContinueWeight = d.ContinueWeight;
                        _viewModel.FreightDatas[idx].ContinueWeightFreight = d.ContinueWeightFreight;
                        _viewModel.FreightDatas[idx].StartWeight = d.StartWeight;
                        _viewModel.FreightDatas[idx].EndWeight = d.EndWeight;
                        _viewModel.FreightDatas[idx].OneWeight = d.OneWeight;
                        _viewModel.FreightDatas[idx].OneWeightFreight = d.OneWeightFreight;
                        _viewModel.FreightDatas[idx].RegisteredFreight = d.RegisteredFreight;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败,国家/开始重量/结束重量重复,请修改后重新提交!");
                    }
                }
            }
        }
        private void ImportExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait flag is cleared after the catch, so it resets on success, cancel and
                // error alike.
                this._viewModel.IsWaiting = true;

                OpenFileDialog fd = new OpenFileDialog();
                fd.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                fd.FilterIndex = 1;
                if (true == fd.ShowDialog())
                {
                    HSSFWorkbook wk = null;
                    XSSFWorkbook txwk = null;
                    // The file is first read as an .xls workbook. Any exception there falls back
                    // to the .xlsx reader, and an exception from that reader reaches the outer
                    // catch and is shown as a message.
                    try
                    {
                        wk = Utilities.ExcelHelper.ReadTemplateWorkbook(fd.FileName);
                    }
                    catch (Exception)
                    {
                        txwk = Utilities.ExcelHelper.ReadTemplateWorkbookTall(fd.FileName);
                    }
                    List<LogisticsFreightItem> datas = new List<LogisticsFreightItem>();
                    if (wk != null)
                        datas = GetSheet(wk.GetSheetAt(0));
                    else if (txwk != null)
                        datas = GetSheet(txwk.GetSheetAt(0));
                    if (datas.Any())
                    {
                        // One answer applies to every imported row whose key already exists; new
                        // keys are added either way.
                        var _isRepele = MessageBoxHelper.ConfirmYesNo("导入数据中,国家、开始重量、结束重量 一致时是否覆盖");
                        foreach (var item in datas)
                        {
                            this.FreightDataConvetr(item, _isRepele);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            this._viewModel.IsWaiting = false;
        }
        /// <summary>
        /// Maps a sheet to rows by fixed column position: 0 CountryCode, 1 StartWeight, 2
        /// EndWeight, 3 OneWeight, 4 OneWeightFreight, 5 ContinueWeight, 6 ContinueWeightFreight, 7
        /// RegisteredFreight. A column is read only if its header text in row 0 contains the
        /// expected keyword; otherwise that field keeps its default.
        /// </summary>
        private List<LogisticsFreightItem> GetSheet(ISheet sheet)
        {
            List<LogisticsFreightItem> data = new List<LogisticsFreightItem>();
            List<string> hearItems = new List<string>();
            IRow heardow = sheet.GetRow(0);
            // Cells.Count counts the header cells actually present; fewer than eight stops the
            // whole import, and ImportExcel_Click shows this exception as a message.
            if (heardow.Cells.Count < 8)
            {
                throw new Exception("Excel列数缺失,至少包含8列");
            }
            for (int j = 0; j < heardow.Cells.Count; j++)
            {
                hearItems.Add(GetCellValue(heardow.GetCell(j)));
            }
            // Data rows run from 1 through LastRowNum inclusive; missing rows and rows with at
            // most one cell are skipped.
            for (int i = 1; i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (null != row && row.Cells.Count > 1)
                {
                    var item = new LogisticsFreightItem();
                    if (hearItems[0].Contains("国家"))
                    {
                        item.CountryCode = GetCellValue(row.GetCell(0));
                    }
                    if (hearItems[1].Contains("开始重量"))
                    {
                        if (row.GetCell(1) != null && row.GetCell(1).CellType == CellType.Numeric)
                        {
                            // Weight fields are truncated by the int cast, e.g. 2.9 becomes 2; a
                            // non-numeric cell leaves the field unset.
                            item.StartWeight = (int)row.GetCell(1).NumericCellValue;
                        }
                    }
                    if (hearItems[2].Contains("结束重量"))
                    {
                        if (row.GetCell(2) != null && row.GetCell(2).CellType == CellType.Numeric)
                        {
                            item.EndWeight = (int)row.GetCell(2).NumericCellValue;
                        }
                    }
                    if (hearItems[3].Contains("首重"))
                    {
                        if (row.GetCell(3) != null && row.GetCell(3).CellType == CellType.Numeric)
                        {
                            item.OneWeight = (int)row.GetCell(3).NumericCellValue;
                        }
                    }
                    if (hearItems[4].Contains("运费"))
                    {
                        if (row.GetCell(4) != null && row.GetCell(4).CellType == CellType.Numeric)
                        {
                            item.OneWeightFreight = row.GetCell(4).NumericCellValue;
                        }
                        else if (row.GetCell(4) != null && row.GetCell(4).CellType == CellType.Formula)
                        {
                            item.OneWeightFreight = row.GetCell(4).NumericCellValue;
                        }
                    }
                    if (hearItems[5].Contains("续重"))
                    {
                        if (row.GetCell(5) != null && row.GetCell(5).CellType == CellType.Numeric)
                        {
                            item.ContinueWeight = (int)row.GetCell(5).NumericCellValue;
                        }
                        else if (row.GetCell(5) != null && row.GetCell(5).CellType == CellType.Formula)
                        {
                            item.ContinueWeight = (int)row.GetCell(5).NumericCellValue;
                        }
                    }
                    if (hearItems[6].Contains("单价"))
                    {
                        if (row.GetCell(6) != null && row.GetCell(6).CellType == CellType.Numeric)
                        {
                            item.ContinueWeightFreight = row.GetCell(6).NumericCellValue;
                        }
                        else if (row.GetCell(6) != null && row.GetCell(6).CellType == CellType.Formula)
                        {
                            item.ContinueWeightFreight = row.GetCell(6).NumericCellValue;
                        }
                    }
                    if (hearItems[7].Contains("挂号费"))
                    {
                        if (row.GetCell(7) != null && row.GetCell(7).CellType == CellType.Numeric)
                        {
                            item.RegisteredFreight = row.GetCell(7).NumericCellValue;
                        }
                    }
                    // Rows with blank country text are dropped here; unknown countries are dropped
                    // later in FreightDataConvetr.
                    if (!string.IsNullOrWhiteSpace(item.CountryCode))
                        data.Add(item);
                }
            }
            return data;
        }
        /// <summary>
        /// Returns text for boolean, numeric and string cells. A null cell, any other cell type and
        /// any read failure give an empty string.
        /// </summary>
        private string GetCellValue(ICell cell)
        {
            if (null != cell)
            {
                try
                {
                    switch (cell.CellType)
                    {
                        case CellType.Boolean:
                            var b = cell.BooleanCellValue;
                            return b.ToString();
                        case CellType.Numeric:
                            return cell.NumericCellValue.ToString();
                        case CellType.String:
                            return cell.StringCellValue;
                    }
                }
                catch { }
            }
            return string.Empty;
        }
        private void DeleteCountrys_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied to an array first, since removing rows changes SelectedItems
            // while the loop would still be walking it.
            var items = listView.SelectedItems.OfType<LogisticsFreightItem>().ToArray();
            foreach (var item in items)
            {
                this._viewModel.FreightDatas.RemoveForThread(item);
            }
        }
        private void DeleteCountry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var content = sender as Hyperlink;
                this._viewModel.FreightDatas.RemoveForThread(content.Tag as LogisticsFreightItem);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// Copies the bundled .xlsx file unchanged to the chosen path, overwriting any existing
        /// file; choosing the .xls filter does not convert it.
        /// </summary>
        private void DownloadCustomTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                if (true == sfd.ShowDialog())
                {
                    string fileFullName = sfd.FileName;
                    if (System.IO.File.Exists(CustomTemplateUrl))
                        System.IO.File.Copy(CustomTemplateUrl, fileFullName, true);
                    else
                    {
                        MessageBoxHelper.ShowMessage("自定义运费模板文件缺失,请联系企业QQ客服!");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存数据，请稍后...";
            ThreadProxy.Execute(
                () => _viewModel.Save(),
                DefaultCallBack);
        }
        /// <summary>
        /// Clears the wait state, then shows any error. On a boolean true result it confirms and
        /// closes with DialogResult true; any other result leaves the window open with no message.
        /// </summary>
        void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = String.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            if (result.Result is Boolean && (result.Result as Boolean?) == true)
            {
                MessageBoxHelper.ShowMessage("执行成功");
                this.DialogResult = true;
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
}
