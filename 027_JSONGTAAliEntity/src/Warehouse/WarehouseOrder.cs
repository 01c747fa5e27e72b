/*
 * Builds an overseas-warehouse shipment order. The constructor sorts the offered services into
 * AllLogisticsService. Setting HiddenLogisticsService rebuilds the visible LogisiticsServices
 * without the hidden IDs and keeps WarehouseCarrierService pointing at a visible entry. Changing
 * either the carrier code or IsPickup runs RefreshDomesticInfo, which fills in or clears the
 * domestic pickup fields. The Validation class holds the static cross-field checks named by
 * CustomValidation attributes on Address and on this class. WlbDomesticLogistics is a read-only
 * record of a domestic company.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.Verification;

namespace JSON.GTA.Ali.Entity.Warehouse
{
    /// <summary>
    /// 海外仓发货单（单档）
    /// </summary>
    public class WarehouseOrder : VerifyObject<WarehouseOrder>
    {
        public const string TradeOrderFrom = "ESCROW";

        private const string PickupDomesticLogisticsCompany = "上门揽收";

        /// <summary>
        /// AllLogisticsService must be assigned before HiddenLogisticsService, because that setter
        /// calls HiddenLogistics, which copies from AllLogisticsService.
        /// </summary>
        public WarehouseOrder(long tradeOrderId, System.Collections.Generic.IList<OnlineLogisticsService> logisticsServices, string[] hiddenLogisticsService)
        {
            // An empty list is rejected the same way as null, with ArgumentNullException.
            if (logisticsServices == null || logisticsServices.Count == 0)
            {
                throw new ArgumentNullException("logisticsServices");
            }
            this.TradeOrderId = tradeOrderId;
            // Sorted by service name, so index 0, which is used as the default carrier, is the
            // alphabetically first service.
            this.AllLogisticsService = new ReadOnlyCollection<OnlineLogisticsService>(logisticsServices.OrderBy(s => s.LogisticsServiceName).ToArray());
            if (hiddenLogisticsService != null && hiddenLogisticsService.Length > 0)
            {
                // The setter rebuilds LogisiticsServices and picks a carrier itself, so the else
                // branch is not needed on this path.
                this.HiddenLogisticsService = hiddenLogisticsService;
            }
            else
            {
                this.LogisiticsServices = new ObservableCollection<OnlineLogisticsService>(this.AllLogisticsService);
            }
            // If every service was hidden, the list is empty and the carrier stays unset, which
            // the Required rule on WarehouseCarrierService then reports.
            if (this.LogisiticsServices.Count > 0 && string.IsNullOrWhiteSpace(this.WarehouseCarrierService))
            {
                this.WarehouseCarrierService = this.LogisiticsServices[0].LogisticsServiceId;
            }
        }

        /// <summary>
        /// Starts again from the full sorted list on each call, so un-hiding an ID restores that
        /// service. Each hidden ID removes the first entry with that service ID.
        /// </summary>
        public void HiddenLogistics()
        {
            LogisiticsServices = new ObservableCollection<OnlineLogisticsService>(this.AllLogisticsService);
            if (this.HiddenLogisticsService != null && this.HiddenLogisticsService.Length > 0)
            {
                foreach (var hiddenName in this.HiddenLogisticsService)
                {
                    // IDs that do not match any service are ignored.
                    if (this.LogisiticsServices.Contains(l => l.LogisticsServiceId == hiddenName))
                    {
                        this.LogisiticsServices.RemoveForThread(this.LogisiticsServices.FirstOrDefault(l => l.LogisticsServiceId == hiddenName));
                    }
                }
            }
            // The current carrier is kept while it is still visible; otherwise the first visible
            // service is picked. An empty list leaves the carrier unchanged.
            if (this.LogisiticsServices.Count() > 0 && !this.LogisiticsServices.Contains(l => l.LogisticsServiceId == this.WarehouseCarrierService))
            {
                this.WarehouseCarrierService = this.LogisiticsServices[0].LogisticsServiceId;
            }
        }

        public long TradeOrderId { get; private set; }

        ObservableCollection<OnlineLogisticsService> _logisiticsServices;

        /// <summary>
        /// 线上运输服务方式列表
        /// </summary>
        public ObservableCollection<OnlineLogisticsService> LogisiticsServices
        {
            get
            {
                return _logisiticsServices;
            }
            set
            {
                if (_logisiticsServices != value)
                {
                    _logisiticsServices = value;
                    OnPropertyChanged("LogisiticsServices");
                }
            }
        }
        /// <summary>
        /// 线上运输服务方式列表
        /// </summary>
        public ReadOnlyCollection<OnlineLogisticsService> AllLogisticsService { get; set; }

        string[] _hiddenLogisticsService;
        public string[] HiddenLogisticsService
        {
            get
            {
                return _hiddenLogisticsService;
            }
            set
            {
                if (_hiddenLogisticsService != value)
                {
                    _hiddenLogisticsService = value;
                    OnPropertyChanged("HiddenLogisticsService");
                    // Called only when a different array instance is assigned. Changing elements
                    // inside the current array does not refilter.
                    this.HiddenLogistics();
                }
            }
        }

        string _warehouseCarrierService;

        /// <summary>
        /// 阿里巴巴海外仓承运商代码
        /// </summary>
        [Required(ErrorMessageResourceName = "WarehouseWarehouseOrderWarehouseCarrierServiceRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string WarehouseCarrierService
        {
            get
            {
                return _warehouseCarrierService;
            }
            set
            {
                if (_warehouseCarrierService != value)
                {
                    _warehouseCarrierService = value;
                    OnPropertyChanged("WarehouseCarrierService");
                    // The domestic pickup values depend on the carrier prefix, so they are
                    // recomputed whenever the carrier changes.
                    this.RefreshDomesticInfo();
                }
            }
        }

        /// <summary>
        /// True when the carrier code starts with "HRB".
        /// </summary>
        private bool IsRalvivan()
        {
            return !string.IsNullOrWhiteSpace(this.WarehouseCarrierService) && this.WarehouseCarrierService.IndexOf("HRB") == 0;
        }
        /// <summary>
        /// True when the carrier code starts with "SGP".
        /// </summary>
        private bool Is4PX()
        {
            return !string.IsNullOrWhiteSpace(this.WarehouseCarrierService) && this.WarehouseCarrierService.IndexOf("SGP") == 0;
        }

        bool _isPickup;

        /// <summary>
        /// 申请揽件，Boolean类型为false(需要根据选择海外仓运输服务方式)
        /// </summary>
        public bool IsPickup
        {
            get
            {
                return _isPickup;
            }
            set
            {
                if (_isPickup != value)
                {
                    _isPickup = value;
                    OnPropertyChanged("IsPickup");
                    this.RefreshDomesticInfo();
                }
            }
        }

        /// <summary>
        /// With pickup on, the fields are set by carrier prefix. With pickup off, only the pickup
        /// label is cleared, and DomesticLogisticsCompanyId and DomesticTrackingNo keep their last
        /// values.
        /// </summary>
        private void RefreshDomesticInfo()
        {
            if (this.IsPickup)
            {
                if (this.IsRalvivan())
                {
                    // Only the ID is set here; the tracking number and company name are left as
                    // they are. A non-(-1) ID already satisfies the domestic company rule even
                    // when the name is blank.
                    this.DomesticLogisticsCompanyId = 500;
                }
                else if (this.Is4PX())
                {
                    // The fixed tracking text keeps DomesticTrackingNo within its required 1 to 32
                    // length. ID -1 together with the pickup label satisfies the company rule.
                    this.DomesticTrackingNo = "4PX";
                    this.DomesticLogisticsCompanyId = -1;
                    this.DomesticLogisticsCompany = PickupDomesticLogisticsCompany;
                }
                else
                {
                    // Any other carrier gets "None" as the tracking number. For example, switching
                    // from an "SGP" carrier to another one with pickup on changes "4PX" to "None".
                    this.DomesticTrackingNo = "None";
                    this.DomesticLogisticsCompanyId = -1;
                    this.DomesticLogisticsCompany = PickupDomesticLogisticsCompany;
                }
            }
            else
            {
                // Only an automatically filled label is cleared; a name typed in by the user is
                // kept.
                if (this.DomesticLogisticsCompany == PickupDomesticLogisticsCompany)
                {
                    this.DomesticLogisticsCompany = string.Empty;
                }
            }
        }

        /// <summary>
        /// Starts at -1, which the domestic company rule treats as no company ID selected, so a
        /// company name is then required.
        /// </summary>
        long _domesticLogisticsCompanyId = -1;
        public long DomesticLogisticsCompanyId
        {
            get
            {
                return _domesticLogisticsCompanyId;
            }
            set
            {
                if (_domesticLogisticsCompanyId != value)
                {
                    _domesticLogisticsCompanyId = value;
                    OnPropertyChanged("DomesticLogisticsCompanyId");
                }
            }
        }

        string _domesticLogisticsCompany;

        /// <summary>
        /// 国内承运商名称
        /// </summary>
        [CustomValidation(typeof(Validation), "ValidationWarehouseOrderDomesticLogisticsCompany", ErrorMessageResourceName = "WarehouseWarehouseOrderDomesticLogisticsCompanyRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string DomesticLogisticsCompany
        {
            get
            {
                return _domesticLogisticsCompany;
            }
            set
            {
                if (_domesticLogisticsCompany != value)
                {
                    _domesticLogisticsCompany = value;
                    OnPropertyChanged("DomesticLogisticsCompany");
                }
            }
        }

        string _domesticTrackingNo;

        /// <summary>
        /// 国内快递物流单号
        /// </summary>
        [StringLength(32, MinimumLength = 1, ErrorMessageResourceName = "WarehouseWarehouseOrderDomesticTrackingNoRange", ErrorMessageResourceType = typeof(RSEntity))]
        [Required(ErrorMessageResourceName = "WarehouseWarehouseOrderDomesticTrackingNoRequired", ErrorMessageResourceType = typeof(RSEntity))]
        public string DomesticTrackingNo
        {
            get
            {
                return _domesticTrackingNo;
            }
            set
            {
                if (_domesticTrackingNo != value)
                {
                    _domesticTrackingNo = value;
                    OnPropertyChanged("DomesticTrackingNo");
                }
            }
        }

        ObservableCollection<DeclareProduct> _declareProducts;

        /// <summary>
        /// 海外仓发货商品信息
        /// </summary>
        [CollectionCountRange(1, 9999, ErrorMessageResourceName = "WarehouseWarehouseOrderDeclareProductsRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [ValidateCollection]
        public ObservableCollection<DeclareProduct> DeclareProducts
        {
            get
            {
                return _declareProducts;
            }
            set
            {
                if (_declareProducts != value)
                {
                    _declareProducts = value;
                    OnPropertyChanged("DeclareProducts");
                }
            }
        }

        Address _receiver;
        /// <summary>
        /// 收件人信息
        /// </summary>
        [Required(ErrorMessageResourceName = "WarehouseWarehouseOrderReceiverRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [ValidateObject]
        public Address Receiver
        {
            get
            {
                return _receiver;
            }
            set
            {
                if (_receiver != value)
                {
                    _receiver = value;
                    OnPropertyChanged("Receiver");
                }
            }
        }

        string _remark;

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }
    }

    public static class Validation
    {
        /// <summary>
        /// Fails only when both Phone and Mobile are null, empty or whitespace. The result is
        /// reported on the property carrying the attribute, which is Phone.
        /// </summary>
        public static ValidationResult ValidationAddressPhoneAndMobile(string value, ValidationContext context)
        {
            // Throws InvalidCastException if the attribute is used on any type other than Address.
            Address warehouseAddress = (Address)context.ObjectInstance;
            if (string.IsNullOrWhiteSpace(warehouseAddress.Phone) && string.IsNullOrWhiteSpace(warehouseAddress.Mobile))
            {
                return new ValidationResult(RSEntity.MobileAndPhoneBothAlternatives);
            }
            return ValidationResult.Success;
        }

        public static ValidationResult ValidationWarehouseOrderDomesticLogisticsCompany(string value, ValidationContext context)
        {
            WarehouseOrder warehouseOrder = (WarehouseOrder)context.ObjectInstance;
            // A company ID other than -1 passes even with no name. With -1, a name that is not
            // blank is required.
            if (warehouseOrder.DomesticLogisticsCompanyId == -1 && string.IsNullOrWhiteSpace(warehouseOrder.DomesticLogisticsCompany))
                return new ValidationResult(RSEntity.WarehouseWarehouseOrderDomesticLogisticsCompanyRequired);
            return ValidationResult.Success;
        }
    }

    public class WlbDomesticLogistics
    {
        public long Id { get; private set; }
        public string Code { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// The parameter order is id, name, code, which differs from the property order, so callers
        /// must pass name before code.
        /// </summary>
        public WlbDomesticLogistics(long id, string name, string code)
        {
            this.Id = id;
            this.Name = name;
            this.Code = code;
        }
    }

}
