/*
 * View model that holds one ShopeeNickNamesGather per OnlineShop, for binding by the nickname
 * dialog. Datas raises PropertyChanged only when a different list instance is assigned, so adding
 * to or removing from the list is not announced.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.View
{
    public class ShopeeNicknamesViewModel : INotifyPropertyChanged
    {

        [NonSerialized]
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

        #region 对象属性  

        private List<ShopeeNickNamesGather> _datas;
        public List<ShopeeNickNamesGather> Datas
        {
            get
            {
                return _datas;
            }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }


        #endregion

        #region 构造

        public ShopeeNicknamesViewModel(List<OnlineShop> onlineShops)
        {
            List<ShopeeNickNamesGather> gathers = new List<ShopeeNickNamesGather>();
            foreach (OnlineShop onlineShop in onlineShops)
            {
                // Inside the loop the list holds at least one shop, so Count > 0 is true and every
                // entry is created with IsError true, which turns on the blank-nickname check. An
                // empty input list leaves Datas empty.
                gathers.Add(new ShopeeNickNamesGather(onlineShop, onlineShops.Count > 0));
            }
            Datas = gathers;

        }

        #endregion
    }
}
