/*
 * View model that wraps ShopBLL and OrderBLL for one online shop and backs the shop management
 * window. SPDatas is the BLL's list of stored shops, and CopyShop rebuilds ShopDatas from it
 * through WishShop.Copy so the window edits those entries; it runs at construction and after each
 * insert. SubmitShop picks insert or re-authorization from IsNewShop, and both SubmitShop and
 * RefreshShopToken set IsWaiting around the BLL call.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.Views
{
    public class ShopViewModel : INotifyPropertyChanged
    {
        OrderBLL orderBll;
        ShopBLL _shopBLL;
        bool _isWaiting;
        string _message;
        bool _isNewShop;
        public ShopViewModel(OnlineShop currentShop)
        {
            _shopBLL = ShopBLL.CreateInstance(currentShop);
            orderBll = OrderBLL.CreateInstance(currentShop);
            // When the BLL has no shop list yet, BeginInitialize's result is passed straight to
            // EndInitialize here, since CopyShop reads SPDatas right after.
            if (_shopBLL.SPDatas == null)
            {
                ShopBLL shopBLL = _shopBLL;
                shopBLL.EndInitialize(shopBLL.BeginInitialize());
            }
            CopyShop();
        }
        private void CopyShop()
        {
            List<WishShop> list = new List<WishShop>();
            foreach (WishShop item in ShopBLL.SPDatas)
            {
                list.Add(WishShop.Copy(item));
            }
            // ShopDatas is replaced by a new ObservableCollection each time rather than updated in
            // place.
            ShopBLL.ShopDatas = new ObservableCollection<WishShop>(list);
        }
        public ShopBLL ShopBLL
        {
            get
            {
                return _shopBLL;
            }
            // This setter and the three below raise PropertyChanged even when the value is
            // unchanged; only the assignment is guarded.
            set
            {
                if (_shopBLL != value)
                {
                    this._shopBLL = value;
                }
                OnPropertyChanged("ShopBLL");
            }
        }

        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                }
                OnPropertyChanged("IsWaiting");
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (this._message != value)
                {
                    this._message = value;
                }
                OnPropertyChanged("Message");
            }
        }
        public bool IsNewShop
        {
            get
            {
                return this._isNewShop;
            }
            set
            {
                if (this._isNewShop != value)
                {
                    this._isNewShop = value;
                }
                OnPropertyChanged("IsNewShop");
            }
        }
        /// <summary>
        /// IsNewShop chooses InsertShop, which also rebuilds ShopDatas, or AgainAuthorization,
        /// which leaves it as is. Exceptions are rethrown to the caller, and finally resets
        /// IsWaiting either way.
        /// </summary>
        public void SubmitShop(WishShop shop)
        {
            try
            {
                IsWaiting = true;
                if (IsNewShop)
                {
                    InsertShop(shop);
                }
                else
                {
                    AgainAuthorization(shop);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        public bool ShopContrast(WishShop shop1, WishShop shop2)
        {
            return WishShop.Contrast(shop1, shop2);
        }

        public void InsertShop(WishShop shop)
        {
            _shopBLL.InsertShop(shop);
            CopyShop();
        }

        public void AgainAuthorization(WishShop shop)
        {
            _shopBLL.AgainAuthorization(shop);
        }

        public void ModifyShops(WishShop[] modifyShops)
        {
            _shopBLL.ModifyShops(modifyShops);
        }

        /// <summary>
        /// Same waiting pattern as SubmitShop: IsWaiting is true only during the BLL call and is
        /// reset even when it throws.
        /// </summary>
        public void RefreshShopToken(WishShop shop)
        {
            try
            {
                IsWaiting = true;
                _shopBLL.RefreshShopToken(shop);
            }
            catch
            {
                throw;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Passes without a check when no shops are stored, because the || skips
        /// VerifyHelper.Verify; otherwise its result for the NewWishShop module decides.
        /// </summary>
        public bool GetVerify()
        {
            return ShopBLL.SPDatas.Count < 1 || JSON.GTA.BLL.VerifyHelper.Verify(Modules.NewWishShop, false, true);
        }

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors, excluded from serialization
        /// by the attribute.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }
}
