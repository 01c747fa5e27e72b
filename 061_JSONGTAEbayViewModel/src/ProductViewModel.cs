/*
 * Turns one eBay product record into editable, change-notifying state for a WPF editor.
 * GetProductViewModel loads the product and calls GetProductBasicData. That method refreshes site
 * details and, when the product has a primary category, the category's features and specifics. It
 * then fills shipping services, listing types, durations, enhancements and payment options, and
 * finishes with AttributeMerge to split saved attributes between item specifics, variation
 * specifics and custom attributes. Save, revise, verify and sync calls go to ProductBLL with
 * IsWaiting raised and then cleared, including on failure. Static members (thisViewModel,
 * EBayBaseDetailsBLL, the two commands) are shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Commands;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using System.Reflection;
using System.Windows;
using JSON.GTA.Entity;
using JSON.Trackers;
using JSON.GTA.Tasks;
using JSON.GTA.Plugins.Translate;

namespace JSON.GTA.Ebay.ViewModel
{
	/// <summary>
	/// Most setters notify only when the new value differs by reference or value. Setting
	/// TemplateID, CategoryFeature, EBayDetails, ItemSpecifics or ShippingTemplate also changes
	/// other state.
	/// </summary>
	public class ProductViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Set to this instance at the end of a GetProductBasicData call that found site data, so
		/// it points at the most recently loaded view model.
		/// </summary>
		public static ProductViewModel thisViewModel;
		/// <summary>
		/// Store模版
		/// </summary>
		public StoreBLL StoreBLL { get; set; }
		/// <summary>
		/// 分类
		/// </summary>
		public CategoryBLL CategoryBLL { get; set; }
		/// <summary>
		/// 产品
		/// </summary>
		public ProductBLL ProductBLL { get; private set; }

		/// <summary>
		/// ebay基本信息
		/// </summary>
		public static EbayBaseDetailsBLL EBayBaseDetailsBLL { get; private set; }

		public static EventHandler ProductSaveAsExecute;
		/// <summary>
		/// Starts as an empty object so the property is non-null before a category load replaces
		/// it; the setter reorders its names.
		/// </summary>
		private EbayRecommendationsType _itemSpecifics = new EbayRecommendationsType();
		/// <summary>
		/// Also starts non-null; AddAttr and AttributeMerge read its NameRecommendation array
		/// directly.
		/// </summary>
		private EbayRecommendationsType _variationSpecificsSet = new EbayRecommendationsType();
		/// <summary>
		/// Defaults to one shipping service row.
		/// </summary>
		private int _shippingServiceCount = 1;

		// 模板推荐属性
		private Dictionary<EbayListingTypeCode, string> _stringDict = new Dictionary<EbayListingTypeCode, string>();

		/// <summary>
		/// Backing delegate for the hand-written PropertyChanged event; the attribute keeps
		/// subscribers out of serialization.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;
		/// <summary>
		/// Every shipping template known to ProductBLL; SupportTemplate holds the subset for the
		/// product's site.
		/// </summary>
		private ShipPingTemplate[] _shippingTemplate;
		public static ProductViewModel model;
		private ShipPingTemplate[] _supportTemplate;
		private int? _templateID;
		private string[] _excludeShippingLocation;
		private bool _lSD;
		private bool _bestOfferEnabled;
		private EbayCategoryFeature _categoryFeature;
		private PaymentMethodClass[] _paymentMethods;
		private int _tabSelectedIndex;
		private bool _isWaiting;
		private string _message;
		private EbayShippingServiceDetails[] _shippingService;
		private EbayShippingServiceDetails[] _internationShippingService;
		private EbayItemBusinessProduct _product;
		private EbayListingEnhancementsCode[] _featureDetails;
		private EbayFeatureDefinitions _selectIssuedDays;
		private EbayGeteBayDetails _eBayDetails;
		private IEnumerable _lsNameRecommendation;
		public EbayNameRecommendationType[] _selectrdPictureAttr;
		private EbayItemBusinessProduct _ebayItem;
		private EbayShippingTypeCode _internationalShipping;
		private EbayShippingTypeCode _shippingType;

		/// <summary>
		/// Creates the BLLs for the current shop and registers UpShippingTemplate as ProductBLL's
		/// callback, so template data changes can refresh ShippingTemplate and SupportTemplate.
		/// </summary>
		public ProductViewModel()
		{
			ProductBLL = ProductBLL.CreateInstance(AppContext.CurrentShop);
			ProductBLL.UpDataViewModelShippingTemplate = UpShippingTemplate;
			StoreBLL = StoreBLL.EnsureInstances(AppContext.CurrentShop);
			SelectCategoryViewModel = new SelectProductCategoryViewModel();
		}

		/// <summary>
		/// Runs once per type. The commands and EBayBaseDetailsBLL are therefore bound to whatever
		/// AppContext.CurrentShop is at first use of the class, not at each construction.
		/// </summary>
		static ProductViewModel()
		{
			AddCustomAttribute = new RelayCommand(AddCustomAttributeExecuted, AddCustomAttributeCanExecuted);
			RemoveCustomAttribute = new RelayCommand(RemoveCustomAttributeExecuted, RemoveCustomAttributeCanExecuted);
			EBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(AppContext.CurrentShop);
		}

		/// <summary>
		///根据ProLoadSeqID获取当前产品信息
		/// </summary>
		/// <param name="seqID"></param>
		public void GetProductViewModel(int seqID)
		{
			// Loads by sequence ID; if nothing is found, the overload below ignores the null and
			// leaves the current state alone.
			EbayItemBusinessProduct item = ProductBLL.GetOneProduct(seqID);
			GetProductViewModel(item);
		}
		/// <summary>
		/// 获取传入的产品信息
		/// </summary>
		/// <param name="item"></param>
		public void GetProductViewModel(EbayItemBusinessProduct product)
		{
			// A null product keeps the previous Product and all derived data unchanged.
			if (product == null)
			{
				return;
			}
			// 将传过来的值赋给前端控件使用
			this.Product = product;
			// 绑定基本信息
			this.GetProductBasicData(this.Product);
		}

		/// <summary>
		/// 给属性列赋值,包括SKU属性和多属性属性
		/// </summary>
		/// <param name="attrName">属性名称</param>
		/// <param name="isSKUAttr">是否是SKU属性,否则是多属性属性</param>
		public void AddAttr(string attrName, bool isSKUAttr)
		{
			// Only the SKU (variation) branch has code, so a false flag leaves every list
			// untouched.
			if (isSKUAttr)
			{
				// 判断是否存在已经选择的属性
				if (VariationSpecificsSet.NameRecommendation.Select(val => val.Name).Contains(attrName))
				{
					// The name check is an exact, case-sensitive string match; on a duplicate
					// nothing is added.
					MessageBoxHelper.ShowMessage(Lang.ExistingAttr);
				}
				else
				{
					// A new attribute starts with no values and the NoValue display type, like
					// recommended variation names in AttributeMerge.
					EbayNameRecommendationType newValue = new EbayNameRecommendationType() { Name = attrName, AttributeShowTypeValue = SelectAttr.NoValue };
					List<EbayNameRecommendationType> _tempNameRecommendationTypeList = VariationSpecificsSet.NameRecommendation.ToList();
					_tempNameRecommendationTypeList.Add(newValue);
					// The array cannot grow, so the list copy is turned into a new array and
					// reassigned to NameRecommendation.
					VariationSpecificsSet.NameRecommendation = _tempNameRecommendationTypeList.ToArray();
				}
			}
		}

		/// <summary>
		/// 选择属性自带的值
		/// </summary>
		/// <param name="attrName"></param>
		public static void AddAttrValue(EbayNameRecommendationType attr, string valueName, bool isSKUAttr)
		{
			// The value is created already selected and tied to its owning name object.
			EbayValueRecommendationType newValue = new EbayValueRecommendationType(attr);
			newValue.IsSelect = true;
			newValue.Value = valueName;
			List<EbayValueRecommendationType> _valueRecommendationTypeList = new List<EbayValueRecommendationType>();
			// A null value list is treated as empty.
			if (attr.ValueRecommendation != null)
			{
				_valueRecommendationTypeList.AddRange(attr.ValueRecommendation);
			}

			// Matches by exact Value. With values Red and Blue, adding Red only re-selects the
			// existing Red (count stays 2), while adding Green appends a third entry.
			var existValueRecommendationType = _valueRecommendationTypeList.Where(val => val.Value == newValue.Value).FirstOrDefault();
			if (existValueRecommendationType == null)
			{
				_valueRecommendationTypeList.Add(newValue);
			}
			else
			{
				// 把存在的值设置为选中
				existValueRecommendationType.IsSelect = true;
			}

			attr.ValueRecommendation = null;
			// The rebuilt array is always a new instance, even when only an IsSelect flag changed.
			attr.ValueRecommendation = _valueRecommendationTypeList.ToArray();
		}

		/// <summary>
		/// 产品SKU属性功能
		/// </summary>
		/// <param name="newItems"></param>
		/// <param name="oldItems"></param>
		public void SelectedSKUAttr(EbayNameRecommendationType[] newItems, EbayNameRecommendationType[] oldItems)
		{
			// Despite the variable name, these are the names in oldItems but not in newItems, so
			// the ones just deselected. Except uses the type's default equality. With old [Color,
			// Size] and new [Size], only Color goes through the loop below.
			IEnumerable<EbayNameRecommendationType> addItems = oldItems.Except(newItems);

			// 移除的选项变为不选项，同时解除与总属性的绑定
			foreach ( var item in addItems )
			{
				// A name leaves the variation list, so its same-named item specific is shown
				// again; a name appears as selected in only one of the two lists.
				item.IsSelect = false;
				var val = ItemSpecifics.NameRecommendation.Where( (val1) => val1.Name == item.Name).FirstOrDefault();
				if ( val != null )
				{
					val.IsSelect = true;
				}
				
				// All values of a deselected variation name are cleared as well.
				if ( item.ValueRecommendation != null )
				{
					foreach (var valItem in item.ValueRecommendation)
					{
						valItem.IsSelect = false;
					}
				}
			}

			// Newly chosen variation names are selected, and their item-specific twins are hidden.
			// Choosing Color as a variation deselects the Color item specific.
			foreach (var item in newItems)
			{
				// 选中的选项选中
				item.IsSelect = true;
				var val = ItemSpecifics.NameRecommendation.Where( (val1) => val1.Name == item.Name).FirstOrDefault();
				if (val != null )
				{
					val.IsSelect = false;
				}
			}
		}

		/// <summary>
		/// 取得Store的主分类列表
		/// </summary>
		/// <returns></returns>
		public EbayStoreDetails GetStoreDetails(int siteId = 0)
		{
			// Same busy pattern as the other BLL wrappers: show IsWaiting and a message, call the
			// BLL, clear IsWaiting; on any exception clear it and rethrow, so the indicator is not
			// left on. This call passes false where RefreshStoreDetails below passes true.
			try
			{
				this.IsWaiting = true;
				this.Message = Lang.CategoryNotLoadNodeValue;
				this.StoreBLL.RefreshStoreDetails(siteId, false);
				this.IsWaiting = false;
				return StoreBLL.Store;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}

		/// <summary>
		/// 加载分类
		/// </summary>
		/// <param name="product"></param>
		public void LoadCategory(EbayItemBusinessProduct product)
		{
			// Category loading itself is done by SelectCategoryViewModel; this only wraps it in
			// the busy indicator.
			try
			{
				this.IsWaiting = true;
				this.Message = Lang.CategoryNotLoadNodeValue;
				SelectCategoryViewModel.LoadCategory(product);
				this.IsWaiting = false;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}

		/// <summary>
		/// 添加产品到Ebay
		/// </summary>
		/// <param name="Product"></param>
		/// <returns></returns>
		public EbayItemBusinessProduct AddProduct(EbayItemBusinessProduct item, int siteID, bool isSave)
		{
			// Returns whatever ProductBLL.AddProduct returns; isSave is passed through unchanged.
			try
			{
				this.IsWaiting = true;
				this.Message = Lang.ProductSaveAndPublishMessage;
				var _item = this.ProductBLL.AddProduct(item, siteID, isSave);
				this.IsWaiting = false;
				return _item;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}
		/// <summary>
		///重置本地产品状态
		/// </summary>
		public void ResetProduct(ProductViewModel item)
		{
			// Reloads by the sequence ID of the given view model's product and replaces that
			// product, discarding unsaved edits. item.Product must be non-null.
			EbayItemBusinessProduct product = ProductBLL.GetOneProduct(item.Product.ProLoadSeqID);
			item.Product = product;
			return;
		}
		/// <summary>
		/// 修改产品到Ebay
		/// </summary>
		/// <param name="Product"></param>
		public EbayItemBusinessProduct ReviseProduct(EbayItemBusinessProduct item, int siteID)
		{
			try
			{
				this.IsWaiting = true;
				this.Message = Lang.ProductSaveAndPublishMessage;
				// The revise call uses the same wrapper as AddProduct and returns the BLL's
				// result.
				var _item = this.ProductBLL.ReviseProduct(item, siteID);
				this.IsWaiting = false;
				return _item;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}
		/// <summary>
		/// 将产品信息保存到本地
		/// </summary>
		/// <param name="item"></param>
		/// <param name="localStatus"></param>
		/// <param name="onLineStatus"></param>
		public void AddProduct(EbayItemBusinessProduct item, ProductLocalStatus localStatus, ProductOnLineStatus onLineStatus)
		{
			// Local save: both status fields are stamped onto the item before it is stored.
			// Message is not changed here, so any earlier text stays.
			try
			{
				this.IsWaiting = true;
				item.LocalStatus = localStatus;
				item.ListingStatus = onLineStatus;
				this.ProductBLL.AddProduct(item);
				this.IsWaiting = false;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}
		/// <summary>
		/// 同步产品信息到Epns
		/// </summary>
		/// <param name="itemID"></param>
		public void GetOnLineProductByID(string itemID)
		{
			try
			{
				this.IsWaiting = true;
				this.Message = Lang.ProductSynchronizationMessage;
				// A null itemID marks a product that is not online; the exception goes through the
				// catch, which clears IsWaiting and rethrows. On success the confirmation box is
				// shown while IsWaiting is still true.
				if (itemID != null)
				{
					ProductBLL.GetOnLineProduct(itemID);
					MessageBoxHelper.ShowMessage(Lang.ProductSynchronizationSuccessMessage);
				}
				else
				{
					throw new Exception(String.Format(Lang.ProductSynchronizationFailFormat, "只能同步线上产品"));
				}
				this.IsWaiting = false;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}
		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="item"> 产品对象</param>
		/// <param name="siteID">站点</param>
		/// <returns>验证返回值</returns>
		public EbayItemBusinessProduct VerifyItem(EbayItemBusinessProduct item, int siteID)
		{
			try
			{
				this.IsWaiting = true;
				this.Message = Lang.VerifyItem;
				// Verification uses the same busy wrapper and returns the BLL's result.
				var _item = this.ProductBLL.VerifyItem(item, siteID);
				this.IsWaiting = false;
				return _item;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}
		/// <summary>
		/// 刷新Store分类
		/// </summary>
		public void RefreshStoreDetails()
		{
			// Uses the loaded product's site, so Product must be set first.
			this.StoreBLL.RefreshStoreDetails(Product.SiteID, true);
		}
		/// <summary>
		/// 获取产品基本信息
		/// </summary>
		/// <param name="product">产品</param>
		public void GetProductBasicData(EbayItemBusinessProduct product)
		{
			try
			{
				this.IsWaiting = true;
				// Refreshes site-wide details (payment, shipping, return policy) for the product's
				// site; the false argument is passed through as given.
				if ( EBayBaseDetailsBLL != null )
				{
					EBayBaseDetailsBLL.Refresh(AppContext.CurrentShop, product.SiteID, false);
				}
				
				// Without site data, only a prompt is shown and none of the derived properties
				// change.
				if ( EBayBaseDetailsBLL.Data != null )
				{ 
					// 支持的运费模版
					SupportTemplate = ProductBLL.ShippingTemplateData.Where( s => s.Site.SiteID == product.SiteID ).ToArray();
					// 获取所有站点详细信息（付款方式，等）
					EBayDetails = EBayBaseDetailsBLL.Data;
					// 获取产品退货描述
					product.ReturnPolicy.VerifyReturnsWithinOption(EBayDetails.ReturnPolicyDetails.ReturnsWithin != null && EBayDetails.ReturnPolicyDetails.ReturnsWithin.Length > 0);
					// Each Verify call gets whether the site lists any choices for that
					// return-policy field; true only when the list is non-null and non-empty.
					product.ReturnPolicy.VerifyRefundOption(EBayDetails.ReturnPolicyDetails.Refund != null && EBayDetails.ReturnPolicyDetails.Refund.Length > 0);
					product.ReturnPolicy.VerifyShippingCostPaidByOption(EBayDetails.ReturnPolicyDetails.ShippingCostPaidBy != null && EBayDetails.ReturnPolicyDetails.ShippingCostPaidBy.Length > 0);

					// Services are split by the international flag together with the ID on either
					// side of 50000. An international ID 50001 goes to the international list, a
					// domestic ID 1 to the domestic list, and ID 50000 or a flag and ID that
					// disagree lands in neither.
					InternationShippingService = EBayDetails.ShippingServiceDetails.
						Where(sp => sp.InternationalService && sp.ShippingServiceID > 50000).
						Select(sp => sp).ToArray();
					ShippingService = EBayDetails.ShippingServiceDetails.
						Where(sp => !sp.InternationalService && sp.ShippingServiceID < 50000).
						Select(sp => sp).ToArray();
					//获取所有分类特征
					if (product.PrimaryCategoryId != null && product.PrimaryCategoryId!="")
					{
						// Category-dependent state is refreshed only for a non-empty
						// PrimaryCategoryId; otherwise CategoryFeature, specifics,
						// BestOfferEnabled and LSD keep their previous values. Assigning
						// CategoryFeature also rebuilds the payment options through its setter.
						CategoryBLL = CategoryBLL.EnsureInstances(AppContext.CurrentShop);
						CategoryBLL.RefreshData(product.PrimaryCategoryId, product.SiteID, false);
						CategoryBLL.RefreshFeature(product.PrimaryCategoryId, product.SiteID, false);
						CategoryFeature = CategoryBLL.FeatureData;
						// Condition IDs are checked against whether the category defines any
						// condition values.
						product.VerifyConditionID(CategoryFeature.ConditionValue != null && CategoryFeature.ConditionValue.Length > 0);
						// Any saved variations force the Variation type. A type other than
						// Variation, Chinese or FixedPriceItem is also turned into Variation;
						// GetEbayListingType may still replace it later.
						if (product.Variation != null && product.Variation.Length > 0)
						{
							product.ListingType = EbayListingTypeCode.Variation;
						}
						else if(product.ListingType != EbayListingTypeCode.Variation && product.ListingType != EbayListingTypeCode.Chinese 
							&& product.ListingType != EbayListingTypeCode.FixedPriceItem)
						{
							product.ListingType = EbayListingTypeCode.Variation;
						}
						// Durations are looked up from ListingType as it stands just above, before
						// GetEbayListingType runs at the end.
						SelectIssuedDays = GetIssuedDays(product);
						// Enhancements come from site-level data, not from the category.
						FeatureDetails = GetFeatureDetails();
						// If the category is not found, BestOfferEnabled and LSD keep their
						// earlier values.
						EbayCategoryType category = CategoryBLL.GetOneCategory(product.SiteID, product.PrimaryCategoryId);
						if (category != null)
						{
							BestOfferEnabled = category.BestOfferEnabled;
							LSD = category.LSD;
						}
						//获取所有产品属性
						ItemSpecifics = CategoryBLL.SpecificsData.Recommendations[0].Copy();
						// 变体属性集
						var nameRecommend = CategoryBLL.SpecificsData.Recommendations[0].NameRecommendation.Where(nr => nr.ValidationRules.VariationSpecifics == CustomCode_Disabled_Enabled.Enabled).Select(nr => nr).ToArray();
						// Variation names come from the BLL's own Recommendations[0], not from the
						// Copy() given to ItemSpecifics, and only names whose VariationSpecifics
						// rule is Enabled are kept.
						VariationSpecificsSet.NameRecommendation = nameRecommend;
					}

					// Normalises the saved international options. A single Worldwide location
					// becomes the GlobalShipping flag; otherwise each location list is rebuilt
					// from the site's location objects.
					if (product.ShippingDetails.InternationalShippingServiceOption != null)
					{
						foreach (EbayItemInternationalShippingServiceOptions item in product.ShippingDetails.InternationalShippingServiceOption)
						{
							if (!item.GlobalShipping)
							{
								// The comparison ignores case using the current culture.
								if (item.ShipToLocation.Length == 1 && string.Equals(item.ShipToLocation[0].ShippingLocation, "Worldwide", StringComparison.CurrentCultureIgnoreCase))
								{
									item.GlobalShipping = true;
								}
								else
								{
									// Saved locations not known to the site are dropped, and the
									// result follows the site list's order. With saved [US, XX]
									// where XX is unknown, only US remains. The EBayDetails setter
									// has already removed Worldwide from that list.
									item.ShipToLocation = EBayDetails.ShippingLocationDetails.Where(val => item.ShipToLocation.Select(one => one.ShippingLocation).Contains(val.ShippingLocation)).ToArray();
								}
							}
						}
					}
					// Splits the combined shipping type into domestic and international parts:
					// Flat→Flat/Flat, Calculated→Calculated/Calculated,
					// CalculatedDomesticFlatInternational→Calculated/Flat,
					// FlatDomesticCalculatedInternational→Flat/Calculated. Any other type leaves
					// both properties as they were.
					if (product.ShippingDetails.ShippingType == EbayShippingTypeCode.Flat)
					{
						ShippingType = EbayShippingTypeCode.Flat;
						InternationalShipping = EbayShippingTypeCode.Flat;
					}
					else if (product.ShippingDetails.ShippingType == EbayShippingTypeCode.Calculated)
					{
						ShippingType = EbayShippingTypeCode.Calculated;
						InternationalShipping = EbayShippingTypeCode.Calculated;
					}
					else if (product.ShippingDetails.ShippingType == EbayShippingTypeCode.CalculatedDomesticFlatInternational)
					{
						ShippingType = EbayShippingTypeCode.Calculated;
						InternationalShipping = EbayShippingTypeCode.Flat;
					}
					else if (product.ShippingDetails.ShippingType == EbayShippingTypeCode.FlatDomesticCalculatedInternational)
					{
						ShippingType = EbayShippingTypeCode.Flat;
						InternationalShipping = EbayShippingTypeCode.Calculated;
					}
					// Must run after CategoryFeature, ItemSpecifics and VariationSpecificsSet are
					// loaded above, because both calls read them.
					GetEbayListingType(product);
					AttributeMerge();
					thisViewModel = this;
				}
				else
				{
					MessageBoxHelper.ShowMessage(EbayLang.FirstAuthorized);
				}
				this.IsWaiting = false;
			}
			catch
			{
				this.IsWaiting = false;
				throw;
			}
		}
		/// <summary>
		/// 将EbayLIisting拍卖类型转换为可以修改的属性,仅限 拍卖价格、一口价、多属性共3中类型
		/// </summary>
		/// <param name="product"></param>
		/// <returns></returns>
		private void GetEbayListingType(EbayItemBusinessProduct product)
		{
			// The values are the Chinese captions shown for auction, fixed price and
			// multi-variation; entries are removed as the category rules out types.
			Dictionary<EbayListingTypeCode, string> stringDict = new Dictionary<EbayListingTypeCode, string> {
				{ EbayListingTypeCode.Chinese, "拍卖" },
				{ EbayListingTypeCode.FixedPriceItem, "固定价格" }, 
				{ EbayListingTypeCode.Variation, "多属性" }
			};
			if (CategoryFeature != null)
			{
				// Variation is offered only when the category supports variations.
				if (!CategoryFeature.CategoryVariationsEnabled)
				{
					stringDict.Remove(EbayListingTypeCode.Variation);
				}
				//通过特征 删除不支持的拍卖类型
				if (CategoryFeature.ListingDuration != null)
				{
					// Drops every type whose enum name is not a ListingDuration type; Variation is
					// exempt and depends only on the flag above. With durations listing only
					// Chinese, FixedPriceItem is removed and {Chinese, Variation} remains.
					var filterStrs = stringDict.Where(one => !CategoryFeature.ListingDuration.Select(val => val.type).Contains(one.Key.ToString()) && one.Key != EbayListingTypeCode.Variation);
					var selectArr = filterStrs.Select(one => one.Key).ToArray();
					foreach (var one in selectArr)
					{
						stringDict.Remove(one);
					}
				}
				//主要针对日本，澳大利亚
				if (!stringDict.Select(val => val.Key).Contains(product.ListingType))
				{
					 // If the product's type is no longer offered, the first remaining entry is
					 // taken as the new type.
					 product.ListingType = stringDict.ToArray()[0].Key;
				}
			}
			// With no CategoryFeature all three types stay offered and ListingType is not touched.
			StringDict = stringDict;
		}

		/// <summary>
		/// 从eBay接口获取能够购买的Listing Enhancements
		/// </summary>
		/// <returns></returns>
		private EbayListingEnhancementsCode[] GetFeatureDetails()
		{
			// Reads the first ListingFeatureDetails entry by reflection. Each property whose value
			// prints as "Enabled" and whose name parses as an EbayListingEnhancementsCode member
			// becomes an available enhancement; Enum.TryParse is case-sensitive here.
			var tempInfo = EBayBaseDetailsBLL.Data.ListingFeatureDetails[0].GetType();
			PropertyInfo[] tempArray = tempInfo.GetProperties();
			List<EbayListingEnhancementsCode> features = new List<EbayListingEnhancementsCode>();
			foreach (var one in tempArray)
			{
				var isUse = one.GetValue(EBayBaseDetailsBLL.Data.ListingFeatureDetails[0], null).ToString();
				EbayListingEnhancementsCode temp;
				if (isUse == "Enabled" && Enum.TryParse<EbayListingEnhancementsCode>(one.Name, out temp))
				{
					features.Add(temp);
				}
			}
			return features.ToArray();
		}

		/// <summary>
		/// 根据分类特征和拍卖类型显示上架天数
		/// </summary>
		/// <param name="product"></param>
		/// <returns></returns>
		public EbayFeatureDefinitions GetIssuedDays(EbayItemBusinessProduct product)
		{
			// A null product, or no CategoryFeature loaded yet, yields null.
			if (product == null)
			{
				return null;
			}
			EbayFeatureDefinitions feature = null;
			if (CategoryFeature != null)
			{
				// Variation and FixedPriceItem both use the StoresFixedPrice duration set; other
				// types look up the set named after their enum value. The first ListingDuration
				// match gives a DurationSetID, and the first definition with that ID is returned,
				// or null if none.
				if (product.ListingType == EbayListingTypeCode.Variation || product.ListingType == EbayListingTypeCode.FixedPriceItem)
				{
					feature = CategoryFeature.FeatureDefinitions.Where(fd => fd.DurationSetID == CategoryFeature.ListingDuration.Where(val => val.type == "StoresFixedPrice").Select(val => val.value).FirstOrDefault()).Select(fd => fd).FirstOrDefault();
				}
				else 
				{
					feature = CategoryFeature.FeatureDefinitions.Where(fd => fd.DurationSetID == CategoryFeature.ListingDuration.Where(val => val.type == product.ListingType.ToString()).Select(val => val.value).FirstOrDefault()).Select(fd => fd).FirstOrDefault();
				}
			}
			return feature;
		}

		/// <summary>
		/// Explicit accessors store subscribers in the non-serialized field.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this._propertyChanged += value;
			}
			remove
			{
				this._propertyChanged -= value;
			}
		}

		/// <summary>
		/// Raises the event synchronously on the calling thread; with no subscribers nothing
		/// happens.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this._propertyChanged != null)
			{
				this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// 标准属性和多属性属性属性值合并
		/// </summary>
		public void AttributeMerge()
		{
			// 标准属性属性值复制
			if ( VariationSpecificsSet.NameRecommendation != null )
			{
				// First pass: variation names.
				for (int i = 0; i < VariationSpecificsSet.NameRecommendation.Length; i++)
				{
					EbayNameRecommendationType recommendationType = VariationSpecificsSet.NameRecommendation[i];
					// Each value is replaced by a fresh object owned by this name, copying its
					// four fields, so every value points back at its current owner.
					for (int j = 0; j < recommendationType.ValueRecommendation.Length; j++)
					{
						EbayValueRecommendationType value = new EbayValueRecommendationType(recommendationType)
						{
							IsCustom = recommendationType.ValueRecommendation[j].IsCustom,
							IsSelect = recommendationType.ValueRecommendation[j].IsSelect,
							ValidationRules = recommendationType.ValueRecommendation[j].ValidationRules,
							Value = recommendationType.ValueRecommendation[j].Value
						};
						recommendationType.ValueRecommendation[j] = value;
					}
					//VariationSpecificsSet只针对多属性属性
					if (recommendationType.ValidationRules.VariationSpecifics == CustomCode_Disabled_Enabled.Disabled)
					{
						recommendationType = null;
					}
					else 
					{
						// Enabled names start as NoValue and are matched against the product's
						// saved variation specifics by exact name.
						recommendationType.AttributeShowTypeValue = SelectAttr.NoValue;

						if (Product.VariationSpecificsSet != null && Product.VariationSpecificsSet.Length > 0)
						{
							// 多属性属性
							foreach (EbayItemAttr value in Product.VariationSpecificsSet)
							{
								if (recommendationType.Name == value.Name)
								{
									List<EbayValueRecommendationType> valueRecommendationTypes = new List<EbayValueRecommendationType>();
									EbayNameRecommendationType convertedType;
									// Saved values are converted, duplicates by Value removed, and
									// the rest sorted by Value with the default string comparer.
									// Saved S, M, L, M becomes L, M, S, and the name is marked
									// selected.
									EbayValueRecommendationType[] valueRecommendationType_Arr = EbayItemBusinessProduct.ItemAtrrConversionValueRecommendation(recommendationType, value, valueRecommendationTypes, out convertedType);
									recommendationType.ValueRecommendation = valueRecommendationType_Arr.Distinct(new RecommendationCompare<EbayValueRecommendationType>(new EqualsComparer<EbayValueRecommendationType>((x, y) => x != null && y != null && x.Value == y.Value))).ToArray();
									recommendationType.ValueRecommendation = recommendationType.ValueRecommendation.OrderBy(val => val.Value).ToArray();
									recommendationType.IsSelect =true;
								}
							}
						}
					}
				}
				// Works on a list copy so new names can be appended; null entries are dropped
				// first.
				List<EbayNameRecommendationType> nameRecommendAll = VariationSpecificsSet.NameRecommendation.ToList();
                nameRecommendAll.RemoveAll(one =>
                {
                    if ((Object)one == null)
                        return true;
                    else
                        return false;
                });
				//将产品包含的属性但是推荐的属性里没有的属性进行取出，加入多属性属性里
				if (Product.VariationSpecificsSet != null)
				{
					// Product variation names missing from the recommendations are converted into
					// new name objects (from the out parameter), marked selected and appended. A
					// saved Style variation with no recommendation ends up as an extra selected
					// name.
					var attrResult = Product.VariationSpecificsSet.Where(p => !nameRecommendAll.Select(ls => ls.Name).Contains(p.Name));
					if (attrResult != null)
					{
						foreach (var one in attrResult)
						{
							List<EbayValueRecommendationType> valueRecommendationTypes = new List<EbayValueRecommendationType>();
							EbayNameRecommendationType tempNameType;
							EbayValueRecommendationType[] valueRecommendationType_Arr = EbayItemBusinessProduct.ItemAtrrConversionValueRecommendation(new EbayNameRecommendationType()
							{
								ValueRecommendation = new EbayValueRecommendationType[0],
								AttributeShowTypeValue = SelectAttr.NoValue
							}, one, valueRecommendationTypes, out tempNameType);
							tempNameType.IsSelect = true;
							nameRecommendAll.Add(tempNameType);
						}
					}
				}
				// The name used for variation pictures gets the Picture display type.
				if (Product.VariationSpecificPicture != null && Product.VariationSpecificPicture.Length > 0 && Product.VariationSpecificPicture[0].VariationSpecificName != null)
				    nameRecommendAll.Where(ls => ls.Name == Product.VariationSpecificPicture[0].VariationSpecificName).Select(ls => ls).ToArray()[0].AttributeShowTypeValue = SelectAttr.Picture;
				VariationSpecificsSet.NameRecommendation = nameRecommendAll.ToArray();
				// 可以设置图片的多属性属性
				SelectrdPictureAttr = nameRecommendAll.Where(item => item.Name != null && (item.ValidationRules == null || item.ValidationRules.VariationPicture != CustomCode_Disabled_Enabled_Required.Disabled)).ToArray();
			}
			 //分类特征属性属性复制
			if (ItemSpecifics.NameRecommendation != null)
			{
				// Second pass: item specifics. Values are rebuilt the same way; every name becomes
				// Normal and selected, then merged with saved values and de-duplicated, without
				// the sorting used for variations.
				for (int i = 0; i < ItemSpecifics.NameRecommendation.Length; i++)
				{
					EbayNameRecommendationType recommendationType = ItemSpecifics.NameRecommendation[i];
					for (int j = 0; j < recommendationType.ValueRecommendation.Length; j++)
					{
						EbayValueRecommendationType value = new EbayValueRecommendationType(recommendationType)
						{
							IsCustom = recommendationType.ValueRecommendation[j].IsCustom,
							IsSelect = recommendationType.ValueRecommendation[j].IsSelect,
							ValidationRules = recommendationType.ValueRecommendation[j].ValidationRules,
							Value = recommendationType.ValueRecommendation[j].Value
						};
						recommendationType.ValueRecommendation[j] = value;
					}

					recommendationType.AttributeShowTypeValue = SelectAttr.Normal;
					recommendationType.IsSelect = true;

					if (Product.ItemSpecifics != null)
					{
						foreach (EbayItemAttr value in Product.ItemSpecifics)
						{
							if (recommendationType.Name == value.Name)
							{
								List<EbayValueRecommendationType> valueRecommendationTypes = new List<EbayValueRecommendationType>();
								EbayNameRecommendationType convertedType;
								EbayValueRecommendationType[] valueRecommendationType_Arr = EbayItemBusinessProduct.ItemAtrrConversionValueRecommendation(recommendationType, value, valueRecommendationTypes, out convertedType);
								recommendationType.ValueRecommendation = valueRecommendationType_Arr.Distinct(new RecommendationCompare<EbayValueRecommendationType>(new EqualsComparer<EbayValueRecommendationType>((x, y) => x != null && y != null && x.Value == y.Value))).ToArray();
								recommendationType.IsSelect = true;
							}
						}
					}
					ItemSpecifics.NameRecommendation[i] = recommendationType;
				}
			}
			//将产品包含的属性但是推荐属性里没有的属性进行取出，加入自定义属性
			if (Product.ItemSpecifics != null)
			{
				IEnumerable<EbayItemAttr> attrResult = null;
				if (ItemSpecifics.NameRecommendation != null)
				{
					attrResult = Product.ItemSpecifics.Where(item => !ItemSpecifics.NameRecommendation.Select(item2 => item2.Name).Contains(item.Name));
				}
				else
				{
					attrResult = Product.ItemSpecifics;
				}
				if (Product.CustomAttributes == null)
				{
					Product.CustomAttributes = new ObservableCollection<EbayItemAttr>();
				}
				foreach (var one in attrResult)
				{
					one.IsCustom = true;
					Product.CustomAttributes.InsertOrReplaceForThread(one);
				}
			}
			//用户选中的多属性属性
			SelectedSKUAttr(VariationSpecificsSet.NameRecommendation.Where((v) => v.IsSelect).ToArray(), new EbayNameRecommendationType[0]);
		}

		/// <summary>
		/// 运费模板
		/// </summary>
		public ShipPingTemplate[] ShippingTemplate
		{
			get
			{
				return _shippingTemplate;
			}
			set
			{
				// Recomputes the site-filtered SupportTemplate whenever the template list changes
				// and a product is loaded.
				if ( _shippingTemplate != value )
				{
					_shippingTemplate = value;
					OnPropertyChanged( "ShippingTemplate" );
					if ( Product != null )
					{ 
						// 支持的运费模版
						SupportTemplate = ProductBLL.ShippingTemplateData.Where( s => s.Site.SiteID == Product.SiteID ).ToArray();
					}
				}
			}
		}

		/// <summary>
		/// 运费模版属性更新
		/// </summary>
		private void UpShippingTemplate()
		{
			// Acts only when the static model has a product. This instance's ShippingTemplate is
			// refreshed, which through its setter also refreshes this instance's SupportTemplate,
			// and model's SupportTemplate is refreshed too.
			if (model != null && model.Product != null)
			{
				// 支持的运费模版
				ShippingTemplate = ProductBLL.ShippingTemplateData.ToArray();
				model.SupportTemplate = model.ProductBLL.ShippingTemplateData.Where(s => s.Site.SiteID == model.Product.SiteID).ToArray();
			}
		} 

		/// <summary>
		/// 产品支持的运费模板
		/// </summary>
		public ShipPingTemplate[] SupportTemplate
		{
			get
			{
				return _supportTemplate;
			}
			set
			{
				if (_supportTemplate != value)
				{
					_supportTemplate = value;
					OnPropertyChanged("SupportTemplate");
				}
			}
		}
		/// <summary>
		/// 运费模板ID
		/// </summary>
		public int? TemplateID
		{
			get
			{
				return _templateID;
			}
			set
			{
				// Stores the ID on the product, finds the template with a matching TemplateSeqID
				// and copies it into the product. ShippingAssignment then replaces ShippingDetails
				// entirely with a copy of the template.
				if (_templateID != value)
				{
					_templateID = value;
					OnPropertyChanged("TemplateID");
					Product.ShippingDetails.TemplateID = value;
					var tem = ProductBLL.ShippingTemplateData.FirstOrDefault(s => s.TemplateSeqID == value);
					ShippingAssignment(tem, Product, EBayDetails, this);
				}
			}
		}

		/// <summary>
		/// Applies a shipping template to a product. It normalises the template's international
		/// locations in place, copies the template into ShippingDetails, copies same-named
		/// properties into ShippingPackageDetails, and, when a view model is given, sets its
		/// domestic and international types.
		/// </summary>
		public static void ShippingAssignment(ShipPingTemplate tem, EbayItemBusinessProduct product, EbayGeteBayDetails eBayDetails, ProductViewModel viewModel)
		{
			// Location normalisation matches GetProductBasicData but mutates the template object
			// itself, which is shared with ProductBLL.ShippingTemplateData. With no site details
			// it is skipped.
			if (eBayDetails != null && tem.InternationalShippingServiceOption != null)
			{
				foreach (EbayItemInternationalShippingServiceOptions item in tem.InternationalShippingServiceOption)
				{
					if (!item.GlobalShipping)
					{
						if (item.ShipToLocation.Length == 1 && string.Equals(item.ShipToLocation[0].ShippingLocation,
                            "Worldwide", StringComparison.CurrentCultureIgnoreCase))
						{
							item.GlobalShipping = true;
						}
						else
						{
                            item.ShipToLocation = eBayDetails.ShippingLocationDetails.Where(val => item.ShipToLocation.Select(one => one.ShippingLocation).Contains(val.ShippingLocation)).ToArray();
						}
					}
				}
			}

			// 设置发货方式和国际发货方式
			product.ShippingDetails = EbayItemShippingDetails.Copy(tem); ;
			// 属性相同的赋值
			Type tf = product.ShippingPackageDetails.GetType();
			// Every public property of the template that also exists on the package details with a
			// public setter is copied by name, and values are assigned as they are. Mismatched
			// property types would make SetValue throw.
			foreach (PropertyInfo item in (tem as object).GetType().GetProperties())
			{
				PropertyInfo pi = tf.GetProperty(item.Name);
				if (pi != null)
				{
					if (pi.GetSetMethod() != null)
					{
						pi.SetValue(product.ShippingPackageDetails, item.GetValue(tem, null), null);
					}
				}
			}

			if (viewModel != null)
			{
				// Same split as GetProductBasicData; types outside the four listed leave the view
				// model's shipping types unchanged.
				if (tem.ShippingType == EbayShippingTypeCode.Flat)
				{
					viewModel.ShippingType = EbayShippingTypeCode.Flat;
					viewModel.InternationalShipping = EbayShippingTypeCode.Flat;
				}
				else if (tem.ShippingType == EbayShippingTypeCode.Calculated)
				{
					viewModel.ShippingType = EbayShippingTypeCode.Calculated;
					viewModel.InternationalShipping = EbayShippingTypeCode.Calculated;
				}
				else if ( tem.ShippingType == EbayShippingTypeCode.CalculatedDomesticFlatInternational )
				{
					viewModel.ShippingType = EbayShippingTypeCode.Calculated;
					viewModel.InternationalShipping = EbayShippingTypeCode.Flat;
				}
				else if (tem.ShippingType == EbayShippingTypeCode.FlatDomesticCalculatedInternational)
				{
					viewModel.ShippingType = EbayShippingTypeCode.Flat;
					viewModel.InternationalShipping = EbayShippingTypeCode.Calculated;
				}
			}
		}

		/// <summary>
		/// 排除自动发货的国家
		/// </summary>
		public string[] ExcludeShippingLocation
		{
			get
			{
				return _excludeShippingLocation;
			}
			set
			{
				if (_excludeShippingLocation != value)
				{
					_excludeShippingLocation = value;
					OnPropertyChanged("ExcludeShippingLocation");
				}
			}
		}

		/// <summary>
		/// 上架方式
		/// </summary>
		public bool LSD
		{
			get
			{
				return _lSD;
			}
			set
			{
				if (_lSD != value)
				{
					_lSD = value;
					OnPropertyChanged("LSD");
				}
			}
		}

		/// <summary>
		/// 修改选项的 bestoffer
		/// </summary>
		public bool BestOfferEnabled
		{
			get
			{
				return _bestOfferEnabled;
			}
			set
			{
				if (_bestOfferEnabled != value)
				{
					_bestOfferEnabled = value;
					OnPropertyChanged("BestOfferEnabled");
				}
			}
		}

		/// <summary>
		/// 分类特征
		/// </summary>
		public EbayCategoryFeature CategoryFeature
		{
			get
			{
				return _categoryFeature;
			}
			set
			{
				if (_categoryFeature != value)
				{
					// The previously chosen methods are read before the feature changes. Only
					// those the new category supports are kept: with product [A, C] and category
					// [A, B], the product keeps [A], and two options are built with A checked.
					// Product must be loaded first.
					string[] payment = Product.PaymentMethods;
					if ( payment == null )
					{
						payment = new string[0];
					}
					_categoryFeature = value;
					OnPropertyChanged("CategoryFeature");
					Product.PaymentMethods = _categoryFeature.PaymentMethod.
						Where(p => payment.Contains(p)).ToArray();
					List<PaymentMethodClass> items = new List<PaymentMethodClass>();
					foreach (var item in _categoryFeature.PaymentMethod) { 
						// The callback is attached after construction, so the initial IsSelected
						// value does not rewrite Product.PaymentMethods.
						PaymentMethodClass _paymentMethod = new PaymentMethodClass(item, Product.PaymentMethods.Contains(item));
						_paymentMethod.GetSelectedPayment = GetSelectedPayment;
						items.Add(_paymentMethod);
					}
					PaymentMethods = items.ToArray();
				}
			}
		}

		/// <summary>
		/// 获取用户选中的支付方式
		/// </summary>
		private void GetSelectedPayment()
		{
			// Rebuilds the product's payment list from the checked options, in option order.
			Product.PaymentMethods = PaymentMethods.Where(p => p.IsSelected == true).Select(p => p.PaymentMethod).ToArray();
		}
		
		/// <summary>
		/// 支付方式是否选中的类
		/// </summary>
		public class PaymentMethodClass
		{
			/// <summary>
			/// Properties set here raise no notification, since nothing has subscribed yet and the
			/// callback is still unset.
			/// </summary>
			public PaymentMethodClass(string payment, bool isSelected)
			{	
				PaymentMethod = payment;
				IsSelected = isSelected;
			}

			[NonSerialized]
			private PropertyChangedEventHandler _propertyChanged;

			private string _paymentMethod;
			private bool _isSelected;

			public event PropertyChangedEventHandler PropertyChanged
			{
				add
				{
					this._propertyChanged += value;
				}
				remove
				{
					this._propertyChanged -= value;
				}
			}
			protected void OnPropertyChanged(string propertyName)
			{
				if (this._propertyChanged != null)
				{
					_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			public string PaymentMethod
			{
				get
				{
					return _paymentMethod;
				}
				set
				{
					if (_paymentMethod != value)
					{
						_paymentMethod = value;
						OnPropertyChanged("PaymentMethod");
					}
				}
			}

			public bool IsSelected
			{
				get
				{
					return _isSelected;
				}
				set
				{
					if (_isSelected != value)
					{
						_isSelected = value;
						OnPropertyChanged("IsSelected");
						// Every toggle rewrites the product's whole payment list through the
						// owning view model.
						if (GetSelectedPayment != null)
                        {
							GetSelectedPayment();
						}
					}
				}
			}

			public System.Action GetSelectedPayment
			{
				// Only this class can invoke the callback; outside code can only assign it.
				private get;
				set;
			}
		}

		/// <summary>
		/// 支付方式
		/// </summary>
		public PaymentMethodClass[] PaymentMethods
		{
			get
			{
				return _paymentMethods;
			}
			set
			{
				if (_paymentMethods != value)
				{
					_paymentMethods = value;
					OnPropertyChanged("PaymentMethods");
				}
			}
		}

		/// <summary>
		/// Description选项卡索引
		/// </summary>
		public int TabSelectedIndex
		{
			get
			{
				return _tabSelectedIndex;
			}
			set
			{
				if (_tabSelectedIndex != value)
				{
					_tabSelectedIndex = value;
					OnPropertyChanged("TabSelectedIndex");
				}
			}
		}

		/// <summary>
		/// 等待动画
		/// </summary>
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
					// Bound to the waiting animation; the BLL wrappers above reset it to false on
					// both success and failure.
					OnPropertyChanged("IsWaiting");
				}
			}
		}

		/// <summary>
		/// 提示信息
		/// </summary>
		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				if (_message != value)
				{
					_message = value;
					OnPropertyChanged("Message");
				}
			}
		}

		/// <summary>
		/// 根据站点选择出来的物流公司
		/// </summary>
		public EbayShippingServiceDetails[] ShippingService
		{
			get
			{
				return _shippingService;
			}
			set
			{
				if (_shippingService != value)
				{
					_shippingService = value;
					OnPropertyChanged("ShippingService");
				}
			}
		}

		/// <summary>
		/// 根据站点选择出来的国际物流公司
		/// </summary>
		public EbayShippingServiceDetails[] InternationShippingService
		{
			get
			{
				return _internationShippingService;
			}
			set
			{
				if (_internationShippingService != value)
				{
					_internationShippingService = value;
					OnPropertyChanged("InternationShippingService");
				}
			}
		}

		/// <summary>
		/// 产品
		/// </summary>
		public EbayItemBusinessProduct Product
		{
			get
			{
				return _product;
			}
			set
			{
				// A reference change only notifies; derived data (templates, specifics, payment)
				// is rebuilt only through GetProductViewModel or GetProductBasicData.
				if (_product != value)
				{
					_product = value;
					OnPropertyChanged("Product");
				}
			}
		}

		/// <summary>
		///产品列显示的特效
		/// </summary>
		public EbayListingEnhancementsCode[] FeatureDetails
		{
			get
			{
				return _featureDetails;
			}
			set
			{
				if (_featureDetails != value)
				{
					_featureDetails = value;
					OnPropertyChanged("FeatureDetails");
				}
			}
		}

		/// <summary>
		///当前选中的上架天数
		/// </summary>
		public EbayFeatureDefinitions SelectIssuedDays
		{
			get
			{
				return _selectIssuedDays;
			}
			set
			{
				if (_selectIssuedDays != value)
				{
					_selectIssuedDays = value;
					OnPropertyChanged("SelectIssuedDays");
				}
			}
		}

		/// <summary>
		/// Eaby基本信息类
		/// </summary>
		public EbayGeteBayDetails EBayDetails
		{
			get
			{
				return _eBayDetails;
			}
			set
			{
				if (_eBayDetails != value)
				{
					_eBayDetails = value;
					OnPropertyChanged("EBayDetails");
					// Removes the Worldwide location from the assigned details object itself, so
					// later location lookups never offer it and only the GlobalShipping flag
					// stands for worldwide.
					var tpye = IsContainsWorlduide(_eBayDetails.ShippingLocationDetails);
					if (tpye != null)
					{
						_eBayDetails.ShippingLocationDetails = RemoveWorldwide(tpye);
					}
				}
			}
		}

		/// <summary>
		/// 绑定多属性属性名
		/// </summary>
		public IEnumerable LsNameRecommendation
		{
			get
			{
				return _lsNameRecommendation;
			}
			set
			{
				if (_lsNameRecommendation != value)
				{
					_lsNameRecommendation = value;
					OnPropertyChanged("LsNameRecommendation");
				}
			}
		}

		/// <summary>
		/// 绑定其它属性
		/// </summary>
		public EbayRecommendationsType ItemSpecifics
		{
			get
			{
				return _itemSpecifics;
			}
			set
			{
				if (_itemSpecifics != value)
				{
					_itemSpecifics = value;
					if (_itemSpecifics != null)
					{
						// Sorts the assigned object's names by ascending MaxValues, so
						// single-value names come before multi-value ones, before notifying.
						_itemSpecifics.NameRecommendation = _itemSpecifics.NameRecommendation.OrderBy(val => val.ValidationRules.MaxValues).ToArray();
					}
					OnPropertyChanged("ItemSpecifics");
				}
			}
		}

		/// <summary>
		/// 绑定套装属性
		/// </summary>
		public EbayRecommendationsType VariationSpecificsSet
		{
			get
			{
				return _variationSpecificsSet;
			}
			set
			{
				if (_variationSpecificsSet != value)
				{
					_variationSpecificsSet = value;
					OnPropertyChanged("VariationSpecificsSet");
				}
			}
		}

		/// <summary>
		/// 可操作的图片属性
		/// </summary>
		public EbayNameRecommendationType[] SelectrdPictureAttr
		{
			get
			{
				return _selectrdPictureAttr;
			}
			set
			{
				if (_selectrdPictureAttr != value)
				{
					_selectrdPictureAttr = value;
					OnPropertyChanged("SelectrdPictureAttr");
				}
			}
		}

		/// <summary>
		/// ebay的产品信息
		/// </summary>
		public EbayItemBusinessProduct EbayItem
		{
			get
			{
				return _ebayItem;
			}
			set
			{
				if (_ebayItem != value)
				{
					_ebayItem = value;
					OnPropertyChanged("EbayItem");
				}
			}
		}

		/// <summary>
		/// Starts at 1 (see the field initialiser).
		/// </summary>
		public int ShippingServiceCount
		{
			get
			{
				return _shippingServiceCount;
			}
			set
			{
				if (_shippingServiceCount != value)
				{
					_shippingServiceCount = value;
					OnPropertyChanged("ShippingServiceCount");
				}
			}
		}

		/// <summary>
		/// 国际发货类型
		/// </summary>
		public EbayShippingTypeCode InternationalShipping
		{
			get
			{
				return _internationalShipping;
			}
			set
			{
				if (_internationalShipping != value)
				{
					_internationalShipping = value;
					OnPropertyChanged("InternationalShipping");
				}
			}
		}
		/// <summary>
		/// 发货类型
		/// </summary>
		public EbayShippingTypeCode ShippingType
		{
			get
			{
				return _shippingType;
			}
			set
			{
				if (_shippingType != value)
				{
					_shippingType = value;
					OnPropertyChanged("ShippingType");
				}
			}
		}

		/// <summary>
		/// 模版推荐的属性
		/// </summary>
		public Dictionary<EbayListingTypeCode, string> StringDict
		{
			get
			{
				return _stringDict;
			}
			set
			{
				if (_stringDict != value)
				{
					// The lock is held on the outgoing dictionary while the reference is swapped.
					lock (_stringDict)
					{
						_stringDict = value;
					}
					OnPropertyChanged("StringDict");
				}
			}
		}

        /// <summary>
        /// 判断是否有“Worldwide”选项
        /// </summary>
        /// <returns></returns>
		private static EbayShippingLocationDetails IsContainsWorlduide(EbayShippingLocationDetails[] items)
		{
            // Requires an exact, case-sensitive Worldwide in both fields; returns null if no entry
            // matches.
            return items.FirstOrDefault(sl => sl.Description == "Worldwide" && sl.ShippingLocation == "Worldwide");
		}

        /// <summary>
        /// 删除“Worldwide”选项
        /// </summary>
        /// <param name="world"></param>
        /// <returns></returns>
		public EbayShippingLocationDetails[] RemoveWorldwide(EbayShippingLocationDetails world)
		{
			// Works on the current details' list, not a passed array, and removes only the first
			// element equal to world.
			List<EbayShippingLocationDetails> temp = new List<EbayShippingLocationDetails>(_eBayDetails.ShippingLocationDetails);
			temp.Remove(world);
			return temp.ToArray();
		}

		#region 翻译
		/// <summary>
		/// Carries text in and out of a translation, together with the content type and the
		/// callback to run with the result.
		/// </summary>
		public class TranslateInfo
		{
			public string Text { get; set; }

			public Action<TranslateInfo> Callback { get; private set; }

			public ContentType Type { get; private set; }

			public bool IsSucceed { get; set; }
			public TranslateInfo(string text, ContentType type, Action<TranslateInfo> callback)
			{
				Text = text;
				Type = type;
				Callback = callback;
			}
		}
		/// <summary>
		/// The text is replaced in place only when the plugin check passes. The finally block
		/// updates the global plugin info whether translation succeeded, was skipped or threw;
		/// exceptions still propagate.
		/// </summary>
		private TranslateInfo TranslateSingle(TranslateInfo info)
		{
			var helper = TranslateHelper.EnsureInstance();
			info.IsSucceed = false;
			try
			{
				if (helper.CheckPlugin(false, true, false))
				{
					info.Text = helper.Translate(info.Text, info.Type, null);
					info.IsSucceed = true;
				}
			}
			finally
			{
				PluginObject.Instance.TranslatePlugin = new PluginInfo(helper.DownloadInfo);
			}
			return info;
		}

		private void TranslateSingleCallback(ThreadProxyCallbackResult result)
		{
			// Shows a failure message when translation did not succeed but still runs the
			// callback, which then receives the untranslated text.
			var translateInfo = result.Result as TranslateInfo;
			if (!translateInfo.IsSucceed)
			{
				MessageBoxHelper.ShowMessage(Lang.TranslateFailMessage);
			}
			translateInfo.Callback(translateInfo);
		}
		#endregion

		#region 自定义属性
		/// <summary>
		/// Static commands shared by every instance; they act on their parameter, not on this view
		/// model's Product.
		/// </summary>
		public static readonly RelayCommand AddCustomAttribute;
		private static bool AddCustomAttributeCanExecuted(object param)
		{
			return param is EbayItemBusinessProduct;
		}
		private static void AddCustomAttributeExecuted(object param)
		{
			EbayItemBusinessProduct product = param as EbayItemBusinessProduct;
			if (product.CustomAttributes == null)
			{
				product.CustomAttributes = new ObservableCollection<EbayItemAttr>();
			}
			// Appends a blank custom attribute with a one-slot, empty Value array and a
			// back-reference to its product, which RemoveCustomAttribute needs to find the owning
			// collection.
			product.CustomAttributes.InsertOrReplaceForThread(new EbayItemAttr() { Product = product, Value = new string[1], IsCustom = true });
		}

		public static readonly RelayCommand RemoveCustomAttribute;
		private static bool RemoveCustomAttributeCanExecuted(object param)
		{
			// Removal is allowed only for attributes that know their product.
			return param is EbayItemAttr && (param as EbayItemAttr).Product != null;
		}
		private static void RemoveCustomAttributeExecuted(object param)
		{
			EbayItemAttr attrItem = (EbayItemAttr)param;
			// Removes the attribute from its own product's custom collection through the
			// thread-aware helper.
			attrItem.Product.CustomAttributes.RemoveForThread(attrItem);
		}
		#endregion
		/// <summary>
		/// 选择分类
		/// </summary>
		private SelectProductCategoryViewModel SelectCategoryViewModel { get; set; }
    }
}
