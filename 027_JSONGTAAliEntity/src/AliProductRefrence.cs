/*
 * Holds the customs declaration data of a product (declared names, price, weight, cost, remark, HS
 * code and handling flags) as a bindable object. Each setter stores the value and raises a
 * property-changed notification through the VerifyObject base only when the value actually
 * differs. The string fields carry ByteLength limits whose messages come from the RSEntity
 * resources. Copy transfers every field from another instance through these setters.
 */
using JSON.GTA.Verification;
using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 商品属性
    /// </summary>
    public class AliProductRefrence : VerifyObject<AliProductRefrence>
    {
        /// <summary>
        /// Passes true to the VerifyObject base constructor; all fields start at their defaults
        /// (null or false).
        /// </summary>
        public AliProductRefrence()
            : base(true)
        {

        }

        private string _tradeName;
        /// <summary>
        /// 申报品名
        /// </summary>
        [ByteLength(100, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "ProductTradeNameToolLength")]
        public string TradeName
        {
            get { return _tradeName; }
            set
            {
                // Compared with string equality, so assigning the same text again raises no
                // notification; null and empty count as different.
                if (_tradeName != value)
                {
                    _tradeName = value;
                    OnPropertyChanged("TradeName");
                }
            }
        }

        private string _tradeNameCN;
        /// <summary>
        /// 申报品名(中文名)
        /// </summary>
        [ByteLength(100, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "ProductTradeNameToolLength")]
        public string TradeNameCN
        {
            get { return _tradeNameCN; }
            set
            {
                if (_tradeNameCN != value)
                {
                    _tradeNameCN = value;
                    OnPropertyChanged("TradeNameCN");
                }
            }
        }

        /// <summary>
        /// DeclarePrice and DeclareWeight carry no validation attribute, so any value, including a
        /// negative one, is accepted.
        /// </summary>
        private double? _declarePrice;
        /// <summary>
        /// 申报价格（产地）
        /// </summary>
        public double? DeclarePrice
        {
            get { return _declarePrice; }
            set
            {
                // Lifted nullable comparison: null to null is no change, while null to 0 is a
                // change and notifies.
                if (_declarePrice != value)
                {
                    _declarePrice = value;
                    OnPropertyChanged("DeclarePrice");
                }
            }
        }
        private double? _declareWeight;
        /// <summary>
        /// 申报重量
        /// </summary>
        public double? DeclareWeight
        {
            get { return _declareWeight; }
            set
            {
                if (_declareWeight != value)
                {
                    _declareWeight = value;
                    OnPropertyChanged("DeclareWeight");
                }
            }
        }
        /// <summary>
        /// Cost uses decimal while the declared price and weight use double, so the two cannot be
        /// compared without a conversion.
        /// </summary>
        private decimal? _costPrice;
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? CostPrice
        {
            get { return _costPrice; }
            set
            {
                if (_costPrice != value)
                {
                    _costPrice = value;
                    OnPropertyChanged("CostPrice");
                }
            }
        }
        private string _remark;
        /// <summary>
        /// 商品备注
        /// </summary>
        [ByteLength(2000, ErrorMessageResourceType = typeof(RSEntity), ErrorMessageResourceName = "ProductRemarkToolLength")]
        public string Remark
        {
            get { return _remark; }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// The five flags below share this pattern and start false.
        /// </summary>
        private bool _isBattery;
        /// <summary>
        /// 是否带电(暂无)
        /// </summary>
        public bool IsBattery
        {
            get { return _isBattery; }
            set
            {
                if (_isBattery != value)
                {
                    _isBattery = value;
                    OnPropertyChanged("IsBattery");
                }
            }
        }
        private bool _isLiquid;
        /// <summary>
        /// 是否液体类（暂无）
        /// </summary>
        public bool IsLiquid
        {
            get { return _isLiquid; }
            set
            {
                if (_isLiquid != value)
                {
                    _isLiquid = value;
                    OnPropertyChanged("IsLiquid");
                }
            }
        }
        private bool _isPureBattery;

        /// <summary>
        /// 是否纯电池(暂无)
        /// </summary>
        public bool IsPureBattery
        {
            get { return _isPureBattery; }
            set
            {
                if (_isPureBattery != value)
                {
                    _isPureBattery = value;
                    OnPropertyChanged("IsPureBattery");
                }
            }
        }

        private bool _isBreakable;
        /// <summary>
        /// 易碎品（暂无）
        /// </summary>
        public bool IsBreakable
        {
            get { return _isBreakable; }
            set
            {
                if (_isBreakable != value)
                {
                    _isBreakable = value;
                    OnPropertyChanged("IsBreakable");
                }
            }
        }
        private bool _containsSpecialGoods;
        /// <summary>
        /// 含特货物（暂无）
        /// </summary>
        public bool ContainsSpecialGoods
        {
            get { return _containsSpecialGoods; }
            set
            {
                if (_containsSpecialGoods != value)
                {
                    _containsSpecialGoods = value;
                    OnPropertyChanged("ContainsSpecialGoods");
                }
            }
        }
        /// <summary>
        /// No length attribute is applied here, unlike the names and the remark.
        /// </summary>
        private string _hsCode;
        public string HsCode
        {
            get { return _hsCode; }
            set {
                if (_hsCode != value)
                {
                    _hsCode = value;
                    OnPropertyChanged("HsCode");
                }
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notification, unlike every other field of
        /// this class.
        /// </summary>
        public DateTime? UpdateTime { get; set; }





        //操作
        /// <summary>
        /// 复制
        /// </summary>
        public void Copy(AliProductRefrence source)
        {
            // A null source is rejected before any field changes, so a failed copy leaves this
            // instance untouched.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // Copying onto itself is skipped; the setters would see equal values and change
            // nothing.
            if (source != this)
            {
                // Assignment goes through the setters, so only fields whose values differ raise
                // PropertyChanged; UpdateTime is copied without a notification.
                TradeName = source.TradeName;
                TradeNameCN = source.TradeNameCN;
                DeclarePrice = source.DeclarePrice;
                DeclareWeight = source.DeclareWeight;
                CostPrice = source.CostPrice;
                Remark = source.Remark;
                UpdateTime = source.UpdateTime;
                IsBattery = source.IsBattery;
                IsLiquid = source.IsLiquid;
                IsPureBattery = source.IsPureBattery;
                IsBreakable = source.IsBreakable;
                ContainsSpecialGoods = source.ContainsSpecialGoods;
                // HsCode is copied last; a field added to the class stays unchanged by Copy unless
                // it is also assigned here.
                HsCode = source.HsCode;
            }
        }


    }
}
