/*
 * Supplies the shop picker of the import dialog and remembers the last pick. The constructor loads
 * the displayed Ali shops and selects one. Every change of SelectShop stores the shop's ID under
 * SettingKeys.ImportProductWebstore and navigates the owning window's mainFrame to the selection
 * page that the shop's controller creates, so the frame content follows the selected shop.
 */
using GTA.AliTranslate.SdkModel;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    public class QuoteProductViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        OnlineShop _selectShop;

        public OnlineShop SelectShop
        {
            get
            {
                return this._selectShop;
            }
            set
            {
                if (this._selectShop != value)
                {
                    this._selectShop = value;
                    this.OnPropertyChanged("SelectShop");
                    if (this._selectShop != null)
                    {
                        SettingBLL.CreateInstance().SaveSetting(SettingKeys.ImportProductWebstore, _selectShop.ShopId.ToString());
                    }
                    var product = this.SelectShop.Contrller.CreateSelectProduct(this.SelectShop, null, true);
                    ondow.mainFrame.Navigate(product);
                }
            }
        }
        ObservableCollection<OnlineShop> _selectShopInfos;

        public ObservableCollection<OnlineShop> SelectShopInfos
        {
            get
            {
                return this._selectShopInfos;
            }
            set
            {
                if (this._selectShopInfos != value)
                {
                    this._selectShopInfos = value;
                    this.OnPropertyChanged("SelectShopInfos");
                }
            }
        }

        /// <summary>
        /// The owning window is set in the constructor before SelectShop is assigned, because the
        /// setter navigates its frame.
        /// </summary>
        public QuoteProduct ondow;
        public QuoteProductViewModel(OnlineShop onlineShop, QuoteProduct quoteProduct)
        {
           this.ondow = quoteProduct;
          // Each OrderBy re-sorts the whole sequence and LINQ's sort is stable, so Sort is the
          // primary key, with ShopType and then ShopId breaking ties. For example, shops (id 3,
          // Sort 1), (id 1, Sort 1) and (id 2, Sort 0) of one type end up ordered 2, 1, 3.
          this.   SelectShopInfos = new ObservableCollection<OnlineShop>(AppContext.AssociatedShops.Where(t => t.ShopType == JSON.GTA.API.Contract.ShopType.Ali && t.IsDisplay == true).OrderBy(o => o.ShopId).OrderBy(o => o.ShopType).OrderBy(o => o.Sort).ToList());
            if (this.SelectShopInfos?.Any()==true)
            {
                // The shop is chosen in this order: the saved shop ID, else the current shop if it
                // is listed, else the first listed shop. A saved value that is not a whole number
                // falls past both branches and leaves SelectShop unset.
                var shopId = SettingBLL.CreateInstance().GetSetting(SettingKeys.ImportProductWebstore);

                if (!string.IsNullOrWhiteSpace(shopId))
                {
                    if (int.TryParse(shopId, out int id))
                    {
                        // Assigning here also saves the same ID again and performs the first
                        // navigation.
                        this.SelectShop = this.SelectShopInfos.FirstOrDefaultForThread((s) => s.ShopId == id);

                        return;
                    }
                }
                else 
                {
                    if (this.SelectShopInfos.Contains(p => p.ShopId == AppContext.CurrentShop.ShopId))
                    {
                        this.SelectShop = this.SelectShopInfos.FirstOrDefaultForThread(s => s.ShopId == AppContext.CurrentShop.ShopId);
                        return;
                    }
                    else
                    {
                        this.SelectShop = this.SelectShopInfos.FirstOrDefault();
                        return;
                    }
                    
                }
            }
            else
            {
                // With no displayed Ali shop, the shop passed by the caller is used as is.
                this.SelectShop = onlineShop;
            }
           
        }

    }
}
