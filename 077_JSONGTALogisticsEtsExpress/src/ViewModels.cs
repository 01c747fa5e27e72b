/*
 * Backs the ETS order-creation window. Only orders whose receiver country code equals "RU" become
 * editable EtsExpresOrder items. The option lists are passed through from static arrays on the
 * order and product types for binding. When the owner window finishes loading, platform shipping
 * ways are mapped onto ETS product codes by name. GetAddress fills Address from the default
 * sender, and Submit passes Address as it stands, which stays null until GetAddress has run.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.EtsExpress
{
    /// <summary>
    /// ETS 创建订单窗口的数据：俄罗斯订单、选项列表、发件人与提交
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {
        private readonly CreateOrder _owner;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            Source = datas;
            ShopType = type;
            // string.Compare with default options is case-sensitive, so "ru" is excluded, and a
            // null code compares unequal and is excluded too.
            Orders = new ObservableCollection<EtsExpresOrder>(datas
                .Where(d => d.Receiver != null && d.Receiver.Country != null && string.Compare(d.Receiver.Country.Code, "RU") == 0)
                .Select(d => new EtsExpresOrder(d)));
            // Mapping waits for the window's Loaded event. The lambda keeps this view model
            // referenced by the window.
            owner.Loaded += (s, e) => MappingWays();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public ObservableCollection<EtsExpresOrder> Orders { get; private set; }

        public MyType[] ProductCodes { get { return EtsExpresOrder.ProductCodes; } }

        public MyType[] PaymentCodes { get { return EtsExpresOrder.PaymentCodes; } }

        public MyType[] Countrys { get { return EtsExpresOrder.Countrys; } }

        public MyType[] InsurTypes { get { return EtsExpresOrder.InsurTypes; } }

        public MyType[] MctCodes { get { return EtsExpresOrder.MctCodes; } }

        public MyType[] Units { get { return OrderProduct.Units; } }

        /// <summary>
        /// 是否保价：Value 为 "true"/"false"
        /// </summary>
        public MyType[] IsInsure
        {
            // A new array is built on each read. The lowercase conversion turns "True" and "False"
            // into "true" and "false".
            get { return new[] { new MyType("保价", bool.TrueString.ToLower()), new MyType("不保价", bool.FalseString.ToLower()) }; }
        }

        /// <summary>
        /// 是否退回签收单：Value 为 "true"/"false"
        /// </summary>
        public MyType[] IsReturnSign
        {
            get { return new[] { new MyType("退回", bool.TrueString.ToLower()), new MyType("不退回", bool.FalseString.ToLower()) }; }
        }

        /// <summary>
        /// 发件人
        /// </summary>
        public SendAddressInfo Address { get; private set; }

        public void GetAddress()
        {
            var addresser = LogisticsClientHelper.GetDefaultAddresser();
            // Address is replaced even when no default sender exists. The empty instance then
            // reports every required field in its validation.
            Address = new SendAddressInfo();
            if (addresser != null)
            {
                Address.ShipperCompanyName = addresser.Company;
                Address.ShipperName = addresser.Name;
                Address.ShipperAddress = addresser.Address;
                Address.ShipperCity = addresser.City;
                Address.ShipperStateOrProvince = addresser.Province;
                Address.ShipperPostCode = addresser.Zip;
                // The landline is preferred, and the mobile number is used only when the landline
                // is null or whitespace.
                Address.ShipperTelephone = string.IsNullOrWhiteSpace(addresser.Tel) ? addresser.Mobile : addresser.Tel;
            }
        }

        /// <summary>
        /// 平台物流方式与 ETS 产品的映射
        /// </summary>
        public void MappingWays()
        {
            // The candidates are the display names of ProductCodes. The mapped name is turned back
            // into the MyType with that Name, or null when none matches.
            var maps = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.EtsLogistics,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ProductCodes.Select(p => p.Name).ToArray(), true);
            if (maps != null)
            {
                foreach (var order in Orders)
                {
                    string name;
                    if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                        order.ProductCode = ProductCodes.FirstOrDefault(p => p.Name == name);
                }
            }
        }

        public bool Submit(EtsExpresOrder order)
        {
            // Element 0 of the account data is passed as the key.
            return Helper.Submit(Helper.GetAccountPw()[0], order, Address);
        }

        public bool Submit(EtsExpresOrder[] orders)
        {
            var privateKey = Helper.GetAccountPw()[0];
            bool result = false;
            // Every order is attempted. The result is true if at least one call returned true, and
            // an exception stops the loop at that order and propagates.
            foreach (var order in orders)
                result |= Helper.Submit(privateKey, order, Address);
            return result;
        }
    }
}
