/*
 * Holds the state behind the ChuKou1 order-creation window: the source orders wrapped as editable
 * ChuKou1Order rows, the account list and selected account, and the transport types loaded for
 * that account. The window first calls LoadExpressTypes and stores the result in ExpressTypes.
 * MappingWays then picks each row's ExpressTypeNew from the mapping of its platform shipping way.
 * Submit checks a row, copies the chosen type into the source order's ThirdChannel and hands the
 * row to the shared ChuKou1Logistics instance. Failed checks and failed submissions are reported
 * through the row's ErrorMessage and a false result.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.Logistics.ChuKou1
{
    /// <summary>
    /// 出口易创建订单窗口的数据：账号、运输方式与可编辑的订单；提交经由 ChuKou1Logistics
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// One logistics client is created per view model and every Submit call goes through it.
        /// </summary>
        private readonly ChuKou1Logistics _logistics = new ChuKou1Logistics();
        private ObservableCollection<LogisticsAccount> _accounts;
        private LogisticsAccount _account;
        /// <summary>
        /// Null until the window finishes loading types; while it is null MappingWays does nothing.
        /// </summary>
        private MyTypes[] _expressTypes;

        public ViewModels(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            Source = datas;
            ShopType = type;
            // Every source order gets one wrapper, in the same order; MappingWays later reads each
            // wrapper's Source to find its old shipping way.
            Orders = new ObservableCollection<ChuKou1Order>(datas.Select(d => new ChuKou1Order(d)));
            Accounts = Helper.GetAccounts();
            Account = Helper.GetAccount();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public ObservableCollection<ChuKou1Order> Orders { get; private set; }

        /// <summary>
        /// 揽件地点
        /// </summary>
        public MyTypes[] Locations
        {
            // A new one-element array is built on every read.
            get { return new[] { new MyTypes { Name = "深圳", Value = "SZ" } }; }
        }

        public MyTypes[] ExpressTypes
        {
            get { return _expressTypes; }
            // These setters raise PropertyChanged only when the reference changes, so assigning
            // the same array again notifies nothing.
            set { if (_expressTypes != value) { _expressTypes = value; OnPropertyChanged("ExpressTypes"); } }
        }

        public ObservableCollection<LogisticsAccount> Accounts
        {
            get { return _accounts; }
            set { if (_accounts != value) { _accounts = value; OnPropertyChanged("Accounts"); } }
        }

        public LogisticsAccount Account
        {
            get { return _account; }
            set { if (_account != value) { _account = value; OnPropertyChanged("Account"); } }
        }

        /// <summary>
        /// 取得账号可用的运输方式
        /// </summary>
        public MyTypes[] LoadExpressTypes()
        {
            // With no account selected it returns null; the window stores that null in
            // ExpressTypes, which turns MappingWays into a no-op.
            return Account == null ? null : Helper.GetExpressTypes(Account);
        }

        /// <summary>
        /// 平台物流方式与出口易运输方式的映射
        /// </summary>
        public void MappingWays()
        {
            if (ExpressTypes == null) return;
            // The distinct platform shipping ways are paired with the loaded type names, and the
            // returned dictionary maps a platform way to a type name. For example, if two orders
            // share way A and the map gives A to "X", both rows get the ExpressTypes entry named
            // "X".
            var maps = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.出口易专线,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ExpressTypes.Select(t => t.Name).ToArray(), true);
            if (maps != null)
            {
                foreach (var order in Orders)
                {
                    string name;
                    // Rows whose way has no mapping keep the ExpressTypeNew they already had; a
                    // mapped name missing from ExpressTypes sets it to null.
                    if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                    {
                        order.ExpressTypeNew = ExpressTypes.FirstOrDefault(t => t.Name == name);
                    }
                }
            }
        }

        public bool Submit(ChuKou1Order order)
        {
            // Rows that are already submitted count as success, so repeating Submit over a list
            // does not send them again.
            if (order.IsSubmitted) return true;
            // The checks run in a fixed order: the row's own Error, then a required transport
            // type, then the first product with an error; only the first message found is kept.
            string error = order.Error;
            if (string.IsNullOrWhiteSpace(error)) error = order.ExpressTypeNew == null ? Properties.Resources.ExpressTypeNotNull : null;
            if (string.IsNullOrWhiteSpace(error) && order.ContainProduct != null)
            {
                error = order.ContainProduct.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            // This point is reached only with a non-null ExpressTypeNew; its Value becomes the
            // channel code and its Name the channel name.
            order.Source.ThirdChannel = new ThirdChannel { ChannelCode = order.ExpressTypeNew.Value, ChannelName = order.ExpressTypeNew.Name };
            // Message is cleared first, so any text present after submit was set by this attempt
            // and is shown as its error.
            order.Source.Message = null;
            // A non-null result from submit counts as success.
            if (_logistics.submit(order) != null)
            {
                order.ErrorMessage = null;
                return true;
            }
            order.ErrorMessage = order.Source.Message;
            return false;
        }

        public bool Submit(ChuKou1Order[] orders)
        {
            bool result = false;
            foreach (var order in orders)
            {
                // Because of |= every order is attempted even after failures, and the result is
                // true if at least one returned true, already submitted ones included.
                result |= Submit(order);
            }
            return result;
        }
    }
}
