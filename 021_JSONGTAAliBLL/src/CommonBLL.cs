/*
 * Wraps a CommonAPI bound to one shop, rejecting a null shop at construction, and forwards paged
 * announcement queries to it. The property-change event is stored in an explicit handler field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL {
    public class CommonBLL : INotifyPropertyChanged {
        CommonAPI _commonAPI;

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public CommonBLL(OnlineShop currentShop) {
            if (currentShop == null) {
                throw new ArgumentNullException("currentShop");
            }
            _commonAPI = new CommonAPI(currentShop);
        }

        public event PropertyChangedEventHandler PropertyChanged {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName) {
            if (_propertyChanged != null) {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Page and pageSize pass straight through, and total is set by the API call.
        /// </summary>
        public List<AliAeAnouncement> QueryAeAnouncement(int page, int pageSize, out int total) {
            return _commonAPI.QueryAeAnouncement(page, pageSize, out total);
        }
    }
}
