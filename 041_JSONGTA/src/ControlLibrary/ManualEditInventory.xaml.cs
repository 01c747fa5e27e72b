/*
 * Dialog that changes one product's stock by a signed quantity the user types in. Ok_Click checks
 * the number, asks for confirmation worded as an increase or a decrease, marks the nested
 * ViewModel busy and runs EditInventory through ThreadProxy.Execute with DefaultCallBack.
 * EditInventory turns the quantity into a manual inventory entry and passes it to the InventoryBLL
 * supplied by the caller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    public partial class ManualEditInventory : BaseWindow
    {
        public ManualEditInventory(JSON.GTA.API.Contract.Product product, JSON.GTA.BLL.InventoryBLL bll)
        {
            this.InitializeComponent();
            this.DataContext = _viewModels = new ViewModel(product, bll);
            // A SKU longer than 15 characters is cut to its first 15 plus "..." in the title; for
            // example, a 20-character SKU shows 15 characters and the ellipsis.
            this.Title = (product.Sku.Length > 15 ? product.Sku.Substring(0, 15) + "..." : product.Sku) + " - 库存数量";
        }

        private ViewModel _viewModels;
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            int quantity;
            // Text that is not an int and the value 0 both fall through to the invalid-quantity
            // message.
            if (int.TryParse(txtQuantity.Text, out quantity) && quantity != 0)
            {
                string words;
                // The sign only selects the wording: 5 asks to add 5, and -5 asks to reduce by
                // Math.Abs(-5) = 5, while the signed value is what gets sent on.
                if (quantity > 0)
                {
                    words = string.Format("确定<B>增加 {0} </B>个库存数量?", quantity);
                
                }
                else
                {
                    words = string.Format("确定<B>减少 {0} </B>个库存数量?",Math.Abs(quantity));
                }
                if (MessageBoxHelper.ConfirmYesNo(words))
                {
                    _viewModels.IsWaiting = true;
                    _viewModels.WaitMessage = "正在修改...";
                    JSON.GTA.Utilities.ThreadProxy.Execute(_viewModels.EditInventory, quantity, DefaultCallBack);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入有效的数量值！");
            }

        }

        class ViewModel : INotifyPropertyChanged
        {
            #region
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            public ViewModel(JSON.GTA.API.Contract.Product product, JSON.GTA.BLL.InventoryBLL bll)
            {
                this.Product = product;
                this.BLL = bll;
            }

            private JSON.GTA.API.Contract.Product Product
            {
                get;
                set;
            }
            private JSON.GTA.BLL.InventoryBLL BLL
            {
                get;
                set;
            }

            /// <summary>
            /// Quantity keeps the user's sign, so a decrease reaches ManualInventory as a negative
            /// number; the entry is tagged MANUAL, uses a conversion ratio of 1 and takes SKU and
            /// unit cost from the product.
            /// </summary>
            public void EditInventory(int quantity)
            {
                InventoryEntity inventoryEntity = new InventoryEntity();
                inventoryEntity.Quantity = quantity;
                inventoryEntity.RefOrderType = ImportType.MANUAL;
                inventoryEntity.Sku = Product.Sku;
                inventoryEntity.ConversionRatio = 1;
                inventoryEntity.UnitCost = Product.UnitCost;
                inventoryEntity.ProductInfo = this.Product;

                this.BLL.ManualInventory(inventoryEntity);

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
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and reports false to the
            // caller.
            this.DialogResult = false;
        }

        /// <summary>
        /// Ends the busy state first; on error the dialog stays open for another try, and on
        /// success DialogResult true closes it.
        /// </summary>
        private void DefaultCallBack(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
        {
            _viewModels.IsWaiting = false;
            _viewModels.WaitMessage = string.Empty;

            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("修改成功！");
                    this.DialogResult = true;
                }

            }
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the quantity box once the window has loaded.
            this.txtQuantity.Focus();
        }
    }
}
