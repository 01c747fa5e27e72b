/*
 * Backs an editor for logistics and customs details with a bindable view model that loads its data
 * through a ProductBLL created for the current shop. The constructor loads the logistics templates
 * and the Wish country list. It then takes the details to edit and builds the list of
 * restricted-flag checkboxes from them. Property setters raise PropertyChanged only when the
 * stored value changes. The lower class wraps one restricted flag with a bindable IsChecked state,
 * so each checkbox can be bound separately.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace JSON.GTA.Wish.Views
{
    public class CustomsClearanceViewModels : INotifyPropertyChanged
    {
        private string _waitMessage;
        private bool _isWaiting;
        /// <summary>
        /// One entry per offered restricted flag, built by restricte; it is replaced as a whole
        /// list rather than edited in place.
        /// </summary>
        private List<RestrictedFlagsEnumClass> _restrictedFlagDatas;
        /// <summary>
        /// Set once in the constructor; Save, Update, Delete and GetLogisticsDetails all depend on
        /// it being assigned.
        /// </summary>
        private ProductBLL productBLL;
        private LogisticsDetails[] _templateDatas;
        /// <summary>
        /// Starts as an empty instance, so restricte still has details to read when the constructor
        /// receives null.
        /// </summary>
        private LogisticsDetails _logisticsDetails = new LogisticsDetails();
        /// <summary>
        /// The event is stored in this field so that the attribute can keep subscribed handlers out
        /// of binary serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private Dictionary<string, string> _wishCountrys;

        public LogisticsDetails LogisticsDetails
        {
            get { return _logisticsDetails; }
            set
            {
                // Reference comparison: assigning the same instance raises no notification, but an
                // equal-looking different instance does.
                if (_logisticsDetails != value)
                {
                    _logisticsDetails = value;
                    OnPropertyChanged("LogisticsDetails");
                }
            }
        }

        public RestrictedFlagsEnum[] RestrictedFlags
        {
            // Builds a new four-element array on every read; these are the only flags restricte
            // offers as checkboxes.
            get
            {
                RestrictedFlagsEnum[] testFlags = new RestrictedFlagsEnum[] { RestrictedFlagsEnum.High_Voltage, RestrictedFlagsEnum.Magnetic, RestrictedFlagsEnum.Powder, RestrictedFlagsEnum.Sharp };
                return testFlags;
            }

        }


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


        public List<RestrictedFlagsEnumClass> RestrictedFlagDatas
        {
            get { return _restrictedFlagDatas; }
            set
            {
                if (_restrictedFlagDatas != value)
                {
                    _restrictedFlagDatas = value;
                    OnPropertyChanged("RestrictedFlagDatas");
                }
            }
        }

        /// <summary>
        /// 获取物流方式
        /// </summary>
        public LogisticsDetails[] TemplateDatas
        {
            get { return _templateDatas; }
            set
            {
                if (_templateDatas != value)
                {
                    _templateDatas = value;
                    OnPropertyChanged("TemplateDatas");
                }
            }
        }

        public bool Save(LogisticsDetails logisticsDetails)
        {
            return productBLL.Save(logisticsDetails);
        }

        public bool Update(LogisticsDetails logisticsDetails)
        {
            return productBLL.UpdateData(logisticsDetails);
        }

        public bool Delete(LogisticsDetails logisticsDetails)
        {
            // Only the sequence id is passed on, so the rest of the record plays no part in the
            // delete.
            return productBLL.DeleteData(logisticsDetails.SeqID);
        }

        public void GetLogisticsDetails()
        {
            // Goes through the TemplateDatas setter, so bound views are notified of the reloaded
            // array.
            TemplateDatas = productBLL.GetLogisticsDetails();
        }




        public CustomsClearanceViewModels(LogisticsDetails logisticsDetails)
        {
            // Must be assigned before GetLogisticsDetails runs, because that call reads this
            // field.
            productBLL = ProductBLL.CreateInstances(AppContext.CurrentShop);
            GetLogisticsDetails();
            // This requests a second instance from the factory instead of reusing productBLL.
            WishCountrys = ProductBLL.CreateInstances(AppContext.CurrentShop).WishCountrys;

            if (logisticsDetails != null)
            {
                // The editor keeps the result of Copy rather than the caller's object itself.
                LogisticsDetails = logisticsDetails.Copy();
            }
            // Runs last because it reads LogisticsDetails, which has to be settled before this
            // call.
            restricte();
        }

        public void restricte()
        {
            // This local list hides the property of the same name, so it is only published by the
            // final assignment.
            List<RestrictedFlagsEnumClass> RestrictedFlagDatas = new List<RestrictedFlagsEnumClass>();
            foreach (var item in RestrictedFlags)
            {
                RestrictedFlagDatas.Add(new RestrictedFlagsEnumClass { RestrictedFlag = item });
            }
            // Pre-checks flags only when the unshown extension check on the stored flags passes.
            if (LogisticsDetails.RestrictedFlags.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in LogisticsDetails.RestrictedFlags)
                {
                    // The lookup expects each stored flag to be one of the four offered ones. For
                    // example, stored flags Magnetic and Sharp check the second and fourth
                    // entries.
                    RestrictedFlagDatas.FirstOrDefault(i => i.RestrictedFlag == item).IsChecked = true;
                }
            }
            // A single assignment raises one RestrictedFlagDatas notification for the whole
            // rebuilt list.
            this.RestrictedFlagDatas = RestrictedFlagDatas;
        }

        /// <summary>
        /// 通知属性发生改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 触发属性改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 获取Wish国家列表
        /// </summary>
        public Dictionary<string, string> WishCountrys
        {
            get { return _wishCountrys; }
            set
            {
                if (_wishCountrys != value)
                {
                    _wishCountrys = value;
                    OnPropertyChanged("WishCountrys");
                }
            }
        }




    }

    /// <summary>
    /// A checkbox row that pairs one restricted flag with whether the details currently include it.
    /// </summary>
    public class RestrictedFlagsEnumClass : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private RestrictedFlagsEnum _restrictedFlag;
        private bool _isChecked;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public RestrictedFlagsEnum RestrictedFlag
        {
            get { return _restrictedFlag; }
            set
            {
                if (_restrictedFlag != value)
                {
                    _restrictedFlag = value;
                    OnPropertyChanged("RestrictedFlag");
                }
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
    }
}
