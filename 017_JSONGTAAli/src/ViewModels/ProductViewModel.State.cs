using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// The fields behind ProductViewModel's properties (the pieces .2-.8 read and write them).
    /// </summary>
    public partial class ProductViewModel
    {
        private PropertyChangedEventHandler _propertyChanged;
        private AliProduct _value;
        private int _localId;
        private bool _isUpdate;
        private bool _isUpdateCurrency;
        private DateTime _updateTime;
        private int _customPropertyCount;
        private int _skuCount;
        private bool _isAutoSku;
        private string _message;
        private bool _isShowProgress;
        private ReadOnlyCollection<AliProductAttribute2ForSku> _skuAttributes;
        private ReadOnlyCollection<AliProductAttribute2> _basicAttributes;
        private string _skuPrice;
        private string _ipmSkuStock;
        private BasisProductConfigInfo _selectBasisInfo;
        private string _selectBasisInfoValue;
        private bool _isOpenError;
        private CategoryQualification[] _qualificationDatas;
        private string _detailsConfiguration;
        private List<AliProductCategory> _allCategoryForecasts;
        private List<AliProductCategory> _categoryForecasts;
        private List<AliProductCategory> _moreCategoryForecasts;
        private bool _categoryForecastVisible;

        /// <summary>
        /// The product as loaded (JSON), compared with the current one when another product is loaded.
        /// </summary>
        private string ProductJson;

        /// <summary>
        /// The loaded product's guid: the snapshot belongs to it.
        /// </summary>
        private Guid guid;
    }
}
