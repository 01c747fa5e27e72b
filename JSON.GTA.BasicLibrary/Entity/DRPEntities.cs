/*
 * Data shapes exchanged with the distribution (DRP) system. A product carries summary fields,
 * package size and images. Its detail adds custom properties, SKU specifications with prices and
 * stock, and plain properties. Two extra kinds of field hold per-product state: whether the
 * product is already distributed to the shop, and any error raised when its detail was fetched.
 * Orders are sent one per package with their item lines, and logistics records report back the
 * delivery status and tracking. A tree-node type drives the category tree and loads a node's
 * children only when it expands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 分销（DRP）系统的一件产品：列表中的概要（FindProducts）与按 id 取回的详情（FindAllByIds，导入为速卖通产品：021 ProductForDRP.DRPForAli）。
    /// </summary>
    public class DRPProductModel
    {
        public string ProductId { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// 速卖通类目 id
        /// </summary>
        public long CategoryId { get; set; }

        public decimal MaxPrice { get; set; }

        public decimal MinPrice { get; set; }

        /// <summary>
        /// 另有批发价
        /// </summary>
        public bool IsBulk { get; set; }

        /// <summary>
        /// 详情 HTML
        /// </summary>
        public string detail { get; set; }

        /// <summary>
        /// 速卖通计量单位 id
        /// </summary>
        public int Unit { get; set; }

        public int PackageLength { get; set; }

        public int PackageWidth { get; set; }

        public int PackageHeight { get; set; }

        /// <summary>
        /// 毛重（kg，文本）
        /// </summary>
        public string GrossWeight { get; set; }

        /// <summary>
        /// 图片地址，以 '丨' 分隔
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// This is the product-level code; each ProductSpecification carries its own SkuCode as
        /// well.
        /// </summary>
        public string SkuCode { get; set; }

        public string BrandName { get; set; }

        public string ProductPlaceName { get; set; }

        /// <summary>
        /// 供应商（协议页按它打开）
        /// </summary>
        public string EnterpriseId { get; set; }

        public DRPCustomProperty[] CustomProperties { get; set; }

        public ProductSpecification[] ProductSpecifications { get; set; }

        public ProductPropertyDRP[] ProductPropertyList { get; set; }

        /// <summary>
        /// 上传到分销系统时：来源平台与平台上的产品 id
        /// </summary>
        public PlatformType PlatformType { get; set; }

        /// <summary>
        /// Paired with PlatformType, this is the product's id on that source platform.
        /// </summary>
        public string OnlineId { get; set; }

        /// <summary>
        /// 已分销到当前店铺（FindProductBLL 按绑定记录标出）
        /// </summary>
        public bool IsDRP { get; set; }

        /// <summary>
        /// 取详情时这件产品的错误（空为成功）
        /// </summary>
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// 列表显示的第一张图
        /// </summary>
        public string FirstImage
        {
            // Returns the text before the first separator. For "a丨b" it gives "a", a string with
            // no separator comes back whole, and null, empty or whitespace gives null.
            get { return string.IsNullOrWhiteSpace(Image) ? null : Image.Split('丨')[0]; }
        }
    }

    /// <summary>
    /// 自定义属性（名称、值）
    /// </summary>
    public class DRPCustomProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 一个规格（SKU）：它的属性值、价格与库存
    /// </summary>
    public class ProductSpecification
    {
        public string SkuCode { get; set; }

        public string ImageUrl { get; set; }

        /// <summary>
        /// 建议售价
        /// </summary>
        public decimal SalePrice { get; set; }

        /// <summary>
        /// 分销商最低售价
        /// </summary>
        public decimal DistributorMinSalePrice { get; set; }

        /// <summary>
        /// 采购价（分销商付给供应商）
        /// </summary>
        public decimal PurchasePrice { get; set; }

        public int IpmSkuStock { get; set; }

        /// <summary>
        /// The property values that tell this SKU apart from the product's other specifications.
        /// </summary>
        public SpecificationProperty[] SpecificationPropertyList { get; set; }
    }

    /// <summary>
    /// 规格上的一个 SKU 属性（速卖通属性 id）与它的值
    /// </summary>
    public class SpecificationProperty
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public SpecificationPropertyValue[] Values { get; set; }
    }

    public class SpecificationPropertyValue
    {
        public string Id { get; set; }

        /// <summary>
        /// 自定义的值名称
        /// </summary>
        public string CustomName { get; set; }
    }

    /// <summary>
    /// 产品的一个普通属性（速卖通属性 id）与它的值：值 id 为空时是自填的文本
    /// </summary>
    public class ProductPropertyDRP
    {
        public string Id { get; set; }

        public ProductPropertyValueDRP[] Values { get; set; }
    }

    public class ProductPropertyValueDRP
    {
        public string Id { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 分销系统里的来源平台
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// The only member has the explicit value 1, so the default 0 of an unset PlatformType
        /// matches no named member.
        /// </summary>
        Alibaba = 1,
    }

    /// <summary>
    /// 店铺已分销（导入过）的分销产品
    /// </summary>
    public class DRPProductIds
    {
        /// <summary>
        /// The shop identity must be given here and has a private setter. DRPProductId is assigned
        /// afterwards through its own setter.
        /// </summary>
        public DRPProductIds(string shopIdentity)
        {
            ShopIdentity = shopIdentity;
        }

        public string ShopIdentity { get; private set; }

        public string DRPProductId { get; set; }
    }

    /// <summary>
    /// 提交到分销系统的订单（一个包裹一张）
    /// </summary>
    public class DRPOrder
    {
        public string OrderNumber { get; set; }

        public string EShopIdentity { get; set; }

        public PlatformType PlatformType { get; set; }

        public string Contact { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string ZipPostalCode { get; set; }

        public string CountryCode { get; set; }

        public string Tel { get; set; }

        public string MobilePhone { get; set; }

        public string CurrencyCode { get; set; }

        public decimal TotalAmount { get; set; }

        public DateTime OrderDate { get; set; }

        /// <summary>
        /// 发货截止日期
        /// </summary>
        public DateTime DeliveryDate { get; set; }

        public List<SODtl> SODtls { get; set; }
    }

    /// <summary>
    /// 订单的一行商品
    /// </summary>
    public class SODtl
    {
        public string OnlineId { get; set; }

        public string ProductName { get; set; }

        public string SkuCode { get; set; }

        public string SkuProperty { get; set; }

        public string ProductImage { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// 最小包装数
        /// </summary>
        public int ConversionRatio { get; set; }

        public decimal UnitPrice { get; set; }

        public string LogisticsName { get; set; }

        public string LogisticsCode { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// 分销订单的发货状态
    /// </summary>
    public enum DeliveryStatu
    {
        /// <summary>
        /// The numbers follow the order's progress: 0 for unpaid, 1 for paid and 2 for shipped. The
        /// Display names give the text for each status.
        /// </summary>
        [Display(Name = "未付款")]
        NotPayment = 0,
        [Display(Name = "已付款")]
        Paid = 1,
        [Display(Name = "已发货")]
        Shipped = 2,
    }

    /// <summary>
    /// 分销订单的物流（供应商发货后有跟踪号与渠道）
    /// </summary>
    public class DRPLogisics
    {
        public string OrderNumber { get; set; }

        /// <summary>
        /// When this is not set, it defaults to NotPayment, the value 0.
        /// </summary>
        public DeliveryStatu DeliveryStatus { get; set; }

        public string TrackingNumber { get; set; }

        public string ChannelCode { get; set; }

        public string LogisticsName { get; set; }
    }

    /// <summary>
    /// 分销系统的业务错误码
    /// </summary>
    public enum DRPExceptionCode
    {
        /// <summary>
        /// 订单已经存在
        /// </summary>
        N001 = 1,
        /// <summary>
        /// 订单已处理（AddDRPOrder 把它算作已提交）
        /// </summary>
        N003 = 3,
    }

    /// <summary>
    /// 分销产品的类目树的一个节点（FindProducts 的左侧树）：Code 用于搜索，Tag 用于取下级。
    /// 有下级的节点在取到之前带一个空节点（树上显示可展开），展开时 Item_ExpandedChange 让界面去取。
    /// </summary>
    public class SearchItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the two flags. Both setters compare before storing, so setting the
        /// same value again raises nothing.
        /// </summary>
        private bool _isExpanded, _isSelected;
        /// <summary>
        /// Starts as an empty collection, so ChildNodes is never null unless a caller assigns null.
        /// </summary>
        private ObservableCollection<SearchItemModel> _childNodes = new ObservableCollection<SearchItemModel>();

        public string Name { get; set; }

        public string Code { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// 下级还没有取
        /// </summary>
        public bool IsLoadChildNodes { get; set; }

        public ObservableCollection<SearchItemModel> ChildNodes
        {
            get { return _childNodes; }
            // Replacing the whole collection raises ChildNodes so a bound tree rebinds. Adding to
            // or removing from the existing collection notifies through the collection itself.
            set
            {
                _childNodes = value;
                OnPropertyChanged("ChildNodes");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Only a real change gets past this check, so setting IsExpanded to its current
                // value neither notifies nor asks for children again.
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                    // The property notice goes out first, and then Item_ExpandedChange fires. It
                    // also fires on collapse, so a handler that loads children has to check
                    // IsExpanded itself.
                    if (Item_ExpandedChange != null)
                        Item_ExpandedChange(this, EventArgs.Empty);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Raised only from the IsExpanded setter, with the node as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler Item_ExpandedChange;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns Name, so a plain list or the debugger shows the node's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
