using GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Verification;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace JSON.GTA.Ali.CaptureData
{
	/// <summary>
	/// View model shared by the capture screens. It holds the current shop, its BLLs, the selected
	/// product template and the selected detail template. Validation covers only SelectBasisInfo.
	/// </summary>
	public class CaptureBaseViewModel : INotifyPropertyChanged, IDataErrorInfo
	{
		public string AliCaptureSettingPath;

		protected string aliFilePath;

		private bool _isWaiting;

		private string _waitMessage;

		private ReadOnlyCollection<AliProductAttribute2ForSku> _skuAttributes;

		private BasisProductConfigInfo _selectBasisInfo;

		private int _selectMarketImageIndex;

		private JSON.GTA.Entity.DetailTemplateEntity _selectDetailTemplate;

		public bool IsChangeCategory
		{
			get;
			set;
		}

		public JSON.GTA.Ali.BLL.ProductBasisInfoBLL productBasis
		{
			get;
			private set;
		}

		public JSON.GTA.Entity.OnlineShop CurrentShop
		{
			get;
			private set;
		}

		public JSON.GTA.Entity.OnlineShop[] OnlineShops
		{
			get;
			private set;
		}

		public JSON.GTA.Ali.BLL.PromiseTemplateBLL PromiseBLL
		{
			get;
			private set;
		}

		protected JSON.GTA.Ali.BLL.Product bllProduct
		{
			get;
			private set;
		}

		public JSON.GTA.Ali.BLL.ProductGroupBLL GroupBLL
		{
			get;
			private set;
		}

		public JSON.GTA.Ali.BLL.FreightTemplateBLL FreightBLL
		{
			get;
			private set;
		}

		public bool IsWaiting
		{
			get
			{
				return this._isWaiting;
			}
			set
			{
				if (this._isWaiting != value)
				{
					this._isWaiting = value;
					this.OnPropertyChanged("IsWaiting");
				}
			}
		}

		public string WaitMessage
		{
			get
			{
				return this._waitMessage;
			}
			set
			{
				if (this._waitMessage != value)
				{
					this._waitMessage = value;
					this.OnPropertyChanged("WaitMessage");
				}
			}
		}

		public ReadOnlyCollection<AliProductAttribute2ForSku> SkuAttributes
		{
			get
			{
				return this._skuAttributes;
			}
			set
			{
				if (this._skuAttributes != value)
				{
					this._skuAttributes = value;
					this.OnPropertyChanged("SkuAttributes");
				}
			}
		}

		public string Error
		{
			get
			{
				// Empty means valid. Only the SelectBasisInfo rule takes part.
				string[] array = new string[] { this["SelectBasisInfo"] };
				return string.Join(Environment.NewLine, array.Where((string e) => !string.IsNullOrWhiteSpace(e)));
			}
		}

		public string this[string columnName]
		{
			get
			{
				string result;
				if (columnName == "SelectBasisInfo" && this.SelectBasisInfo == null)
				{
					result = "请选择产品模板信息！";
				}
				else
				{
					result = string.Empty;
				}
				return result;
			}
		}

		public string FileBaseInfoPath()
		{
			return Path.Combine(this.AliCaptureSettingPath, "BaseInfo.txt");
		}

		public BasisProductConfigInfo SelectBasisInfo
		{
			get
			{
				return this._selectBasisInfo;
			}
			set
			{
				if (this._selectBasisInfo != value)
				{
					this._selectBasisInfo = value;
					this.OnPropertyChanged("SelectBasisInfo");
				}
			}
		}

		/// <summary>
		/// Every read reloads the value from the ProductDef2 setting and overwrites the field. A
		/// missing, unparsable or failing setting reads as 0. In the setter, save failures are
		/// ignored, so the new value then lives only in memory.
		/// </summary>
		public int SelectMarketImageIndex
		{
			get
			{
				int selectMarketImageIndex;
				try
				{
					int num;
					if (int.TryParse(JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.ProductDef2), out num))
					{
						this._selectMarketImageIndex = num;
						selectMarketImageIndex = this._selectMarketImageIndex;
						return selectMarketImageIndex;
					}
				}
				catch
				{
				}
				this._selectMarketImageIndex = 0;
				selectMarketImageIndex = this._selectMarketImageIndex;
				return selectMarketImageIndex;
			}
			set
			{
				if (this._selectMarketImageIndex != value)
				{
					this._selectMarketImageIndex = value;
					this.OnPropertyChanged("SelectMarketImageIndex");
					try
					{
						JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.ProductDef2, value.ToString());
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Maps a captured product onto a new AliProduct. An exception stops the mapping where it
		/// happens, and the partly filled product is still returned.
		/// </summary>
		public static AliProduct ConvertData(CaptureProduct captureProduct, int SelectedIndex)
		{
			AliProduct besi = new AliProduct();
			try
			{
				besi.ID = captureProduct.ProductLocalId;
				besi.Subject = captureProduct.Subject;
				besi.CategoryId = captureProduct.CategoryId;
				besi.CategoryName = captureProduct.CategoryName;
				besi.Detail = captureProduct.ProductDeteil;
				besi.VideoUrl = captureProduct.VideoUrl;
				// Only the first six images become main images. With SelectedIndex 0, the rest are
				// put in front of Detail as img tags. For example, 9 images give 6 main images and
				// 3 tags. Six or fewer images all become main images.
				if (captureProduct.ProductImg != null && captureProduct.ProductImg.Length > 6)
				{
					besi.Images = AliProductImage.Create((from x in captureProduct.ProductImg.Take(6)
					select x).ToList<string>());
					if (SelectedIndex == 0)
					{
						StringBuilder stringBuilder = new StringBuilder();
						foreach (string captureBaseItem in captureProduct.ProductImg.Skip(6))
						{
							stringBuilder.AppendFormat("<img class=\"detail-desc-decorate-image\" src=\"{0}\" />", captureBaseItem);
						}
						besi.Detail = stringBuilder.ToString() + besi.Detail;
					}
				}
				else
				{
					besi.Images = AliProductImage.Create((from x in captureProduct.ProductImg
					select x).ToList<string>());
				}
				besi.UnitID = 1;
				besi.DeliveryTime = 7;
				besi.PackageType = (captureProduct.IsPackSale == 1);
				besi.LotNum = uint.Parse(captureProduct.PackSaleCount.ToString());
				// A zero dimension becomes 1, and other values are kept. int.Parse throws on text
				// that is not a whole number, which ends the mapping early through the outer
				// catch.
				besi.PackageHeight = ((int.Parse(captureProduct.PackageHeigth.ToString()) == 0) ? 1 : int.Parse(captureProduct.PackageHeigth.ToString()));
				besi.PackageLength = ((int.Parse(captureProduct.PackageLength.ToString()) == 0) ? 1 : int.Parse(captureProduct.PackageLength.ToString()));
				besi.PackageWidth = ((int.Parse(captureProduct.PackageWidth.ToString()) == 0) ? 1 : int.Parse(captureProduct.PackageWidth.ToString()));
				// A zero weight becomes 1.0.
				besi.GrossWeight = ((captureProduct.ProductWeight == 0.0) ? 1.0 : captureProduct.ProductWeight);
				besi.IsBulk = (captureProduct.IsBulk == 1);
				besi.BulkOrder = captureProduct.BulkMinQuautity;
				// If the discount's text is the infinity sign, 0 is used. Otherwise the value is
				// rounded to a whole number by the "0" format, so 12.6 becomes 13.
				besi.BulkDiscount = int.Parse(((captureProduct.BulkDisCount.ToString() == "∞") ? 0.0 : captureProduct.BulkDisCount).ToString("0"));
				besi.ProductPrice = captureProduct.ProductPrice;
				// GetProductUnit runs after UnitID is set to 1, so a matched unit replaces that
				// default.
				CaptureBaseViewModel.GetProductSkuPrice(besi, captureProduct);
				CaptureBaseViewModel.GetProductProperty(besi, captureProduct);
				CaptureBaseViewModel.GetProductCustomProperty(besi, captureProduct);
				CaptureBaseViewModel.GetProductSouce(besi, captureProduct);
				CaptureBaseViewModel.GetProductUnit(besi, captureProduct);
			}
			catch
			{
			}
			return besi;
		}

		/// <summary>
		/// Matches the trimmed unit text against EnName, CnName or EnNames, and the first match
		/// wins. Blank text or no match leaves UnitID as it was.
		/// </summary>
		public static void GetProductUnit(AliProduct aliProduct, CaptureProduct captureProduct)
		{
			ReadOnlyCollection<AliUnit> units = UnitBLL.Instance.Units;
			if (!string.IsNullOrWhiteSpace(captureProduct.ProductUnit))
			{
				AliUnit aliUnit = units.FirstOrDefault(delegate(AliUnit p)
				{
					bool result;
					if (!(p.EnName == captureProduct.ProductUnit.Trim()))
					{
						if (!(p.CnName == captureProduct.ProductUnit.Trim()))
						{
							result = (p.EnNames == captureProduct.ProductUnit.Trim());
							return result;
						}
					}
					result = true;
					return result;
				});
				if (aliUnit != null)
				{
					aliProduct.UnitID = aliUnit.Id;
				}
			}
		}

		/// <summary>
		/// Always produces exactly one source. Its title comes from the first host fragment found
		/// in CaptureUrl, checked in this order, with CaptureUrlType's display name as the
		/// fallback. CaptureUrl must not be null.
		/// </summary>
		public static void GetProductSouce(AliProduct aliProduct, CaptureProduct captureProduct)
		{
			AliProductSource[] array = new AliProductSource[1];
			AliProductSource aliProductSource = new AliProductSource();
			aliProductSource.Uri = captureProduct.CaptureUrl;
			if (aliProductSource.Uri.Contains("aliexpress.com"))
			{
				aliProductSource.Title = "速卖通";
			}
			else if (aliProductSource.Uri.Contains("ebay.com"))
			{
				aliProductSource.Title = "eBay";
			}
			else if (aliProductSource.Uri.Contains("taobao.com"))
			{
				aliProductSource.Title = "淘宝";
			}
			else if (aliProductSource.Uri.Contains("tmall.com"))
			{
				aliProductSource.Title = "天猫";
			}
			else if (aliProductSource.Uri.Contains("dhgate.com"))
			{
				aliProductSource.Title = "敦煌";
			}
			else if (aliProductSource.Uri.Contains("1688.com"))
			{
				aliProductSource.Title = "1688";
			}
			else
			{
				aliProductSource.Title = DisplayHelper.GetDisplayName(captureProduct.CaptureUrlType);
			}
			array[0] = aliProductSource;
			aliProduct.SourceList = array;
		}

		/// <summary>
		/// A null CagegoryProperty leaves CustomPropertyList untouched. Otherwise each entry copies
		/// PropertyName and PropertyValueName.
		/// </summary>
		public static void GetProductCustomProperty(AliProduct aliProduct, CaptureProduct captureProduct)
		{
			try
			{
				List<AliProductCustomProperty> list = new List<AliProductCustomProperty>();
				AliProductCustomProperty aliProductCustomProperty = null;
				if (captureProduct.CagegoryProperty != null)
				{
					foreach (ProductProperty productProperty in captureProduct.CagegoryProperty)
					{
						aliProductCustomProperty = new AliProductCustomProperty();
						aliProductCustomProperty.Name = productProperty.PropertyName;
						aliProductCustomProperty.Value = productProperty.PropertyValueName;
						list.Add(aliProductCustomProperty);
					}
					aliProduct.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(list);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns without changes unless PriceSkuList passes IsEmptyAndGreaterThanZero. Every SKU
		/// gets a stock of 999. Failures are swallowed and leave both lists unset.
		/// </summary>
		public static void GetProductSkuPrice(AliProduct aliProduct, CaptureProduct captureProduct)
		{
			if (!captureProduct.PriceSkuList.IsEmptyAndGreaterThanZero<SkuPriceProperty>())
			{
				return;
			}
			try
			{
				AliProductSkuPrice[] array = new AliProductSkuPrice[captureProduct.PriceSkuList.Length];
				List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
				for (int i = 0; i < captureProduct.PriceSkuList.Length; i++)
				{
					AliProductSkuProperty aliProductSkuProperty = null;
					for (int j = 0; j < captureProduct.PriceSkuList[i].SkuPropertyList.Length; j++)
					{
						long attrId = ConvertExt.ToInt64(captureProduct.PriceSkuList[i].SkuPropertyList[j].PropertyId, 0L);
						long attrValueId = ConvertExt.ToInt64(captureProduct.PriceSkuList[i].SkuPropertyList[j].PropertyValueId, 0L);
						aliProductSkuProperty = new AliProductSkuProperty(attrId, attrValueId);
						aliProductSkuProperty.CustomImage = AliProductImage.Create(captureProduct.PriceSkuList[i].SkuPropertyList[j].AttrValueImage);
						list.Add(aliProductSkuProperty);
					}
					array[i] = new AliProductSkuPrice(list)
					{
						SkuCode = captureProduct.PriceSkuList[i].StoreCode,
						SkuPrice = captureProduct.PriceSkuList[i].Price,
						IpmSkuStock = 999L
					};
				}
				List<AliProductSkuProperty> list2 = new List<AliProductSkuProperty>();
				new AliProductSkuProperty(0L, 0L);
				// Drops repeated (AttrId, AttrValueId) pairs and keeps the first one, so the
				// CustomImage of the first occurrence is the one kept.
				for (int k = 0; k < list.Count<AliProductSkuProperty>(); k++)
				{
					if (list2.FirstOrDefault((AliProductSkuProperty p) => p.AttrId == list[k].AttrId && p.AttrValueId == list[k].AttrValueId) == null)
					{
						list2.Add(list[k]);
					}
				}
				aliProduct.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(list2);
				aliProduct.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(array.ToList<AliProductSkuPrice>());
			}
			catch
			{
			}
		}

		/// <summary>
		/// An entry with both PropertyId and PropertyValueId becomes an id pair. An entry with only
		/// PropertyValueId is built from that value id and PropertyValueName. An entry with no
		/// PropertyValueId is skipped.
		/// </summary>
		public static void GetProductProperty(AliProduct aliProduct, CaptureProduct captureProduct)
		{
			try
			{
				if (captureProduct.CagegoryProperty.IsEmptyAndGreaterThanZero<ProductProperty>())
				{
					List<AliProductProperty> list = new List<AliProductProperty>();
					for (int i = 0; i < captureProduct.CagegoryProperty.Length; i++)
					{
						if (captureProduct.CagegoryProperty[i].PropertyId != null)
						{
							if (captureProduct.CagegoryProperty[i].PropertyValueId != null)
							{
								list.Add(new AliProductProperty(captureProduct.CagegoryProperty[i].PropertyId, new long?(long.Parse(captureProduct.CagegoryProperty[i].PropertyValueId.ToString()))));
								continue;
							}
						}
						if (captureProduct.CagegoryProperty[i].PropertyValueId != null)
						{
							list.Add(new AliProductProperty(captureProduct.CagegoryProperty[i].PropertyValueId, captureProduct.CagegoryProperty[i].PropertyValueName));
						}
					}
					if (list != null)
					{
						aliProduct.PropertyList = new ReadOnlyCollection<AliProductProperty>(list);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies the selected template's fields over the product, and does nothing when no
		/// template is selected. Throws when the template's category is no longer a local leaf
		/// category. IsChangeCategory is only ever set to true here, never reset.
		/// </summary>
		public AliProduct InputProductBasisData(AliProduct aliPro, ProductCategory2BLL category2BLL)
		{
			if (this.SelectBasisInfo != null)
			{
				if (category2BLL.GetLocalLeafCategoryById(this.SelectBasisInfo.CategoryID) == null)
				{
					throw new Exception("当前产品模板中选择的产品类目已无效，请刷新类目后，重新选择一个有效的类目");
				}
				aliPro.AddUnit = this.SelectBasisInfo.AddUnit;
				aliPro.AddWeight = this.SelectBasisInfo.AddWeight;
				aliPro.BaseUnit = this.SelectBasisInfo.BaseUnit;
				if (aliPro.CategoryId != this.SelectBasisInfo.CategoryID)
				{
					aliPro.CategoryId = this.SelectBasisInfo.CategoryID;
					this.IsChangeCategory = true;
				}
				aliPro.DeliveryTime = this.SelectBasisInfo.DeliveryTime;
				aliPro.FreightTemplateId = this.SelectBasisInfo.FreightTemplateId;
				aliPro.PromiseTemplateID = this.SelectBasisInfo.PromiseTemplateID;
				aliPro.GroupIds = this.SelectBasisInfo.GroupIds;
				aliPro.IsPackSell = this.SelectBasisInfo.IsPackSell;
				aliPro.LotNum = this.SelectBasisInfo.LotNum;
				aliPro.PackageType = this.SelectBasisInfo.PackageType;
				aliPro.SizeChartId = this.SelectBasisInfo.SizeChartId;
				aliPro.UnitID = this.SelectBasisInfo.UnitID;
				aliPro.WsValidNum = this.SelectBasisInfo.WsValidNum;
			}
			return aliPro;
		}

		/// <summary>
		/// toShops must not be empty, because First() throws on an empty array. productBasis must
		/// exist before LoadDefaultDetailTemplate reads its TemplateSettingPath.
		/// </summary>
		public CaptureBaseViewModel(JSON.GTA.Entity.OnlineShop[] toShops)
		{
			this.OnlineShops = toShops;
			this.CurrentShop = toShops.First<JSON.GTA.Entity.OnlineShop>();
			this.aliFilePath = Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(JSON.GTA.API.Contract.ShopType.Ali), "Capture");
			this.AliCaptureSettingPath = Path.Combine(this.aliFilePath, "Setting");
			if (!File.Exists(this.AliCaptureSettingPath))
			{
				Directory.CreateDirectory(this.AliCaptureSettingPath);
			}
			this.bllProduct = JSON.GTA.Ali.BLL.Product.EnsureInstance(this.CurrentShop, false);
			this.FreightBLL = JSON.GTA.Ali.BLL.FreightTemplateBLL.EnsureInstance(this.CurrentShop);
			this.PromiseBLL = JSON.GTA.Ali.BLL.PromiseTemplateBLL.EnsureInstance(this.CurrentShop);
			this.productBasis = JSON.GTA.Ali.BLL.ProductBasisInfoBLL.CreateInstances();
			this.LoadDefaultDetailTemplate();
			// Starts from a blank template and replaces it with the JSON saved under ProductDef1
			// when that parses. Bad JSON keeps the blank template.
			this.SelectBasisInfo = new BasisProductConfigInfo();
			string setting = JSON.GTA.BLL.SettingBLL.CreateInstance().GetSetting(JSON.GTA.Entity.SettingKeys.ProductDef1);
			if (!string.IsNullOrWhiteSpace(setting))
			{
				try
				{
					this.SelectBasisInfo = JsonConvert.DeserializeObject<BasisProductConfigInfo>(setting);
				}
				catch
				{
				}
			}
		}

		private string imagePath()
		{
			string text = Path.Combine(AppUtility.ExecPath, "_cache", "EditImage");
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			return text;
		}

		/// <summary>
		/// Pads and crops an image to a square of at least 800x800. Sides under 800 are padded with
		/// white up to 800, and a non-square result is cut to its shorter side. For example,
		/// 600x1000 becomes 800x1000 and then 800x800. An image that is already square and at least
		/// 800 returns the original URL. Any failure returns null.
		/// </summary>
		public string GetImage11(string imageUrl)
		{
			try
			{
				byte[] datas = JSON.GTA.Utilities.ImageUtility.DownloadImage(imageUrl);
				Image imageSize = JSON.GTA.Utilities.ImageUtility.GetImageSize(datas);
				if (imageSize.Width < 800 || imageSize.Height < 800)
				{
					string text = this.imagePath();
					Guid guid = Guid.NewGuid();
					string text2 = Path.Combine(text, guid.ToString() + ".jpg");
					this.fillImage(datas, (imageSize.Width < 800) ? 800 : imageSize.Width, (imageSize.Height < 800) ? 800 : imageSize.Height, imageSize.Width, imageSize.Height, text2);
					// After padding, the image is read back from the local file, and from then on
					// that path stands in for the URL.
					datas = JSON.GTA.Utilities.ImageUtility.DownloadImage(text2);
					imageUrl = text2;
					imageSize = JSON.GTA.Utilities.ImageUtility.GetImageSize(datas);
				}
				if (imageSize.Width >= 800 && imageSize.Height >= 800)
				{
					if (imageSize.Width == imageSize.Height)
					{
						return imageUrl;
					}
					int num = (from x in new List<int>
					{
						imageSize.Width,
						imageSize.Height
					}
					select x).Min();
					string text = this.imagePath();
					Guid guid = Guid.NewGuid();
					string text2 = Path.Combine(text, guid.ToString() + ".jpg");
					JSON.GTA.Utilities.ImageUtility.CutForCustom(datas, text2, num, num);
					return text2;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Pads and crops an image to a 3:4 portrait of at least 750x1000. Unlike GetImage11,
		/// exceptions are not caught here and reach the caller. For example, 600x900 is padded to
		/// 750x1000, which already has the ratio and is returned.
		/// </summary>
		public string GetImage34(string imageUrl)
		{
			byte[] datas = JSON.GTA.Utilities.ImageUtility.DownloadImage(imageUrl);
			Image imageSize = JSON.GTA.Utilities.ImageUtility.GetImageSize(datas);
			if (imageSize.Width < 750 || imageSize.Height < 1000)
			{
				string path = Path.Combine(this.imagePath(), Guid.NewGuid().ToString() + ".jpg");
				this.fillImage(datas, (imageSize.Width < 750) ? 750 : imageSize.Width, (imageSize.Height < 1000) ? 1000 : imageSize.Height, imageSize.Width, imageSize.Height, path);
				datas = JSON.GTA.Utilities.ImageUtility.DownloadImage(path);
				imageUrl = path;
				imageSize = JSON.GTA.Utilities.ImageUtility.GetImageSize(datas);
			}
			if (imageSize.Width >= 750 && imageSize.Height >= 1000)
			{
				// Integer division makes this check loose. For example, 750x1001 passes because
				// 1001*3/4 is 750, so it is returned unchanged.
				if (imageSize.Width == imageSize.Height * 3 / 4)
				{
					return imageUrl;
				}
				(from x in new List<int>
				{
					imageSize.Width,
					imageSize.Height
				}
				select x).Min();
				string text = Path.Combine(this.imagePath(), Guid.NewGuid().ToString() + ".jpg");
				int width = 0;
				int height = 0;
				// A landscape or square image keeps its height and gets width = height*3/4. For
				// example, 1200x1000 is cut to 750x1000. A portrait image keeps its width and gets
				// height = width*4/3, truncated, so 800 wide gives 1066.
				if (imageSize.Width > imageSize.Height || imageSize.Height == imageSize.Width)
				{
					height = imageSize.Height;
					width = height * 3 / 4;
				}
				else if (imageSize.Height > imageSize.Width)
				{
					width = imageSize.Width;
					height = width * 4 / 3;
				}
				JSON.GTA.Utilities.ImageUtility.CutForCustom(datas, text, width, height);
				return text;
			}
			return null;
		}

		/// <summary>
		/// Draws the source at its own size, centred on a white canvas of width x height, and
		/// writes it as JPEG, replacing any file at path. Callers pass a canvas no smaller than the
		/// source. Odd margins lose a pixel to integer division: 601 wide on 800 gives a left
		/// offset of 99.
		/// </summary>
		private void fillImage(byte[] datas, int width, int height, int sourceWidth, int sourceHeight, string path)
		{
			using (Image imageSize = JSON.GTA.Utilities.ImageUtility.GetImageSize(datas))
			{
				Size size = new Size(width, height);
				int num = width - sourceWidth;
				int num2 = height - sourceHeight;
				Bitmap bitmap = new Bitmap(size.Width, size.Height);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
					graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
					graphics.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height);
					graphics.DrawImage(imageSize, num / 2, num2 / 2, sourceWidth, sourceHeight);
					using (MemoryStream memoryStream = new MemoryStream())
					{
						bitmap.Save(memoryStream, JSON.GTA.Utilities.ImageUtility.GetFormate(JSON.GTA.Utilities.FileType.JPG));
						memoryStream.ToArray();
						using (MemoryStream memoryStream2 = new MemoryStream(memoryStream.ToArray()))
						{
							using (FileStream fileStream = new FileStream(path, FileMode.Create))
							{
								memoryStream2.WriteTo(fileStream);
							}
						}
					}
				}
			}
		}

		public JSON.GTA.Entity.DetailTemplateEntity SelectDetailTemplate
		{
			get
			{
				return this._selectDetailTemplate;
			}
			set
			{
				if (this._selectDetailTemplate != value)
				{
					this._selectDetailTemplate = value;
					this.OnPropertyChanged("SelectDetailTemplate");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Saves the selected template as JSON under ProductDef1, which the constructor reads back.
		/// Failures are ignored.
		/// </summary>
		public void SaveBasicInfo()
		{
			try
			{
				JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.ProductDef1, JsonConvert.SerializeObject(this.SelectBasisInfo));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Selects the template whose ID matches the text in BaseInfo.txt. No file or no match
		/// keeps the current selection.
		/// </summary>
		private void LoadBaseInfoMoudl()
		{
			string path = this.FileBaseInfoPath();
			if (File.Exists(path))
			{
				string guid = File.ReadAllText(path, Encoding.UTF8);
				BasisProductConfigInfo basisProductConfigInfo = this.productBasis.BasisItems.FirstOrDefault((BasisProductConfigInfo p) => p.ID.ToString() == guid);
				if (basisProductConfigInfo != null)
				{
					this.SelectBasisInfo = basisProductConfigInfo;
				}
			}
		}

		public void DeleteFilterFile(Guid id)
		{
			try
			{
				this.productBasis.DeleteFilterFile(id);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void SaveBaseInfoMoudlName()
		{
			string path = this.FileBaseInfoPath();
			File.WriteAllText(path, (this.SelectBasisInfo != null) ? this.SelectBasisInfo.ID.ToString() : null);
		}

		/// <summary>
		/// A blank name defaults to the Chinese name of the template's local category. The
		/// placeholder text is cleared so the dialog starts empty. If the dialog is cancelled,
		/// nothing is saved. If the name already exists, a confirmed overwrite reuses that
		/// template's ID, and a refusal opens the dialog again with the same name. A new name is
		/// saved with Guid.Empty as its ID.
		/// </summary>
		public void SaveAsProductBasisData(string templateName)
		{
			if (string.IsNullOrWhiteSpace(templateName))
			{
				AliProductCategory localLeafCategoryById = JSON.GTA.Ali.BLL.ProductCategory2BLL.CreateInstance(this.CurrentShop).GetLocalLeafCategoryById(this.SelectBasisInfo.CategoryID);
				templateName = localLeafCategoryById.CnName;
			}
			templateName = ((templateName == "请选择") ? "" : templateName);
			if (InputDialog.ShowInputDialog("请输入产品模板名称", ref templateName))
			{
				if (this.productBasis.BasisItems.Any((BasisProductConfigInfo m) => m.FileName == templateName))
				{
					if (MessageBoxHelper.Confirm("已存在系统属性模板名称，是否覆盖？"))
					{
						this.SaveInfo(templateName, this.productBasis.BasisItems.FirstOrDefault((BasisProductConfigInfo m) => m.FileName == templateName).ID);
						return;
					}
					this.SaveAsProductBasisData(templateName);
					return;
				}
				else
				{
					this.SaveInfo(templateName, Guid.Empty);
				}
			}
		}

		/// <summary>
		/// ID and FileName are written onto the selected template before validation, so they stay
		/// changed even when validation fails and nothing is saved.
		/// </summary>
		private void SaveInfo(string fileName, Guid id)
		{
			if (this.SelectBasisInfo != null)
			{
				this.SelectBasisInfo.ID = id;
				this.SelectBasisInfo.FileName = fileName;
				if (string.IsNullOrWhiteSpace(((VerifyObject<BasisProductConfigInfo>)this.SelectBasisInfo).Error))
				{
					if (this.productBasis.SaveData(this.SelectBasisInfo))
					{
						MessageBoxHelper.ShowMessage("操作成功");
						return;
					}
					MessageBoxHelper.ShowMessage("操作失败");
					return;
				}
				else
				{
					MessageBoxHelper.ShowMessage(((VerifyObject<BasisProductConfigInfo>)this.SelectBasisInfo).Error);
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage("请填写产品信息");
			}
		}

		/// <summary>
		/// Builds the detail HTML from the selected template's Header, then only the img tags of
		/// detailConten, then Tail. All other markup and text is dropped. For example,
		/// "&lt;p&gt;a&lt;/p&gt;&lt;img src=x&gt;" with header H and tail T gives "H&lt;br
		/// /&gt;&lt;img src=x&gt;&lt;br /&gt;T&lt;br /&gt;". Header and tail stay empty when the
		/// file is missing or no Guid matches. SelectDetailTemplate must be set whenever the file
		/// exists.
		/// </summary>
		public string GetAliProductDetailContent(string detailConten)
		{
			string text = this.productBasis.TemplateSettingPath;
			string empty = string.Empty;
			string empty2 = string.Empty;
			if (File.Exists(text))
			{
				XmlDocument xmlDocument = new XmlDocument();
				// With no resolver, external DTDs and entities in the settings file are not
				// fetched.
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(this.productBasis.TemplateSettingPath);
				foreach (XmlNode xmlNode in xmlDocument.SelectSingleNode("Templates"))
				{
					XmlElement xmlElement = (XmlElement)xmlNode;
					if (xmlElement.GetElementsByTagName("Guid")[0].InnerText == this.SelectDetailTemplate.Guid)
					{
						empty = xmlElement.GetElementsByTagName("Header")[0].InnerText;
						empty2 = xmlElement.GetElementsByTagName("Tail")[0].InnerText;
						break;
					}
				}
			}
			Regex regex = new Regex("<img[^>]+>", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
			StringBuilder stringBuilder = new StringBuilder();
			if (regex.IsMatch(detailConten))
			{
				foreach (object obj in regex.Matches(detailConten))
				{
					Match match = (Match)obj;
					stringBuilder.Append(match.Groups[0].Value + "<br />");
				}
			}
			return empty + "<br />" + stringBuilder.ToString() + empty2 + "<br />";
		}

		/// <summary>
		/// Every template whose Default text is exactly "true" sets the selection, so with several
		/// defaults the last one wins. Each template element needs Default and Guid children, or
		/// the [0] lookup yields null and throws.
		/// </summary>
		public void LoadDefaultDetailTemplate()
		{
			if (File.Exists(this.productBasis.TemplateSettingPath))
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(this.productBasis.TemplateSettingPath);
				foreach (XmlNode node in xmlDocument.SelectSingleNode("Templates"))
				{
					XmlElement xe = (XmlElement)node;
					if (xe.GetElementsByTagName("Default")[0].InnerText == "true" && this.productBasis.TmeplateList != null)
					{
						this.SelectDetailTemplate = this.productBasis.TmeplateList.ToList<JSON.GTA.Entity.DetailTemplateEntity>().FirstOrDefault((JSON.GTA.Entity.DetailTemplateEntity p) => p.Guid == xe.GetElementsByTagName("Guid")[0].InnerText);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds TmeplateList from the settings file, with a placeholder entry first whose Guid
		/// is null and IsEmpty is true. A missing file leaves the list as it was. The current
		/// selection is kept by TemplateName and swapped for the new list's instance. If the name
		/// is gone, the default template is loaded instead.
		/// </summary>
		public void LoadForUpdateOradd()
		{
			string text = this.productBasis.TemplateSettingPath;
			if (!File.Exists(text))
			{
				return;
			}
			List<JSON.GTA.Entity.DetailTemplateEntity> list = new List<JSON.GTA.Entity.DetailTemplateEntity>();
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(text);
			foreach (XmlNode node in xmlDocument.SelectSingleNode("Templates"))
			{
				JSON.GTA.Entity.DetailTemplateEntity detailTemplateEntity = new JSON.GTA.Entity.DetailTemplateEntity();
				XmlElement xmlElement = (XmlElement)node;
				detailTemplateEntity.TemplateName = xmlElement.GetElementsByTagName("Name")[0].InnerText;
				detailTemplateEntity.Guid = xmlElement.GetElementsByTagName("Guid")[0].InnerText;
				detailTemplateEntity.IsEmpty = false;
				list.Add(detailTemplateEntity);
			}
			List<JSON.GTA.Entity.DetailTemplateEntity> list2 = new List<JSON.GTA.Entity.DetailTemplateEntity>();
			list2.Add(new JSON.GTA.Entity.DetailTemplateEntity
			{
				TemplateName = "请选择",
				Guid = null,
				IsEmpty = true
			});
			list2.AddRange(list);
			this.productBasis.TmeplateList = new ObservableCollection<JSON.GTA.Entity.DetailTemplateEntity>(list2);
			if (this.SelectDetailTemplate == null)
			{
				this.LoadDefaultDetailTemplate();
				return;
			}
			if (list.FirstOrDefault((JSON.GTA.Entity.DetailTemplateEntity p) => p.TemplateName == this.SelectDetailTemplate.TemplateName) == null)
			{
				this.LoadDefaultDetailTemplate();
				return;
			}
			if (this.productBasis.TmeplateList != null && this.productBasis.TmeplateList.Count != 0)
			{
				this.SelectDetailTemplate = this.productBasis.TmeplateList.FirstOrDefault((JSON.GTA.Entity.DetailTemplateEntity p) => p.TemplateName == this.SelectDetailTemplate.TemplateName);
			}
		}
    }
}
