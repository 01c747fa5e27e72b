/*
 * Edits a per-country price adjustment template in a WPF dialog. The nested ViewModel loads the
 * attribute lists: countries, plus either the SKU attributes of the selected category or a
 * place-of-dispatch attribute. The user checks values, and each checkbox or link click rebuilds
 * NewAttrs, one row per combination of checked values, and rebuilds the grid columns that show
 * them. Loading runs through ThreadProxy.Execute while IsWaiting and WaitMessage are shown, and
 * DefaultCallBack redraws the columns afterwards. Rows can be exported to Excel with NPOI, priced
 * there and read back by row position, or all given one price through a batch dialog, before Save
 * validates the template and stores it.
 */
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using JSON.GTA.Ali.API;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 新增国家报价设置
    /// </summary>
    public partial class NewEditCountryPrice : BaseWindow
    {
        /// <summary>
        /// Bound as the DataContext and the only holder of the edited template; every handler in
        /// the window reads and writes through it.
        /// </summary>
        private readonly ViewModel _viewModel;
        /// <summary>
        /// 产品信息主页面
        /// </summary>
        private ProductViewModel _productViewModel;

        /// <summary>
        /// The view model is built after InitializeComponent because UpdateVeiwColumns reaches
        /// gridView, listView and NationColumn through the Own reference.
        /// </summary>
        public NewEditCountryPrice(ProductViewModel viewModel,NewNationQuoteTemplate template, OnlineShop currentShop)
        {
            this.InitializeComponent();
            this._productViewModel = viewModel;
            this.DataContext = this._viewModel = new ViewModel(template, currentShop, this);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Category and conversion settings are copied into the template on the calling thread,
            // before the save work starts, so the saved object already holds the current choices.
            setData();
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存，请稍后...";
            // The first delegate validates and saves, and its bool return value reaches the second
            // delegate as result.Result.
            ThreadProxy.Execute(() =>
            {
                // Requires at least one checked attribute value anywhere, or an existing set of
                // NewAttrs rows; otherwise there is nothing to save.
                if (_viewModel.NationQuoteTemplate.Attrs?.FirstOrDefault(o => o.AttributeValues.Contains(i => i.IsChecked)) == null && !_viewModel.NationQuoteTemplate.NewAttrs.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage("模板数据不能为空");
                    return false;
                }
                // The country attribute, found by CountryAttrId, must have checked values. A
                // missing country attribute makes the chain yield null, which also fails the !=
                // true test.
                if (_viewModel.NationQuoteTemplate.Attrs?.FirstOrDefault(s => s.AttributeId == NewNationQuoteTemplate.CountryAttrId)?.AttributeValues?
                    .Where(c => c.IsChecked).IsEmptyAndGreaterThanZero() != true)
                {
                    MessageBoxHelper.ShowMessage("模板调价国家数据不能为空");
                    return false;
                }
                // Returning false from either check above lets the callback also show the
                // save-failed message, after the specific one.
                return _productViewModel.productBasis.SaveOrUpdateNationTemp(_viewModel.NationQuoteTemplate);
            }, result =>
            {
                _viewModel.IsWaiting = false;
                _viewModel.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // A null or non-bool result counts as failure. On success DialogResult is set to
                // true, which tells the opener the template was saved.
                if (result.Result as bool? ?? false)
                {
                    MessageBoxHelper.ShowMessage("保存成功！");
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("保存失败！");
                }
            }, null);
        }
        /// <summary>
        /// Writes the dialog's category and conversion state into NationQuoteTemplate. CategoryName
        /// stays null when no category object is selected.
        /// </summary>
        private void setData() 
        {
            _viewModel.NationQuoteTemplate.CategoryName = _viewModel.SelectCategory?.DisplayName;
            _viewModel.NationQuoteTemplate.CategoryId = _viewModel.SelectCategoryId;
            _viewModel.NationQuoteTemplate.IsSelectCategory = _viewModel.IsSelectCategory;
            _viewModel.NationQuoteTemplate.IsConverPrice = _viewModel.IsConverPrice;
        }
        /// <summary>
        /// Holds the edited template and the wait state, loads attribute choices, and turns checked
        /// values into NewAttrs rows. It also builds the grid columns and writes the Excel export.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Owning window; used to reach its gridView, listView and NationColumn when the
            /// columns are rebuilt.
            /// </summary>
            private NewEditCountryPrice Own;
            /// <summary>
            /// Comma-joined names of the attributes whose columns are currently shown;
            /// UpdateVeiwColumns compares against it to skip rebuilding when the set has not
            /// changed.
            /// </summary>
            private string AttributeNames;
            public ViewModel(NewNationQuoteTemplate template, OnlineShop currentShop, NewEditCountryPrice own)
            {
                this.CurrentShop = currentShop;
                this.Own = own;
                if (template != null)
                {
                    // Scalar settings and the attribute arrays are carried over into a new
                    // template object. Edits to its own properties, such as the category fields
                    // set on save, do not touch the passed-in object's properties.
                    NationQuoteTemplate = new NewNationQuoteTemplate()
                    {
                        ConfigurationType = template.ConfigurationType,
                        IsSelectCategory = template.IsSelectCategory,
                        CategoryId = template.CategoryId,
                        SeqId = template.SeqId,
                        TempName = template.TempName,
                        Attrs = template.Attrs,
                        NewAttrs = template.NewAttrs,
                        IsConverPrice=template.IsConverPrice
                    };
                    // Order matters here. Setting IsSelectCategory clears SelectCategoryId through
                    // its setter, so the category id has to be assigned afterwards. A non-null id
                    // then starts Init through the SelectCategoryId setter.
                    this.IsSelectCategory = template.IsSelectCategory;
                    this.IsConverPrice = template.IsConverPrice;
                    this.SelectCategoryId = template.CategoryId;
                }
                else
                {
                    NationQuoteTemplate = new NewNationQuoteTemplate()
                    {
                        ConfigurationType = NationalQuoteConfigurationType.Percentage 
                    };
                }
                // With no category id, the country and dispatch-place attributes are loaded
                // instead; Init takes that branch because SelectCategoryId is not above zero.
                if(SelectCategoryId==null)
                {
                    UtilitiesInit();
                }
                
            }
            /// <summary>
            /// Shows the wait message and runs Init through ThreadProxy.Execute; DefaultCallBack
            /// clears the wait flag and redraws the columns.
            /// </summary>
            public void UtilitiesInit()
            {
                IsWaiting = true;
                WaitMessage = "正在初始化数据，请稍后...";
                ThreadProxy.Execute(Init, DefaultCallBack);
            }
            /// <summary>
            /// Rebuilds the grid columns for the attributes that have at least one checked value,
            /// in Attrs order. That order matches the Values order of the rows built by aaa, so
            /// binding path Values[index] lands on the right attribute.
            /// </summary>
            public void UpdateVeiwColumns()
            {
                // Column objects belong to the UI thread. When called from elsewhere, the method
                // re-invokes itself synchronously through the Dispatcher.
                if (Application.Current.IsUIThread())
                {
                    var attrs = NationQuoteTemplate.Attrs.Where(o => o.AttributeValues.Contains(i => i.IsChecked));
                    // Example: checking a second country when the country attribute already has a
                    // checked value leaves the joined names unchanged, so the columns are kept as
                    // they are.
                    if (AttributeNames != string.Join(",", attrs.Select(o => o.AttributeName)))
                    {
                        AttributeNames = string.Join(",", attrs.Select(o => o.AttributeName));
                        this.Own.gridView.Columns.Clear();
                        this.Own.listView.Visibility = Visibility.Visible;
                        // With no checked attribute the list is hidden instead of showing an empty
                        // grid.
                        if (attrs.IsEmptyAndGreaterThanZero())
                        {
                            if (attrs.IsEmptyAndGreaterThanZero())
                            {
                                var index = 0;
                                foreach (var attr in attrs)
                                {
                                    // Each column shows the value name at its position through
                                    // CountryCnNameConverter, and sorts and filters on the same
                                    // path.
                                    this.Own.gridView.Columns.Add(new JSON.GTA.Controls.MultiFonctionGridViewColumn()
                                    {
                                        Header = attr.AttributeName,
                                        SortFields = "Values[" + index + "].ValueName",
                                        FilterField = "Values",
                                        Width = 100,
                                        FilterType = JSON.GTA.Controls.FilterType.String,
                                        FilterConverter = new Converter.CountryCnNameConverter(),
                                        DisplayMemberBinding = new Binding("Values[" + index + "].ValueName")
                                        {
                                            Converter = new Converter.CountryCnNameConverter()
                                        }
                                    });
                                    index += 1;
                                }
                            }
                            // The window's own NationColumn is always appended after the attribute
                            // columns.
                            this.Own.gridView.Columns.Add(this.Own.NationColumn);
                        }
                        else
                        {
                            this.Own.listView.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new UpdateVeiwColumnsHandl(UpdateVeiwColumns));
                }
            }

            /// <summary>
            /// Delegate type used only to hand UpdateVeiwColumns to Dispatcher.Invoke.
            /// </summary>
            private delegate void UpdateVeiwColumnsHandl();
            /// <summary>
            /// Shared completion handler for Init. On error it shows the message and leaves the
            /// columns as they were.
            /// </summary>
            private void DefaultCallBack(ThreadProxyCallbackResult result)
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                UpdateVeiwColumns();
            }
            /// <summary>
            /// Builds a fresh attribute list and carries over earlier checks and prices, then
            /// replaces NationQuoteTemplate.Attrs. The country attribute is always first, filled
            /// from SupportCountries with names only and no value ids.
            /// </summary>
            private void Init()
            {
                List<NationQuoteAttrTemplate> attrs = new List<NationQuoteAttrTemplate>();
                attrs.Add(new NationQuoteAttrTemplate
                {
                    AttributeId = NewNationQuoteTemplate.CountryAttrId,
                    AttributeName = "国家",
                    AttributeValues = NationalQuoteConfigurationSettings.Current.SupportCountries.Select(c => new NationQuoteAttrValueTeml { ValueName = c }).ToList()
                });
                // A positive category id loads that category's SKU attributes from the shop API,
                // using the Chinese value names. Otherwise a single place-of-dispatch attribute is
                // added.
                if (SelectCategoryId > 0)
                {
                    foreach (var item in ProductCategoryQmApi.CreaceInstance(CurrentShop).GetChildAttributesResultByPostCateIdAndPath(SelectCategoryId.ToInt64(0)).OfType<AliProductAttribute2ForSku>().ToArray())
                    { 
                        attrs.Add(new NationQuoteAttrTemplate
                        {
                            AttributeId = item.Id,
                            AttributeName = item.DisplayName,
                            AttributeValues = item.Values.Select(v=>new NationQuoteAttrValueTeml { ValueId=v.Id, ValueName =v.Names[LanguageKinds.zh]}).ToList()

                        });
                    }
                }
                else
                {
                    attrs.Add(NationQuoteAttrTemplate.PlaceOfDispatch());
                }
                
                // Previous selections are matched by AttributeId and then by ValueName. Values
                // that no longer exist in the new list are dropped silently.
                if (this.NationQuoteTemplate.Attrs != null)
                {
                    foreach (var attr in NationQuoteTemplate.Attrs)
                    {
                        var attrCurrent = attrs.FirstOrDefault(s => s.AttributeId == attr.AttributeId);
                        if (attrCurrent != null)
                        {
                            foreach (var value in attr.AttributeValues)
                            {
                                var valueCurrent = attrCurrent.AttributeValues.FirstOrDefault(s => s.ValueName == value.ValueName);
                                if (valueCurrent != null)
                                {
                                    valueCurrent.IsChecked = value.IsChecked;
                                    valueCurrent.Price = value.Price;
                                }
                            }
                        }
                    }
                }
                NationQuoteTemplate.Attrs = attrs.ToArray();
                // When no value carries a price or a check, NewAttrs is reset to an empty array,
                // so a new template starts with no rows.
                if (!NationQuoteTemplate.Attrs.Where(i => i.AttributeValues.Contains(u => !string.IsNullOrWhiteSpace(u.Price) || u.IsChecked)).IsEmptyAndGreaterThanZero())
                {
                    NationQuoteTemplate.NewAttrs = new NewNationQuoteAttrTemplate[] { };
                }
            }
            /// <summary>
            /// Rebuilds NewAttrs from Attrs. Every caller in this file uses the default Ischeck =
            /// true, which makes one row per combination of checked values across the attributes
            /// that have any checked value. Each row lists one value per such attribute, in Attrs
            /// order, and is built without a Price, so earlier row prices are replaced.
            /// </summary>
            public void aaa(bool Ischeck = true)
            {
                List<NewNationQuoteAttrTemplate> Attrs = new List<NewNationQuoteAttrTemplate>();
                // Price-driven branch: rows come from values that have a Price typed on the
                // attribute itself, and every value used in a combination is marked checked.
                if (!Ischeck)
                {
                    var attrs = NationQuoteTemplate.Attrs.Where(i => i.AttributeValues.Contains(u => !string.IsNullOrWhiteSpace(u.Price)));
                    if (attrs.IsEmptyAndGreaterThanZero())
                    {
                        // With exactly one priced attribute, only its priced values enter the
                        // combinations, while every other attribute contributes all of its values.
                        if (attrs.Count()==1)
                        {
                            List<List<int>> nums = new List<List<int>>();
                            JSON.GTA.Ali.Entity.NationQuoteAttrValueTeml[] valuetemls = attrs.FirstOrDefault().AttributeValues.Where(i => !string.IsNullOrWhiteSpace(i.Price)).ToArray();
                            foreach (var item in NationQuoteTemplate.Attrs)
                            {
                                if (attrs.FirstOrDefault() != item)
                                {
                                    // Conversion turns a value count into the list handed to
                                    // AllCombinationsOf. Each combination ll then gives one value
                                    // index per position, read as ll[i].
                                    nums.Add(JSON.GTA.CaptureData.Bll.CaptureBLL.Conversion(item.AttributeValues.Count()));
                                }
                                else
                                {
                                    nums.Add(JSON.GTA.CaptureData.Bll.CaptureBLL.Conversion(valuetemls.Count()));
                                }
                            }
                            var AllCombinationOfList = JSON.GTA.CaptureData.Bll.CaptureBLL.AllCombinationsOf(nums);
                            foreach (var ll in AllCombinationOfList)
                            {
                                var prolist = new List<NationQuoteAttrPropertyValue>();
                                string Price = string.Empty;
                                for (int i = 0; i < nums.Count; i++)
                                {
                                    var pro = ll[i];
                                    var attr = NationQuoteTemplate.Attrs[i];
                                    JSON.GTA.Ali.Entity.NationQuoteAttrValueTeml attributeValue = null;
                                    if (NationQuoteTemplate.Attrs[i] == attrs.FirstOrDefault())
                                    {
                                        // For the priced attribute the index points into
                                        // valuetemls, its priced values only, not into its full
                                        // value list.
                                        attributeValue = valuetemls[pro];
                                    }
                                    else
                                    {
                                        attributeValue = NationQuoteTemplate.Attrs[i].AttributeValues[pro];
                                    }
                                    prolist.Add(new NationQuoteAttrPropertyValue()
                                    {
                                        AttributeName = attr.AttributeName,
                                        AttributeId = attr.AttributeId,
                                        ValueId = attributeValue.ValueId,
                                        ValueName = attributeValue.ValueName
                                    });
                                    if (!string.IsNullOrWhiteSpace(attributeValue.Price))
                                    {
                                        Price = (Price.ToDouble(0) + attributeValue.Price.ToDouble(0)).ToString();
                                    }
                                    attributeValue.IsChecked = true;
                                }
                                Attrs.Add(new NewNationQuoteAttrTemplate() { Values = prolist.ToArray(), Price = Price });

                            }
                        }
                        else
                        {
                            // With several priced attributes, every value of every attribute is
                            // combined; both branches below push the same full value count.
                            List<List<int>> nums = new List<List<int>>();
                            foreach (var item in NationQuoteTemplate.Attrs)
                            {
                                if (item.AttributeId == NewNationQuoteTemplate.CountryAttrId)
                                {
                                    nums.Add(JSON.GTA.CaptureData.Bll.CaptureBLL.Conversion(item.AttributeValues.Count()));
                                }
                                else
                                {
                                    nums.Add(JSON.GTA.CaptureData.Bll.CaptureBLL.Conversion(item.AttributeValues.Count()));
                                }
                            }
                            var AllCombinationOfList = JSON.GTA.CaptureData.Bll.CaptureBLL.AllCombinationsOf(nums);
                            foreach (var ll in AllCombinationOfList)
                            {
                                var prolist = new List<NationQuoteAttrPropertyValue>();
                                string Price = string.Empty;
                                for (int i = 0; i < nums.Count; i++)
                                {
                                    var pro = ll[i];
                                    prolist.Add(new NationQuoteAttrPropertyValue()
                                    {
                                        AttributeName = NationQuoteTemplate.Attrs[i].AttributeName,
                                        AttributeId = NationQuoteTemplate.Attrs[i].AttributeId,
                                        ValueId = NationQuoteTemplate.Attrs[i].AttributeValues[pro].ValueId,
                                        ValueName = NationQuoteTemplate.Attrs[i].AttributeValues[pro].ValueName
                                    });
                                    if (!string.IsNullOrWhiteSpace(NationQuoteTemplate.Attrs[i].AttributeValues[pro].Price))
                                    {
                                        Price = (Price.ToDouble(0) + NationQuoteTemplate.Attrs[i].AttributeValues[pro].Price.ToDouble(0)).ToString();
                                    }
                                    NationQuoteTemplate.Attrs[i].AttributeValues[pro].IsChecked = true;
                                }
                                Attrs.Add(new NewNationQuoteAttrTemplate() { Values = prolist.ToArray(), Price = Price });

                            }
                        }
                        // After the rows are built, the per-value prices are cleared so they are
                        // not summed again on a later rebuild.
                        foreach (var item in attrs)
                        {
                            foreach (var value in item.AttributeValues)
                            {
                                value.Price = null;
                            }
                        }
                    }
                }
                else
                {
                    
                    var attrs = NationQuoteTemplate.Attrs.Where(i => i.AttributeValues.Contains(u => u.IsChecked));
                    if (attrs.IsEmptyAndGreaterThanZero())
                    {
                        List<List<int>> nums = new List<List<int>>();
                        foreach (var item in attrs)
                        {
                            // One entry per attribute with a checked value, sized by how many of
                            // its values are checked. The index in each combination is therefore a
                            // position among the checked values only, as the lookup below uses.
                            nums.Add(JSON.GTA.CaptureData.Bll.CaptureBLL.Conversion(item.AttributeValues.Where(i => i.IsChecked).Count()));
                        }
                        var AllCombinationOfList = JSON.GTA.CaptureData.Bll.CaptureBLL.AllCombinationsOf(nums);
                        foreach (var ll in AllCombinationOfList)
                        {
                            var prolist = new List<NationQuoteAttrPropertyValue>();
                            for (int i = 0; i < nums.Count; i++)
                            {
                                var pro = ll[i];
                                var attr = attrs.ToArray()[i];
                                var value = attr.AttributeValues.Where(c => c.IsChecked).ToArray()[pro];
                                prolist.Add(new NationQuoteAttrPropertyValue()
                                {
                                    AttributeName = attr.AttributeName,
                                    AttributeId = attr.AttributeId,
                                    ValueId = value.ValueId,
                                    ValueName = value.ValueName
                                });
                            }
                            Attrs.Add(new NewNationQuoteAttrTemplate() { Values = prolist.ToArray()});

                        }
                    }
                  
                }
                // Assigned even when empty, which clears the rows once nothing is checked.
                NationQuoteTemplate.NewAttrs = Attrs.ToArray();
            }

            /// <summary>
            /// Writes NewAttrs to a new workbook at pathName. The sheet has one column per
            /// attribute with a checked value, followed by the price column. The file type is
            /// chosen from the path's extension.
            /// </summary>
            internal void CreateExcel(string pathName)
            {
                List<ExportColumn> exportColumns = new List<ExportColumn>();
                var attrs = NationQuoteTemplate.Attrs.Where(i => i.AttributeValues.Contains(u => u.IsChecked));
                foreach (var item in attrs)
                {
                    exportColumns.Add(new ExportColumn(ExcelColumnType.String) { Title = item.AttributeName, IsSelected = true });
                }
                exportColumns.Add(new ExportColumn(ExcelColumnType.String) { Title = "调价", IsSelected = true });
    
                var exportSheet = new ExportSheet(ExportDataSource.DataSource, exportColumns.ToArray());

                using (var fileStream = new FileStream(pathName, FileMode.Create))
                {

                    IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(pathName));

                    var sheetNames = new Dictionary<string, int>();
                    // ExcelColumnForProduct_Price supplies the cell getter for each column title.
                    exportSheet.Export<NewNationQuoteAttrTemplate>(workbook, NationQuoteTemplate.NewAttrs, ref sheetNames, ExcelColumnForProduct_Price);
                    workbook.Write(fileStream);
                    workbook.Close();

                }
            }
            /// <summary>
            /// Picks the cell value by column title: the price column reads Price, and any other
            /// title is treated as an attribute name.
            /// </summary>
            private ExcelColumn<NewNationQuoteAttrTemplate> ExcelColumnForProduct_Price(ExportColumn arg)
            {
                string text = arg.Title;
                switch (text)
                {
                    case "调价":
                        return new ExcelColumn<NewNationQuoteAttrTemplate>(arg, o => o.Price);
                    default:

                        return new ExcelColumn<NewNationQuoteAttrTemplate>(arg, o => AttributeValueNameConvert(o.Values, text));
                }
            }
            /// <summary>
            /// Returns the row value for the named attribute, shown as the Chinese country name
            /// when CountryCodeBll knows the value name, otherwise as the raw value name.
            /// </summary>
            public string AttributeValueNameConvert(NationQuoteAttrPropertyValue[] Values, string str)
            {
                var value = Values.FirstOrDefault(i => i.AttributeName == str);

                var country = CountryCodeBll.EnsureInstance()[value.ValueName];
                if (country != null)
                {
                    return country.CnName;
                }

                return value.ValueName;
            }
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                var propertyChanged = this.PropertyChanged;
                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// 当前店铺
            /// </summary>
            public OnlineShop CurrentShop { get; private set; }
            private bool _isWaiting;
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            /// <summary>
            /// Returns a new array with false and true on every read.
            /// </summary>
            public bool[] BoolArray
            {
                get
                {
                    return new bool[] { false, true };
                }
            }
            private bool _isSelectCategory;
            public bool IsSelectCategory
            {
                get
                {
                    return _isSelectCategory;
                }
                // A change clears SelectCategoryId. Switching to false also reloads the attributes
                // without a category, because a null id never triggers a load from the setter
                // below.
                set
                {
                    if (_isSelectCategory != value)
                    {
                        _isSelectCategory = value;
                        this.OnPropertyChanged("IsSelectCategory");
                        SelectCategoryId = null;
                        if(value==false)
                        {
                            UtilitiesInit();
                        }
                        
                    }
                }
            }
            private string _waitMessage;
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            private long? _selectCategoryId;
            public long? SelectCategoryId
            {
                get
                {
                    return _selectCategoryId;
                }
                // Only a new non-null id starts a reload; clearing the id leaves the current
                // attributes in place.
                set
                {
                    if (_selectCategoryId != value)
                    {
                        _selectCategoryId = value;
                        this.OnPropertyChanged("SelectCategoryId");
                        if (value != null)
                        {
                            this.IsWaiting = true;
                            this.WaitMessage = "正在加载数据，请稍后...";
                            ThreadProxy.Execute(Init, DefaultCallBack);
                        }
                    }
                }
            }

            private JSON.GTA.Ali.Entity.AliProductCategory _selectCategory;
            public JSON.GTA.Ali.Entity.AliProductCategory SelectCategory
            {
                get
                {
                    return _selectCategory;
                }
                set
                {
                    if (_selectCategory != value)
                    {
                        _selectCategory = value;
                        this.OnPropertyChanged("SelectCategory");
                    }
                }
            }
            private bool _isConverPrice;
            public bool IsConverPrice
            {
                get
                {
                    return _isConverPrice;
                }
                set
                {
                    if (_isConverPrice != value)
                    {
                        _isConverPrice = value;
                        this.OnPropertyChanged("IsConverPrice");
                    }
                }
            }

            public JSON.GTA.Ali.Entity.NewNationQuoteTemplate NationQuoteTemplate { get; set; }
        }

        /// <summary>
        /// The conversion option applies only to percentage adjustments, so its combo box is hidden
        /// for any other configuration type.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._viewModel?.NationQuoteTemplate?.ConfigurationType == NationalQuoteConfigurationType.Percentage)
            {
                this.cmbIsConverPrice.Visibility = Visibility.Visible;
            }
            else 
            {
                this.cmbIsConverPrice.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the first sheet of the chosen file and copies prices into NewAttrs by row
        /// position. The file must have a header row plus exactly one row per current NewAttrs row,
        /// in the same order as exported.
        /// </summary>
        private void ImportExcel_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "*.pkg;*.zip";
            openFileDialog.Filter = "Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {

                    var list = GetExcelData(openFileDialog.FileName);
                    if (list.IsEmptyAndGreaterThanZero() &&
                        list.Count - 1 == this._viewModel.NationQuoteTemplate.NewAttrs.Count())
                    {
                        for (int i = 0; i < this._viewModel.NationQuoteTemplate.NewAttrs.Count(); i++)
                        {
                            // Example: a row whose Values hold two attributes takes its price from
                            // cell index 2, the column right after its two attribute columns,
                            // which is where CreateExcel puts the price.
                            this._viewModel.NationQuoteTemplate.NewAttrs[i].Price =
                                list[i + 1][this._viewModel.NationQuoteTemplate.NewAttrs[i].Values.Count()];
                        }
                        MessageBoxHelper.ShowMessage("导入成功");
                    }
                    else
                    {
                        MessageBoxHelper.ShowDialogMessage("导入失败,仅支持导入修改当前数据");
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }
        /// <summary>
        /// Returns every row of the first sheet as strings. A name containing ".xlsx" after its
        /// first character opens as XLSX; any other file opens in the older XLS format.
        /// </summary>
        private List<List<string>> GetExcelData(string fileName)
        {
            ISheet sheet;
            using (Stream fs = new FileStream(fileName, FileMode.Open))
            {
                if (fileName.IndexOf(".xlsx") > 0)
                    //派生类XSSFWorkbook - 读取Excel 2007 (.xlsx)格式
                    sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                else
                    //基类HSSFWorkbook - 读取Excel 2003以前(.xls)格式
                    sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                //表格数据
                List<List<string>> list = new List<List<string>>();

                // LastRowNum is zero-based, so adding one includes the last row.
                for (int rowIndex = 0; rowIndex < sheet.LastRowNum + 1; rowIndex++)
                {
                    List<string> columnData = new List<string>();
                    for (short j = 0; j < sheet.GetRow(rowIndex).LastCellNum; j++)
                    {
                        try
                        {
                            columnData.Add(sheet.GetRow(rowIndex).GetCell(j).ToString());
                        }
                        catch (Exception)
                        {
                            // A cell that cannot be read, for example one NPOI reports as missing,
                            // ends that row's list, so later cells in the row are not read.
                            break;
                        }
                    }
                    list.Add(columnData);
                }
                return list;
            }
        }
        /// <summary>
        /// Completion handler for the export; it clears the wait state and reports either the error
        /// or success.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            this._viewModel.IsWaiting = false;
            this._viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("导出成功");

        }
        private void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            // Export needs existing NewAttrs rows, and the default file name is a timestamp.
            if (_viewModel.NationQuoteTemplate.NewAttrs.IsEmptyAndGreaterThanZero())
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                saveFileDialog.FilterIndex = 0;
                saveFileDialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
                if (saveFileDialog.ShowDialog() == true)
                {
                    this._viewModel.IsWaiting = true;
                    _viewModel.WaitMessage = "正在获取导出数据.....";
                    // CreateExcel receives the chosen path through ThreadProxy.Execute, so the
                    // file is written while the wait message is shown.
                    ThreadProxy.Execute<string>(_viewModel.CreateExcel, saveFileDialog.FileName, CallbackMethod);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择文件保存路径！");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("调价数据为空");
            }
        }

      
        /// <summary>
        /// A checkbox change rebuilds the rows first, then the columns, so both reflect the new
        /// checked set.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.aaa();
            this._viewModel.UpdateVeiwColumns();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            BatchUpdateNewNationalQuote batchUpdate = new BatchUpdateNewNationalQuote();
            // The batch dialog's single price overwrites the Price of every current row.
            if ((bool)batchUpdate.ShowDialog())
            {
                foreach (var item in this._viewModel?.NationQuoteTemplate?.NewAttrs)
                {
                    item.Price = batchUpdate.price;
                }
                UserInterfaceFactory.Message.ShowMessage("修改成功");
            }

        }
        /// <summary>
        /// The link's DataContext is the attribute row. All its values are checked, then the rows
        /// and columns are rebuilt from the new selection.
        /// </summary>
        private void CheckAll_click(object sender, RoutedEventArgs e)
        {
            foreach (var item in ((((((sender as Hyperlink).DataContext as NationQuoteAttrTemplate).AttributeValues))) as List<NationQuoteAttrValueTeml>))
            {
                item.IsChecked = true;
            }
            this._viewModel.aaa();
            this._viewModel.UpdateVeiwColumns();
        }

        /// <summary>
        /// Flips every value of the clicked attribute, then rebuilds the rows and columns the same
        /// way as the check-all link.
        /// </summary>
        private void InvertSelection_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in ((((((sender as Hyperlink).DataContext as NationQuoteAttrTemplate).AttributeValues))) as List<NationQuoteAttrValueTeml>))
            {
                item.IsChecked = !item.IsChecked;
            }
            this._viewModel.aaa();
            this._viewModel.UpdateVeiwColumns();
        }
    }
}
