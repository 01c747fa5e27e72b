/*
 * Turns Wish invoices into a System.Data.DataSet with a Package table and a Product table for
 * printing. GetPrintDatas stores the shop in a static field, then PrintPackage.Builder walks the
 * invoices, copying receiver, shipping and sender fields into one PrintPackage per invoice and one
 * PrintProduct per order line, and working out declared names, values and weights through the
 * shop's declare setter. Each PrintProduct starts downloading its product image when it is
 * constructed. Builder then polls until every download callback has fired before returning both
 * arrays, which PrintHelperBase.CreateDataSet turns into tables linked by package id.
 */
using JSON.DataTableConverter;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace JSON.GTA.Wish.Print
{
	static class DataBuilder 
	{
		/// <summary>
		/// Set by GetPrintDatas before Builder runs and read by Builder to look up the declare
		/// setter; being static, it is shared by every call.
		/// </summary>
		private static JSON.GTA.Entity.OnlineShop currentShop;
		/// <summary>
		/// Builds the packages and, through the out parameter, the products in one pass, then hands
		/// both arrays to CreateDataSet as two builder items, packages first. setMessage may be
		/// null, in which case no progress is reported.
		/// </summary>
		public static System.Data.DataSet GetPrintDatas(JSON.GTA.Entity.OnlineShop CurrentShop,System.Collections.Generic.IEnumerable<JSON.GTA.Wish.Entity.WishInvoice>  datas,System.Action<string>  setMessage)
		{
			DataBuilder.currentShop = CurrentShop;
			DataBuilder.PrintProduct[] tempVar;
			DataBuilder.PrintPackage[] packages = DataBuilder.PrintPackage.Builder(datas, setMessage, out tempVar);
			System.Data.DataSet result = JSON.GTA.ControlLibrary.PrintHelperBase.CreateDataSet(new JSON.DataTableConverter.IBuilderItem[] {new JSON.DataTableConverter.BuilderItem<DataBuilder.PrintPackage> (packages), new JSON.DataTableConverter.BuilderItem<DataBuilder.PrintProduct> (tempVar)});

            return result;
		}

		#region PrintPackage
		/// <summary>
		/// One row of the Package table per invoice; each DataColumn attribute names the column the
		/// property fills. Builder is a member of this class, which is how it can assign the
		/// properties that have private setters.
		/// </summary>
		[DataTable("Package")]
		class PrintPackage 
		{
			/// <summary>
			/// Returns packages in input order and, through product, one flat array of every
			/// invoice's products in the same package and order sequence. The data sequence is
			/// enumerated twice, once to count it and once to build.
			/// </summary>
			public static DataBuilder.PrintPackage[] Builder(System.Collections.Generic.IEnumerable<JSON.GTA.Wish.Entity.WishInvoice>  data,System.Action<string>  setMessage,out DataBuilder.PrintProduct[]  product)
			{
				var countryCode = JSON.GTA.BLL.CountryCodeBll.EnsureInstance();
				// The declare setter is looked up for the shop passed to GetPrintDatas, while the
				// sender address below comes from AppContext.CurrentShop; all three lookups are
				// done once and reused for every invoice.
				var declareSetterInfo = JSON.GTA.BLL.SettingBLL.CreateInstance().GetDeclareSetter(DataBuilder.currentShop);
				JSON.GTA.Entity.Addresser defaultAddress = JSON.GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
				var packages = new System.Collections.Generic.List<DataBuilder.PrintPackage>();
				var products = new System.Collections.Generic.List<DataBuilder.PrintProduct>();
				int i = 1;
				int count = System.Linq.Enumerable.Count(data);
				foreach(JSON.GTA.Wish.Entity.WishInvoice w in data)
				{
					// Progress carries a 1-based position and the total, e.g. the third of ten
					// invoices reports 3/10; the counter only advances when a callback is given.
					if(setMessage != null)
					{
						setMessage.Invoke(string.Format("正在加载数据 {0}/{1}.....", i, count));
						i++;
					}
					// Several columns take the same invoice value under two names (Province and
					// StateOrPRovince, Zip and PostalCode, Freight and ShippingCost, PostAccountId
					// and PostAccountID). BeginDate and Sku come from the first order, so
					// OrderList needs at least one entry. OrderIDs joins the order ids with
					// commas, e.g. A1 and B2 give "A1,B2", and WPackageCode prefixes the package
					// id, e.g. 123 gives "W123".
					var package = new DataBuilder.PrintPackage();
					package.PackageCode = w.PackageID;
					package.OrderIDs = string.Join(",", System.Linq.Enumerable.Select(w.OrderList, (JSON.GTA.Wish.Entity.WishOrder o) =>
					{
						return o.OrderID;
					}));
					package.BeginDate = w.OrderList[0].OrderTime;
					package.ContactName = w.Receiver.ReceiverName;                    
					package.Province = w.Receiver.State;
					package.City = w.Receiver.City;
					package.Zip = w.Receiver.ZipCode;
					package.Tel = w.Receiver.PhoneNumber;
					package.Logistics = w.ShippingProvider;
					package.Buyer = w.Receiver.ReceiverName;
					package.CountryCode = w.Receiver.Country;
					package.TotalPrice = w.TotalCost;
					package.Freight = w.ShippingCost;
					package.ShippingCost = w.ShippingCost;
					package.PostAccountId = w.PostAccountId;
					package.Sku = w.OrderList[0].SKU;
					package.WPackageCode = string.Format("W{0}", w.PackageID);
					package.PackageID = w.PackageID;
					package.CityName = w.Receiver.City;
					package.Name = w.Receiver.ReceiverName;
					package.PostalCode = w.Receiver.ZipCode;
					package.Phone = w.Receiver.PhoneNumber;
					package.StateOrPRovince = w.Receiver.State;
					package.Street1 = w.Receiver.Street1;
					package.Street2 = w.Receiver.Street2;
					package.UpdateTime = w.LocalUpdateTime;
					package.TrackingNumber = w.TrackingNumber;
					package.ShippingType = w.ShippingProvider;
					package.ShipNote = w.ShipNote;
					package.ShippingDate = w.ShippingDate;
					package.ShippingPrice = w.Shipping;
					package.OrderNo = w.InvoiceSeqID;
					package.Weight = new double?(w.Weight);
					package.Quantity = w.Quantity;
					package.LocalRemark = w.LocalRemark;
					package.PostAccountID = w.PostAccountId;
					package.PostAccountName = w.PostAccountName;
					package.PostAccountAddress = w.PostAccountAddress;
					package.ReturnPostOffice = w.ReturnPostOffice;
					package.Country = w.Receiver.Country;
					package.CountryCN = w.Receiver.CountryCnName;
					package.CountryName = w.Receiver.CountryName;
					package.OwnerShop = w.ShopName;
					// Partitions are filled only when the receiver's country is found in the
					// country table; otherwise both columns stay null.
					JSON.GTA.Entity.CountryCode code = countryCode[w.Receiver.Country];
					if(code != null)
					{
						package.PostNormalPartition = code.EmsNormalPartition.ToString();
						package.PostRegisteredPartition = code.EmsRegisteredPartition.ToString();
					}
					// Without a default sender address only SenderName gets a placeholder text and
					// every other sender column stays null; with one, SenderAddress and
					// SenderStreet both take its Address.
					if(defaultAddress == null)
					{
						package.SenderName = "请先设置寄件人信息";
					}
					else
					{
						package.SenderName = defaultAddress.Name;
						package.SenderAddress = defaultAddress.Address;
						package.SenderMobile = defaultAddress.Mobile;
						package.SenderTel = defaultAddress.Tel;
						package.SenderZip = defaultAddress.Zip;
						package.SenderCity = defaultAddress.City;
						package.SenderCountry = defaultAddress.Country;
						package.SenderFax = defaultAddress.Fax;
						package.SenderProvince = defaultAddress.Province;
						package.SenderStreet = defaultAddress.Address;
					}
					// These accumulators restart for each invoice, while products keeps growing
					// across all invoices.
					System.Collections.Generic.List<string> enNames = new System.Collections.Generic.List<string>();
					System.Collections.Generic.List<string> cnNames = new System.Collections.Generic.List<string>();
					double weight = 0;
					double totalDeclarePrice = 0;
					int totalDeclarenum = 0;
					int orderQuantity = package.Quantity;
					string localRemark = string.Empty;
					// Each order becomes a declare entry whose declared price falls back to the
					// order's Price and whose declared weight falls back to 0.1, e.g. an order
					// with no DeclareWeight enters with 0.1.
					var orders = new System.Collections.Generic.List<JSON.GTA.Entity.DeclareSetterInfo.CalculationDeclare<JSON.GTA.Wish.Entity.WishOrder>>();
					foreach(JSON.GTA.Wish.Entity.WishOrder o2 in w.OrderList)
					{
						orders.Add(new JSON.GTA.Entity.DeclareSetterInfo.CalculationDeclare<JSON.GTA.Wish.Entity.WishOrder>
						{
							Parameter = o2,
							CHDeclareName = o2.DeclareTradeNameCN,
							ENDeclareName = o2.DeclareTradeName,
							DeclaredValue = ((o2.DeclarePrice != null) ? o2.DeclarePrice.Value : o2.Price),
							DeclaredWeight = ((o2.DeclareWeight != null) ? o2.DeclareWeight.Value : 0.1),
							Number = o2.Quantity,
							Sku = o2.SKU
						});
					}
					// The whole list goes in at once; names, values, weights and numbers below are
					// read from these entries after the call rather than from the orders, so
					// whatever the call leaves there is what gets printed.
					declareSetterInfo.GetDeclareValue(orders, true);
					// Marks where this invoice's products start in the shared list, so the weight
					// rescale below only touches them.
					int firstProductIndex = products.Count;
					foreach(JSON.GTA.Entity.DeclareSetterInfo.CalculationDeclare<JSON.GTA.Wish.Entity.WishOrder> o3 in orders)
					{
						JSON.GTA.Wish.Entity.WishOrder o4 = o3.Parameter;
						// The constructor appends this order's "SKU * quantity ; " to localRemark
						// and starts the image download, e.g. SKUs A with 2 and B with 1 build "A
						// * 2 ; B * 1 ; ".
						var printProduct = new DataBuilder.PrintProduct(package.PackageID, o4, ref localRemark);
						printProduct.TradeName = o3.ENDeclareName;
						printProduct.TradeNameCN = o3.CHDeclareName;
						printProduct.DeclarePrice = o3.DeclaredValue;
						printProduct.DeclareWeight = o3.DeclaredWeight;
						printProduct.DeclareNumber = o3.Number;
						printProduct.InventoryName = o4.InventoryName;
						printProduct.InventoryPositions = o4.InventoryPositions;
						printProduct.InventoryProperties = o4.InventoryProperties;
						printProduct.InventoryRemark = o4.InventoryRemark;
						// Weight keeps the declared weight as it stands here; only DeclareWeight
						// is rescaled later, so the two columns can differ.
						printProduct.Weight = printProduct.DeclareWeight;
						products.Add(printProduct);
						// One entry's values are added per order: DeclaredValue and DeclaredWeight
						// are added as they are, not multiplied by Number, which is summed on its
						// own.
						totalDeclarenum += o3.Number;
						totalDeclarePrice += o3.DeclaredValue;
						weight += o3.DeclaredWeight;
						enNames.Add(o3.ENDeclareName);
						cnNames.Add(o3.CHDeclareName);
					}
					package.SkuToString = localRemark;
					package.TradeName = declareSetterInfo.GetTradeName(enNames);
					package.TradeNameCN = declareSetterInfo.GetTradeNameCN(cnNames);
					package.DeclareValue = totalDeclarePrice;
					package.DeclareWeight = weight;
					package.Quantity = orderQuantity;
					package.DeclareNumber = totalDeclarenum;
					// When the invoice has a recorded weight, the package declare weight comes
					// from it through GetDeclareWeight, and each product's DeclareWeight is scaled
					// by the ratio of that value to the summed weight. E.g. products at 0.1 and
					// 0.3 (sum 0.4) with a package result of 0.8 give pv 2 and products at 0.2 and
					// 0.6. Without a recorded weight the package keeps the summed declared weight
					// and products stay unchanged.
					bool changeValue = false;
					if(w.Weight > 0)
					{
						changeValue = true;
						package.DeclareWeight = declareSetterInfo.GetDeclareWeight(w.Weight);
					}
					if(changeValue)
					{
						double pv = package.DeclareWeight / weight;
						foreach(DataBuilder.PrintProduct p in System.Linq.Enumerable.Skip(products, firstProductIndex))
						{
							p.DeclareWeight *= pv;
						}
					}
					packages.Add(package);
				}
				// Blocks the calling thread, polling every 50 ms, until every product's
				// DownloadCallback has set IsDownloaded; products whose image failed also count,
				// since the callback sets the flag in a finally block.
				while(products.Contains((DataBuilder.PrintProduct p) => !p.IsDownloaded))
				{
					Thread.Sleep(50);
				}
				// Products are handed out only after the wait, so the image columns are filled
				// wherever a download succeeded.
				product = products.ToArray();
				return packages.ToArray();
			}
			[DataColumn("PackageCode", false)]
			public string PackageCode
			{
				get;
				set;
			}
			[DataColumn("WPackageCode", false)]
			public string WPackageCode
			{
				get;
				set;
			}
			[DataColumn("Sku", false)]
			public string Sku
			{
				get;
				set;
			}
			[DataColumn("OrderIDs", false)]
			public string OrderIDs
			{
				get;
				set;
			}
			[DataColumn("BeginDate", false)]
			public DateTime BeginDate
			{
				get;
				set;
			}
			[DataColumn("ContactName", false)]
			public string ContactName
			{
				get;
				set;
			}
			[DataColumn("PayDate", false)]
			public DateTime PayDate
			{
				get;
				set;
			}
			[DataColumn("OrderNo", false)]
			public long OrderNo
			{
				get;
				set;
			}
			[DataColumn("PackageID", false)]
			public string PackageID
			{
				get;
				set;
			}
			[DataColumn("Province", false)]
			public string Province
			{
				get;
				set;
			}
			[DataColumn("City", false)]
			public string City
			{
				get;
				set;
			}
			[DataColumn("Zip", false)]
			public string Zip
			{
				get;
				set;
			}
			[DataColumn("Tel", false)]
			public string Tel
			{
				get;
				set;
			}
			[DataColumn("Mobile", false)]
			public string Mobile
			{
				get;
				set;
			}
			[DataColumn("Fax", false)]
			public string Fax
			{
				get;
				set;
			}
			[DataColumn("Logistics", false)]
			public string Logistics
			{
				get;
				set;
			}
			[DataColumn("ExpiredDate", false)]
			public DateTime ExpiredDate
			{
				get;
				set;
			}
			[DataColumn("Buyer", false)]
			public string Buyer
			{
				get;
				set;
			}
			[DataColumn("Email", false)]
			public string Email
			{
				get;
				set;
			}
			[DataColumn("CountryCode", false)]
			public string CountryCode
			{
				get;
				set;
			}
			[DataColumn("TotalPrice", false)]
			public double TotalPrice
			{
				get;
				set;
			}
			[DataColumn("SendOutLogistics", false)]
			public string SendOutLogistics
			{
				get;
				set;
			}
			[DataColumn("Freight", false)]
			public double? Freight
			{
				get;
				set;
			}
			[DataColumn("ShippingCost", false)]
			public double? ShippingCost
			{
				get;
				set;
			}
			[DataColumn("PostAccountId", false)]
			public string PostAccountId
			{
				get;
				set;
			}
			[DataColumn("Seller", false)]
			public string Seller
			{
				get;
				set;
			}
			[DataColumn("SellerPhone", false)]
			public string SellerPhone
			{
				get;
				set;
			}
			[DataColumn("IntlShippingWayName", false)]
			public string IntlShippingWayName
			{
				get;
				set;
			}
			[DataColumn("IntlWarehouse", false)]
			public string IntlWarehouse
			{
				get;
				set;
			}
			[DataColumn("HasBattery", false)]
			public bool HasBattery
			{
				get;
				set;
			}
			[DataColumn("AdjustPrice", false)]
			public double AdjustPrice
			{
				get;
				set;
			}
			[DataColumn("InlandTrackingNumber", false)]
			public string InlandTrackingNumber
			{
				get;
				set;
			}
			[DataColumn("UpdateTime", false)]
			public DateTime UpdateTime
			{
				get;
				private set;
			}
			[DataColumn("ShippingType", false)]
			public string ShippingType
			{
				get;
				set;
			}
			[DataColumn("TrackingNumber", false)]
			public string TrackingNumber
			{
				get;
				set;
			}
			[DataColumn("ShipNote", false)]
			public string ShipNote
			{
				get;
				set;
			}
			[DataColumn("ShippingDate", false)]
			public DateTime? ShippingDate
			{
				get;
				set;
			}
			[DataColumn("ShippingPrice", false)]
			public double? ShippingPrice
			{
				get;
				set;
			}
			[DataColumn("Name", false)]
			public string Name
			{
				get;
				private set;
			}
			[DataColumn("PostalCode", false)]
			public string PostalCode
			{
				get;
				private set;
			}
			[DataColumn("CityName", false)]
			public string CityName
			{
				get;
				private set;
			}
			[DataColumn("Country", false)]
			public string Country
			{
				get;
				private set;
			}
			[DataColumn("CountryName", false)]
			public string CountryName
			{
				get;
				private set;
			}
			[DataColumn("PostNormalPartition", false)]
			public string PostNormalPartition
			{
				get;
				set;
			}
			[DataColumn("PostRegisteredPartition", false)]
			public string PostRegisteredPartition
			{
				get;
				set;
			}
			[DataColumn("Phone", false)]
			public string Phone
			{
				get;
				private set;
			}
			/// <summary>
			/// The column is named StateOrProvince, which differs from the property's spelling.
			/// </summary>
			[DataColumn("StateOrProvince", false)]
			public string StateOrPRovince
			{
				get;
				private set;
			}
			[DataColumn("Street", false)]
			public string Street
			{
				get;
				private set;
			}
			[DataColumn("Street1", false)]
			public string Street1
			{
				get;
				private set;
			}
			[DataColumn("Street2", false)]
			public string Street2
			{
				get;
				private set;
			}
			[DataColumn("PostAccountID", false)]
			public string PostAccountID
			{
				get;
				private set;
			}
			[DataColumn("PostAccountName", false)]
			public string PostAccountName
			{
				get;
				private set;
			}
			[DataColumn("PostAccountAddress", false)]
			public string PostAccountAddress
			{
				get;
				private set;
			}
			[DataColumn("ReturnPostOffice", false)]
			public string ReturnPostOffice
			{
				get;
				private set;
			}
			/// <summary>
			/// The invoice weight as recorded; unlike DeclareWeight it is not passed through
			/// GetDeclareWeight.
			/// </summary>
			[DataColumn("Weight", false)]
			public double? Weight
			{
				get;
				set;
			}
			[DataColumn("Quantity", false)]
			public int Quantity
			{
				get;
				set;
			}
			[DataColumn("CountryCN", false)]
			public string CountryCN
			{
				get;
				private set;
			}
			[DataColumn("SenderName", false)]
			public string SenderName
			{
				get;
				set;
			}
			[DataColumn("SenderAddress", false)]
			public string SenderAddress
			{
				get;
				set;
			}
			[DataColumn("SenderZip", false)]
			public string SenderZip
			{
				get;
				set;
			}
			[DataColumn("SenderTel", false)]
			public string SenderTel
			{
				get;
				set;
			}
			[DataColumn("SenderMobile", false)]
			public string SenderMobile
			{
				get;
				set;
			}
			[DataColumn("SenderCountry", false)]
			public string SenderCountry
			{
				get;
				set;
			}
			[DataColumn("SenderFax", false)]
			public string SenderFax
			{
				get;
				set;
			}
			[DataColumn("SenderProvince", false)]
			public string SenderProvince
			{
				get;
				set;
			}
			[DataColumn("SenderCity", false)]
			public string SenderCity
			{
				get;
				set;
			}
			[DataColumn("SenderStreet", false)]
			public string SenderStreet
			{
				get;
				set;
			}
			[DataColumn("LocalRemark", false)]
			public string LocalRemark
			{
				get;
				private set;
			}
			[DataColumn("TradeName", false)]
			public string TradeName
			{
				get;
				set;
			}
			[DataColumn("TradeNameCN", false)]
			public string TradeNameCN
			{
				get;
				set;
			}
			[DataColumn("DeclareValue", false)]
			public double DeclareValue
			{
				get;
				set;
			}
			[DataColumn("DeclareWeight", false)]
			public double DeclareWeight
			{
				get;
				set;
			}
			/// <summary>
			/// Sum of the declare entries' Number values for the package.
			/// </summary>
			[DataColumn("DeclareNumber", false)]
			public double DeclareNumber
			{
				get;
				set;
			}
			[DataColumn("OwnerShop", false)]
			public string OwnerShop
			{
				get;
				set;
			}
			/// <summary>
			/// Concatenation of every product's "SKU * quantity ; " text for the package.
			/// </summary>
			[DataColumn("SkuToString", false)]
			public string SkuToString
			{
				get;
				set;
			}
		}
		#endregion
		#region PrintProduct
		/// <summary>
		/// One row of the Product table per order; the DataRelation ties each row to its Package
		/// row by PackageId.
		/// </summary>
		[DataTable("Product"), DataRelation("ProductRefPackage", "Package", "PackageId", "PackageId")]
		class PrintProduct 
		{
			/// <summary>
			/// Copies the order's fields, sets both PackageID and PackageId to the package id, and
			/// starts an image download whose callback fills the image columns. SkuToString is
			/// passed by ref so successive products of one package append to the same text.
			/// </summary>
			public PrintProduct(string packageID,JSON.GTA.Wish.Entity.WishOrder order,ref string SkuToString)
			{
				this.ProductID = order.ProductID;
				this.OrderID = order.OrderID;
				this.PackageId = packageID;
				this.ProductName = order.ProductName;
				this.Sku = order.SKU;
				this.Size = order.Size;
				this.Color = order.Color;
				this.Price = order.Price;
				this.TotalPrice = order.OrderTotal;
				this.Quantity = order.Quantity;
				double? shipping = order.Shipping;
				// A missing Shipping counts as 0, e.g. OrderTotal 12.5 with no shipping gives
				// TotalPriceAndFreight 12.5, and with shipping 3 gives 15.5.
				this.Freight = ((shipping != null) ? shipping.GetValueOrDefault() : 0d);
				this.TotalPriceAndFreight = this.TotalPrice + this.Freight;
				this.PackageID = packageID;
				this.Name = order.ProductName;
				this.StoreCode = order.SKU;
				this.Properties = order.SkuDisplayText;
				this.Remark = order.ShipNote;
				this.Logistics = order.ShippingProvider;
				this.OrderIDs = order.OrderID;
				this.VariantID = order.VariantID;
				// Cleared before the download starts, so even a callback that runs during Download
				// leaves the flag true.
				this.IsDownloaded = false;
				SkuToString = SkuToString + this.StoreCode + " * " + this.Quantity.ToString() + " ; ";
                JSON.GTA.Caching.ImageDownloader.Download(order.ProductImageUrl, new System.Action<JSON.GTA.Caching.ImageDownlaodResult> ( this.DownloadCallback ), null);
			}
			/// <summary>
			/// Only an error-free result with an existing local file fills ProductImage and
			/// Picture, each with its own read of the file's bytes; otherwise both stay null. The
			/// finally block marks the product downloaded in every case, including when reading the
			/// file throws, and that is what lets the wait in Builder end.
			/// </summary>
			private void DownloadCallback(JSON.GTA.Caching.ImageDownlaodResult result)
			{
				try
				{
                    if (result.Error == null && !string.IsNullOrEmpty(result.LocalFile) && System.IO.File.Exists(result.LocalFile))
					{
						this.ProductImage = System.IO.File.ReadAllBytes(result.LocalFile);
						this.Picture = System.IO.File.ReadAllBytes(result.LocalFile);
					}
				}
				finally
				{
					this.IsDownloaded = true;
				}
			}
			[DataColumn("OrderIDs", false)]
			public string OrderIDs
			{
				get;
				set;
			}
			[DataColumn("Picture", false)]
			public byte[] Picture
			{
				get;
				set;
			}
			[DataColumn("PackageID", false)]
			public string PackageID
			{
				get;
				private set;
			}
			[DataColumn("Name", false)]
			public string Name
			{
				get;
				set;
			}
			[DataColumn("Unit", false)]
			public string Unit
			{
				get;
				set;
			}
			[DataColumn("StoreCode", false)]
			public string StoreCode
			{
				get;
				set;
			}
			[DataColumn("Properties", false)]
			public string Properties
			{
				get;
				set;
			}
			[DataColumn("Remark", false)]
			public string Remark
			{
				get;
				set;
			}
			[DataColumn("Logistics", false)]
			public string Logistics
			{
				get;
				set;
			}
			/// <summary>
			/// Taken from the declare entry's Number after GetDeclareValue, not from the order.
			/// </summary>
			[DataColumn("DeclareNumber", false)]
			public int DeclareNumber
			{
				get;
				set;
			}
			[DataColumn("DeclarePrice", false)]
			public double DeclarePrice
			{
				get;
				set;
			}
			[DataColumn("DeclareWeight", false)]
			public double DeclareWeight
			{
				get;
				set;
			}
			[DataColumn("VariantID", false)]
			public string VariantID
			{
				get;
				set;
			}
			[DataColumn("ProductID", false)]
			public string ProductID
			{
				get;
				set;
			}
			[DataColumn("OrderID", false)]
			public string OrderID
			{
				get;
				set;
			}
			/// <summary>
			/// Holds the same value as PackageID; the relation on this class is declared on this
			/// PackageId column.
			/// </summary>
			[DataColumn("PackageId", false)]
			public string PackageId
			{
				get;
				private set;
			}
			/// <summary>
			/// Filled, like Picture, only by DownloadCallback.
			/// </summary>
			[DataColumn("Image", false)]
			public byte[] ProductImage
			{
				get;
				private set;
			}
			[DataColumn("ProductName", false)]
			public string ProductName
			{
				get;
				private set;
			}
			[DataColumn("Size", false)]
			public string Size
			{
				get;
				private set;
			}
			[DataColumn("Color", false)]
			public string Color
			{
				get;
				private set;
			}
			[DataColumn("SKU", false)]
			public string Sku
			{
				get;
				private set;
			}
			[DataColumn("TradeName", false)]
			public string TradeName
			{
				get;
				set;
			}
			[DataColumn("TradeNameCN", false)]
			public string TradeNameCN
			{
				get;
				set;
			}
			[DataColumn("Price", false)]
			public double Price
			{
				get;
				set;
			}
			[DataColumn("Weight", false)]
			public double Weight
			{
				get;
				set;
			}
			[DataColumn("TotalPrice", false)]
			public double TotalPrice
			{
				get;
				private set;
			}
			/// <summary>
			/// Carries no DataColumn attribute, unlike the other properties here; Builder polls it
			/// to learn that the download callback has run.
			/// </summary>
			public bool IsDownloaded
			{
				get;
				private set;
			}
			[DataColumn("Quantity", false)]
			public int Quantity
			{
				get;
				private set;
			}
			[DataColumn("Freight", false)]
			public double Freight
			{
				get;
				private set;
			}
			[DataColumn("TotalPriceAndFreight", false)]
			public double TotalPriceAndFreight
			{
				get;
				private set;
			}
			[DataColumn("InventoryPositions", false)]
			public string InventoryPositions
			{
				get;
				set;
			}
			[DataColumn("InventoryName", false)]
			public string InventoryName
			{
				get;
				set;
			}
			[DataColumn("InventoryProperties", false)]
			public string InventoryProperties
			{
				get;
				set;
			}
			[DataColumn("InventoryRemark", false)]
			public string InventoryRemark
			{
				get;
				set;
			}
		}
		#endregion

	}
}
