/*
 * Backs the Dordara order dialog by wrapping each source order in a DordaraOrder. When the owner
 * window has loaded, it fetches the carrier's services through ThreadProxy and handles the result
 * in GetServicesCallback. That callback can retry after the account is re-entered, or close the
 * owner on an error or an empty list; otherwise it stores the services and maps them onto the
 * orders. Both Submit overloads check the login first and send each order with the stored account.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// The dialog's data: one DordaraOrder per order; the carrier's services are loaded once the
    /// window is shown and assigned through the platform-to-carrier mapping.
    /// </summary>
    class ViewModels : INotifyPropertyChanged
    {
        private readonly CreateOrder _owner;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            Source = datas;
            ShopType = type;
            Orders = new ObservableCollection<DordaraOrder>(datas.Select(d => new DordaraOrder(d)));
            // The fetch waits for Loaded because WPF allows DialogResult to be set only on a
            // window shown as a dialog, and the callback may set it.
            owner.Loaded += Owner_Loaded;
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public ObservableCollection<DordaraOrder> Orders { get; private set; }

        public MyTypes[] IsReturns { get { return DordaraOrder.IsReturns; } }

        public MyTypes[] WebPages { get { return DordaraOrder.WebPages; } }

        private MyTypes[] _servCodes;

        public MyTypes[] ServCodes
        {
            get { return _servCodes; }
            set { if (_servCodes != value) { _servCodes = value; OnPropertyChanged("ServCodes"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        private void Owner_Loaded(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute<MyTypes[]>(GetServices, GetServicesCallback);
        }

        private MyTypes[] GetServices()
        {
            // Returns null when the login check fails. The callback treats that like an empty list
            // and closes the owner.
            return Helper.ValidationLogin() ? Helper.GetServices(Helper.GetClientAccount()) : null;
        }

        private void GetServicesCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // Only an UnlicensedException offers re-entering the account. If the user confirms
                // and saves new values, the whole fetch is queued again with the same callback.
                if (obj.Error is UnlicensedException && MessageBoxHelper.Confirm(Properties.Resources.AccountInvalidRetry) && InputClientAccount.ShowWindow())
                {
                    ThreadProxy.Execute<MyTypes[]>(GetServices, GetServicesCallback);
                    return;
                }
                // An UnlicensedException the user chose not to fix closes the owner without a
                // message. Other errors are shown first.
                if (!(obj.Error is UnlicensedException)) { MessageBoxHelper.ShowDialogMessage(obj.Error.Message); }
                // DialogResult is set only while the owner is still open.
                if (_owner.IsOpen()) { _owner.DialogResult = false; }
                return;
            }
            var services = obj.Result as MyTypes[];
            if (services == null || services.Length == 0)
            {
                if (_owner.IsOpen()) { _owner.DialogResult = false; }
                return;
            }
            ServCodes = services;
            MappingWays();
        }

        /// <summary>
        /// Maps the platform's shipping ways to Dordara's services and sets each order's service.
        /// </summary>
        public void MappingWays()
        {
            if (ServCodes == null) { return; }
            // Distinct platform shipping ways are sent along with the service names. The returned
            // dictionary maps a shipping way to a service name.
            var ways = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.Dordara,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ServCodes.Select(s => s.Name).ToArray(), true);
            if (ways != null)
            {
                foreach (var order in Orders)
                {
                    string name;
                    // Orders whose shipping way has no mapping keep their current service.
                    if (ways.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                    {
                        // A mapped name that matches no loaded service sets ServCode to null.
                        order.ServCode = ServCodes.FirstOrDefault(s => s.Name == name);
                    }
                }
            }
        }

        public bool Submit(DordaraOrder order)
        {
            return Helper.ValidationLogin() && Helper.Submit(Helper.GetClientAccount(), order);
        }

        public bool Submit(DordaraOrder[] orders)
        {
            if (!Helper.ValidationLogin()) { return false; }
            var account = Helper.GetClientAccount();
            var result = false;
            foreach (var order in orders)
            {
                // The non-short-circuit |= still submits every order. The result is true if any
                // single order succeeded, so fail, succeed, fail gives true.
                result |= Helper.Submit(account, order);
            }
            return result;
        }
    }
}
