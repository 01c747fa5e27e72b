using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The other merchant codes (aliases and combinations) of one inventory product, as
    /// VirtualSkuList lists them and VirtualSkuEdit saves one. Load reads them off the server on a
    /// worker thread; Update/Delete run on the caller's thread (the windows call them through
    /// ThreadProxy).
    /// </summary>
    public class VirtualSkuViewModel : ProcessViewModelBase
    {
        private readonly InventoryBLL _bll;
        private ObservableCollection<VirtualSku> _virtualSkuList = new ObservableCollection<VirtualSku>();
        private string _errorMessage;

        public VirtualSkuViewModel(InventoryBLL bll, Product product)
        {
            _bll = bll;
            Product = product;
            Load();
        }

        public Product Product { get; private set; }

        /// <summary>
        /// The product's codes except its own primary one.
        /// </summary>
        public ObservableCollection<VirtualSku> VirtualSkuList
        {
            get { return _virtualSkuList; }
            private set
            {
                _virtualSkuList = value;
                OnPropertyChanged("VirtualSkuList");
            }
        }

        /// <summary>
        /// Why the last save did not go through; empty when it did.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        public void Load()
        {
            IsWaiting = true;
            WaitMessage = "正在加载……";
            ThreadProxy.Execute(() => _bll.GetVirtualSkuList(Product.Id), result =>
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                var skus = result.Result as VirtualSku[] ?? new VirtualSku[0];
                VirtualSkuList = new ObservableCollection<VirtualSku>(skus.Where(s => !s.IsPrimarySku));
            });
        }

        /// <summary>
        /// Saves a new or changed code of this product. A code another product already uses is
        /// refused with ErrorMessage set.
        /// </summary>
        public bool UpdateAndAddVirtualSku(VirtualSku virtualSku)
        {
            ErrorMessage = string.Empty;
            virtualSku.ProductId = Product.Id;
            bool isNew = virtualSku.Id == 0;
            if (isNew && _bll.IsExistSku(virtualSku.Sku))
            {
                ErrorMessage = "该商品编码已存在!";
                return false;
            }
            if (!_bll.AddOrUpddateVirtualSku(virtualSku))
            {
                ErrorMessage = "保存失败!";
                return false;
            }
            return true;
        }

        public void DeleteVirtualSku(VirtualSku virtualSku)
        {
            if (_bll.DeleteVirtualSku(virtualSku.Id))
            {
                VirtualSkuList.RemoveForThread(virtualSku);
            }
        }
    }
}
