/*
 * Argument model for the category-editing step: a site id and an eBay category. Both are bound to
 * the form through PropertyChanged and validated through IDataErrorInfo.
 * AlterProductCategoryProcessor reads the site to filter items and reads the category's id and
 * name to write into them.
 */
using System;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;


namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 指示 在产品批量变更页中 产品类目修改 界面功能模块的参数 类
    /// </summary>
    internal class ProductCategoryArgument : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields

        private int? _selectedSiteId;
        private EbayCategoryType _selectEbayCategory;

        #endregion

        #region Construction

        /// <summary>
        /// The shop is only stored here, for consumers such as the processor that creates this
        /// argument.
        /// </summary>
        public ProductCategoryArgument(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        #endregion

        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 选择的站点
        /// </summary>
        public int? SelectedSiteId
        {
            get { return _selectedSiteId; }
            set
            {
                // Notification fires only when the selection actually changes.
                if (_selectedSiteId != value)
                {
                    _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                }
            }
        }

        /// <summary>
        /// 处理类型目录信息
        /// </summary>
        public EbayCategoryType SelectEbayCategory
        {
            get { return _selectEbayCategory; }
            // PropertyChanged is raised on every assignment, including one that sets the same
            // category again.
            set
            {
                if(_selectEbayCategory != value)
                _selectEbayCategory = value;
                OnPropertyChanged("SelectEbayCategory");
            }
        }
        #region Implements of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        /// <summary>
        /// Shows the chosen category's name, or an empty string before one is picked.
        /// </summary>
        public override string ToString()
        {
            if (SelectEbayCategory != null) return SelectEbayCategory.CategoryName;
            else return string.Empty;
        }
        #region Implements of IDataErrorInfo

        /// <summary>
        /// Validates site then category and joins the non-blank messages with the platform newline.
        /// An empty string means the argument is complete.
        /// </summary>
        public string Error
        {
            get
            {
                string[] str = new[]
                    {
                        this["SelectedSiteId"]
                        , this["SelectEbayCategory"]

                    };
                return string.Join(Environment.NewLine, str.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// A site id counts as missing when it is null or negative, so -1 is rejected as well as no
        /// choice at all. A null category is also missing. Other column names report no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectEbayCategory":
                        if (SelectEbayCategory == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedSiteId":
                        if (SelectedSiteId == null || SelectedSiteId < 0)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
