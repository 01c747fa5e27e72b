/*
 * Turns invoices into DHgate online logistics orders, one per package, and submits them. The
 * constructor builds the orders with receiver and product lines, then waits for the view's Loaded
 * event to fetch channels in the background. After the fetch, the user maps each shipping type to
 * a channel. Submitting serializes an order together with sender addresses read from two JSON
 * files, sends it through OrderBLL.CreadOrdert and stores the returned tracking number on the
 * package. The shop is kept in a static field, so the last constructed instance sets it for all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.DHGate.Views
{
	public class DHOnlineProductViewModels : INotifyPropertyChanged
	{
		private DHOnlineOrder[] _datas;
		public DHOnlineOrder[] Datas
		{
			get
			{
				return this._datas;
			}
			set
			{
				if (this._datas != value)
				{
					this._datas = value;
					this.OnPropertyChanged("Datas");
				}
			}
		}

		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private List<DHOrderChannel> _channels;
		public List<DHOrderChannel> Channels
		{
			get
			{
				return this._channels;
			}
			set
			{
				if (this._channels != value)
				{
					this._channels = value;
					this.OnPropertyChanged("Channels");
				}
			}
		}

		private bool _isWaiting;
		public bool IsWaiting
		{
			get { return _isWaiting; }
			set
			{
				if (_isWaiting != value)
				{
					_isWaiting = value;
					OnPropertyChanged("IsWaiting");
				}
			}
		}

		private string _waitMessage;
		public string WaitMessage
		{
			get { return _waitMessage; }
			set
			{
				if (_waitMessage != value)
				{
					_waitMessage = value;
					OnPropertyChanged("WaitMessage");
				}
			}
		}

		DHInvoice[] dHInvoices;

		OrderBLL orderBLL;
		/// <summary>
		/// Static and overwritten by every constructor. DataJson reads it to find the shop's
		/// Address folder.
		/// </summary>
		private static OnlineShop _currentShop;

		public DHOnlineProductViewModels(OnlineShop currentShop, SumbitLogistics dHOnlineProduct,
			DHInvoice[] dHInvoices)
		{
			this.dHInvoices = dHInvoices;
			_currentShop = currentShop;
			this.orderBLL = OrderBLL.CreateInstance(currentShop);
			Loaded();
			// Channel loading is deferred until the view raises Loaded.
			dHOnlineProduct.Loaded += createOrder_Loaded;
		}

		void createOrder_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			IsWaiting = true;
			WaitMessage = "正在获取渠道信息...";
			ThreadProxy.Execute<List<DHOrderChannel>>(orderBLL.GetDHChannel, ChannelcallbackMethod);
		}

		void ChannelcallbackMethod(ThreadProxyCallbackResult obj)
		{
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            } else {
                Channels = obj.Result as List<DHOrderChannel>;
                // The mapping prompt opens only when IsEmptyAndGreaterThanZero holds for the
                // fetched channels.
                if (Channels.IsEmptyAndGreaterThanZero()) MappingWays();
            }
            // The wait state is cleared on both the error path and the success path.
            IsWaiting = false;
            WaitMessage = string.Empty;
		}

		/// <summary>
		/// Asks the user to map each distinct shipping type among the orders to a channel name. A
		/// null result leaves every order's Channel unchanged.
		/// </summary>
		public void MappingWays()
		{
			var maps = BasicLibrary.UserInterfaceFactory.Common.Mapping(string.Format(Logistics.Formats.LogisticsWayMappingTitle,
				DisplayHelper.GetDisplayName(ShopType.DhGate), "DH线上物流"),
				Datas.Select(o => o.DHPackage.ShippingType).Distinct().ToArray(), Channels.Select(c => c.Name).ToArray());

			if (maps != null)
			{
				// First throws if a mapped name is missing from Channels.
				foreach (var order in Datas)
					order.Channel = Channels.First(p => p.Name == maps[order.DHPackage.ShippingType]);
			}
		}

		/// <summary>
		/// Builds one order per package of each invoice. Receiver fields come from the invoice, and
		/// CustomerOrderNo is the package id.
		/// </summary>
		public void Loaded()
		{
			List<DHOnlineOrder> dHOnlineOrderList = new List<DHOnlineOrder>();
			foreach (var tem in dHInvoices)
			{
				foreach (var temp in tem.ContainPackages)
				{
					DHOnlineOrder dHOnlineOrder = new DHOnlineOrder();
					dHOnlineOrder.DHPackage = temp;
					dHOnlineOrder.Firstname = tem.Receiver.FirstName;
					dHOnlineOrder.Email = tem.Receiver.Email;
					dHOnlineOrder.Lastname = tem.Receiver.LastName;
					dHOnlineOrder.Tel = tem.Receiver.Tel;
					dHOnlineOrder.CountryCode = tem.Receiver.Country;
					dHOnlineOrder.City = tem.Receiver.City;
					dHOnlineOrder.Address1 = tem.Receiver.AddressLine1;
					dHOnlineOrder.Address2 = tem.Receiver.AddressLine2;
					dHOnlineOrder.State = tem.Receiver.State;
					dHOnlineOrder.ZipCode = tem.Receiver.PostalCode;
					dHOnlineOrder.CustomerOrderNo = temp.PackageId.ToString();
					dHOnlineOrder.TrackingNumber = temp.TrackingNumber;
					List<DHOnlineProduct> dHOnlineProductList = new List<DHOnlineProduct>();
					foreach (var p in temp.ContainProducts)
					{
						// When the product lookup returns null, the names stay null and the weight
						// is 0.
						var product = orderBLL.GetProduct(p.OrderProduct.ProductId);
						DHOnlineProduct dHLinePproduct = new DHOnlineProduct();
						dHLinePproduct.NameCN = product?.Category?.NameCN;
						dHLinePproduct.NameEN = product?.Category?.Name;
						dHLinePproduct.ProductNo = p.OrderProduct.ProductId.ToString();
						dHLinePproduct.Quantity = p.OrderProduct.Quantity;
						dHLinePproduct.UnitPrice = p.OrderProduct.TargetPrice;
						// The line weight is the total for the quantity. Example: unit weight 0.2
						// with quantity 3 gives 0.6.
						dHLinePproduct.Weight = product == null ? 0 : product.Weight * p.OrderProduct.Quantity;
						dHOnlineProductList.Add(dHLinePproduct);
					}
					dHOnlineOrder.Product = new System.Collections.ObjectModel.ObservableCollection<DHOnlineProduct>(dHOnlineProductList);
					dHOnlineOrderList.Add(dHOnlineOrder);
				}
			}
			this.Datas = dHOnlineOrderList.ToArray();
		}

		public bool Submit(DHOnlineOrder order)
		{
			// IsWaiting wraps a synchronous call on the calling thread.
			IsWaiting = true;
			var result = submit(order);
			IsWaiting = false;
			return result;
		}

		private bool submit(DHOnlineOrder order)
		{
			// An order that was already submitted is skipped and still reports true. Failures show
			// up only as exceptions from DataJson or CreadOrdert.
			if (!order.IsSubmitted)
			{
				string dataJson = this.DataJson(order);
				// The tracking number is read from the "data" object of the response.
				JObject createJson = orderBLL.CreadOrdert(dataJson).Value<JObject>("data");

				var trackNo = createJson.Value<string>("trackno");
				var ref_numb = createJson.Value<string>("refnumb");

				order.DHPackage.TrackingNumber = trackNo;
				// The order is marked only after its tracking number is stored, so a call that
				// throws leaves it open for resubmission.
				order.IsSubmitted = true;
			}

			return true;
		}


		public string DataJson(DHOnlineOrder order)
		{

			// The Chinese file fills customsender and the English file fills sender. Both must
			// exist and deserialize to non-null, or submission throws.
			var addressDir = Path.Combine(_currentShop.GetShopDBPath(true), "Address");
			DHAddressInfo SendAdressCn = null;
			DHAddressInfo SendAdressEn = null;

			var pathCN = Path.Combine(addressDir, "SendAdressCn.txt");
			var pathEN = Path.Combine(addressDir, "SendAdressEn.txt");

			if (File.Exists(pathCN))
			{
				SendAdressCn = JsonConvert.DeserializeObject<DHAddressInfo>(File.ReadAllText(pathCN));
			}

			if (File.Exists(pathEN))
			{
				SendAdressEn = JsonConvert.DeserializeObject<DHAddressInfo>(File.ReadAllText(pathEN));
			}

			if (SendAdressCn == null || SendAdressEn == null)
			{
				throw new Exception("寄件人中英文地址填写异常或者未填写,请检查后提交!");
			}



			// Each product becomes an anonymous object whose property names are the request's
			// field names.
			var products = new System.Collections.ArrayList();
			foreach (var t in order.Product)
			{
				var p = new
				{
					quantity = t.Quantity,
					hscode = t.Hashcode,
					cn_name = t.NameCN,
					product_Weight = t.Weight,
					product_price = t.UnitPrice,
					product_id = t.ProductNo,
					en_name = t.NameEN
				};

				products.Add(p);
			}


			// Channel must already be set, by MappingWays or the view, because channel_id reads
			// it. The refund and collect_type enums are sent as their integer values.
			var S = new
			{
				order_no = order.CustomerOrderNo,
				customsender = new
				{
					customsender_special_number = "",
					customsender_city = SendAdressCn.SendCity,
					customsender_state = SendAdressCn.SendProvince,
					customsender_country = "",
					customsender_tel = SendAdressCn.SendTel,
					customsender_mobile = SendAdressCn.SendMobile,
					customsender_zipcode = SendAdressCn.SendPostCode,
					customsender_name = SendAdressCn.SendContact,
					customsender_street = SendAdressCn.SendAddress,
				},
				product = products,
				sender = new
				{
					sender_special_number = "",
					sender_city = SendAdressEn.SendCity,
					sender_state = SendAdressEn.SendProvince,
					sender_country = "",
					sender_tel = SendAdressEn.SendTel,
					sender_mobile = SendAdressEn.SendMobile,
					sender_zipcode = SendAdressEn.SendPostCode,
					sender_name = SendAdressEn.SendContact,
					sender_street = SendAdressEn.SendAddress,
				},
				orderRemark = order.Remark,
				refund = (int)order.IsRefund,
				collect_type = (int)order.CollectType,
				channel_id = order.Channel.ChannelId,
				isBattery = order.IsHasBattery == true ? 1 : 2,//1-含电 2-不含电
				receiver = new
				{
					firstname = order.Firstname,
					address1 = order.Address1,
					zipcode = order.ZipCode,
					lastname = order.Lastname,
					address2 = order.Address2,
					email = order.Email,
					state = order.State,
					country_code = order.CountryCode,
					city = order.City,
					tel = order.Tel
				}
			};

			// Every "&" in the serialized JSON, including inside values, becomes a space.
			return JsonConvert.SerializeObject(S).Replace("&", " ");
		}

		/// <summary>
		/// Orders are submitted in sequence, and the return value is that of the last one; an empty
		/// array returns false. An exception stops the loop, and orders already submitted keep
		/// IsSubmitted, so a retry skips them.
		/// </summary>
		public bool Submit(DHOnlineOrder[] orders)
		{
			var result = false;
			IsWaiting = true;
			foreach (var order in orders)
			{
				result = submit(order);
			}

			IsWaiting = false;
			return result;
		}
	}
}
