/*
 * Backs the order-creation window: it wraps the incoming orders, picks an account and a carrier,
 * maps each order's old shipping way onto a business type once the window loads, and submits
 * orders with the sender address. Submit stamps each order with the address from the latest
 * RefreAddress call, which is null before the first one. The three static tables are shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.ChinaPost;

namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// 中邮创建订单窗口的数据：账号、业务类型(ShipWays)、承运公司、发件人和可编辑的订单
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// 中邮的业务类型：Value 为 businessType
        /// </summary>
        public static readonly MyTypes[] AllShipWays = new MyTypes[]
        {
            new MyTypes { Name = "国际小包挂号", Value = "253" },
            new MyTypes { Name = "国际小包挂号(澳洲)", Value = "253_AU" },
            new MyTypes { Name = "国际小包平邮", Value = "04" },
            new MyTypes { Name = "e邮宝", Value = "66" },
            new MyTypes { Name = "e特快", Value = "251610" }
        };

        /// <summary>
        /// 业务类型适用的国家：CountryCode 为以"-"分隔的国家代码
        /// </summary>
        public static readonly MyTypes[] AllChannelConfig = new MyTypes[]
        {
            new MyTypes { Name = "国际小包挂号", Value = "253", CountryCode = "US-GB-DE-FR-IT-ES-CA-AU-RU-BR-JP-NL-SE-NO-CH-IL" }
        };

        /// <summary>
        /// 承运公司
        /// </summary>
        public static readonly MyTypes[] AllLogisticsCompanys = new MyTypes[]
        {
            new MyTypes { Name = "中国邮政", Value = "POST" },
            new MyTypes { Name = "中邮速递", Value = "EMS" }
        };

        private readonly CreateOrder _owner;
        private ObservableCollection<MyTypes> _accounts;
        private MyTypes _account;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            Source = datas;
            ShopType = type;
            // Orders with no receiver or no receiver country are left out of Orders, though they
            // stay in Source.
            Orders = new ObservableCollection<Order>(datas.Where(d => d.Receiver != null && d.Receiver.Country != null).Select(d => new Order(d)));
            foreach (var order in Orders)
            {
                // Every order starts with the first carrier, POST.
                order.LogisticsCompany = LogisticsCompanys.First();
            }
            var accounts = Helper.GetAccounts();
            if (accounts != null)
            {
                Accounts = new ObservableCollection<MyTypes>(accounts);
                // The account flagged IsDefault wins, else the first one; with no saved accounts,
                // Accounts and Account stay null and Submit returns false.
                Account = Accounts.FirstOrDefault(a => a.IsDefault) ?? Accounts.FirstOrDefault();
            }
            // Mapping runs once the window has loaded rather than in the constructor.
            owner.Loaded += (s, e) => MappingWays();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }

        public ShopType ShopType { get; private set; }

        public ObservableCollection<Order> Orders { get; private set; }

        /// <summary>
        /// These return the static arrays, so they are fixed-size lists shared by every instance.
        /// </summary>
        public IList<MyTypes> ShipWays { get { return AllShipWays; } }

        public IList<MyTypes> ChannelConfig { get { return AllChannelConfig; } }

        public IList<MyTypes> LogisticsCompanys { get { return AllLogisticsCompanys; } }

        public ObservableCollection<MyTypes> Accounts
        {
            get { return _accounts; }
            set
            {
                if (_accounts != value)
                {
                    _accounts = value;
                    OnPropertyChanged("Accounts");
                }
            }
        }

        /// <summary>
        /// 当前使用的账号(大客户号、密钥)
        /// </summary>
        public MyTypes Account
        {
            get { return _account; }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    OnPropertyChanged("Account");
                }
            }
        }

        /// <summary>
        /// 发件人(店铺的默认发件地址)
        /// </summary>
        public SenderAddress address { get; private set; }

        public void RefreAddress()
        {
            var addresser = LogisticsClientHelper.GetDefaultAddresser();
            // Each call builds a new address; with no default addresser its fields stay unset.
            address = new SenderAddress();
            if (addresser != null)
            {
                address.Sname = addresser.Name;
                address.Sprovince = addresser.Province;
                address.Scity = addresser.City;
                address.Saddress = addresser.Address;
                // Tel is used unless blank or whitespace, then Mobile.
                address.Sphone = string.IsNullOrWhiteSpace(addresser.Tel) ? addresser.Mobile : addresser.Tel;
                address.Spostcode = addresser.Zip;
            }
        }

        /// <summary>
        /// 平台物流方式与中邮业务类型的映射
        /// </summary>
        public void MappingWays()
        {
            // Old ways are taken from all of Source, including orders left out of Orders, without
            // duplicates, and matched against the business type names.
            var maps = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.ChinaPost,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ShipWays.Select(w => w.Name).ToArray(), true);
            // When the mapping returns null, no order is touched.
            if (maps != null)
            {
                foreach (var order in Orders)
                {
                    string name;
                    if (maps.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                    {
                        // A mapped name not found among ShipWays sets ShipWay to null; orders
                        // whose old way has no mapping keep their current ShipWay.
                        order.ShipWay = ShipWays.FirstOrDefault(w => w.Name == name);
                    }
                }
            }
        }

        public bool Submit(Order order)
        {
            return Submit(new[] { order });
        }

        public bool Submit(Order[] orders)
        {
            if (Account == null)
            {
                return false;
            }
            // The credentials go in as a two-item array: Name first, Value second.
            var cusPas = new[] { Account.Name, Account.Value };
            bool result = false;
            foreach (var order in orders)
            {
                // All orders share the same address object.
                order.Address = address;
                // Every order is submitted even after a failure, and the result is true if any
                // succeeded: false, true, false gives true; an empty array gives false.
                result |= Helper.Submit(cusPas, order);
            }
            return result;
        }
    }
}
