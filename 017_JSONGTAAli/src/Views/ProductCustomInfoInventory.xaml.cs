/*
 * Lists the products found in a set of Ali orders and lets the user edit each product's
 * declaration data (Chinese and English declared names, declared value, weight, unit cost,
 * remark), then writes it back to the product references, to the matching order lines and, on one
 * path, to the inventory declare store first. Each constructor builds a ViewModel, which loads
 * DataInfo rows on a background thread through ThreadProxy and publishes them through Datas when
 * LoadCallback runs. Button handlers check the rows with Verify, set IsWaiting and run the
 * ViewModel's save or refresh methods in the background, and their callbacks clear IsWaiting and
 * show any error. Bulk edit handlers change the Info of the selected rows in place. Closing the
 * window can trigger a save, and OnClosed sets IsClosed so that running loops stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Verification;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Ali;

namespace JSON.GTA.Ali.Views
{
	/// <summary>
	/// ProductCustomInfoInventory.xaml 的交互逻辑
	/// </summary>
	public partial class ProductCustomInfoInventory
	{
		#region DataInfo
		/// <summary>
		/// One editable row per distinct product. Its own properties are set only in the private
		/// constructor, and all edits go into the Info object.
		/// </summary>
		public class DataInfo : INotifyPropertyChanged
		{
			[NonSerialized]
			private PropertyChangedEventHandler _propertyChanged;

			public event PropertyChangedEventHandler PropertyChanged
			{
				add { this._propertyChanged += value; }
				remove { this._propertyChanged -= value; }
			}

			protected void OnPropertyChanged(string propertyName)
			{
				if (_propertyChanged != null)
					_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

			/// <summary>
			/// ProductImage is copied into both ProductImage and ImageUrl. A null info is replaced
			/// with an empty InventoryDeclareProduct, so the save, verify and bulk edit code can
			/// read and write Info without null checks.
			/// </summary>
			private DataInfo(long productId, string productName, string skuCode, string productImage, string url, bool onSale,InventoryDeclareProduct info, OnlineShop currentShop)
			{
				ProductId = productId;
				ProductName = productName;
				ProductImage = productImage;
				SkuCode = skuCode;
				ImageUrl = productImage;
				Url = url;
				OnSale = onSale;
				if (info == null)
					Info = new InventoryDeclareProduct();
				else
					Info = info;
				CurrentShop = currentShop;
			}

			public string ImageUrl { get; private set; }

			public string Url { get; private set; }

			public bool OnSale { get; private set; }

			public OnlineShop CurrentShop { get; private set; }

			public long ProductId { get; private set; }

			public string ProductName { get; private set; }

			public string ProductImage { get; private set; }

			public string SkuCode { get; private set; }

			public InventoryDeclareProduct Info { get; private set; }

			/// <summary>
			/// Flattens the lines of all orders and keeps the first line per ProductId that has a
			/// non-blank StoreCode. The StoreCode becomes SkuCode and is the key for loading saved
			/// declaration data. For example, two orders that both contain product 5 with store
			/// code "A" give one row. If the first line for a product has a blank code, a later
			/// line for the same product with a code is still added, because the duplicate check
			/// only looks at rows already added.
			/// </summary>
			public static DataInfo[] CreateInstances(AliOrder[] orders, OnlineShop currentShop)
			{
				List<DataInfo> instances = new List<DataInfo>();
				foreach (var product in orders.SelectMany(o => o.OrderProducts))
				{
                    if (!instances.Contains(tmp => tmp.ProductId == product.ProductID) && !string.IsNullOrWhiteSpace(product.StoreCode))
						instances.Add(new DataInfo(product.ProductID, product.ProductName, product.StoreCode, product.ProductImageUrl, product.ProductSnapUrl, true, InventoryDeclareBLL.EnsureInstance().GetDelareProduct(product.StoreCode),currentShop));
				}

				return instances.ToArray();
			}
		}
		#endregion

		#region ViewModel
		/// <summary>
		/// Bound as the window's DataContext. It holds the source orders, the loaded rows and the
		/// busy state, and it does the saving.
		/// </summary>
		private class ViewModel : INotifyPropertyChanged
		{
			private Action<string> _showMessage;
			private AliOrder[] _orders;

			#region private ViewModel(OnlineShop,Action<string>)
			/// <summary>
			/// Shared validation for the shop-based constructor. It requires both a shop and a
			/// message callback.
			/// </summary>
			private ViewModel(OnlineShop currentShop, Action<string> showMessage)
			{
				if (currentShop == null)
					throw new ArgumentNullException("productBLL");
				if (showMessage == null)
					throw new ArgumentNullException("showMessage");

				CurrentShop = currentShop;
				this._showMessage = showMessage;
				this.IsClosed = false;
			}
			#endregion

			#region Instance Constructor : ViewModel(AliOrder[],OnlineShop,Action<string>)
			/// <summary>
			/// Loads the rows for orders that all belong to one shop. CreateInstances runs on a
			/// background thread and gives every row this shop, and LoadCallback receives the
			/// array.
			/// </summary>
			public ViewModel(AliOrder[] orders, OnlineShop currentShop, Action<string> showMessage)
				: this(currentShop, showMessage)
			{
				if (orders == null || orders.Length == 0)
					throw new ArgumentNullException("products");
				if (currentShop == null)
					throw new ArgumentNullException("products");

				IsWaiting = true;
				_orders = orders;
				this.WaitMessage = lang.LoadingDatas;
				ThreadProxy.Execute<AliOrder[], OnlineShop, DataInfo[]>(DataInfo.CreateInstances, orders, currentShop, LoadCallback);
			} 
			#endregion

            /// <summary>
            /// Used when the orders may span several shops. CurrentShop stays null and showMessage
            /// is not checked here. Each row instead takes its shop from its own orders through
            /// LoadOrders.
            /// </summary>
            public ViewModel(AliOrder[] orders, Action<string> showMessage)
            {
                if (orders == null || orders.Length == 0)
                    throw new ArgumentNullException("AliOrders");
                this._showMessage = showMessage;
                this.IsClosed = false;
                IsWaiting = true;
                _orders = orders;
                this.WaitMessage = lang.LoadingDatas;

                ThreadProxy.Execute<AliOrder[], DataInfo[]>(LoadOrders, orders, LoadCallback);
            }

            #region 多线程异步加载订单数据
            /// <summary>
            /// Groups the orders by their CurrentShop and builds rows for each group separately.
            /// Example: two orders from shop X and one from shop Y lead to two CreateInstances
            /// calls. A product sold in both shops therefore yields one row per shop, because
            /// duplicates are only removed within one call.
            /// </summary>
            private DataInfo[] LoadOrders(AliOrder[] orders)
            {
                List<DataInfo> result = new List<DataInfo>();
                var _curShops = orders.GroupBy(o => o.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray());
                foreach (var shop in _curShops)
                {
                    result.AddRange(DataInfo.CreateInstances(shop.Value, shop.Key));
                }
                return result.ToArray();
            } 
            #endregion

			/// <summary>
			/// Set by the window's OnClosed. The save and refresh loops check it before each item
			/// and return early, so the remaining items are not processed.
			/// </summary>
			public bool IsClosed { get; set; }

			#region LoadCallback
			/// <summary>
			/// IsWaiting is cleared before the error check, so the busy state also ends when
			/// loading fails. In that case Datas keeps its previous value, which is null after
			/// construction.
			/// </summary>
			private void LoadCallback(ThreadProxyCallbackResult result)
			{
				IsWaiting = false;

				if (result.HasError)
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
					return;
				}
				Datas = (DataInfo[])result.Result;
			} 
			#endregion

			#region INotifyProperyChanged Members

            [NonSerialized]
			private PropertyChangedEventHandler _propertyChanged;

			public event PropertyChangedEventHandler PropertyChanged
			{
				add { this._propertyChanged += value; }
				remove { this._propertyChanged -= value; }
			}

			protected void OnPropertyChanged(string propertyName)
			{
				if (_propertyChanged != null)
					_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion

			#region Proeprties

			public OnlineShop CurrentShop { get; private set; }

			private DataInfo[] _datas;
			/// <summary>
			/// Only LoadCallback assigns this. The setter compares references and raises the change
			/// only when a new array is assigned.
			/// </summary>
			public DataInfo[] Datas
			{
				get { return _datas; }
				private set
				{
					if (_datas != value)
					{
						_datas = value;
						this.OnPropertyChanged("Datas");
					}
				}
			}

			private bool _isWaiting;
			/// <summary>
			/// Set true before each background job and set back to false by the callbacks.
			/// </summary>
			public bool IsWaiting
			{
				get { return _isWaiting; }
				set
				{
					if (_isWaiting != value)
					{
						_isWaiting = value;
						this.OnPropertyChanged("IsWaiting");
					}
				}
			}

			private string _waitMessage;
			/// <summary>
			/// Progress text shown while a background job runs. The save and refresh loops update
			/// it per item.
			/// </summary>
			public string WaitMessage
			{
				get { return _waitMessage; }
				set
				{
					if (_waitMessage != value)
					{
						_waitMessage = value;
						this.OnPropertyChanged("WaitMessage");
					}
				}
			}
			#endregion

			#region Save
			/// <summary>
			/// For each row, this writes the product reference, then copies the same data into
			/// every matching order line. The progress value is computed before item i is handled,
			/// so 4 rows show 0, 25, 50 and 75 percent. An exception stops the loop and reaches the
			/// ThreadProxy callback as the error.
			/// </summary>
			public void Save(DataInfo[] datas, bool isUpload)
			{
				for (int i = 0; i < datas.Length; i++)
				{
					if (this.IsClosed)
						return;
					this.WaitMessage = string.Format(lang.SaveProductCustomInfoToInventory, i * 100d / datas.Length);
					JSON.GTA.Ali.BLL.Product.SaveRefrence(datas[i].CurrentShop, datas[i].ProductId, ClassConvert(datas[i].Info), false);
					UpdateOrderProduct(datas[i].ProductId, datas[i].Info);
				}
			}
			#endregion

			#region SaveInventory
			/// <summary>
			/// Writes each row to the inventory declare store first. Only when AddOrUpdateProduct
			/// returns true does it also write the product reference and the order lines. A failing
			/// row does not stop the loop: its message with the SkuCode is collected, and all
			/// messages are thrown together at the end, joined by CRLF, for SaveCallback to show.
			/// </summary>
			public void SaveInventory(DataInfo[] datas, bool isUploadInventory)
			{
				List<string> errors = new List<string>();
				for (int i = 0; i < datas.Length; i++)
				{
					try
					{
						// Returning here also skips the final throw, so errors collected before
						// the window closed are not reported.
						if (this.IsClosed)
							return;
						this.WaitMessage = string.Format("正在保存到本地并上传到库存……", i * 100d / datas.Length);
                        if (InventoryDeclareBLL.EnsureInstance().AddOrUpdateProduct(datas[i].SkuCode, datas[i].Info))
                        {
                            JSON.GTA.Ali.BLL.Product.SaveRefrence(datas[i].CurrentShop, datas[i].ProductId, ClassConvert(datas[i].Info), false);
                            UpdateOrderProduct(datas[i].ProductId, datas[i].Info);
                        }
					}
					catch (Exception ex)
					{
						errors.Add(string.Format("商家编码:{0}，保存出错，错误信息：{1}", datas[i].SkuCode, ex.Message));
					}
				}

				if (errors.Count > 0)
					throw new Exception(string.Join("\r\n", errors.ToArray()));
			} 
			#endregion

			#region GetRefrenceFromInventory
			/// <summary>
			/// Overwrites six fields of each row's existing Info with fresh data from the inventory
			/// store, keyed by SkuCode. The Info object itself is kept, so the row keeps its
			/// identity. Any exception for a row is swallowed and that row is left unchanged.
			/// </summary>
			public void GetRefrenceFromInventory(DataInfo[] datas)
			{
				for (int i = 0; i < datas.Length; i++)
				{
					if (this.IsClosed)
						return;
					this.WaitMessage = string.Format(lang.AutoFillProductCustomForOnlineProcessMessage, i * 100d / datas.Length);
					try
					{
						InventoryDeclareProduct result = InventoryDeclareBLL.EnsureInstance().GetRfreshDelareProduct(datas[i].SkuCode);
						datas[i].Info.DeclaredNameCn = result.DeclaredNameCn;
						datas[i].Info.DeclaredNameEn = result.DeclaredNameEn;
						datas[i].Info.DeclaredValue = result.DeclaredValue;
						datas[i].Info.Remark = result.Remark;
						datas[i].Info.UnitCost = result.UnitCost;
						datas[i].Info.Weight = result.Weight;
					}
					catch { }
				}
			}
			#endregion

			#region GetAliOrder
			/// <summary>
			/// Returns every loaded order that has at least one line with this product id.
			/// </summary>
			private AliOrder[] GetAliOrder(long productId)
			{
				return this._orders.Where(t => t.OrderProducts.FirstOrDefault(to => to.ProductID == productId) != null).ToArray();
			}
			#endregion

			#region UpdateOrderProduct
			/// <summary>
			/// For each order that contains the product, every line with that id gets the
			/// declaration fields copied in and is then saved through the order BLL for that
			/// order's shop. It returns false in every case.
			/// </summary>
			private bool UpdateOrderProduct(long productId, InventoryDeclareProduct info)
			{
				var result = GetAliOrder(productId);

				if (result != null && result.Length > 0)
				{
					foreach (AliOrder aliOrder in result)
					{
						AliOrderProduct[] orderProducts = aliOrder.OrderProducts.Where(t => t.ProductID == productId).ToArray();
						if (orderProducts != null && orderProducts.Length > 0)
						{
							foreach (var orderProduct in orderProducts)
							{
								SetOrderProduct(orderProduct, info);

								JSON.GTA.Ali.BLL.Order.EnsureInstance(aliOrder.CurrentShop).UpdateOrderProduct(aliOrder, orderProduct);
							}
						}
					}
				}

				return false;
			}

			/// <summary>
			/// A null Weight or DeclaredValue becomes 0 on the order line. UnitCost is cast
			/// straight to double.
			/// </summary>
			private void SetOrderProduct(AliOrderProduct orderProduct, InventoryDeclareProduct info)
			{
				orderProduct.UnitCost = (double)info.UnitCost;
				orderProduct.ENDeclareName = info.DeclaredNameEn;
				orderProduct.CHDeclareName = info.DeclaredNameCn;
				orderProduct.Remark = info.Remark;
				orderProduct.DeclaredWeight = info.Weight.HasValue ? (double)info.Weight.Value : 0d;
				orderProduct.DeclaredValue = info.DeclaredValue.HasValue ? (double)info.DeclaredValue.Value : 0d;
			} 
			#endregion

			#region 类转换
			/// <summary>
			/// Maps the declaration fields onto a product reference. A null input yields a
			/// reference with default values. Verify also uses this to run validation.
			/// </summary>
			public AliProductRefrence ClassConvert(InventoryDeclareProduct inventoryPro)
			{
				AliProductRefrence info = new AliProductRefrence();
				if (inventoryPro != null)
				{
					info.CostPrice = inventoryPro.UnitCost;
					info.DeclarePrice = DecimalConvert(inventoryPro.DeclaredValue);
					info.DeclareWeight = DecimalConvert(inventoryPro.Weight);
					info.Remark = inventoryPro.Remark;
					info.TradeName = inventoryPro.DeclaredNameEn;
					info.TradeNameCN = inventoryPro.DeclaredNameCn;
				}
				return info;
			}

			/// <summary>
			/// Null becomes 0; otherwise the value is cast, for example 1.25m becomes 1.25.
			/// </summary>
			private double DecimalConvert(decimal? value)
			{
				double result = 0;
				if (value != null)
				{
					result = (double)value;
				}
				return result;
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// Assigned only outside design mode. In the designer it and the DataContext stay unset.
		/// </summary>
		private ViewModel _viewModel;
		/// <summary>
		/// Initializes a new instance of the <see cref="ProductCustomInfoInventory"/> class.
		/// </summary>
		private ProductCustomInfoInventory(ProductCustomInfoInventory.ViewModel viewModel)
		{
			InitializeComponent();
			if (!DesignerProperties.GetIsInDesignMode(this))
				this.DataContext = _viewModel = viewModel;
		}

		#region Instance Constructor : ProductCustomInfoInventory(AliOrder[],OnlineShop)
		/// <summary>
		/// Shop-based entry point. The ViewModel, and with it the background load, is created
		/// before this window's constructor body runs.
		/// </summary>
		public ProductCustomInfoInventory(AliOrder[] orders, OnlineShop currentShop)
			: this(new ViewModel(orders, currentShop, MessageBoxHelper.ShowMessage))
		{
		} 
		#endregion


        /// <summary>
        /// Multi-shop entry point. Each row takes its shop from its own orders.
        /// </summary>
        public ProductCustomInfoInventory(AliOrder[] orders)
            : this(new ViewModel(orders, MessageBoxHelper.ShowMessage))
        {
        }



		/// <summary>
		/// True until a save callback closes the window. Clearing it lets Close skip the exit
		/// prompt.
		/// </summary>
		private bool _isConfirmColse = true;
		/// <summary>
		/// Handles the three-way prompt. Cancel (null) keeps the window open. Yes always cancels
		/// this close, and if every row verifies it saves all rows in the background and
		/// SavedCloseCallback closes the window again. No closes without saving. If Verify fails
		/// after Yes, the window stays open.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (_isConfirmColse)
			{
				bool? result = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmIsSavedExit, null);
				if (result != null)
				{
					if (result.Value)
					{
						e.Cancel = true;
						if (this.Verify())
						{
							this._viewModel.IsWaiting = true;
							ThreadProxy.Execute<DataInfo[], bool>(this._viewModel.Save, _viewModel.Datas, false, SavedCloseCallback);
						}
					}
				}
				else
				{
					e.Cancel = true;
				}
			}

			base.OnClosing(e);
		}

		/// <summary>
		/// Tells any running save or refresh loop to stop at its next item.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			this._viewModel.IsClosed = true;
		}

		#region SelectAll_Click
		/// <summary>
		/// Mirrors the header checkbox onto the list selection.
		/// </summary>
		private void SelectAll_Click(object sender, RoutedEventArgs e)
		{
			if (((CheckBox)sender).IsChecked == true)
				this.listView.SelectAll();
			else
				this.listView.UnselectAll();
		} 
		#endregion

		#region CheckIsSelected
		/// <summary>
		/// Shows a notice and returns false when nothing is selected.
		/// </summary>
		private bool CheckIsSelected()
		{
			if (this.listView.SelectedItems.Count > 0)
				return true;

			MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
			return false;
		} 
		#endregion

		#region DefaultCallback
		/// <summary>
		/// Clears the busy state and shows any error, without the close prompt that SaveCallback
		/// adds.
		/// </summary>
		private void DefaultCallback(ThreadProxyCallbackResult result)
		{
			this._viewModel.IsWaiting = false;

			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}
		} 
		#endregion

		#region Save_Click
		/// <summary>
		/// Verifies and saves all rows, not just the selected ones.
		/// </summary>
		private void Save_Click(object sender, RoutedEventArgs e)
		{
			if (this.Verify() && MessageBoxHelper.Confirm(lang.ConfirmSaveAll))
			{
				this._viewModel.IsWaiting = true;
				ThreadProxy.Execute<DataInfo[], bool>(this._viewModel.Save, _viewModel.Datas, false, SaveCallback);
			}
		} 
		#endregion

		#region SaveInventory_Click
		/// <summary>
		/// Like Save_Click, but goes through the inventory store first via SaveInventory. All rows
		/// are used here too.
		/// </summary>
		private void SaveInventory_Click(object sender, RoutedEventArgs e)
		{
			if (this.Verify() && MessageBoxHelper.Confirm("保存所有信息并上传到本地"))
			{
				this._viewModel.IsWaiting = true;
				ThreadProxy.Execute<DataInfo[], bool>(this._viewModel.SaveInventory, _viewModel.Datas, true, SaveCallback);
			}
		} 
		#endregion

		#region Refresh_Click
		/// <summary>
		/// Handles the Click event of the Refresh control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void Refresh_Click(object sender, RoutedEventArgs e)
		{
			// Refreshes only the selected rows. Its callback only clears IsWaiting, because
			// per-row failures are already swallowed inside GetRefrenceFromInventory.
			if (this.CheckIsSelected())
			{
				if (this.Verify() && MessageBoxHelper.Confirm("是否从库存更新选中项"))
				{
					this._viewModel.IsWaiting = true;
					ThreadProxy.Execute<DataInfo[]>(this._viewModel.GetRefrenceFromInventory, this.SelectedItems, result =>
					{
						this._viewModel.IsWaiting = false;
						return;
					});
				}
			}
			else
			{
				MessageBoxHelper.ShowMessage("请选中操作项！");
			}
		} 
		#endregion

		#region SelectedItems
		/// <summary>
		/// The setter clears the current selection, then selects each given item; null leaves
		/// nothing selected.
		/// </summary>
		public DataInfo[] SelectedItems
		{
			get
			{
				return this.listView.GetSelectedItems<DataInfo>();
			}
			set
			{
				this.listView.SelectedItems.Clear();
				if (value != null)
				{
					foreach (var item in value)
					{
						this.listView.SelectedItems.Add(item);
					}
				}
			}
		} 
		#endregion

		#region SaveCallback
		/// <summary>
		/// On success it asks whether to close. Yes clears the prompt flag, so OnClosing does not
		/// ask again.
		/// </summary>
		private void SaveCallback(ThreadProxyCallbackResult result)
		{
			this._viewModel.IsWaiting = false;

			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}

			if (MessageBoxHelper.ConfirmYesNo(lang.ConfirmSaveSucceedIsClosed, null))
			{
				this._isConfirmColse = false;
				this.Close();
			}
		}

		/// <summary>
		/// Closes without asking, since the user already chose to save and exit. On error the
		/// window stays open.
		/// </summary>
		private void SavedCloseCallback(ThreadProxyCallbackResult result)
		{
			this._viewModel.IsWaiting = false;

			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
				return;
			}

			this._isConfirmColse = false;
			this.Close();
		} 
		#endregion

		#region Verify
		/// <summary>
		/// Checks every row in list order and stops at the first one whose converted reference has
		/// a non-blank Error. It selects and scrolls to that row, and the message shows its 1-based
		/// position, so the third row reports 3.
		/// </summary>
		private bool Verify()
		{
			for (int i = 0; i < this._viewModel.Datas.Length; i++)
			{
				VerifyObject<AliProductRefrence> temp = this._viewModel.ClassConvert(_viewModel.Datas[i].Info);
				if (!string.IsNullOrWhiteSpace(temp.Error))
				{
					this.listView.SelectedItem = this._viewModel.Datas[i];
					this.listView.ScrollIntoView(this._viewModel.Datas[i]);
					MessageBoxHelper.ShowMessage(string.Format(lang.ArticleNDataFillInTheWrong, i + 1));
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Exit_Click
		/// <summary>
		/// Goes through OnClosing, so the save prompt still applies.
		/// </summary>
		private void Exit_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		#endregion


		//批量调整申报价格
		private void AdjustDeclarePrice_Click(object sender, RoutedEventArgs e)
		{
            // The "Clear" command sets DeclaredValue to null on the selected rows. Any other
            // CommandParameter is mapped to an adjust way and applied by AdjustHelper.Calc to each
            // selected row with the entered number. Cancelling the input dialog changes nothing.
            if (CheckIsSelected())
            {
                string command = ((MenuItem)e.OriginalSource).CommandParameter.ToString();

                if (command == "Clear")
                {
                    if (MessageBoxHelper.Confirm(lang.ConfirmClearDeclarePrice))
                    {
                        var datas = this.listView.GetSelectedItems<DataInfo>();
                        foreach (var item in datas)
                        {
                            item.Info.DeclaredValue = null;
                        }
                    }
                    return;
                }
                var way = AdjustHelper.GetAdjustWay(command);
                double value = 0d;
                if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclarePriceTitle, AdjustHelper.GetAdjustWayTitle(way)), ref value))
                {
                    var datas = this.listView.GetSelectedItems<DataInfo>();
                    foreach (var item in datas)
                    {
                        item.Info.DeclaredValue = AdjustHelper.Calc(item.Info.DeclaredValue, way, value);
                    }
                }
            }
		}
		//批量调整申报重量
		private void AdjustDeclareWeight_Click(object sender, RoutedEventArgs e)
		{
            // Same flow as the price adjustment, but for Weight.
            if (CheckIsSelected())
            {
                string command = ((MenuItem)e.OriginalSource).CommandParameter.ToString();
                if (command == "Clear")
                {
                    if (MessageBoxHelper.Confirm(lang.ConfirmClearDeclareWeight))
                    {
                        var datas = this.listView.GetSelectedItems<DataInfo>();
                        foreach (var item in datas)
                        {
                            item.Info.Weight = null;
                        }
                    }
                    return;
                }

                var way = AdjustHelper.GetAdjustWay(command);
                double value = 0d;
                if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclareWeightTitle, AdjustHelper.GetAdjustWayTitle(way)), ref value))
                {
                    var datas = this.listView.GetSelectedItems<DataInfo>();
                    foreach (var item in datas)
                    {
                        // Weight is converted from decimal? to double? for Calc and back again.
                        // Unlike the price and cost calls, this one passes 3 as an extra argument.
                        item.Info.Weight = (decimal?)AdjustHelper.Calc((double?)item.Info.Weight, way, value, 3);
                    }
                }
            }
        }

        //批量调整商品成本
		private void AdjustCostPrice_Click(object sender, RoutedEventArgs e)
		{
            // Same flow again, for UnitCost.
            if (CheckIsSelected())
            {
                string command = ((MenuItem)e.OriginalSource).CommandParameter.ToString();
                if (command == "Clear")
                {
                    if (MessageBoxHelper.Confirm(lang.ConfirmClearCostPrice))
                    {
                        var datas = this.listView.GetSelectedItems<DataInfo>();
                        foreach (var item in datas)
                        {
                            // Clearing writes 0 instead of null, unlike the price and weight
                            // clears.
                            item.Info.UnitCost = 0m;
                        }
                    }
                    return;
                }

                var way = AdjustHelper.GetAdjustWay(command);

                double value = 0d;
                if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustCostPriceTitle, AdjustHelper.GetAdjustWayTitle(way)), ref value))
                {
                    var datas = this.listView.GetSelectedItems<DataInfo>();
                    foreach (var item in datas)
                    {
                        item.Info.UnitCost = AdjustHelper.Calc(item.Info.UnitCost, way, value).Value;
                    }
                }
            }
		}

        //批量调整中文报关品名
        private void AdjustTradeNameCN_Click(object sender, RoutedEventArgs e)
        {
            // The same entered text is written to every selected row. An empty entry sets empty
            // names.
            if (CheckIsSelected())
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog("请输入中文品名", ref value))
                {
                    var datas = this.listView.GetSelectedItems<DataInfo>();
                    foreach (var item in datas)
                    {
                        item.Info.DeclaredNameCn = value;
                    }
                }
            }

        }

        //批量调整英文报关品名
        private void AdjustTradeNameEN_Click(object sender, RoutedEventArgs e)
        {
            // Same as the Chinese name edit, but writes DeclaredNameEn.
            if (CheckIsSelected())
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog("请输入英文品名", ref value))
                {
                    var datas = this.listView.GetSelectedItems<DataInfo>();
                    foreach (var item in datas)
                    {
                        item.Info.DeclaredNameEn = value;
                    }
                }
            }
        }

        //批量查找替换产品品名
        private void FindAndReplaceName_Click(object sender, RoutedEventArgs e)
        {
            // A command of "EN" edits the English names; any other command edits the Chinese
            // names. The selection is copied before the dialog opens, so the rows that get edited
            // are the ones selected at that moment.
            if (CheckIsSelected())
            {
                string command = ((MenuItem)e.OriginalSource).CommandParameter.ToString();
                List<DataInfo> selectItems = new List<DataInfo>();
                foreach (DataInfo p in this.listView.SelectedItems)
                {
                    selectItems.Add(p);
                }
                FindAndReplace dialog = new FindAndReplace();//创建查找替换类
                dialog.Owner = this;
                if (dialog.ShowDialog() == true)
                {
                    foreach (DataInfo p in selectItems)
                    {
                        if (command == "EN")
                        {
                            p.Info.DeclaredNameEn = dialog.Executed(p.Info.DeclaredNameEn);
                        }
                        else
                        {
                            p.Info.DeclaredNameCn = dialog.Executed(p.Info.DeclaredNameCn);
                        }
                    }
                }
            }
        }
	}
}
