/*
 * Models one SKU row of a product for editing: its price, discount price, stock and code, plus the
 * read-only list of property values that identify the SKU. Setters raise PropertyChanged only when
 * the value really changes, and both price setters also raise SkuPriceChanged so listeners can
 * recompute values derived from prices. The IDataErrorInfo indexer passes price, discount, stock
 * and code to a validation handler for the Ali shop type. The image properties use the SKU's own
 * picture first and otherwise the first property that has a custom image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using JSON.GTA.ValidateHandler;
using JSON.GTA.API.Contract;
using JSON.GTA.Validate;
namespace JSON.GTA.Ali.Entity
{
	public class AliProductSkuPrice : NotifyPropertyBase, System.ComponentModel.IDataErrorInfo, JSON.GTA.ComponentModel.ITranslate
	{
		public System.Collections.Generic.Dictionary<string, string> NationalQuotes { get; set; } = new System.Collections.Generic.Dictionary<string, string>();

		private double _skuPrice;

		private double _skuDiscountPrice;

		[System.ComponentModel.DataAnnotations.Range(0.0, 999999.0, ErrorMessageResourceName = "ProductSkuIpmSkuStockRange", ErrorMessageResourceType = typeof(RSEntity))]
		private long _ipmSkuStock = AliProductSkuPrice.GetStock();

		/// <summary>
		/// Used by the stock field initializer, so every new instance reads the setting. The result
		/// is 999 when the setting is null, empty or whitespace. A setting that is not a whole
		/// number makes long.Parse throw, and the exception comes out of the constructor.
		/// </summary>
		private static long GetStock()
		{
			long result = 999L;
			string setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.Ali_LocalWareHousingStock);
			if (!string.IsNullOrWhiteSpace(setting))
			{
				result = long.Parse(setting);
			}
			return result;
		}

		private string _skuCode;

		private string number;

		public event System.EventHandler SkuPriceChanged;

		protected void OnSkuPriceChanged()
		{
			if (this.SkuPriceChanged != null)
			{
				this.SkuPriceChanged(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// A null list throws ArgumentNullException. ReadOnlyCollection wraps the given list rather
		/// than copying it, so later changes to that list show through SkuPropertyList.
		/// </summary>
		public AliProductSkuPrice(System.Collections.Generic.IList<AliProductSkuProperty> skuPropertyList) : base()
		{
			if (skuPropertyList == null)
			{
				throw new System.ArgumentNullException("skuPropertyList");
			}
			this.SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(skuPropertyList);
		}

		[Newtonsoft.Json.JsonIgnore]
		public System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList { get; private set; }

		[System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "ProductSkuPriceRequired", ErrorMessageResourceType = typeof(RSEntity)), System.ComponentModel.DataAnnotations.Range(0.01, 999999.0, ErrorMessageResourceName = "ProductSkuPriceRange", ErrorMessageResourceType = typeof(RSEntity))]
		public double SkuPrice
		{
			get
			{
				return this._skuPrice;
			}
			set
			{
				// An unchanged value raises nothing. Otherwise PropertyChanged fires before
				// SkuPriceChanged, so handlers of either event already see the new value stored.
				if (this._skuPrice != value)
				{
					this._skuPrice = value;
					this.OnPropertyChanged("SkuPrice");
					this.OnSkuPriceChanged();
				}
			}
		}

		public double SkuDiscountPrice
		{
			get
			{
				return this._skuDiscountPrice;
			}
			set
			{
				if (this._skuDiscountPrice != value)
				{
					this._skuDiscountPrice = value;
					this.OnPropertyChanged("SkuDiscountPrice");
					this.OnSkuPriceChanged();
				}
			}
		}

		/// <summary>
		/// Unlike the two prices, a stock change raises only PropertyChanged and never
		/// SkuPriceChanged.
		/// </summary>
		public long IpmSkuStock
		{
			get
			{
				return this._ipmSkuStock;
			}
			set
			{
				if (this._ipmSkuStock != value)
				{
					this._ipmSkuStock = value;
					this.OnPropertyChanged("IpmSkuStock");
				}
			}
		}

		[JSON.GTA.ComponentModel.TranslateAble, System.ComponentModel.DataAnnotations.StringLength(50, ErrorMessageResourceName = "ProductSkuCodeLength", ErrorMessageResourceType = typeof(RSEntity))]
		public string SkuCode
		{
			get
			{
				return this._skuCode;
			}
			set
			{
				// The check compares the raw input with the stored cleaned value. Input that
				// differs only by removed characters or by surrounding spaces still counts as a
				// change and raises SkuCode again.
				if (this._skuCode != value)
				{
					this._skuCode = JSON.GTA.Utilities.StringUtility.RemoveInvalidCharForSingle(value);
					if (this._skuCode != null)
					{
						this._skuCode = this._skuCode.Trim();
					}
					this.OnPropertyChanged("SkuCode");
				}
			}
		}

		public string Number
		{
			get
			{
				return this.number;
			}
			set
			{
				if (this.number != value)
				{
					this.number = value;
					this.OnPropertyChanged("Number");
				}
			}
		}

		public string PricePropertsy { get; set; }

		public string PricePropertsyID { get; set; }

		public string ProductImage { get; set; }

		public string ProductIpmSkuStock { get; set; }

		public string ProductSkuPrice { get; set; }

		public string ProductSkuDisPrice { get; set; }

		public string ProductCustomAttrValue { get; set; }

		public string[] ProductCustomAttrValues { get; set; }

		public string Url
		{
			get
			{
				// Scans SkuPropertyList in order and takes the first property whose CustomImage
				// has a non-blank ImageUri. If only the second of three properties has an image,
				// its ImageUri is returned; if none has one, the result is null.
				AliProductSkuProperty aliProductSkuProperty = this.SkuPropertyList.FirstOrDefault((AliProductSkuProperty o) => o.CustomImage != null && !string.IsNullOrWhiteSpace(o.CustomImage.ImageUri));
				if (aliProductSkuProperty == null)
				{
					return null;
				}
				return aliProductSkuProperty.CustomImage.ImageUri;
			}
		}

		/// <summary>
		/// SKU 的图片（白底图库用）：SKU 自己的图片，没有时为属性的自定义图片
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public string Img
		{
			// A whitespace-only ProductImage also counts as missing, so Url is used instead.
			get { return string.IsNullOrWhiteSpace(this.ProductImage) ? this.Url : this.ProductImage; }
		}

		/// <summary>
		/// SKU 属性的自定义图片（白底图库用；没有时为 null）
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public SkuPropImage PropImg
		{
			get { return this.Url == null ? null : new SkuPropImage { url = this.Url }; }
		}

		/// <summary>
		/// SKU 属性图片的地址
		/// </summary>
		public class SkuPropImage
		{
			public string url { get; set; }
		}

		public string Error
		{
			get
			{
				return this.GetError();
			}
		}

		/// <summary>
		/// Builds a new handler on each call and checks only SkuPrice, IpmSkuStock, SkuCode and
		/// SkuDiscountPrice. Any other column name, or a passing result, returns an empty string,
		/// which IDataErrorInfo reads as no error.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				IValidateHandler validateHandler = new JSON.GTA.ValidateHandler.ValidateHandler();
				ValidateResult validateResult = null;
				string columnName2 = columnName;
				switch (columnName2)
				{
				case "SkuPrice":
					validateResult = validateHandler.Validate(ShopType.Ali, PropertyType.SkuPrice, this.SkuPrice);
					break;
				case "IpmSkuStock":
					validateResult = validateHandler.Validate(ShopType.Ali, PropertyType.SkuIpmSkuStock, this.IpmSkuStock);
					break;
				case "SkuCode":
					validateResult = validateHandler.Validate(ShopType.Ali, PropertyType.SkuCode, this.SkuCode);
					break;
				case "SkuDiscountPrice":
					validateResult = validateHandler.Validate(ShopType.Ali, PropertyType.SkuDiscountPrice, this.SkuDiscountPrice);
					break;
				}
				if (validateResult != null && !validateResult.IsMatch)
				{
					return validateResult.ErrorMessage;
				}
				return string.Empty;
			}
		}
	}
}
