/*
 * Lets the user pick SKU attribute values for an AliProduct, then builds one SkuPropertyList entry
 * per chosen value and one SkuPriceList row per combination of values. It also edits the custom
 * names and images on those properties. Selection changes flow through SkuAttributes, whose
 * AttributeChanged events call UpdateSukAttribute; that method rebuilds both lists and writes them
 * back with SetCurrentValue. When SkuPropertyList is set from outside, BindDatas maps it back onto
 * the attribute selections, with the _isBinding flag keeping the two directions from feeding each
 * other. Price, stock, code and discount typed for a combination are kept in cacheDic, keyed by
 * that combination's attribute/value ids, until Product changes. The remaining handlers open image
 * dialogs, run watermarking, translation, background removal and beautifying, and move images by
 * drag and drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData.Views;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaptureMapping;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using GTA.AliTranslate.SdkModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using SelectImageType = JSON.GTA.Entity.SelectImageType;
using PicturesOfWhiteEntity = JSON.GTA.API.Contract.PicturesOfWhiteEntity;
using ImageTpye = JSON.GTA.API.Contract.ImageTpye;
using WatermarkSetting = JSON.GTA.ControlLibrary.WatermarkSetting;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;

namespace JSON.GTA.Ali.Controls
{
	/// <summary>
	/// ProductSkuAttributeControl.xaml 的交互逻辑
	/// </summary>
	public partial class ProductSkuAttributeControl
	{
		/// <summary>
		/// Shop taken from AppContext when the control is built; it is passed to the image dialogs,
		/// the category lookup and the watermark and image services.
		/// </summary>
		private readonly OnlineShop _currentShop;
		/// <summary>
		/// Resolves to the Ali platform path, then a "Setting" subfolder, then
		/// AutomaticCustomAttributeName.txt; the constructor and AutomaticImage_Checked read and
		/// write "1" or "0" in this file.
		/// </summary>
		private readonly string _automaticImageFileName = Path.Combine(Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "Setting"), "AutomaticCustomAttributeName.txt");

		public ProductSkuAttributeControl()
		{
			InitializeComponent();
			_currentShop = AppContext.CurrentShop;
			// Only the exact text "1" turns automatic naming on; anything else read from the file
			// leaves it off.
			AutomaticImageName = AppUtility.ReadForSetting(_automaticImageFileName) == "1";
		}
		/// <summary>
		/// 是否自动保存图片题字
		/// </summary>
		public bool AutomaticImageName { get; set; }

		/// <summary>
		/// Set only while BindDatas runs; UpdateSukAttribute does nothing while it is true, so
		/// assigning selections here cannot rebuild the lists being read.
		/// </summary>
		private bool _isBinding;
		/// <summary>
		/// Copies the current SkuPropertyList onto the attributes: each property first gets its
		/// Attr and AttrValue objects resolved from its stored ids, then each attribute's
		/// SelectedItems becomes the values used by those properties. With no property list, every
		/// attribute's selection is cleared.
		/// </summary>
		private void BindDatas()
		{
			_isBinding = true;
			var skuAttributes = SkuAttributes;
			if (skuAttributes != null)
			{
				var skuPropertyList = SkuPropertyList;
				if (skuPropertyList != null)
				{
					foreach (var prop in skuPropertyList)
					{
						// Lookup is by id, so a property whose AttrId matches no attribute keeps a
						// null Attr and its AttrValue is not resolved.
						prop.Attr = skuAttributes.FirstOrDefault(a => a.Id == prop.AttrId);
						if (prop.Attr != null)
						{
							prop.AttrValue = prop.Attr.Values.FirstOrDefault(v => v.Id == prop.AttrValueId);
						}
					}
					foreach (var attr in skuAttributes)
					{
						// Matching is by reference on the Attr resolved just above, and properties
						// whose value id was not found are left out.
						var selectedValues = skuPropertyList.Where(prop => prop.Attr == attr && prop.AttrValue != null).ToList();
						// Keeps the selection in the attribute's own value order instead of the
						// order the properties were stored in.
						selectedValues = PropertyListSort(attr.Values.AsReadOnly(), selectedValues);
						attr.SelectedItems = selectedValues.Select(prop => prop.AttrValue).ToArray();
					}
				}
				else
				{
					foreach (var attr in skuAttributes)
					{
						attr.SelectedItems = null;
					}
				}
			}
			_isBinding = false;
		}

		public AliProduct Product
		{
			get { return (AliProduct)GetValue(ProductProperty); }
			set { SetValue(ProductProperty, value); }
		}

		/// <summary>
		/// Registered with a change callback only; a new product empties cacheDic, so prices
		/// remembered for the old product's combinations are not reused.
		/// </summary>
		public static readonly DependencyProperty ProductProperty = DependencyProperty.Register(
			"Product", typeof(AliProduct), typeof(ProductSkuAttributeControl), new PropertyMetadata(OnProductChanged));

		private static void OnProductChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (ProductSkuAttributeControl) d;
			control.cacheDic.Clear();
		}
		public long CategoryId
		{
			get { return (long) GetValue(CategoryIdProperty); }
			set { SetValue(CategoryIdProperty, value); }
		}
		public bool IsColourAtla
		{
			get { return (bool) GetValue(IsColourAtlaProperty); }
			set { SetValue(IsColourAtlaProperty, value); }
		}

		/// <summary>
		/// Changing the category recomputes IsColourAtla through OnPropertyMetadata.
		/// </summary>
		public static readonly DependencyProperty CategoryIdProperty = DependencyProperty.Register(
			"CategoryId", typeof(long), typeof(ProductSkuAttributeControl), new PropertyMetadata(OnPropertyMetadata));

		public static readonly DependencyProperty IsColourAtlaProperty = DependencyProperty.Register(
			"IsColourAtla", typeof(bool), typeof(ProductSkuAttributeControl), new PropertyMetadata(false));

		/// <summary>
		/// Looks up whether the new category id uses colour atlas images; IsColourAtla then
		/// controls whether the SkuImages arrays are included in the bulk image operations.
		/// </summary>
		private static void OnPropertyMetadata(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as ProductSkuAttributeControl;
			control.IsColourAtla = Ali.BLL.ProductCategory2BLL.CreateInstance(control._currentShop).GetColourAtla((long)e.NewValue);
		}

		public ReadOnlyCollection<AliProductAttribute2ForSku> SkuAttributes
		{
			get { return (ReadOnlyCollection<AliProductAttribute2ForSku>)GetValue(SkuAttributesProperty); }
			set { SetValue(SkuAttributesProperty, value); }
		}

		public int SkuCount
		{
			get { return (int) GetValue(SkuCountProperty); }
			set { SetValue(SkuCountProperty, value); }
		}

		/// <summary>
		/// Replacing the attribute collection moves the AttributeChanged subscriptions to the new
		/// items and rebuilds the SKU lists in OnSkuAttributesChanged.
		/// </summary>
		public static readonly DependencyProperty SkuAttributesProperty = DependencyProperty.Register(
			"SkuAttributes", typeof(ReadOnlyCollection<AliProductAttribute2ForSku>), typeof(ProductSkuAttributeControl),
			new PropertyMetadata(null, OnSkuAttributesChanged));
		public static readonly DependencyProperty SkuCountProperty = DependencyProperty.Register(
			"SkuCount", typeof(int), typeof(ProductSkuAttributeControl), new PropertyMetadata(null));

        #region 将采集属性图片匹配到SKU图片

		/// <summary>
		/// Static dependency-property callback that passes the typed new and old collections to the
		/// instance overload.
		/// </summary>
		private static void OnSkuAttributesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (ProductSkuAttributeControl)d;
			control.OnSkuAttributesChanged(
				(ReadOnlyCollection<AliProductAttribute2ForSku>) e.NewValue, (ReadOnlyCollection<AliProductAttribute2ForSku>) e.OldValue);
		}

		/// <summary>
		/// Runs one of two paths. In the first, when IsEmptyAndGreaterThanZero holds for the new
		/// attributes, the product has CaptureMappingInfo, and it does not hold for the product's
		/// SkuPriceList, SKU properties and prices are generated from the captured source data.
		/// Otherwise BindDatas maps the existing property list onto the new attributes. Either way,
		/// event handlers are then moved from the old items to the new ones and the lists are
		/// rebuilt.
		/// </summary>
		private void OnSkuAttributesChanged(ReadOnlyCollection<AliProductAttribute2ForSku> newValue, ReadOnlyCollection<AliProductAttribute2ForSku> oldValue)
		{
			if (newValue.IsEmptyAndGreaterThanZero() && this.Product?.CaptureMappingInfo != null && !this.Product.SkuPriceList.IsEmptyAndGreaterThanZero())
			{
                //蛋疼的设置，1688特有-链接采购不获取变种价格
                var first = this.Product.CaptureMappingInfo.SourceProductInfo?.PriceSkuList?.Select(s =>
                {
                    if (s.SkuPropertyList == null) return null;
                    return s.SkuPropertyList.FirstOrDefault(p => !p.AttrValueImage.IsEmpty());
                }).FirstOrDefault();
                // Mappings are cleared before the loop, so the isUsesingClickInfo check in the
                // loop only sees mappings added while the earlier attributes in newValue were
                // processed.
                this.Product.CaptureMappingInfo?.CaptureSkuMappings?.Clear();
                List<AliProductSkuProperty> skuPList = new List<AliProductSkuProperty>();

                // ProductImport.GetDefaultProperty appends to skuPList for each attribute; the
                // list is shared across iterations, so the result covers all attributes.
                foreach (var item in newValue)
                {
                    var isUsesingClickInfo = this.Product.CaptureMappingInfo?.CaptureSkuMappings?.Contains(s => s.SourceAttrName == first?.PropertyName && !s.TargeAttrName.IsEmpty())??false;

                    ProductImport.GetDefaultProperty(this.Product?.CaptureMappingInfo, skuPList, item,
                        isUsesingClickInfo, first);
                }
                // The product's prices, properties and currency are replaced only when at least
                // one property was produced; with none, the product is left as it was.
                if (skuPList != null && skuPList.Any())
                {
                    // The price rows come from the collected properties and the capture info; the
                    // currency is set to "USD" before UpdateCurrency is called on the product.
                    List<AliProductSkuPrice> skuPList2 =ProductImport.SetSkuPriceInfo(this.Product?.CaptureMappingInfo, skuPList);
                    this.Product.Currency = "USD";
                    this.Product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPList2);
                    this.Product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuPList);
                    JSON.GTA.Ali.BLL.Product.EnsureInstance(_currentShop).UpdateCurrency(this.Product);
                }
            }
			else
			{
				BindDatas();
			}
			// Unsubscribing the old items first means a detached collection no longer triggers
			// rebuilds of this control.
			if (oldValue != null)
			{
				foreach (var skuAttribute in oldValue)
				{
					skuAttribute.AttributeChanged -= SkuAttribute_AttributeChanged;
				}
			}
			if (newValue != null)
			{
				foreach (var skuAttribute in newValue)
				{
					skuAttribute.AttributeChanged += SkuAttribute_AttributeChanged;
				}
			}
			// Runs after subscriptions are in place, so the price and property lists reflect the
			// new attributes straight away, also after the capture path has changed the product.
			UpdateSukAttribute();
		}

		void SkuAttribute_AttributeChanged(object sender, EventArgs e)
		{
			UpdateSukAttribute();
		}
		#endregion

		/// <summary>
		/// Returns the entries of oldList in the order of values, matched by AttrValueId. Values
		/// with no matching property are skipped and properties whose value is absent are dropped.
		/// With values [S, M, L] and properties for L and S, the result is [S, L]. A null values
		/// list returns oldList unchanged.
		/// </summary>
		private List<AliProductSkuProperty> PropertyListSort(ReadOnlyCollection<AliProductAttributeValue2> values, List<AliProductSkuProperty> oldList)
		{
			if (values != null)
			{
				List<AliProductSkuProperty> datas = new List<AliProductSkuProperty>();
				foreach (var item in values)
				{
					AliProductSkuProperty data = oldList.FirstOrDefault(m=>m.AttrValueId==item.Id);
					if (data != null)
					{
						datas.Add(data);
					}
				}
				return datas;
			}
			else
			{
				return oldList;
			}
		}
		/// <summary>
		/// Rebuilds SkuPropertyList and SkuPriceList from the current attribute selections. For
		/// each selected value it reuses an existing property object when one matches by Attr and
		/// AttrValue reference, otherwise it creates one. It then forms the cartesian product of
		/// the selected values into price rows. Each row's price data is taken from the first
		/// source that applies: cacheDic, a matching old row, the old maximum, or the product's own
		/// price. Skipped while _isBinding is set.
		/// </summary>
		private void UpdateSukAttribute()
		{
			if (!_isBinding)
			{
				var skuPropertyList = SkuPropertyList;
				var productSkuPropertyList = new List<AliProductSkuProperty>();
				List<List<AliProductSkuProperty>> skuPropListList = new List<List<AliProductSkuProperty>>();
				if (SkuAttributes != null)
				{
					foreach (var attr in SkuAttributes)
					{
						if (attr.SelectedCount > 0)
						{
							var propListList = new List<AliProductSkuProperty>();
							foreach (AliProductAttributeValue2 attrValue in attr.SelectedItems)
							{
								var skuProperty = skuPropertyList?.FirstOrDefault(prop => prop.Attr == attr && prop.AttrValue == attrValue);
								if (skuProperty == null)
								{
									skuProperty = new AliProductSkuProperty(attr, attrValue);
								}
								else
								{
									// Custom values are cleared on reused properties when the
									// attribute no longer allows customizing them.
									if (!skuProperty.Attr.CustomizedName)
									{
										skuProperty.CustomAttrValue = null;
									}
									if (!skuProperty.Attr.CustomizedPic)
									{
										skuProperty.CustomImage = null;
									}
								}
								// Restores a custom name or image from a remembered price row that
								// contains this value. The "[attrId:valueId]" token, brackets
								// included, keeps id 1:2 from matching inside [11:2]. The scan
								// stops at the first key found, in reverse of the dictionary's
								// enumeration order, and the value is copied only where the
								// attribute allows customizing it; a cached row without this
								// property writes null.
								foreach (var kv in cacheDic.Reverse())
								{
									if (kv.Key.Contains(string.Format("[{0}:{1}]", skuProperty.AttrId, skuProperty.AttrValueId)))
									{
										var skuProperty2 = kv.Value.SkuPropertyList.FirstOrDefault(s => s.AttrId == skuProperty.AttrId && s.AttrValueId == skuProperty.AttrValueId);
										if (skuProperty.Attr.CustomizedName)
										{
											skuProperty.CustomAttrValue = skuProperty2?.CustomAttrValue;
										}
										if (skuProperty.Attr.CustomizedPic)
										{
											skuProperty.CustomImage = skuProperty2?.CustomImage;
										}
										break;
									}
								}
								propListList.Add(skuProperty);
							}
							productSkuPropertyList.AddRange(propListList);
							skuPropListList.Add(propListList);
						}
					}
				}
				// The setting is read on every rebuild; a missing value converts to false, and
				// text Convert.ToBoolean cannot parse throws and is caught, so isAutoCode stays
				// false.
				var isAutoCode = false;
				try
				{
					isAutoCode = Convert.ToBoolean(AppUtility.ReadForSetting("IsAutoSmtProductSku"));
				}
				catch (Exception)
				{
				}
				// Snapshot of the price rows from before this rebuild, used below as the fallback
				// source for price, stock and code.
				var oldValue = SkuPriceList;
				var priceList = new List<AliProductSkuPrice>();
				// Moves the first attribute whose display name contains "颜色" to the front, so that
				// attribute becomes the first property of every combination and changes slowest
				// across the rows. Only the first such attribute is moved.
				if (skuPropListList.Count > 0)
				{
					var temp = new List<AliProductSkuProperty>();
					for (var i = 0; i < skuPropListList.Count; i++)
					{
						if (skuPropListList[i].First().Attr.DisplayName.Contains("颜色"))
						{
							temp = skuPropListList[i];
							skuPropListList.Remove(skuPropListList[i]);
							skuPropListList.Insert(0, temp);
							break;
						}
					}
					// countList[i] is the number of combinations of attributes i and after, with a
					// trailing 1. For two colours and three sizes it is [6, 3, 1], giving 6 rows.
					var countList = new int[skuPropListList.Count + 1];
					countList[skuPropListList.Count] = 1;
					for (var i = skuPropListList.Count - 1; i >= 0; i--)
					{
						countList[i] = countList[i + 1] * skuPropListList[i].Count;
					}
					for (var combIndex = 0; combIndex < countList[0]; combIndex++)
					{
						AliProductSkuProperty[] tempList = new AliProductSkuProperty[skuPropListList.Count];
						for (var propIndex = 0; propIndex < skuPropListList.Count; propIndex++)
						{
							// Mixed-radix decoding with the last attribute varying fastest: for
							// combIndex 4 the colour index is (4 % 6) / 3 = 1 and the size index
							// is (4 % 3) / 1 = 1.
							tempList[propIndex] = skuPropListList[propIndex][(combIndex % countList[propIndex]) / countList[propIndex + 1]];
						}
						var skuPrice = new AliProductSkuPrice(tempList);
						// The key joins each property's "[attrId:valueId]" with commas in
						// combination order, for example "[10:1],[20:3]"; the same order is used
						// when the rows are stored in cacheDic below.
						string cacheKey = string.Join(",", skuPrice.SkuPropertyList.Select(s => string.Format("[{0}:{1}]", s.AttrId, s.AttrValueId)).ToArray());

						AliProductSkuPrice oldSkuPrice;

						// Fallback order: an exact cached combination; then an old row found by
						// TryGetOldValue; then, when old rows exist, the highest old price and
						// discount plus the first old row's code if auto-coding is on; and only
						// when there was no old list at all, the product's own price, discount and
						// code. With an empty but non-null old list none of these apply and the
						// new row keeps its defaults.
						if (cacheDic.TryGetValue(cacheKey, out oldSkuPrice) && oldSkuPrice != null)
						{
							skuPrice.SkuPrice = oldSkuPrice.SkuPrice;
							skuPrice.IpmSkuStock = oldSkuPrice.IpmSkuStock;
							skuPrice.SkuCode = oldSkuPrice.SkuCode;
							skuPrice.SkuDiscountPrice = oldSkuPrice.SkuDiscountPrice;
						}
						else if (TryGetOldValue(oldValue, skuPrice.SkuPropertyList, out oldSkuPrice))
						{
							skuPrice.SkuPrice = oldSkuPrice.SkuPrice;
							skuPrice.IpmSkuStock = oldSkuPrice.IpmSkuStock;
							skuPrice.SkuCode = oldSkuPrice.SkuCode;
							skuPrice.SkuDiscountPrice = oldSkuPrice.SkuDiscountPrice;
						}
						else if (oldValue != null && oldValue.Count > 0)
						{
							skuPrice.SkuPrice = oldValue.Max(s => s.SkuPrice);
							skuPrice.SkuDiscountPrice = oldValue.Max(s => s.SkuDiscountPrice);
							if (isAutoCode)
							{
								skuPrice.SkuCode = oldValue.FirstOrDefault().SkuCode;
							}
						}
						else if (oldValue == null && Product != null)
						{
							skuPrice.SkuPrice = Product.ProductPrice;
							skuPrice.SkuDiscountPrice = Product.DiscountPrice;
							if (isAutoCode)
							{
								skuPrice.SkuCode = Product.SkuCode;
							}
						}
						priceList.Add(skuPrice);
						// Every generated row is stored, so switching a value off and back on
						// restores the figures typed for that combination until the product
						// changes.
						if (cacheDic.ContainsKey(cacheKey))
						{
							cacheDic[cacheKey] = skuPrice;
						}
						else
						{
							cacheDic.Add(cacheKey, skuPrice);
						}
					}
					// SetCurrentValue replaces the values without removing any bindings on these
					// properties. Setting SkuPropertyList also runs OnSkuPropertyListChanged,
					// which calls BindDatas.
					SetCurrentValue(SkuPropertyListProperty, new ReadOnlyCollection<AliProductSkuProperty>(productSkuPropertyList));
					SetCurrentValue(SkuPriceListProperty, new ReadOnlyCollection<AliProductSkuPrice>(priceList));
					SetCurrentValue(SkuCountProperty, priceList?.Count);
				}
				else
				{
					// With no attribute selected, both lists become null and the count becomes 0.
					SetCurrentValue(SkuPropertyListProperty, null);
					SetCurrentValue(SkuPriceListProperty, null);
					SetCurrentValue(SkuCountProperty, 0);
				}
			}
		}

		/// <summary>
		/// Returns the first old price row whose property set, compared by property Id, is a subset
		/// of the new one with fewer entries, or contains all of the new ones. For new {Red, L}, an
		/// old {Red} row matches, and so does an old {Red, L, Cotton}; an old {Blue} row does not.
		/// Returns false when either list is null or empty.
		/// </summary>
		private static bool TryGetOldValue(ReadOnlyCollection<AliProductSkuPrice> skuPriceList, IList<AliProductSkuProperty> skuPropertyList, out AliProductSkuPrice result)
		{
			if (skuPriceList != null && skuPriceList.Count > 0)
			{
				if (skuPropertyList != null && skuPropertyList.Count > 0)
				{
					foreach (var item in skuPriceList)
					{
						// The inner check runs only when the old row is not a strictly smaller
						// subset; it skips the row if any new property is missing from it.
						if (item.SkuPropertyList.Count >= skuPropertyList.Count || item.SkuPropertyList.Contains(s => !skuPropertyList.Contains(s2 => s2.Id == s.Id)))
						{
							if (skuPropertyList.Contains(s => !item.SkuPropertyList.Contains(s2 => s2.Id == s.Id)))
							{
								continue;
							}
						}
						result = item;
						return true;
					}
				}
			}
			result = null;
			return false;
		}

		/// <summary>
		/// 目前仅用该属性用于绑定
		/// </summary>
		public ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList
		{
			get { return (ReadOnlyCollection<AliProductSkuProperty>)GetValue(SkuPropertyListProperty); }
			set { SetValue(SkuPropertyListProperty, value); }
		}

		public static readonly DependencyProperty SkuPropertyListProperty = DependencyProperty.Register(
			"SkuPropertyList", typeof(ReadOnlyCollection<AliProductSkuProperty>), typeof(ProductSkuAttributeControl),
			new PropertyMetadata(null, OnSkuPropertyListChanged));

		/// <summary>
		/// Static callback: any new property list, whether set from outside or produced by
		/// UpdateSukAttribute, is pushed back onto the attribute selections through BindDatas.
		/// </summary>
		private static void OnSkuPropertyListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ProductSkuAttributeControl)d).BindDatas();
		}
		/// <summary>
		/// 目前仅用该属性用于绑定
		/// </summary>
		public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList
		{
			get { return (ReadOnlyCollection<AliProductSkuPrice>)GetValue(SkuPriceListProperty); }
			set { SetValue(SkuPriceListProperty, value); }
		}

		public static readonly DependencyProperty SkuPriceListProperty = DependencyProperty.Register(
			"SkuPriceList", typeof(ReadOnlyCollection<AliProductSkuPrice>), typeof(ProductSkuAttributeControl),
			new PropertyMetadata(null));

		#region 选择图片

        public event EventHandler<SelectImageEventArgs> SelectImage;

        /// <summary>
        /// Returns the path or URL of one chosen image, or null. Local selection goes through the
        /// SelectImage event, and the handler fills args.Images or sets Cancel. Any other type
        /// opens a NewAddImages dialog limited to one image. When nothing is subscribed to
        /// SelectImage, null is returned for every type.
        /// </summary>
        private string OnSelectImages(SelectImageType type)
        {
            if (SelectImage != null)
            {
                if (type == SelectImageType.Local)
                {
                    var args = new SelectImageEventArgs(_currentShop, type);
                    SelectImage(this, args);

                    if (!args.Cancel && args.Images != null)
                    {
                        return args.Images.FirstOrDefault();
                    }
                }
                else
                {
                    NewAddImages listWindow = new NewAddImages(GetProductImages, _currentShop, 1, type);
                    if (listWindow.ShowDialog() == true)
                    {
                        return listWindow.ImageUrls.FirstOrDefault();
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

		/// <summary>
		/// Reads the product's image list on the UI thread; when called from another thread it
		/// calls itself again through Dispatcher.Invoke.
		/// </summary>
		public string[] GetProductImages()
		{
			if (Application.Current.IsUIThread())
			{
				return Product.GetImages();
			}
			return (string[])Application.Current.Dispatcher.Invoke(new Func<string[]>(this.GetProductImages));
		}

		/// <summary>
		/// The clicked Hyperlink's Tag carries the SKU property that receives the chosen local
		/// image; a blank result leaves it unchanged.
		/// </summary>
		private void selectLocalImage_Click(object sender, MouseButtonEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl, null);
			string fullFileName = OnSelectImages(SelectImageType.Local);
			if (!string.IsNullOrWhiteSpace(fullFileName))
			{
				var skuProperty = (AliProductSkuProperty)((Hyperlink)sender).Tag;
				skuProperty.CustomImage = AliProductImage.Create(fullFileName);
				SetCustomAttrValue(fullFileName, skuProperty);
			}
		}

		/// <summary>
		/// When automatic naming is on, the attribute allows a custom name and none is set yet, the
		/// image's file name becomes the custom value. For "C:\img\Red%20Shirt.jpg", UrlDecode
		/// gives "Red Shirt.jpg" and the name becomes "Red Shirt". An existing custom value is
		/// never overwritten.
		/// </summary>
		private void SetCustomAttrValue(string imageUri, AliProductSkuProperty skuProperty)
		{
			if (this.AutomaticImageName && skuProperty.Attr.CustomizedName && string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
			{
				imageUri = System.Web.HttpUtility.UrlDecode(imageUri);
				var fileName = Path.GetFileNameWithoutExtension(imageUri);
				skuProperty.CustomAttrValue = fileName;
			}
		}

		/// <summary>
		/// Unlike the local picker, online and image-bank picks do not fill in the custom name from
		/// the file name.
		/// </summary>
		private void selectOnlineImage_Click(object sender, MouseButtonEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl2, null);
			string fullFileName = OnSelectImages(SelectImageType.Online);
			if (!string.IsNullOrWhiteSpace(fullFileName))
			{
				var skuProperty = (AliProductSkuProperty)((Hyperlink)sender).Tag;
				skuProperty.CustomImage = AliProductImage.Create(fullFileName);
			}
		}

		//图片银行
		private void selectImageBank_Click(object sender, MouseButtonEventArgs e)
		{
			// Only a null result is ignored here, so an empty string still creates an image.
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl3, null);
			string fullFileName = OnSelectImages(SelectImageType.ImageBank);
			if (fullFileName != null)
			{
				var skuProperty = (AliProductSkuProperty)((Hyperlink)sender).Tag;
				skuProperty.CustomImage = AliProductImage.Create(fullFileName);
			}
		}

        /// <summary>
        /// Asks for confirmation, then removes one image according to what the sender carries. An
        /// AliProductImage in an ImageButton's Tag is removed from the data context's SkuImages. A
        /// Tag whose text is "1" clears CustomImage. A Hyperlink whose Tag is the property itself
        /// also clears CustomImage.
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl4, null);
            if (MessageBoxHelper.ConfirmYesNo("提示", "是否移除图片?"))
            {
                if (sender is ImageButton)
                {
                    ImageButton imagebtn = (ImageButton)sender;
                    AliProductSkuProperty skuProperty = ((FrameworkElement)sender).DataContext as AliProductSkuProperty;
                    AliProductImage image = ((FrameworkElement)sender).Tag as AliProductImage;
                    if (image != null)
                    {
                        // SkuImages is rebuilt as a new array rather than changed in place, and an
                        // array left empty is stored as null.
                        var list = skuProperty.SkuImages.ToList();
                        list.Remove(image);
                        skuProperty.SkuImages = list.ToArray();
                        if (skuProperty.SkuImages.Length == 0)
                        {
                            skuProperty.SkuImages = null;
                        }
                    }
                    else
                    {
                        if (imagebtn.Tag.ToString() == "1")
                        {
                            skuProperty.CustomImage = null;
                        }
                    }
                }
                else
                {
                    if (sender is Hyperlink)
                    {
                        Hyperlink imagelink = (Hyperlink)sender;
                        if (imagelink.Tag is AliProductSkuProperty)
                        {
                            ((AliProductSkuProperty)imagelink.Tag).CustomImage = null;
                        }
                        else if (imagelink.Tag is AliProductImage)
                        {
                            AliProductSkuProperty skuProperty = imagelink.DataContext as AliProductSkuProperty;
                            AliProductImage image = imagelink.Tag as AliProductImage;
                            if (image != null)
                            {
                                var list = skuProperty.SkuImages.ToList();
                                list.Remove(image);
                                skuProperty.SkuImages = list.ToArray();
                                if (skuProperty.SkuImages.Length == 0)
                                {
                                    skuProperty.SkuImages = null;
                                }
                            }
                        }
                        else
                        {
                            if (imagelink.Tag.ToString() == "1")
                            {
                                (imagelink.DataContext as AliProductSkuProperty).CustomImage = null;
                            }
                        }
                    }
                }
            }
        }
		#endregion

		#region 加水印
        /// <summary>
        /// Turns the watermark flag of the image in the CheckBox's Tag on or off. Only an absolute
        /// file URI may be checked; a non-file URI or a string that is not a valid absolute URI
        /// unchecks the box with a message. The finally block copies the box's final state to
        /// IsWatermark on every path, including the early return.
        /// </summary>
        private void waterMark_Checked(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.waterMark_Checked, null);
            var checkBox = (CheckBox) sender;
            AliProductImage imgInfo = checkBox.Tag as AliProductImage;
            try
            {
                if (checkBox.IsChecked == true && imgInfo != null)
                {
                    Uri uri;
                    if (Uri.TryCreate(imgInfo.ImageUri.CompletionUri(), UriKind.Absolute, out uri))
                    {
                        if (!uri.IsFile)
                        {
                            MessageBoxHelper.ShowMessage(lang.OnlineImageNotAddWatermarkMessage);
                            checkBox.IsChecked = false;
                            return;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("无效的图片地址，不能加水印");
                        checkBox.IsChecked = false;
                    }
                }
            }
            finally
            {
                imgInfo.IsWatermark = checkBox.IsChecked == true;
            }
        }

		#endregion

		/// <summary>
		/// Opens the local picker with a limit equal to the attribute's selected count. The chosen
		/// images are handed out in order to the properties that allow a custom picture but have
		/// none yet. With 3 images and 5 empty properties, the first 3 are filled; extra images are
		/// ignored.
		/// </summary>
		private void ImportImage_Click(object sender, RoutedEventArgs e)
		{
			var attr = (sender as Button).DataContext as AliProductAttribute2ForSku;
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl5, null);
			NewAddImages listWindows = new NewAddImages(this.GetProductImages, _currentShop, attr.SelectedCount, SelectImageType.Local);
			if (listWindows.ShowDialog() == true)
			{
				string[] datas = listWindows.ImageUrls;
				if (SkuPropertyList != null)
				{
					// The filter runs over every property in SkuPropertyList, not only those of
					// the clicked attribute.
					var skuPropties = SkuPropertyList.Where(s => s.Attr.CustomizedPic && s.CustomImage == null);
					if (skuPropties != null && skuPropties.Count()>0)
					{
						if (datas.Length != 0)
						{
							var spties = skuPropties.ToArray();
							for (int i = 0; i < spties.Length; i++)
							{
								if (datas.Length > i)
								{
									spties[i].CustomImage = AliProductImage.Create(datas[i]);
									SetCustomAttrValue(datas[i], spties[i]);
								}
							}
						}
					}
				}
			}
		}


		#region 全部清空全部匹配
		/// <summary>
		/// Handles two drag payloads. A SKU property dragged onto another property's main image
		/// swaps the two CustomImage values. An image control, started by Image_MouseDown1, dragged
		/// onto a main image swaps that thumbnail from the source property's SkuImages with the
		/// target's CustomImage.
		/// </summary>
		private void Image_Drop(object sender, DragEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl7, null);
			AliProductSkuProperty targetSkuProperty = null;
			if (e.Data.GetData(typeof(AliProductSkuProperty)) is AliProductSkuProperty)
			{
				var sourceSkuProperty = e.Data.GetData(typeof(AliProductSkuProperty)) as AliProductSkuProperty;
				if (sender is System.Windows.Controls.Image)
				{
					System.Windows.Controls.Image ims = (System.Windows.Controls.Image)sender;
					if (ims.DataContext is AliProductSkuProperty)
					{
						targetSkuProperty = ims.DataContext as AliProductSkuProperty;
					}
				}
				else
				{
					JSON.GTA.Controls.Image im = (JSON.GTA.Controls.Image)sender;
					if (im.DataContext is AliProductSkuProperty)
					{
						targetSkuProperty = im.DataContext as AliProductSkuProperty;
					}
				}
				// A drop onto the same property or onto an element with no property context does
				// nothing.
				if (sourceSkuProperty != null && targetSkuProperty != null && sourceSkuProperty != targetSkuProperty)
				{
					var temp = targetSkuProperty.CustomImage;
					targetSkuProperty.CustomImage = sourceSkuProperty.CustomImage;
					sourceSkuProperty.CustomImage = temp;
				}
			}
			else if (e.Data.GetData(typeof(JSON.GTA.Controls.Image)) is JSON.GTA.Controls.Image)
			{
				FrameworkElement ims = (FrameworkElement)(e.Data.GetData(typeof(JSON.GTA.Controls.Image)) as JSON.GTA.Controls.Image);
				AliProductSkuProperty skuProperty = ims.Tag as AliProductSkuProperty;
				AliProductImage data = ims.DataContext as AliProductImage;
				targetSkuProperty = ((FrameworkElement)(sender as JSON.GTA.Controls.Image)).Tag as AliProductSkuProperty;
				AliProductImage temp = targetSkuProperty.CustomImage;
				var list = skuProperty.SkuImages.ToList();
				var index = SkuImageIndex(list, data);
				// The thumbnail's slot receives the target's former main image, which may be null,
				// and the source's SkuImages is written back as a new array.
				targetSkuProperty.CustomImage = list[index];
				list[index] = temp;
				skuProperty.SkuImages = list.ToArray();
			}

		}

		/// <summary>
		/// Starts a move drag carrying the image control's Tag, which Image_Drop reads back as an
		/// AliProductSkuProperty; images with no Tag cannot be dragged.
		/// </summary>
		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				var img = (JSON.GTA.Controls.Image)sender;
				if (img.Tag != null)
				{
					DragDrop.DoDragDrop(img, img.Tag, DragDropEffects.Move);
				}
			}
		}

		/// <summary>
		/// After confirmation, clears both the main custom image and the extra SkuImages of every
		/// SKU property; custom names are kept.
		/// </summary>
		private void Clear_Click(object sender, RoutedEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl6, null);
			if (SkuPropertyList != null && SkuPropertyList.Count > 0)
			{
				if (MessageBoxHelper.ConfirmYesNo("确定清空所有图片！"))
				{
					foreach (var item in SkuPropertyList)
					{
						item.CustomImage = null;
						item.SkuImages = null;
					}
				}
			}
		}

		/// <summary>
		/// Saves the checkbox state to the same settings file the constructor reads it from. Only
		/// the file is updated here; the AutomaticImageName property is left unchanged.
		/// </summary>
		private void AutomaticImage_Checked(object sender, RoutedEventArgs e)
		{
			var cb = e.Source as CheckBox;
			AppUtility.SaveForSetting(_automaticImageFileName, cb.IsChecked.Value ? "1" : "0");
		}
		/// <summary>
		/// 清空当前属性规格下的所有属性
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void linkClearAll_Click(object sender, RoutedEventArgs e)
		{
			// Blanks the custom names of every property of the attribute carried in the link's
			// Tag; images are left alone.
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl10, null);
			var link = sender as Hyperlink;
			var attr = link.Tag as AliProductAttribute2ForSku;
			if (attr != null)
			{
				foreach (var item in Root.SkuPropertyList.Where(s => s.AttrId == attr.Id))
				{
					item.CustomAttrValue = string.Empty;
				}
			}
		}

		/// <summary>
		/// Enter moves focus to the next TextBox after the sender, in the depth-first order of
		/// FindChildren. The search area is two levels above the sender's parent Grid. The last
		/// text box has no next one, so focus stays where it is.
		/// </summary>
		private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				bool result = false;
				TextBox txt = sender as TextBox;
				var parent = VisualTreeHelper.GetParent(txt) as Grid;
				var everyThing = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(parent));
				var tbs = FindChildren<TextBox>(everyThing);
				foreach (var tb in tbs)
				{
					if (result)
					{
						tb.Focus();
						tb.SelectionStart = tb.Text.Length;
						tb.SelectAll();
						result = false;
					}
					else if (tb == txt)
					{
						result = true;
					}
				}
			}
		}

		/// <summary>
		/// Yields every descendant of type T, depth first, with each parent before its children;
		/// the iterator is lazy, so the visual tree is walked again each time the result is
		/// enumerated.
		/// </summary>
		public IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : class
		{
			var count = VisualTreeHelper.GetChildrenCount(parent);
			for (var i = 0; i < count; i++)
			{
				var dependencyObj = VisualTreeHelper.GetChild(parent, i);
				T child = dependencyObj as T;
				if (child != null)
				{
					yield return child;
				}

				foreach (var childOfChild in FindChildren<T>(dependencyObj))
				{
					yield return childOfChild;
				}
			}
		}
		/// <summary>
		/// 做批量编辑
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// Lists the attribute's properties, opens BatchUpdate with their GetAttrValueNameCn
			// names first and their current custom values second, and on OK writes the returned
			// lines back in the same order. Properties left over after the returned lines run out
			// get an empty custom value.
			var link = sender as Hyperlink;
			var tag = link.Tag as AliProductAttribute2ForSku;
			if (tag != null)
			{
				List<string> attrValueValueName = new List<string>();
				List<string> CustomAttrValue = new List<string>();
				int count = 0;
				foreach (var item in Root.SkuPropertyList.Where(s => s.AttrId == tag.Id))
				{
					attrValueValueName.Add(item.CustomAttrValue);
					CustomAttrValue.Add(item.GetAttrValueNameCn());
					count++;
				}
				BatchUpdate batch = new BatchUpdate(CustomAttrValue, attrValueValueName);
				var dataResult = batch.ShowDialog();
				if (dataResult == true)
				{
					var result = batch.ContentText;
					int i = 0;
					foreach (var item in Root.SkuPropertyList.Where(s => s.AttrId == tag.Id))
					{
						if (result.Count() > i)
						{
							item.CustomAttrValue = result[i];
							i++;
						}
						else
						{
							item.CustomAttrValue = "";
						}
					}
				}
			}
		}

		private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
		{

		}

		#region 阿里图片翻译

		public void AlitranslateImage(AliProductImage url, ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList, AliProduct Product)
		{
		}

		/// <summary>
		/// Runs each custom image, and the SkuImages too when IsColourAtla is set, through
		/// ALiImages.Aliimage, and stores the result back on the property. The distinct resulting
		/// URIs are offered in SelectTranslateImages as a Russian target. When the dialog is
		/// confirmed, each checked item of type Translate with a non-blank translated URL replaces
		/// every image whose URI equals its initial URL. When no URI was collected, only a message
		/// is shown.
		/// </summary>
		public void AlitranslateImages(ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList, AliProduct Product)
		{
			Dictionary<LanguagesEnum, string[]> dic = new Dictionary<LanguagesEnum, string[]>();
			List<string> images = new List<string>();
			foreach (var item in SkuPropertyList)
			{
				var imageI = item.CustomImage;
				if (imageI != null && imageI.ImageUri != null)
				{
					// The property's image is replaced with the Aliimage result before the dialog
					// opens, so this happens even if the user then cancels.
					var ImageUri = new ALiImages(_currentShop).Aliimage(imageI.ImageUri);
					item.CustomImage = AliProductImage.Create(ImageUri);
					if (!images.Contains(ImageUri))
					{
						images.Add(ImageUri);
					}
				}
				if (IsColourAtla)
				{
					if (item.SkuImages.IsEmptyAndGreaterThanZero())
					{
						for (int i = 0; i < item.SkuImages.Length; i++)
						{
							if (item.SkuImages[i] != null && item.SkuImages[i].ImageUri != null)
							{
								var image = new ALiImages(_currentShop).Aliimage(item.SkuImages[i].ImageUri);
								item.SkuImages[i] = AliProductImage.Create(image);
								if (!images.Contains(image))
								{
									images.Add(image);
								}
							}
						}
					}
				}
			}
			dic.Add(LanguagesEnum.Russian, images.ToArray());
			if (images.IsEmptyAndGreaterThanZero())
			{
				SelectTranslateImages window = new SelectTranslateImages(dic, ShopType.Ali);
				if (window.ShowDialog() == true)
				{
					// Assumes the dialog returns an entry for Russian, the only language placed in
					// the dictionary above.
					ImagesData[] datas = window.datas.FirstOrDefault(o => o.TargetLang == LanguagesEnum.Russian).SelectChecked;
					for (int n = 0; n < datas.Length; n++)
					{
						ImagesData item = datas[n];
						if (!string.IsNullOrWhiteSpace(item.TranslatedImagesUrl) && item.Type == ImagesDataType.Translate)
						{
							foreach (var skupropertyItem in SkuPropertyList.Where(o =>o.CustomImage?.ImageUri == item.InitialImagesUrl))
							{
								skupropertyItem.CustomImage = AliProductImage.Create(item.TranslatedImagesUrl);
							}
							if (IsColourAtla)
							{
								foreach (var skupropertyItem in SkuPropertyList.Where(i => i.SkuImages.IsEmptyAndGreaterThanZero() && i.SkuImages.Contains(u => u?.ImageUri == item.InitialImagesUrl)))
								{
									for (int j = 0; j < skupropertyItem.SkuImages.Length; j++)
									{
										if (skupropertyItem.SkuImages[j]?.ImageUri == item.InitialImagesUrl)
										{
											skupropertyItem.SkuImages[j] = AliProductImage.Create(item.TranslatedImagesUrl);
										}
									}
								}
							}
						}

					}
				}
            }
            else
            {
                MessageBoxHelper.ShowMessage("所翻译的图片为空");
            }
        }

		/// <summary>
		/// Set around the translation call in Button_Click; a click that arrives while it is true
		/// shows a message instead of starting again.
		/// </summary>
		public bool Isexecute { get; set; }

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (!Isexecute)
			{
				Isexecute = true;
				AlitranslateImages(SkuPropertyList, this.Product);
				this.Isexecute = false;
			}
			else
			{
				MessageBoxHelper.ShowMessage("正在执行该任务请稍等....");
			}
		}

		public event EventHandler<ProgressMessageEventArgs> ProgressMessage;

		/// <summary>
		/// Raises ProgressMessage only when a handler is subscribed; the watermark handlers send an
		/// empty message when they finish.
		/// </summary>
		private void OnProgressMessage(string message)
		{
			if (ProgressMessage != null)
			{
				ProgressMessage(this, new ProgressMessageEventArgs(message));
			}
		}

		/// <summary>
		/// Listeners are told to show the progress bar when a watermark job starts and to hide it
		/// in the completion callback.
		/// </summary>
		public event EventHandler<IsShowProgressBarEventArgs> IsShowProgressBar;

		private void OnIsShowProgressBar(bool isShow)
		{
			if (IsShowProgressBar != null)
			{
				IsShowProgressBar(this, new IsShowProgressBarEventArgs(isShow));
			}
		}
		#endregion
		/// <summary>
		/// 删除整列
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveAll_Click(object sender, RoutedEventArgs e)
		{
			// The Hyperlink's Tag text is compared with each property's attribute display name.
			// Every property of that attribute is dropped, the shorter list is written to
			// Root.SkuPropertyList, and UpdateSukAttribute rebuilds the lists.
			string id = (sender as Hyperlink).Tag.ToString();
			if (Root.SkuPropertyList != null && Root.SkuPropertyList.Any())
			{
				List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
				foreach (var item in Root.SkuPropertyList)
				{
					if (item.Attr.DisplayName != id)
					{
						list.Add(item);
					}
				}
				Root.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(list);
				UpdateSukAttribute();
			}

		}
		/// <summary>
		/// 全部搜索
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Search_Click(object sender, RoutedEventArgs e)
		{
			// Reruns the highlight using the text last typed into the search box.
			Button btn = (Button)sender;
			getTextblocks(btn);
		}

		/// <summary>
		/// Stores the typed text as the current search before highlighting, so Search_Click reuses
		/// it later.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox data = (TextBox)sender;
			SearchText = data.Text;
			getTextblocks(data);
		}

		/// <summary>
		/// Last text typed in the search box; whitespace-only text clears all highlights.
		/// </summary>
		private string SearchText = string.Empty;

		/// <summary>
		/// TextBlocks that matched the last search; getTextblocks refills it on every call and
		/// compares it with checked CheckBoxes.
		/// </summary>
		List<TextBlock> TextBlocks = new List<TextBlock>();

		/// <summary>
		/// Walks four visual parents up from the control to a Grid and searches that Grid's third
		/// child. Matching TextBlocks, compared case-insensitively with ToUpper, get a yellow
		/// background; the rest are cleared. A checked CheckBox whose content matches the search
		/// turns matching TextBlocks with exactly its content orange.
		/// </summary>
		private void getTextblocks(Control control)
		{
			TextBlocks.Clear();
			// Depends on the XAML layout: the fourth visual ancestor must be a Grid that has at
			// least three children.
			var te = (VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(control)))) as Grid).Children[2];
			var textblocks = FindChildren<TextBlock>(te);
			var all = FindChildren<CheckBox>(te);
			if (textblocks.Any())
			{
				foreach (var item in textblocks)
				{
					if (!string.IsNullOrWhiteSpace(SearchText))
					{
						if (item.Text.ToUpper().Contains(SearchText.ToUpper()))
						{
							TextBlocks.Add(item);
							item.Background = Brushes.Yellow;
						}
						else
						{
							item.Background = null;
						}
					}
					else
					{
						item.Background = null;
					}
				}
			}
			if (all.Any())
			{

				foreach (var check in all)
				{
					if (!string.IsNullOrWhiteSpace(SearchText))
					{
						if (check.Content.ToString().ToUpper().Contains(SearchText.ToUpper()))
						{
							if (check.IsChecked == true)
							{
								var texts = TextBlocks;
								foreach (var item in texts)
								{
									if (item.Text == check.Content.ToString())
									{
										item.Background = Brushes.Orange;
									}
								}
							}
							else
							{
								check.Background = null;
							}
						}
						else
						{
							check.Background = null;
						}
					}
					else
					{
						check.Background = null;
					}

				}

			}
		}
		/// <summary>
		/// 删除属性值
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteItem_Click(object sender, RoutedEventArgs e)
		{
			// Removes every property whose AttrValueId equals the clicked one, writes the shorter
			// list to Root.SkuPropertyList, and rebuilds the lists.
			FunctionRecord.Current.Record(GtaFunctions.ProductAttributesControl, null);
			AliProductSkuProperty item = (AliProductSkuProperty)((Button)sender).Tag;
			if (Root.SkuPropertyList != null && Root.SkuPropertyList.Any())
			{
				List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
				foreach (var data in Root.SkuPropertyList)
				{
					if (data.AttrValueId != item.AttrValueId)
					{
						list.Add(data);
					}
				}
				Root.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(list);
				UpdateSukAttribute();
			}
		}

		#region 全部图片去白底
		/// <summary>
		/// 全部图片去白底
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PicturesOfWhite_Click(object sender, RoutedEventArgs e)
		{
			// Collects the distinct main image URIs, plus SkuImages when IsColourAtla is set, and
			// passes them to the background-removal dialog; funct receives the results. Unlike
			// translation, the stored images are not changed before the dialog opens.
			List<string> dic = new List<string>();
			foreach (var item in SkuPropertyList)
			{
				var imageI = item.CustomImage;
				if (imageI != null && imageI.ImageUri != null)
				{
					if (!dic.Contains(imageI.ImageUri))
					{
						dic.Add(imageI.ImageUri);
					}
				}
				if (IsColourAtla)
				{
					if (item.SkuImages.IsEmptyAndGreaterThanZero())
					{
						for (int i = 0; i < item.SkuImages.Length; i++)
						{
							if (item.SkuImages[i] != null && item.SkuImages[i].ImageUri != null)
							{
								if (!dic.Contains(item.SkuImages[i].ImageUri))
								{
									dic.Add(item.SkuImages[i].ImageUri);
								}
							}
						}
					}
				}
			}
			SelectPicturesOfWhite selectPicturesOfWhite = new SelectPicturesOfWhite(dic.ToArray(), funct);
			selectPicturesOfWhite.ShowDialog();
		}

		/// <summary>
		/// Callback from SelectPicturesOfWhite: for each result with a non-blank ImageUrl and type
		/// Successful, every main image, and every SkuImages entry when IsColourAtla is set, whose
		/// URI equals ImageUrl is replaced by OpaqueUrl.
		/// </summary>
		public void funct(List<PicturesOfWhiteEntity> datas)
		{
			foreach (var item in datas)
			{
				if (!string.IsNullOrWhiteSpace(item.ImageUrl) && item.Type == ImageTpye.Successful)
				{
					foreach (var skupropertyItem in SkuPropertyList.Where(o => o.CustomImage?.ImageUri == item.ImageUrl))
					{
						skupropertyItem.CustomImage = AliProductImage.Create(item.OpaqueUrl);
					}
					if (IsColourAtla)
					{
						foreach (var skupropertyItem in SkuPropertyList.Where(i => i.SkuImages.IsEmptyAndGreaterThanZero() && i.SkuImages.Contains(u => u?.ImageUri == item.ImageUrl)))
						{
							for (int j = 0; j < skupropertyItem.SkuImages.Length; j++)
							{
								if (skupropertyItem.SkuImages[j]?.ImageUri == item.ImageUrl)
								{
									skupropertyItem.SkuImages[j] = AliProductImage.Create(item.OpaqueUrl);
								}
							}
						}
					}
				}
			}
			
		}
		#endregion

		#region 按钮批量编辑图片

		/// <summary>
		/// Collects the distinct image URIs for BatchEditImage, then replaces every main image, and
		/// every SkuImages entry when IsColourAtla is set, whose URI equals a key of ImgResult with
		/// that key's non-blank value.
		/// </summary>
		private void EditImage_Click(object sender, RoutedEventArgs e)
		{
			List<EditImageInfoModel> datas = new List<EditImageInfoModel>();

			foreach (var item in SkuPropertyList)
			{
				var url = item.CustomImage;
				if (url != null && url.ImageUri != null)
				{
					var needOpImg = false;
					if (Product?.Diagnosis?.LowQualityAttrImage != null)
					{
						// A main image is marked as needing optimization when any
						// LowQualityAttrImage value contains its URI as an ordinal substring;
						// colour atlas images are always added unmarked.
						needOpImg = Product.Diagnosis.LowQualityAttrImage.Values.Any(m => m.IndexOf(url.ImageUri, StringComparison.Ordinal) != -1);
					}
					if (!datas.Contains(o => o.ImageUrl == url.ImageUri))
					{
						datas.Add(new EditImageInfoModel(url.ImageUri, needOpImg));
					}
				}
				if (IsColourAtla)
				{
					if (item.SkuImages.IsEmptyAndGreaterThanZero())
					{
						for (int i = 0; i < item.SkuImages.Length; i++)
						{
							if (item.SkuImages[i] != null && item.SkuImages[i].ImageUri != null && !datas.Contains(o => o.ImageUrl == item.SkuImages[i].ImageUri))
							{
								datas.Add(new EditImageInfoModel(item.SkuImages[i].ImageUri, false));
							}
						}
					}
				}
			}
			BatchEditImage batchEditImage = new BatchEditImage(datas);
			if (batchEditImage.ShowDialog() == true)
			{
				foreach (var item in batchEditImage.ImgResult)
				{
					if (!string.IsNullOrWhiteSpace(item.Value))
					{
						foreach (var skupropertyItem in SkuPropertyList.Where(o => o.CustomImage?.ImageUri == item.Key))
						{
							skupropertyItem.CustomImage = AliProductImage.Create(item.Value);
						}
						if (IsColourAtla)
						{
							foreach (var skupropertyItem in SkuPropertyList.Where(i => i.SkuImages.IsEmptyAndGreaterThanZero() && i.SkuImages.Contains(u => u?.ImageUri == item.Key)))
							{
								for (int j = 0; j < skupropertyItem.SkuImages.Length; j++)
								{
									if (skupropertyItem.SkuImages[j]?.ImageUri == item.Key)
									{
										skupropertyItem.SkuImages[j] = AliProductImage.Create(item.Value);
									}
								}
							}
						}
					}

				}

			}
		}
		#endregion

		/// <summary>
		/// Price rows remembered per combination key from UpdateSukAttribute; a row is overwritten
		/// each time its combination is generated again, and the whole cache is emptied when
		/// Product changes.
		/// </summary>
		Dictionary<string, AliProductSkuPrice> cacheDic = new Dictionary<string, AliProductSkuPrice>();

		#region 批量加水印
		/// <summary>
		/// Watermarks one property's main image. An empty image is rejected with a message before
		/// any work starts.
		/// </summary>
		private void AddWatermark_Click(object sender, MouseButtonEventArgs e)
		{
			var skuProperty = (AliProductSkuProperty)((Hyperlink)sender).Tag;
			if (skuProperty.CustomImage == null || string.IsNullOrWhiteSpace(skuProperty.CustomImage.ImageUri))
			{
				MessageBoxHelper.ShowMessage("添加水印失败", "图片为空", false);
				return;
			}

			this.OnProgressMessage("正在添加水印");
			this.OnIsShowProgressBar(true);

			// AddWatermark runs through ThreadProxy.Execute with the property, product and shop as
			// arguments. The callback clears the progress message and bar, then either shows the
			// error or replaces the main image with the returned path.
			ThreadProxy.Execute<AliProductSkuProperty, AliProduct, OnlineShop, string>
				(AddWatermark, skuProperty, Product, _currentShop,
					(c) =>
					{
						this.OnProgressMessage("");
						this.OnIsShowProgressBar(false);

						if (c.HasError)
						{
							MessageBoxHelper.ShowMessage("添加水印失败", c.Error.Message, false);
							return;
						}
						skuProperty.CustomImage = AliProductImage.Create(c.Result.ToString());
						MessageBoxHelper.ShowMessage("添加水印成功");

					}, null);
		}

		/// <summary>
		/// Makes sure a watermark setting exists for the shop, then saves a watermarked copy of the
		/// main image under the product's image path in "sImg". The file name prefix is the custom
		/// value followed by "_" and the product's minimum price is passed along. Throws when no
		/// default template is set.
		/// </summary>
		public string AddWatermark(AliProductSkuProperty skuProperty, AliProduct product, OnlineShop currentShop)
		{
			WatermarkSetting.CheckIsSetting(currentShop);
			if (ImageWaterMark.EnsureInstance(currentShop).Setting != null)
			{
				ImageWaterMark water = ImageWaterMark.EnsureInstance(currentShop);
				string dir = Path.Combine(water.GetProductImagePath(product.ID), "sImg");
				return water.SaveImage(skuProperty.CustomImage.ImageUri, water, dir, skuProperty.CustomAttrValue + "_", product.GetMinPrice());
			}
			throw new Exception("默认水印模版为空");
		}
		#endregion

		#region 整体加水印
		/// <summary>
		/// Watermarks all SKU images of the product through ThreadProxy.Execute. On success, the
		/// callback puts the returned array into a new ReadOnlyCollection for
		/// Product.SkuPropertyList.
		/// </summary>
		private void AddWatermarks_Click(object sender, RoutedEventArgs e)
		{
			this.OnProgressMessage("正在添加水印");
			this.OnIsShowProgressBar(true);

			ThreadProxy.Execute<AliProduct, OnlineShop, bool, AliProductSkuProperty[]>
				(AddWatermarks, Product, _currentShop, IsColourAtla,
					(c) =>
					{
						this.OnProgressMessage("");
						this.OnIsShowProgressBar(false);
						if (c.HasError)
						{
							MessageBoxHelper.ShowMessage(c.Error.Message);
							return;
						}
						this.Product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(c.Result as AliProductSkuProperty[]);
                        MessageBoxHelper.ShowMessage("添加水印成功");

					}, null);
		}

		/// <summary>
		/// Main images are all saved first and only then assigned, through keyValues. With
		/// IsColourAtla set, each non-blank SkuImages entry is replaced in its slot. The properties
		/// are changed in place and returned as an array.
		/// </summary>
		public AliProductSkuProperty[] AddWatermarks(AliProduct product, OnlineShop currentShop, bool isColourAtla)
		{
			WatermarkSetting.CheckIsSetting(currentShop);
			if (ImageWaterMark.EnsureInstance(currentShop).Setting != null)
			{
				ImageWaterMark water = ImageWaterMark.EnsureInstance(currentShop);
				string dir = Path.Combine(water.GetProductImagePath(product.ID), "sImg");
				List<KeyValuePair<AliProductSkuProperty, AliProductImage>> keyValues = new List<KeyValuePair<AliProductSkuProperty, AliProductImage>>();
				if (product.SkuPropertyList != null && product.SkuPropertyList.Count > 0)
				{
					foreach (var sku in product.SkuPropertyList)
					{
						if (sku.CustomImage != null)
						{
							keyValues.Add(new KeyValuePair<AliProductSkuProperty, AliProductImage>(sku, AliProductImage.Create(water.SaveImage(sku.CustomImage.ImageUri, water, dir, sku.CustomAttrValue + "_", product.GetMinPrice()))));
						}
					}
					foreach (var item in keyValues)
					{
						item.Key.CustomImage = item.Value;
					}
					if (isColourAtla)
					{
						foreach (var sku in product.SkuPropertyList)
						{
							if (sku.SkuImages.IsEmptyAndGreaterThanZero())
							{
								for (int i = 0; i < sku.SkuImages.Length; i++)
								{
									if (sku.SkuImages[i] != null && !string.IsNullOrWhiteSpace(sku.SkuImages[i].ImageUri))
									{
										sku.SkuImages[i] = AliProductImage.Create(water.SaveImage(sku.SkuImages[i].ImageUri, water, dir, sku.CustomAttrValue + "_", product.GetMinPrice()));
									}
								}
							}
						}
					}
				}
				return product.SkuPropertyList.ToArray();
			}
			throw new Exception("默认水印模版为空");
		}
		#endregion

		/// <summary>
		/// Selects every value of the attribute named by the link's Tag, keeping the number of
		/// combinations at 256 or less. Afterwards every value of every attribute is enabled again
		/// and the lists are rebuilt.
		/// </summary>
		private void SelectAll_Click(object sender, RoutedEventArgs e)
		{
			string id = (sender as Hyperlink).Tag.ToString();
			AliProductAttribute2ForSku attr = Root.SkuAttributes.FirstOrDefault(o => o.DisplayName==id);
			int all = 0;
			foreach (var item in Root.SkuAttributes.Where(o => o.DisplayName != id))
			{
				// all is the product of the other attributes' selected counts, with an unselected
				// attribute counted as 1. With other selections of 4 and 8, all is 32; with no
				// other attributes it stays 0, so the cap below never applies.
				all = ((item.SelectedCount==0?1: item.SelectedCount)) * (all == 0 ? 1 : all);
			}
			// With all = 32 and 10 values, 320 exceeds 256, so num = 256 / 32 = 8 and the first 8
			// values are selected, but only when that is more than are selected now. The message
			// is shown either way.
			if (all* attr.Values.Count() > 256)
			{
				var num = 256 / all;
				if (num > attr.SelectedCount)
				{
					attr.SelectedItems = attr.Values.Take(num).ToArray();
				}
				MessageBoxHelper.ShowMessage("规格属性的组合数量不能大于256个");
			}
			else
			{
				attr.SelectedItems = attr.Values.ToArray();
			}
			foreach (var item in Root.SkuAttributes)
			{
				foreach (var data in item.Values)
				{
					data.IsEnabled = true;
				}
			}
			UpdateSukAttribute();
		}

		/// <summary>
		/// Inverts the selection of the attribute named by the link's Tag, removing selected values
		/// by Id. When the inverted set would push combinations past 256, only the first 256 / all
		/// of the unselected values are kept.
		/// </summary>
		private void Inverse_Click(object sender, RoutedEventArgs e)
		{
			string id = (sender as Hyperlink).Tag.ToString();
			AliProductAttribute2ForSku attr = Root.SkuAttributes.FirstOrDefault(o => o.DisplayName == id);
			int all = 0;
			foreach (var item in Root.SkuAttributes.Where(o => o.DisplayName !=id))
			{
				all = ((item.SelectedCount==0?1: item.SelectedCount) ) * (all == 0 ? 1 : all);
			}
			var attrValues = attr.Values.ToList();
			if (attr.SelectedItems != null)
			{
				foreach (AliProductAttributeValue2 item in attr.SelectedItems)
				{
					attrValues = attrValues.Where(o => o.Id != item.Id).ToList();
				}
			}
			if (all * (attr.Values.Count() - attr.SelectedCount) > 256)
			{
				var num = 256 / all;
				attr.SelectedItems = attrValues.Take(num).ToArray();
				MessageBoxHelper.ShowMessage("规格属性的组合数量不能大于256个");
			}
			else
			{
				attr.SelectedItems = attrValues.ToArray();
			}
			foreach (var data in Root.SkuAttributes)
			{
				foreach (var item in data.Values)
				{
					item.IsEnabled = true;
				}
			}
			UpdateSukAttribute();
		}

		/// <summary>
		/// Recomputes the number of combinations after a value checkbox is clicked. Past 256, every
		/// unselected value of attributes that have a selection is disabled, the clicked value is
		/// disabled and unchecked, and a message is shown. Otherwise every value is enabled again.
		/// The lists are rebuilt in both cases.
		/// </summary>
		private void CheckedSelected_Click(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = (CheckBox)sender;
			AliProductAttributeValue2 value = (AliProductAttributeValue2)checkBox.DataContext;

			// Starts at 1 and multiplies only attributes with a selection, unlike the select-all
			// handlers; three attributes with 8 selected each give 512, which is over the limit.
			int all = 1;
			foreach (var item in Root.SkuAttributes)
			{
				if (item.SelectedCount > 0)
				{
					all = item.SelectedCount * all;
				}
			}
			if (all > 256)
			{
				foreach (var item in Root.SkuAttributes)
				{
					if (item.SelectedCount > 0)
					{
						var attrValues = item.Values.ToList();
						foreach (AliProductAttributeValue2 data in item.SelectedItems)
						{
							attrValues = attrValues.Where(o => o.Id != data.Id).ToList();
						}
						foreach (var item2 in attrValues)
						{
							item2.IsEnabled = false;
						}
					}
				}
				value.IsEnabled = false;
				UpdateSukAttribute();
				checkBox.IsChecked = false;
				MessageBoxHelper.ShowMessage("规格属性的组合数量不能大于256个");
			}
			else
			{
				foreach (var item in Root.SkuAttributes)
				{
					foreach (var data in item.Values)
					{
						data.IsEnabled = true;
					}
				}
				UpdateSukAttribute();
			}

		}
		/// <summary>
		/// 颜色色图
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ColourAtla_Click(object sender, RoutedEventArgs e)
		{

			// Lets the user choose up to 7 images. The first becomes the main image and may fill
			// in the custom name. The rest are added after the existing SkuImages, keeping at most
			// 6. With 4 existing and 6 new extras, the first 6 of the 10 are kept, so the last 4
			// new ones are dropped.
			var skuProperty = (sender as Hyperlink).Tag as AliProductSkuProperty;
			NewAddImages listWindow = new NewAddImages(this.GetProductImages, _currentShop, 7, SelectImageType.Local);
			if (listWindow.ShowDialog() == true && listWindow.ImageUrls != null)
			{
				var results = AliProductImage.Create(listWindow.ImageUrls.ToList());
				if (results.IsEmptyAndGreaterThanZero() )
				{
					skuProperty.CustomImage = results[0];
					SetCustomAttrValue(skuProperty.CustomImage.ImageUri, skuProperty);
					if (results.Length > 1)
					{
						List<AliProductImage> images = new List<AliProductImage>();
						if (skuProperty.SkuImages.IsEmptyAndGreaterThanZero())
						{
							images.AddRange(skuProperty.SkuImages);
						}
						images.AddRange(results.Skip(1));
						if (images.Count() > 6)
						{
							skuProperty.SkuImages = images.Take(6).ToArray();
						}
						else
						{
							skuProperty.SkuImages = images.ToArray();
						}
					}
				}
			}

		}
		/// <summary>
		/// SKU详情大图
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SkuTu_Click(object sender, RoutedEventArgs e)
		{
			// Replaces SkuImages with up to 6 chosen images; an empty choice leaves the current
			// images unchanged.
			var skuProperty = (sender as Hyperlink).Tag as AliProductSkuProperty;

			NewAddImages listWindow = new NewAddImages(this.GetProductImages, _currentShop, 6, SelectImageType.Local);
			if (listWindow.ShowDialog() == true && listWindow.ImageUrls != null)
			{
				var results = AliProductImage.Create(listWindow.ImageUrls.ToList());
				if (results.Length > 6)
				{
					skuProperty.SkuImages = results.Take(6).ToArray();
				}
				else if(results.IsEmptyAndGreaterThanZero() )
				{
					skuProperty.SkuImages = results;
				}
			}

		}

		/// <summary>
		/// Appends the chosen images to the existing SkuImages and keeps the first 6, so the
		/// existing images are kept and the newest ones are dropped first.
		/// </summary>
		private void _image6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var skuProperty = (sender as Border).Tag as AliProductSkuProperty;

			NewAddImages listWindow = new NewAddImages(this.GetProductImages, _currentShop, 6, SelectImageType.Local);
			if (listWindow.ShowDialog() == true && listWindow.ImageUrls != null)
			{

				List<AliProductImage> results = skuProperty.SkuImages.ToList();
				AliProductImage[] datas = AliProductImage.Create(listWindow.ImageUrls.ToList());
				results.AddRange(datas);
				if (results.Count()>6)
				{
					skuProperty.SkuImages = results.Take(6).ToArray();
				}
				else
				{
					skuProperty.SkuImages = results.ToArray();
				}
			}

		}
		/// <summary>
		/// Drop onto a thumbnail. The target's property is its Tag and the image is its
		/// DataContext. A dragged thumbnail swaps places with the target, within one property or
		/// across two. A dragged SKU property swaps its main image with the target thumbnail.
		/// </summary>
		private void Image_Drop1(object sender, DragEventArgs e)
		{
			FunctionRecord.Current.Record(GtaFunctions.ProductSkuAttributeControl7, null);
			FrameworkElement ims = (FrameworkElement)(sender as JSON.GTA.Controls.Image);
			AliProductSkuProperty skuProperty = ims.Tag as AliProductSkuProperty;
			AliProductImage data = ims.DataContext as AliProductImage;
			if (e.Data.GetData(typeof(JSON.GTA.Controls.Image)) is JSON.GTA.Controls.Image)
			{
				FrameworkElement data1 = (FrameworkElement)(e.Data.GetData(typeof(JSON.GTA.Controls.Image)) as JSON.GTA.Controls.Image);
				AliProductSkuProperty skuProperty1 = data1.Tag as AliProductSkuProperty;
				AliProductImage data2 = data1.DataContext as AliProductImage;
				var datas = skuProperty.SkuImages.ToList();
				var datas2 = skuProperty1.SkuImages.ToList();
				var index = SkuImageIndex(datas, data);
				var index2 = SkuImageIndex(datas2, data2);
				// Across two properties, each list is written back with the other's image; within
				// one property both positions are changed in the same list.
				if (skuProperty1 != skuProperty)
				{
					datas2[index2] = data;
					datas[index] = data2;
					skuProperty.SkuImages = datas.ToArray();
					skuProperty1.SkuImages = datas2.ToArray();
				}
				else
				{
					datas2[index2] = data;
					datas2[index] = data2;
					skuProperty1.SkuImages = datas2.ToArray();
				}

			}
			else if (e.Data.GetData(typeof(AliProductSkuProperty)) is AliProductSkuProperty)
			{
				var skuProperty1 = e.Data.GetData(typeof(AliProductSkuProperty)) as AliProductSkuProperty;
				AliProductImage temp = skuProperty1.CustomImage;
				var list = skuProperty.SkuImages.ToList();
				var index = SkuImageIndex(list, data);
				skuProperty1.CustomImage = list[index];
				list[index] = temp;
				skuProperty.SkuImages = list.ToArray();
			}
		}

		/// <summary>
		/// Finds the image by reference first and then by equal ImageUri. Any exception during the
		/// search is swallowed, so -1 is returned both for "not found" and for a failed search.
		/// </summary>
		public int SkuImageIndex(List<AliProductImage> datas, AliProductImage data)
		{
			int index = -1;
			try
			{
				index = datas.IndexOf(data);
				if (index == -1)
				{
					index = datas.IndexOf(d => d.ImageUri == data.ImageUri);
				}
			}
			catch (Exception)
			{

			}
			return index;
		}

		/// <summary>
		/// Unlike Image_MouseDown, this drags the image control itself, so the drop handlers can
		/// read both its Tag (the property) and its DataContext (the image).
		/// </summary>
		private void Image_MouseDown1(object sender, MouseButtonEventArgs e)
		{
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				JSON.GTA.Controls.Image img = (JSON.GTA.Controls.Image)sender;
				if (img.Tag != null)
				{
					DragDrop.DoDragDrop(img, img, DragDropEffects.Move);
				}
			}
		}

		/// <summary>
		/// 图片一对多匹配
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>   
		private void SkuFistImage_Click(object sender, RoutedEventArgs e)
		{
			// One picture per property: the chosen images are given, in order, as one-element
			// SkuImages arrays to customizable properties for which IsEmptyAndGreaterThanZero does
			// not hold on their SkuImages. An attribute with nothing selected only shows a
			// message.
			var attr = (sender as Hyperlink).DataContext as AliProductAttribute2ForSku;
			if (attr.SelectedCount > 0)
			{
                NewAddImages listWindows = new NewAddImages(this.GetProductImages, _currentShop, attr.SelectedCount, SelectImageType.Local);
				if (listWindows.ShowDialog() == true)
				{
					string[] datas = listWindows.ImageUrls;
					if (SkuPropertyList != null)
					{
						var skuPropties = SkuPropertyList.Where(s => s.Attr.CustomizedPic && !s.SkuImages.IsEmptyAndGreaterThanZero());
						if (skuPropties != null && skuPropties.Count()>0)
						{
							if (datas.Length != 0)
							{
								var spties = skuPropties.ToArray();
								for (int i = 0; i < spties.Length; i++)
								{
									if (datas.Length > i)
									{
										spties[i].SkuImages = new AliProductImage[] { AliProductImage.Create(datas[i]) };
										SetCustomAttrValue(datas[i], spties[i]);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage("选择的属性值为空");
			}
		}

        /// <summary>
        /// 图片一对多匹配(颜色配图）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>   
        private void ColorImage_Click(object sender, RoutedEventArgs e)
		{
			// Same allocation as ImportImage_Click, filling CustomImage on customizable properties
			// that have none, but refused with a message when the attribute has no selected value.
			var attr = (sender as Hyperlink).DataContext as AliProductAttribute2ForSku;
			if (attr.SelectedCount > 0)
			{
                NewAddImages listWindow = new NewAddImages(this.GetProductImages, _currentShop, attr.SelectedCount, SelectImageType.Local);
				if (listWindow.ShowDialog() == true)
				{
					string[] datas = listWindow.ImageUrls;
					if (SkuPropertyList != null)
					{
						var skuPropties = SkuPropertyList.Where(s => s.Attr.CustomizedPic && s.CustomImage == null );
						if (skuPropties != null && skuPropties.Count()>0)
						{
							if (datas.Length != 0)
							{
								var spties = skuPropties.ToArray();
								for (int i = 0; i < spties.Length; i++)
								{
									if (datas.Length > i)
									{
										spties[i].CustomImage = AliProductImage.Create(datas[i]);
										SetCustomAttrValue(datas[i], spties[i]);
									}

								}
							}
						}
					}
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage("选择的属性值为空");
			}
		}

		/// <summary>
		/// Sets the main image of the property in the clicked Image's Tag to the single chosen
		/// image and may fill in its custom name.
		/// </summary>
		private void MouseLeftButtonDown_Click(object sender, MouseButtonEventArgs e)
		{
            NewAddImages listWindow = new NewAddImages(this.GetProductImages, _currentShop, 1, SelectImageType.Local);
			if (listWindow.ShowDialog() == true)
			{
				var fullFileName = listWindow.ImageUrls.FirstOrDefault();
				var skuProperty = (AliProductSkuProperty)((System.Windows.Controls.Image)sender).Tag;
				skuProperty.CustomImage = AliProductImage.Create(fullFileName);
				SetCustomAttrValue(fullFileName, skuProperty);
			}
		}
        #endregion

		#region 图片美化

		/// <summary>
		/// Follows the same steps as AlitranslateImages, but with the PrettyPictures dialog: images
		/// are passed through Aliimage first, and then each returned item of type Translate
		/// replaces matching URIs with its result URL.
		/// </summary>
		private void PrettyPictures_Click(object sender, RoutedEventArgs e)
		{
			List<string> dic = new List<string>();
			foreach (var item in SkuPropertyList)
			{
				var imageI = item.CustomImage;
				if (imageI != null && imageI.ImageUri != null)
				{
					var ImageUri = new ALiImages(_currentShop).Aliimage(imageI.ImageUri);
					item.CustomImage = AliProductImage.Create(ImageUri);
					if (!dic.Contains(ImageUri))
					{
						dic.Add(ImageUri);
					}
				}
				if (IsColourAtla)
				{
					if (item.SkuImages.IsEmptyAndGreaterThanZero())
					{
						for (int i = 0; i < item.SkuImages.Length; i++)
						{
							if (item.SkuImages[i] != null && item.SkuImages[i].ImageUri != null)
							{
								var image = new ALiImages(_currentShop).Aliimage(item.SkuImages[i].ImageUri);
								item.SkuImages[i] = AliProductImage.Create(image);
								if (!dic.Contains(image))
								{
									dic.Add(image);
								}
							}
						}
					}
				}
			}
			if (dic.IsEmptyAndGreaterThanZero())
			{
				PrettyPictures pictures = new PrettyPictures(dic.ToArray());
				if (pictures.ShowDialog() == true)
				{
					foreach (var item in pictures.Data)
					{
						if (!string.IsNullOrWhiteSpace(item.TranslatedImagesUrl) && item.Type == ImagesDataType.Translate)
						{
							foreach (var skupropertyItem in SkuPropertyList.Where(o => o.CustomImage?.ImageUri == item.InitialImagesUrl))
							{
								skupropertyItem.CustomImage = AliProductImage.Create(item.TranslatedImagesUrl);
							}
							if (IsColourAtla)
							{
								foreach (var skupropertyItem in SkuPropertyList.Where(i => i.SkuImages.IsEmptyAndGreaterThanZero() && i.SkuImages.Contains(u => u?.ImageUri == item.InitialImagesUrl)))
								{
									for (int j = 0; j < skupropertyItem.SkuImages.Length; j++)
									{
										if (skupropertyItem.SkuImages[j]?.ImageUri == item.InitialImagesUrl && item.Type == ImagesDataType.Translate)
										{
											skupropertyItem.SkuImages[j] = AliProductImage.Create(item.TranslatedImagesUrl);
										}
									}
								}
							}
						}

					}
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage("所操作的图片为空");
			}
		}


		#region 批量更改属性值
		/// <summary>
		/// Builds a mapping row for each attribute, covering its values plus the current custom
		/// name and image, and opens CaptureSkuMappingWindow with the product's capture info.
		/// Matched values become the attribute's selection and get the custom name and image from
		/// the mapping. Zero-priced SKU rows then take a price from a captured source SKU with the
		/// same value names.
		/// </summary>
		private void CaptureControl_ShowDialog(object sender, EventArgs e)
		{
			if (SkuAttributes.IsEmptyAndGreaterThanZero())
			{
				List<CaptureSkuMapping> datas = new List<CaptureSkuMapping>();
				foreach (var item in SkuAttributes)
				{
					var captureSkuMapping = new CaptureSkuMapping();
					captureSkuMapping.TargeAttrName = item.DisplayName;
					captureSkuMapping.TargeAttrId = item.Id;
					captureSkuMapping.CustomizedPic = item.CustomizedPic;
					captureSkuMapping.CustomizedName = item.CustomizedName;
					// Value indexes start at 1 because a blank mapping value is inserted at
					// position 0 below.
					int index = 1;
					var captureSkuMappingValues = item.Values.Cast<AliProductAttributeValue2>().Select(o =>
					{
						var captureSkuMappingValue = new CaptureSkuMappingValue() { TargeAttrValueName = o.Names.ToString(), TargeAttrValueId = o.Id };
                        var skuProperty = SkuPropertyList?.FirstOrDefault(u => u.AttrValueId == o.Id);
                        captureSkuMappingValue.CustomName = skuProperty?.CustomAttrValue;
                        captureSkuMappingValue.CustomImageUrl = skuProperty?.CustomImage?.ImageUri;
						captureSkuMappingValue.Index = index++;
						return captureSkuMappingValue;
					}).ToList();
					captureSkuMappingValues.Insert(0, new CaptureSkuMappingValue());
					captureSkuMapping.Values = captureSkuMappingValues.ToArray();
					datas.Add(captureSkuMapping);
				}
				CaptureSkuMappingWindow window = new CaptureSkuMappingWindow(datas.ToArray(), this.Product.CaptureMappingInfo);
				if (window.ShowDialog() == true)
				{
					var captureValues = new List<global::JSON.GTA.CaptureData.Views.CaptureValues>();
					foreach (var item in window.Datas)
					{
						// The attribute must match on both Id and DisplayName; a matched value
						// must also match on both TargeAttrValueId and name, or it is skipped.
						AliProductAttribute2ForSku attr = SkuAttributes.FirstOrDefault(i => i.Id == item.CaptureSkuMapping.TargeAttrId &&i.DisplayName == item.CaptureSkuMapping.TargeAttrName);
						if (attr!=null && item.MatchAttributeValue.IsEmptyAndGreaterThanZero())
						{
							var attrValue = attr.Values.Cast<AliProductAttributeValue2>();
							var skuPriceValue = new List<AliProductAttributeValue2>();
							foreach (var matchAttributeValue in item.MatchAttributeValue)
							{
								if (matchAttributeValue.Value!=null&& matchAttributeValue.Value.TargeAttrValueName != null)
								{
									if (attrValue.FirstOrDefault(o => o.Id == matchAttributeValue.Value.TargeAttrValueId && o.Names.ToString() == matchAttributeValue.Value?.TargeAttrValueName) != null)
									{
										captureValues.Add(matchAttributeValue);
										skuPriceValue.Add(attrValue.FirstOrDefault(o => o.Id == matchAttributeValue.Value.TargeAttrValueId && o.Names.ToString() == matchAttributeValue.Value?.TargeAttrValueName));
									}

								}
							}
							// captureValues keeps growing across attributes, so this loop also
							// reapplies the names and images of values matched for earlier
							// attributes.
							attr.SelectedItems = skuPriceValue.ToArray();
							foreach (var captureValue in captureValues)
							{
								if (SkuPropertyList.FirstOrDefault(u => u.AttrValueId == captureValue.Value.TargeAttrValueId) != null)
								{
									SkuPropertyList.FirstOrDefault(u => u.AttrValueId == captureValue.Value.TargeAttrValueId).CustomAttrValue = captureValue.Value.CustomName;
									SkuPropertyList.FirstOrDefault(u => u.AttrValueId == captureValue.Value.TargeAttrValueId).CustomImage= AliProductImage.Create(captureValue.Value.CustomImageUrl);
								} 
							}
						}
					}                
					// Only rows with a zero price and properties are filled. Their values'
					// captured names are split on commas into one list. A source SKU matches when
					// it has as many properties as there are names and every one of its names is
					// in that list.
					foreach (var item in SkuPriceList)
					{
						if (item.SkuPrice == 0 && item.SkuPropertyList.IsEmptyAndGreaterThanZero() )
						{                          
							List<string> values = new List<string>();
							foreach (var skuProperty in item.SkuPropertyList)
							{
								if (captureValues.Contains(p => p.Value.TargeAttrValueId== skuProperty.AttrValueId))
								{
									values.AddRange(captureValues.FirstOrDefault(p => p.Value.TargeAttrValueId == skuProperty.AttrValueId).Val.Split(','));
								}
							}
							if (this.Product.CaptureMappingInfo.SourceProductInfo.PriceSkuList!=null)
							{
								foreach (var priceValue in this.Product.CaptureMappingInfo.SourceProductInfo.PriceSkuList)
								{
									if (values.Count() == priceValue.SkuPropertyList.Count())
									{
										bool isSkuPriceValue = true;
										foreach (var skuPriceValue in priceValue.SkuPropertyList)
										{
											if (!values.Contains(skuPriceValue.PropertyValueName))
											{
												isSkuPriceValue = false;
												break;
											}
										}
										if (isSkuPriceValue)
										{
											// Uses the source Price, or ActivityPrice when Price
											// is 0, converts it from USD to the shop's currency
											// and rounds to 2 decimals. Later matching source SKUs
											// overwrite earlier ones.
											item.SkuPrice = RateHelper.Current.GetRateConverPrice(priceValue.Price==0?priceValue.ActivityPrice: priceValue.Price, "USD", _currentShop.Currency, false).ToRound(2);
										}
									}
								}
							}                           
						}
					}
				}
			}
		}
		#endregion

		#endregion
	}
}
