/*
 * Drives the editing of a national quote template, a list of attributes whose values each carry a
 * price. The list is a country attribute plus either the chosen category's SKU attributes or a
 * place-of-dispatch attribute. The constructor copies the given template, or starts one with
 * Percentage configuration, and then calls UtilitiesInit. UtilitiesInit sets IsWaiting and runs
 * Init on a worker through ThreadProxy; DefaultCallBack clears IsWaiting and shows any error.
 * Changing IsSelectCategory or SelectCategoryId reruns Init. CreateExcel writes the country
 * attribute's prices to a workbook, one column per supported country.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 视图模型
    /// </summary>
    class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性改变通知事件
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性改变简易方法
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isWaiting;

        /// <summary>
        /// The shop passed to the category API when Init loads SKU attributes.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 初始化视图对象 构造方法
        /// </summary>
        public ViewModel(NewNationQuoteTemplate template, OnlineShop currentShop)
        {
            CurrentShop = currentShop;
            if (template != null)
            {
                // Fields go into a fresh template, so Init's new Attrs array lands on this copy;
                // Attrs starts as the caller's array, which Init reads to carry prices over.
                NationQuoteTemplate = new NewNationQuoteTemplate
                {
                    ConfigurationType = template.ConfigurationType,
                    IsSelectCategory = template.IsSelectCategory,
                    CategoryId = template.CategoryId,
                    SeqId = template.SeqId,
                    TempName = template.TempName,
                    Attrs = template.Attrs,
                    IsConverPrice = template.IsConverPrice
                };
                // Order matters here. The IsSelectCategory setter resets SelectCategoryId to null,
                // so the id is assigned after it. A non-null id starts its own background Init, on
                // top of the one UtilitiesInit starts.
                IsSelectCategory = template.IsSelectCategory;
                SelectCategoryId = template.CategoryId;
                IsConverPrice = template.IsConverPrice;
            }
            else
            {
                NationQuoteTemplate = new NewNationQuoteTemplate();
                NationQuoteTemplate.ConfigurationType = NationalQuoteConfigurationType.Percentage;
            }
            UtilitiesInit();
        }

        /// <summary>
        /// 初始化一些函数
        /// </summary>
        public void UtilitiesInit()
        {
            IsWaiting = true;
            WaitMessage = "正在初始化数据，请稍后...";

            //开始异步初始化
            ThreadProxy.Execute(new Action(Init), DefaultCallBack);
        }

        /// <summary>
        /// IsWaiting is cleared on every outcome; an error only adds a message box.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void Init()
        {
            // The country attribute always comes first, with one value for each supported country,
            // named by the entry and given no ValueId.
            var list = new List<NationQuoteAttrTemplate>();
            list.Add(new NationQuoteAttrTemplate
            {
                AttributeId = NewNationQuoteTemplate.CountryAttrId,
                AttributeName = "国家",
                AttributeValues = NationalQuoteConfigurationSettings.Current.SupportCountries.Select(
                    c => new NationQuoteAttrValueTeml()
                    {
                        ValueName = c,
                    }).ToList()
            });
            // A null id fails this comparison, so both null and values of zero or below fall
            // through to place of dispatch.
            if (SelectCategoryId > 0)
            {
                // Only AliProductAttribute2ForSku attributes are kept, and each value is named by
                // its zh entry.
                foreach (var aliProductAttribute2ForSku in
                    ProductCategoryQmApi.CreaceInstance(CurrentShop).GetChildAttributesResultByPostCateIdAndPath(SelectCategoryId.Value,null,false,true).OfType<AliProductAttribute2ForSku>().ToList())
                {
                    list.Add(new NationQuoteAttrTemplate
                    {
                        AttributeId = aliProductAttribute2ForSku.Id,
                        AttributeName = aliProductAttribute2ForSku.DisplayName,
                        AttributeValues = aliProductAttribute2ForSku.Values.Select(v => new NationQuoteAttrValueTeml()
                        {
                            ValueId = v.Id,
                            ValueName = v.Names[LanguageKinds.zh]
                        }).ToList()
                    });
                }
            }
            else
            {
                list.Add(NationQuoteAttrTemplate.PlaceOfDispatch());
            }

            // Prices carry over only where both AttributeId and ValueName match; old attributes or
            // values with no match are dropped, and new ones keep their default price.
            if (NationQuoteTemplate.Attrs != null)
            {
                foreach (var attr in NationQuoteTemplate.Attrs)
                {
                    var o = list.FirstOrDefault(s => s.AttributeId == attr.AttributeId);
                    if (o != null)
                    {
                        foreach (var value in attr.AttributeValues)
                        {
                            var oValue = o.AttributeValues.FirstOrDefault(s => s.ValueName == value.ValueName);
                            if (oValue != null)
                            {
                                oValue.Price = value.Price;
                            }
                        }
                    }
                }
            }
            // Attrs is replaced as a whole, only after the full list is built.
            NationQuoteTemplate.Attrs = list.ToArray();
        }
        /// <summary>
        /// 创建Excel
        /// </summary>
        /// <param name="pathName"></param>
        internal void CreateExcel(string pathName)
        {
            // The leading country column labels the row; each further column is titled with a
            // supported country's CnName.
            var listColumn = new List<ExportColumn>();
            listColumn.Add(new ExportColumn(ExcelColumnType.Integer) { Title = "国家", IsSelected = true });
            foreach (var header in NationalQuoteConfigurationSettings.Current.SupportCountries)
            {
                listColumn.Add(new ExportColumn(ExcelColumnType.Integer)
                {
                    Title = CountryCodeBll.EnsureInstance()[header].CnName,
                    IsSelected = true,
                });
            }
            ExportSheet sheet = new ExportSheet(ExportDataSource.NationQuoteAttrTemplate, listColumn.ToArray());

            // FileMode.Create overwrites any file already at the path.
            using (var fs = new System.IO.FileStream(pathName, System.IO.FileMode.Create))
            {
                // The workbook format follows the file's extension.
                var workbook = ExcelUtility.CreateWorkbook(System.IO.Path.GetExtension(pathName));

                var mergeCellRowRange = new Dictionary<string, int>();
                // Exports a single row, the attribute named 国家, and builds each column's cell with
                // ExcelColumnForProduct_Price.
                sheet.Export(workbook, new[] { NationQuoteTemplate.Attrs.FirstOrDefault(o => o.AttributeName == "国家") }, ref mergeCellRowRange, ExcelColumnForProduct_Price, false);

                workbook.Write(fs);
                workbook.Close();
            }
        }
        /// <summary>
        /// Picks the cell for a column by its title. The country column gets the fixed text 价格; any
        /// other title goes back through CountryCodeBll's indexer to get a Code. The price comes
        /// from the row value whose ValueName equals that Code.
        /// </summary>
        private ExcelColumn<NationQuoteAttrTemplate> ExcelColumnForProduct_Price(ExportColumn arg)
        {
            var key = arg.Title;
            switch (key)
            {
                case "国家":
                    return new ExcelColumn<NationQuoteAttrTemplate>(arg, o => "价格");
                default:
                    var code = CountryCodeBll.EnsureInstance()[key].Code;
                    return new ExcelColumn<NationQuoteAttrTemplate>(arg, o => o.AttributeValues.FirstOrDefault(i => i.ValueName == code).Price);
            }
        }

        /// <summary>
        /// 是否正在加载中
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// Returns a new two-element array, false then true, on every read.
        /// </summary>
        public bool[] BoolArray
        {
            get
            {
                return new bool[2] { false, true };
            }
        }


        private bool _isSelectCategory;
        /// <summary>
        /// 按类目
        /// </summary>
        public bool IsSelectCategory
        {
            get { return _isSelectCategory; }
            set
            {
                if (_isSelectCategory != value)
                {
                    _isSelectCategory = value;
                    OnPropertyChanged("IsSelectCategory");
                    // Setting the id to null starts no Init. Turning the option off therefore
                    // reloads through UtilitiesInit, while turning it on waits until a category id
                    // is set.
                    SelectCategoryId = null;
                    if (value == false)
                    {
                        UtilitiesInit();
                    }

                }
            }
        }
        private string _waitMessage;
        /// <summary>
        /// 等待信息
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        private long? _selectCategoryId;
        /// <summary>
        /// 查找派源分类范围
        /// </summary>
        public long? SelectCategoryId
        {
            get { return _selectCategoryId; }
            set
            {
                if (_selectCategoryId != value)
                {
                    _selectCategoryId = value;
                    OnPropertyChanged("SelectCategoryId");
                    // Any new non-null id reloads the attribute list in the background; clearing
                    // it does not.
                    if (value != null)
                    {
                        IsWaiting = true;
                        WaitMessage = "正在加载数据，请稍后...";
                        ThreadProxy.Execute(new Action(Init), DefaultCallBack);
                    }
                }
            }
        }

        /// <summary>
        /// Setting this does not change SelectCategoryId, so it triggers no reload.
        /// </summary>
        private AliProductCategory _selectCategory;
        /// <summary>
        /// 当前选择的分类
        /// </summary>
        public AliProductCategory SelectCategory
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
                    OnPropertyChanged("SelectCategory");
                }
            }
        }
        /// <summary>
        /// 当前模板
        /// </summary>
        public NewNationQuoteTemplate NationQuoteTemplate { get; set; }

        private bool _isConverPrice;
        /// <summary>
        /// 上传时按国家币种转换为美元价格
        /// </summary>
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
                    OnPropertyChanged("IsConverPrice");
                }
            }
        }
    }
}
