/*
 * Edits a national price-adjustment template, which the window's view model holds. Save first
 * copies the category and convert-price choices into the template. It then runs validation and the
 * save on ThreadProxy behind a wait message, and a callback reports the result. Import reads the
 * first sheet of a workbook: header cells are country names and the second row holds prices. Each
 * name is mapped to a country code, and the price is written onto the matching value of the
 * template's country attribute. Export hands the chosen path to the view model's CreateExcel on
 * ThreadProxy.
 */
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
  using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.IO;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

  /// <summary>
  /// EditCountryPrice.xaml 的交互逻辑
  /// </summary>
  public partial class EditCountryPrice : BaseWindow
  {
    private readonly ViewModel _viewModel;
    /// <summary>
    /// Kept only to reach productBasis when saving the template.
    /// </summary>
    private ProductViewModel _productViewModel;

    public EditCountryPrice(ProductViewModel viewModel, NewNationQuoteTemplate template, OnlineShop currentShop)
    {
      this.InitializeComponent();

      this._productViewModel = viewModel;

      DataContext = _viewModel = new ViewModel(template, currentShop);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
      // setData must run first: it copies the category and convert-price choices into the template
      // that AddNewNation validates and saves.
      setData();

      _viewModel.IsWaiting = true;
      _viewModel.WaitMessage = "正在保存，请稍后...";
      // The callback clears the wait state and closes the window with true only when the result is
      // the boolean true.
      ThreadProxy.Execute<bool>(AddNewNation, result =>
      {
        _viewModel.IsWaiting = false;
        _viewModel.WaitMessage = string.Empty;
        if (result.HasError)
        {
          MessageBoxHelper.ShowMessage(result.Error.Message);
        }
        else if ((result.Result as bool?) == true)
        {
          MessageBoxHelper.ShowMessage("保存成功！");
          DialogResult = true;
        }
        else
        {
          // Validation failures in AddNewNation also return false, so they reach this message
          // after showing their own.
          MessageBoxHelper.ShowMessage("保存失败！");
        }
      });
    }

    private bool AddNewNation()
    {
      // Comparing with != true makes a missing Attrs, a missing country attribute or null
      // AttributeValues fail the same way as having no priced country.
      if( _viewModel.NationQuoteTemplate.Attrs?.FirstOrDefault( s => s.AttributeId == NewNationQuoteTemplate.CountryAttrId )?.AttributeValues?.Where(c => !string.IsNullOrWhiteSpace(c.Price)).IsEmptyAndGreaterThanZero() != true)
      {
        MessageBoxHelper.ShowMessage("模板调价国家数据不能为空");
        return false;
      }
      // Fails only when no attribute has a priced value and NewAttrs does not pass its check.
      if (_viewModel.NationQuoteTemplate.Attrs?.FirstOrDefault(
          o =>
            o.AttributeValues.Contains(i => !string.IsNullOrWhiteSpace(i.Price))) == null &&
          _viewModel.NationQuoteTemplate.NewAttrs.IsEmptyAndGreaterThanZero()!=true)
      {
        MessageBoxHelper.ShowMessage("模板数据不能为空");
        return false;
      }
      return _productViewModel.productBasis.SaveOrUpdateNationTemp(_viewModel.NationQuoteTemplate);
    }

    private void setData()
    {
      _viewModel.NationQuoteTemplate.CategoryName = _viewModel.SelectCategory?.DisplayName;
      _viewModel.NationQuoteTemplate.CategoryId = _viewModel.SelectCategoryId;
      _viewModel.NationQuoteTemplate.IsSelectCategory = _viewModel.IsSelectCategory;
           _viewModel.NationQuoteTemplate.IsConverPrice=_viewModel.IsConverPrice;
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The convert-price combo is shown only for Percentage templates; a null view model or
      // template hides it.
      if(_viewModel?.NationQuoteTemplate?.ConfigurationType == NationalQuoteConfigurationType.Percentage)
      {
        cmbIsConverPrice.Visibility = Visibility.Visible;
      }
      else
      {
        cmbIsConverPrice.Visibility = Visibility.Collapsed;
      }
    }

    private void ImportExcel_Click(object sender, RoutedEventArgs e)
    {
        OpenFileDialog diag = new OpenFileDialog();

        diag.DefaultExt = "*.pkg;*.zip";
        diag.Filter = "Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
        diag.Multiselect = false;

        if (diag.ShowDialog() == true)
        {
            try
            {
                List<Tuple<string, string>> dataList = GetExcelData(diag.FileName);
                if (dataList != null)
                {
                    // Prices are written onto the attribute named "国家". A failed country lookup or
                    // a missing code throws into the catch below, and the columns before it stay
                    // updated.
                    List<NationQuoteAttrValueTeml> nations = _viewModel.NationQuoteTemplate.Attrs.FirstOrDefault(o => o.AttributeName == "国家").AttributeValues;
                    foreach (var attr in dataList)
                    {
                        if (attr.Item1 != "国家")
                        {
                            string code = CountryCodeBll.EnsureInstance()[attr.Item1].Code;
                            nations.FirstOrDefault(o => o.ValueName == code).Price = attr.Item2;
                        }
                    }
                    MessageBoxHelper.ShowMessage("导入成功");
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }

    private List<Tuple<string, string>> GetExcelData(string fileName)
    {
        using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            NPOI.SS.UserModel.ISheet
                sheet;
            // A result of 0 or less covers both "not found" (-1) and a match at the first
            // character; those files are opened as .xls workbooks and the rest as .xlsx.
            if (fileName.IndexOf(".xlsx", StringComparison.OrdinalIgnoreCase) <= 0)
            {
                HSSFWorkbook workBook = new HSSFWorkbook(stream);
                sheet = workBook.GetSheetAt(0);
            }
            else
            {
                XSSFWorkbook workBook = new XSSFWorkbook(stream);
                sheet = workBook.GetSheetAt(0);
            }

           
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            // Row 0 holds headers and row 1 holds values. Example: headers [国家, A, B] with values
            // [x, 10, 20] give three pairs, and the importer skips the first.
            NPOI.SS.UserModel.IRow headerRow = sheet.GetRow(0);
            NPOI.SS.UserModel.IRow valueRow = sheet.GetRow(1);
            for (short i = 0; i < headerRow.LastCellNum; i++)
            {
                try
                {
                    result.Add(new Tuple<string, string>(headerRow.GetCell(i).ToString(), valueRow.GetCell(i).ToString()));
                }
                catch (Exception)
                {
                    // A missing cell throws on ToString, so reading stops at the first gap and any
                    // later columns are ignored.
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Completion callback used only by export; it clears the wait state before reporting.
    /// </summary>
    private void CallbackMethod(ThreadProxyCallbackResult obj)
    {
        _viewModel.IsWaiting = false;
        _viewModel.WaitMessage = "";
        if (obj.HasError)
        {
            MessageBoxHelper.ShowMessage(obj.Error.Message);
        }
        else
        {

            MessageBoxHelper.ShowMessage("导出成功");
        }
    }

    private void ExportExcel_Click(object sender, RoutedEventArgs e)
    {

        SaveFileDialog fileDialog = new SaveFileDialog();
        fileDialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
        fileDialog.FilterIndex = 0;
        // The single quotes make Ali_ a literal prefix in front of the timestamp.
        fileDialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
        if (fileDialog.ShowDialog() == true)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在获取导出数据.....";
            // CreateExcel receives the chosen path and runs on ThreadProxy; CallbackMethod reports
            // the outcome.
            ThreadProxy.Execute(_viewModel.CreateExcel, fileDialog.FileName, CallbackMethod);
            
        }
        else
        {
            MessageBoxHelper.ShowMessage("请选择文件保存路径！");
        }
    }
  }
}
