/*
 * Lets the user pick a new logistics service for a batch of shipments and copy it onto each
 * shipment record. The window binds to a view model that loads the available logistics ways when
 * it is built and reads carriers from the logistics business layer whenever asked. Picking a way
 * fills in its tracking site and carrier code. Two search boxes filter their collection views
 * through one shared search text. Save writes the view model's three values onto every item of the
 * shipments business object and closes with a true result.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Holds a list and raises PropertyChanged for Datas only when a different list reference is
    /// assigned; adding to or removing from the same list raises nothing.
    /// </summary>
    internal class ShowHideConfigViewModels<OnlineLogisticsService> : System.ComponentModel.INotifyPropertyChanged
    {
        public ShowHideConfigViewModels(List<OnlineLogisticsService> datas)
        {
            Datas = datas;
        }
        List<OnlineLogisticsService> _datas;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public List<OnlineLogisticsService> Datas
        {
            get
            {
                return _datas;
            }
            set
            {
                if (this._datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
    }
    /// <summary>
    /// ModifyShipmentsLogisticsService.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyShipmentsLogisticsService : JSON.GTA.ControlLibrary.BaseWindow
    {
        private ModifyShipmentsLogisticsServiceViewModel _viewModel;
        private MSOrderBLL _msOrderBLL;
        private ModifyShipmentsBLL shipments;
        /// <summary>
        /// The business objects come from the caller, while the view model is created here and set
        /// as DataContext, so bindings in the markup resolve against it.
        /// </summary>
        public ModifyShipmentsLogisticsService(ModifyShipmentsBLL shipmentsBLL, MSOrderBLL mSOrderBLL)
        {
            InitializeComponent();
            this._msOrderBLL = mSOrderBLL;
            this.shipments = shipmentsBLL;
            this.DataContext = this._viewModel = new ModifyShipmentsLogisticsServiceViewModel();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes the caller's ShowDialog return
            // false.
            this.DialogResult = false;
        }

        /// <summary>
        /// Copies the chosen way, tracking site and carrier code onto every shipment item, so all
        /// items end up with the same values. DialogResult is set inside the loop, so when Datas is
        /// null or empty the window stays open.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (shipments.Datas != null)
            {
                foreach (var item in shipments.Datas)
                {
                    item.NewLogisticsWay = this._viewModel?.NewLogisticsWay;
                    item.TrackingWebSite = _viewModel.TrackingWebSite;
                    item.ActualCarrierCode = _viewModel.ActualCarrierCode;

                    this.DialogResult = true;
                }
            }
        }
        /// <summary>
        /// Shared by both filters: the search box that changed last supplies the text, and each box
        /// refreshes only its own view.
        /// </summary>
        string searchText;
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            MemberAliLogisticsWay logisticsWay = e.Item as MemberAliLogisticsWay;

            if (String.IsNullOrWhiteSpace(searchText))
            {
                // An empty or whitespace-only search accepts every item.
                e.Accepted = true;
                return;
            }

            // Both sides are upper-cased, so the match ignores case, and either name may match. A
            // null name gives null, which is not equal to true and counts as no match. For
            // example, "ems" matches a DisplayName of "EMS Standard".
            e.Accepted = logisticsWay.MoreDisplayName?.ToUpper()?.Contains(searchText.ToUpper()) == true || logisticsWay.DisplayName?.ToUpper()?.Contains(searchText.ToUpper()) == true;
        }

        private void cmbLogisticsService_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var searchTextBox = (TextBox)sender;
            searchText = searchTextBox.Text;
            //使关联的“AliLogisticsWaysCollection”资源对象刷新
            ((CollectionViewSource)this.FindResource("AliLogisticsWaysCollection"))?.View?.Refresh();
        }
        private void cmbLogisticsService2_BottomHyperLink(object sender, RoutedEventArgs e)
        {
            Logistics logistics = new Logistics();
            // The dialog's outcome triggers no further action here.
            if (logistics.ShowDialog() == true)
            {

            }
        }

        private void logisticsCarrier_SearchEvent(object sender, TextChangedEventArgs e)
        {
            var searchTextBox = (TextBox)sender;
            searchText = searchTextBox.Text;
            //使关联的“LogisticsCarriersCollection”资源对象刷新
            ((CollectionViewSource)this.FindResource("LogisticsCarriersCollection"))?.View?.Refresh();
        }

        private void CollectionViewSource_Filter2(object sender, FilterEventArgs e)
        {
            JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel logisticsCarrier = e.Item as JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel;

            if (String.IsNullOrWhiteSpace(searchText))
            {
                e.Accepted = true;
                return;
            }

            // Unlike the first filter, this match is case-sensitive and checks only CourierName.
            e.Accepted = logisticsCarrier.CourierName.Contains(searchText);
        }

    }
    public class ModifyShipmentsLogisticsServiceViewModel
    {
        /// <summary>
        /// The event accessors below store handlers in this field, and NonSerialized keeps those
        /// subscriptions out of serialized state.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }

            remove
            {
                this._propertyChanged -= value;
            }
        }
        /// <summary>
        /// Raises the event to handlers attached through the PropertyChanged accessors and does
        /// nothing when none are attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private string _trackingWebSite;
        public string TrackingWebSite
        {
            get
            {
                return _trackingWebSite;
            }
            set
            {
                if (this._trackingWebSite != value)
                {
                    _trackingWebSite = value;
                    OnPropertyChanged("TrackingWebSite");
                }
            }
        }
        private string _actualCarrierCode;
        /// <summary>
        /// 物流商实际协议物流商
        /// </summary>
        public string ActualCarrierCode
        {
            get
            {
                return _actualCarrierCode;
            }
            set
            {
                if (this._actualCarrierCode != value)
                {
                    _actualCarrierCode = value;
                    OnPropertyChanged("ActualCarrierCode");
                }
            }
        }
        private string _newLogisticsService;
        public string NewLogisticsService
        {
            get
            {
                return _newLogisticsService;
            }
            set
            {
                if (this._newLogisticsService != value)
                {
                    _newLogisticsService = value;
                    OnPropertyChanged("NewLogisticsService");
                }
            }
        }
        private MemberAliLogisticsWay _newLogisticsWay;
        public MemberAliLogisticsWay NewLogisticsWay
        {
            get
            {
                return _newLogisticsWay;
            }
            set
            {
                if (this._newLogisticsWay != value)
                {
                    _newLogisticsWay = value;
                    OnPropertyChanged("NewLogisticsWay");
                    // Both values are reset first, so choosing a way without a tracking website
                    // leaves them null rather than keeping the previous way's values. For example,
                    // switching from a way with IsTrackingWebsite true to one with false clears
                    // both fields.
                    TrackingWebSite = null;
                    ActualCarrierCode = null;
                    if (this.NewLogisticsWay?.IsTrackingWebsite == true)
                    {
                        TrackingWebSite = this.NewLogisticsWay?.TrackingWebSite;
                        ActualCarrierCode = this.NewLogisticsWay?.LogisticsCarrier;
                    }
                    // TrackingWebSite is announced again after both fields are settled, even when
                    // its value did not change.
                    OnPropertyChanged("TrackingWebSite");
                }
            }
        }
        private MemberAliLogisticsWay[] _logisticsWays;
        public MemberAliLogisticsWay[] LogisticsWays
        {
            get
            {
                return _logisticsWays;
            }
            set
            {
                if (this._logisticsWays != value)
                {
                    _logisticsWays = value;
                    OnPropertyChanged("LogisticsWays");
                }
            }
        }
        public JSON.GTA.Entity.AliWarehouse.LogisticsCarrierModel[] LogisticsCarriers
        {
            get
            {
                // Each read calls the business layer and builds a new array, so every binding
                // refresh fetches the carriers again.
                return LogisticsBLL.EnsureInstance().GetLogisticsCarriers().ToArray();
            }
        }

        public ModifyShipmentsLogisticsServiceViewModel()
        {
            // The ways are copied once here, so later changes to AllLogisticses are not seen
            // unless LogisticsWays is assigned again.
            this.LogisticsWays = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
        }
    }
}
