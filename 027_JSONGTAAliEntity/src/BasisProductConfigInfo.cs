/*
 * Holds the per-product listing settings a user edits: delivery time, category, groups, templates,
 * unit, packaging, size, weight and sales increments. Properties notify on change, and several
 * setters keep related values consistent. Choosing a category fills a blank FileName, PackageType
 * and LotNum push each other toward a matching pair, and each package dimension re-announces all
 * three dimensions. Data-annotation attributes declare the allowed ranges, and
 * BasisProductValidate supplies the two cross-field checks, which read the whole instance from the
 * ValidationContext. GroupIds is copied into GroupIDList because GroupIDList is the form left for
 * XML serialization.
 */
using JSON.GTA.ComponentModel;
using JSON.GTA.Verification;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品配置信息
    /// </summary>
    [Serializable]
    public class BasisProductConfigInfo : VerifyObject<BasisProductConfigInfo>, INotifyPropertyChanged
    {

        #region 属性
        /// <summary>
        /// 缓存ID
        /// </summary>
        [XmlIgnore]
        public Guid ID { get; set; }

        /// <summary>
        /// The user can set this directly, and the AliCagegory setter also fills it automatically
        /// while it is still blank.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// 配置名称
        /// </summary>
        [CustomStringLength(1, 200, typeof(RSEntity), "FileNameLength")]
        [Required(ErrorMessageResourceName = "FileNameRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }
        /// <summary>
        /// The default of 7 lies inside the Range(1, 60) rule, so a new instance already passes
        /// this check.
        /// </summary>
        private byte _deliveryTime = 7;
        /// <summary>
        /// 发货时间
        /// </summary>
        [Required(ErrorMessageResourceName = "ProductDeliveryTimeRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [Range(1, 60, ErrorMessageResourceName = "ProductDeliveryTimeRange", ErrorMessageResourceType = typeof(RSEntity))]
        public byte DeliveryTime
        {
            get
            {
                return _deliveryTime;
            }
            set
            {
                if (_deliveryTime != value)
                {
                    _deliveryTime = value;
                    OnPropertyChanged("DeliveryTime");
                }
            }
        }
        /// <summary>
        /// Zero, the default, falls outside Range(1, long.MaxValue), so validation reports
        /// CategoryIDRequired until a nonzero ID is set.
        /// </summary>
        private long _categoryID;
        /// <summary>
        /// 阿里类目
        /// </summary>
        [Range(1, long.MaxValue, ErrorMessageResourceName = "CategoryIDRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public long CategoryID
        {
            get
            {
                return _categoryID;
            }
            set
            {
                if (_categoryID != value)
                {
                    _categoryID = value;
                    OnPropertyChanged("CategoryID");
                }
            }
        }
        private AliProductCategory _aliCategory;
        /// <summary>
        /// 阿里类目
        /// </summary>
        [XmlIgnore]
        public AliProductCategory AliCagegory
        {
            get
            {
                return _aliCategory;
            }
            set
            {
                if (_aliCategory != value)
                {
                    // Setting the category object does not change CategoryID; the two are assigned
                    // separately.
                    _aliCategory = value;
                    OnPropertyChanged("AliCagegory");
                    // Only a blank name is replaced, so a name the user typed survives a category
                    // change. Example: EnName "Shoes", CnName "Xie" and ID 200 give "Shoes
                    // Xie(200)".
                    if (string.IsNullOrWhiteSpace(FileName))
                    {
                        FileName = value.EnName + " " + value.CnName + "(" + value.ID + ")";
                    }
                }
            }
        }
        private SortReadOnlyCollection<long> _groupIds;
        /// <summary>
        /// 自定义组ID
        /// </summary>
        [XmlIgnore]
        public SortReadOnlyCollection<long> GroupIds
        {
            get
            {
                return _groupIds;
            }
            set
            {
                if (_groupIds != value)
                {
                    _groupIds = value;
                    OnPropertyChanged("GroupIds");
                    // A fresh List copy is made on each assignment, and because GroupIds is
                    // XmlIgnore, this list is what reaches XML. Setting GroupIDList directly does
                    // not update GroupIds.
                    GroupIDList = new List<long>(value);
                }
            }
        }
        /// <summary>
        /// 自定义组ID 序列化
        /// </summary>
        public List<long> GroupIDList { get; set; }
        private long _promiseTemplateID;
        /// <summary>
        /// 保障模板ID
        /// </summary>
        public long PromiseTemplateID
        {
            get
            {
                return _promiseTemplateID;
            }
            set
            {
                if (_promiseTemplateID != value)
                {
                    _promiseTemplateID = value;
                    OnPropertyChanged("PromiseTemplateID");
                }
            }
        }
        private long _freightTemplateId;
        /// <summary>
        /// 运费模板ID
        /// </summary>
        public long FreightTemplateId
        {
            get
            {
                return _freightTemplateId;
            }
            set
            {
                if (_freightTemplateId != value)
                {
                    _freightTemplateId = value;
                    OnPropertyChanged("FreightTemplateId");
                }
            }
        }
        /// <summary>
        /// The default is nonzero, so Range(1, int.MaxValue) passes without any user input.
        /// </summary>
        private int _unitID = 100000015;
        /// <summary>
        /// 计量单位ID
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessageResourceName = "ProductUnitRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public int UnitID
        {
            get
            {
                return _unitID;
            }
            set
            {
                if (_unitID != value)
                {
                    _unitID = value;
                    OnPropertyChanged("UnitID");
                }
            }
        }
        private bool _packageType;
        /// <summary>
        /// 打包方式 true:整包发包  false:散货单卖
        /// </summary>
        public bool PackageType
        {
            get
            {
                return _packageType;
            }
            set
            {
                if (_packageType != value)
                {
                    _packageType = value;
                    OnPropertyChanged("PackageType");
                    // Keeps LotNum in line with ValidateLotNum. Loose selling forces exactly 1,
                    // and whole-package selling raises a LotNum below 2 up to 2. _packageType is
                    // already assigned above, so when the LotNum setter sets PackageType to true
                    // it sees no change and does not re-enter. Example: switching false to true
                    // with LotNum 1 gives LotNum 2.
                    if (!_packageType)
                    {
                        LotNum = 1;
                    }
                    else if (LotNum < 2)
                    {
                        LotNum = 2;
                    }
                    // Listeners bound to UnitDisplayName are told to re-read it whenever the
                    // packaging mode changes.
                    OnPropertyChanged("UnitDisplayName");
                }
            }
        }
        private uint _lotNum = 1;
        /// <summary>
        /// 整包数量
        /// </summary>
        [Range(1, uint.MaxValue, ErrorMessageResourceName = "ProductLotNumRange", ErrorMessageResourceType = typeof(RSEntity))]
        [CustomValidation(typeof(BasisProductValidate), "ValidateLotNum", ErrorMessageResourceName = "ProductLotNumRange", ErrorMessageResourceType = typeof(RSEntity))]
        public uint LotNum
        {
            get
            {
                return _lotNum;
            }
            set
            {
                if (_lotNum != value)
                {
                    // LotNum is unsigned, so this branch only ever catches 0, which is stored as
                    // 1.
                    if (value <= 0)
                    {
                        _lotNum = 1;
                    }
                    else
                    {
                        _lotNum = value;
                    }
                    // Any lot of 2 or more switches to whole-package mode. _lotNum is stored
                    // first, so the PackageType setter then finds LotNum at least 2 and leaves it
                    // alone. Setting LotNum back to 1 does not clear PackageType; ValidateLotNum
                    // reports that mismatch instead.
                    if (_lotNum >= 2)
                    {
                        PackageType = true;
                    }
                    OnPropertyChanged("LotNum");
                }
            }
        }
        private int _packageLength;
        /// <summary>
        /// 包装尺寸 长
        /// </summary>
        [Required(ErrorMessageResourceName = "ProductLengthRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [CustomValidation(typeof(BasisProductValidate), "ValidatePackage", ErrorMessageResourceName = "ProductPackage", ErrorMessageResourceType = typeof(RSEntity))]
        public int PackageLength
        {
            get
            {
                return _packageLength;
            }
            set
            {
                if (_packageLength != value)
                {
                    _packageLength = value;
                    // All three dimensions are announced because ValidatePackage judges them
                    // together, so a view that validates on change re-checks the other two as
                    // well.
                    OnPropertyChanged("PackageLength");
                    OnPropertyChanged("PackageWidth");
                    OnPropertyChanged("PackageHeight");
                }
            }
        }
        private int _packageWidth;
        /// <summary>
        /// 包装尺寸 宽
        /// </summary>
        [Required(ErrorMessageResourceName = "PackageWidthRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [CustomValidation(typeof(BasisProductValidate), "ValidatePackage", ErrorMessageResourceName = "ProductPackage", ErrorMessageResourceType = typeof(RSEntity))]
        public int PackageWidth
        {
            get
            {
                return _packageWidth;
            }
            set
            {
                if (_packageWidth != value)
                {
                    _packageWidth = value;
                    OnPropertyChanged("PackageWidth");
                    OnPropertyChanged("PackageHeight");
                    OnPropertyChanged("PackageLength");
                }
            }
        }
        private int _packageHeight;
        /// <summary>
        /// 包装尺寸 高
        /// </summary>
        [Required(ErrorMessageResourceName = "PackageHeightRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [CustomValidation(typeof(BasisProductValidate), "ValidatePackage", ErrorMessageResourceName = "ProductPackage", ErrorMessageResourceType = typeof(RSEntity))]
        public int PackageHeight
        {
            get
            {
                return _packageHeight;
            }
            set
            {
                if (_packageHeight != value)
                {
                    _packageHeight = value;
                    OnPropertyChanged("PackageHeight");
                    OnPropertyChanged("PackageWidth");
                    OnPropertyChanged("PackageLength");
                }
            }
        }
        private double _grossWeight;
        /// <summary>
        /// 商品重量
        /// </summary>
        public double GrossWeight
        {
            get
            {
                return _grossWeight;
            }
            set
            {
                if (_grossWeight != value)
                {
                    _grossWeight = value;
                    OnPropertyChanged("GrossWeight");
                }
            }
        }
        private bool _isPackSell;
        /// <summary>
        /// 是否拆零销售
        /// </summary>
        public bool IsPackSell
        {
            get
            {
                return _isPackSell;
            }
            set
            {
                if (_isPackSell != value)
                {
                    _isPackSell = value;
                    OnPropertyChanged("IsPackSell");
                }
            }
        }
        private int _baseUnit = 1;
        /// <summary>
        /// 起订量
        /// </summary>
        [Range(1, 1000, ErrorMessageResourceName = "ProductBaseUnitRange", ErrorMessageResourceType = typeof(RSEntity))]
        public int BaseUnit
        {
            get
            {
                // When IsPackSell is false, the stored value is hidden and 1 is reported, which
                // also keeps Range(1, 1000) passing. The stored value stays intact and shows again
                // once IsPackSell is true.
                if (!IsPackSell)
                {
                    return 1;
                }
                return _baseUnit;
            }
            set
            {
                if (_baseUnit != value)
                {
                    _baseUnit = value;
                    OnPropertyChanged("BaseUnit");
                }
            }
        }
        private int _addUnit = 1;
        /// <summary>
        /// 递增量
        /// </summary>
        [Range(1, 1000, ErrorMessageResourceName = "ProductAddUnitRange", ErrorMessageResourceType = typeof(RSEntity))]
        public int AddUnit
        {
            get
            {
                // Like BaseUnit, this reports 1 unless IsPackSell is true, while the stored value
                // is kept.
                if (!IsPackSell)
                {
                    return 1;
                }
                return _addUnit;
            }
            set
            {
                if (_addUnit != value)
                {
                    _addUnit = value;
                    OnPropertyChanged("AddUnit");
                }
            }
        }

        private double _addWeight = 0.001;
        /// <summary>
        /// 自定义重量
        /// </summary>
        [Range(0.001, 500, ErrorMessageResourceName = "ProductAddWeightRange", ErrorMessageResourceType = typeof(RSEntity))]
        public double AddWeight
        {
            get
            {
                // Reports 0.001, the low end of its Range, unless IsPackSell is true.
                if (!IsPackSell)
                {
                    return 0.001;
                }
                return _addWeight;
            }
            set
            {
                if (_addWeight != value)
                {
                    _addWeight = value;
                    OnPropertyChanged("AddWeight");
                }
            }
        }
        private int _wsValidNum = 30;
        /// <summary>
        /// 物流预计收货时间
        /// </summary>
        [Range(14, 30, ErrorMessageResourceName = "ProductWsValidNumRange", ErrorMessageResourceType = typeof(RSEntity))]
        public int WsValidNum
        {
            // The default of 30 is the top of the allowed 14 to 30 range.
            get { return _wsValidNum; }
            set
            {
                if (_wsValidNum != value)
                {
                    _wsValidNum = value;
                    OnPropertyChanged("WsValidNum");
                }
            }
        }
        private long _sizeChartId;
        /// <summary>
        /// 关联尺码ID
        /// </summary>
        public long SizeChartId
        {
            get { return _sizeChartId; }
            set
            {
                if (_sizeChartId != value)
                {
                    _sizeChartId = value;
                    OnPropertyChanged("SizeChartId");
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Its static methods are named in the CustomValidation attributes above, and each takes the
    /// instance under validation from the context.
    /// </summary>
    public class BasisProductValidate
    {
        /// <summary>
        /// Whole-package mode needs a LotNum of at least 2, and loose mode needs exactly 1.
        /// Example: PackageType true with LotNum 1 fails, false with 3 fails, and false with 1
        /// passes.
        /// </summary>
        public static ValidationResult ValidateLotNum(uint value, ValidationContext context)
        {
            var info = context.ObjectInstance as BasisProductConfigInfo;
            if (info.PackageType && value < 2)
            {
                return new ValidationResult(RSEntity.ProductLotNumRange);
            }
            else if (!info.PackageType && value != 1)
            {
                return new ValidationResult(RSEntity.ProductLotNumRange);
            }
            return ValidationResult.Success;
        }
        /// <summary>
        /// Sorts the three dimensions ascending, then adds the longest to twice the sum of the
        /// other two, a length-plus-girth measure capped at 2700. Example: 40, 50, 100 gives 100 +
        /// 90*2 = 280 and passes, while 300, 600, 1000 gives 1000 + 900*2 = 2800 and fails. The
        /// value argument is not read, so the same result applies to whichever dimension is being
        /// checked.
        /// </summary>
        public static ValidationResult ValidatePackage(object value, ValidationContext context)
        {
            var info = context.ObjectInstance as BasisProductConfigInfo;
            var ds = new int[] { info.PackageLength, info.PackageWidth, info.PackageHeight };
            Array.Sort(ds);
            if (ds[2] + (ds[1] + ds[0])*2 > 2700)
            {
                return new ValidationResult(RSEntity.ProductPackage);
            }
            return ValidationResult.Success;
        }
    }
}
