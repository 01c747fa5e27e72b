/*
 * Backs the batch order dialog. It wraps each source order in a Qy6Order, loads the saved accounts
 * and the sender address, and fetches the carrier's channel list in the background once the window
 * has loaded. Per-company text files under the config path keep the hidden channel ids and the
 * HS-code check switch, and LogisticsClientHelper keeps the merge switch. When the channels
 * arrive, hidden ones are filtered out and each order's old shipping way is mapped to a visible
 * channel by name. Submit then sends the orders one at a time with the selected account and
 * address, setting IsWaiting while it works.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// 提交订单窗口的视图模型：账号、渠道(可隐藏)、发件人地址和要提交的订单
    /// </summary>
    public class ViewModels : Qy6NotifyBase
    {
        private readonly CreateOrder _owner;
        private SHType _account;
        private ObservableCollection<SHType> _accounts;
        private List<Qy6Channel> _channels;
        private List<Qy6Channel> _showChannels;
        private bool _isWaiting;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            ShopType = type;
            Source = datas;
            // 合并设置保存在 isCombine.txt，第一次使用时为不合并
            if (!LogisticsClientHelper.Exists())
            {
                // The merge switch is created as "0" on first use, and only a first entry of
                // exactly "1" turns merging on.
                LogisticsClientHelper.Save("0");
            }
            bool isMerge = LogisticsClientHelper.Read()[0] == "1";
            Orders = new ObservableCollection<Qy6Order>(datas.Select(d => new Qy6Order(d, isMerge)));
            // The HS-code check is on only when the file's trimmed text equals "True", which is
            // what WriteConfig writes for true.
            IsMatchingCustomsCode = File.Exists(MatchingConfigFile) && File.ReadAllText(MatchingConfigFile).Trim() == bool.TrueString;
            LoadAccounts();
            LoadPickupAddress();
            // Channels are fetched on a worker thread only after the window has loaded, and the
            // callback fills the lists.
            owner.Loaded += (s, e) => ThreadProxy.Execute(GetChannels, GetChannelsCallback);
        }

        public ShopType ShopType { get; private set; }
        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
        public ObservableCollection<Qy6Order> Orders { get; private set; }

        public bool IsWaiting { get { return _isWaiting; } set { Set(ref _isWaiting, value, "IsWaiting"); } }

        /// <summary>
        /// 已保存的账号
        /// </summary>
        public ObservableCollection<SHType> Accounts { get { return _accounts; } set { Set(ref _accounts, value, "Accounts"); } }

        /// <summary>
        /// 提交使用的账号
        /// </summary>
        public SHType Account { get { return _account; } set { Set(ref _account, value, "Account"); } }

        /// <summary>
        /// 物流商的全部渠道
        /// </summary>
        public List<Qy6Channel> Channels { get { return _channels; } private set { Set(ref _channels, value, "Channels"); } }

        /// <summary>
        /// 未隐藏的渠道
        /// </summary>
        public List<Qy6Channel> ShowChannels { get { return _showChannels; } private set { Set(ref _showChannels, value, "ShowChannels"); } }

        /// <summary>
        /// 隐藏的渠道ID
        /// </summary>
        public string[] LogisticsService
        {
            // The file holds one hidden channel id per line; with no file, nothing is hidden.
            get { return File.Exists(HiddenConfigFile) ? File.ReadAllLines(HiddenConfigFile) : new string[0]; }
        }

        /// <summary>
        /// 发件人地址
        /// </summary>
        public SendAddressInfo Address { get; private set; }

        /// <summary>
        /// 是否检查每个产品都填写了海关编码
        /// </summary>
        public bool IsMatchingCustomsCode { get; set; }

        private static string HiddenConfigFile
        {
            get { return Path.Combine(LogisticsClientHelper.GetConfigPath(), Helper.Company + "Hidden.txt"); }
        }

        private static string PickupConfigFile
        {
            get { return Path.Combine(LogisticsClientHelper.GetConfigPath(), Helper.Company + "Pickup.xml"); }
        }

        private static string MatchingConfigFile
        {
            get { return Path.Combine(LogisticsClientHelper.GetConfigPath(), Helper.Company + "MatchingCustomsCode.txt"); }
        }

        public void LoadAccounts()
        {
            Accounts = Helper.GetAccounts();
            // Prefers the account marked open, then the first saved one. With no accounts, Account
            // becomes null and Submit reports the account-required message.
            Account = Accounts.FirstOrDefault(a => a.IsOpen) ?? Accounts.FirstOrDefault();
        }

        public void LoadPickupAddress()
        {
            // A missing file gives an empty address, which then fails its required-field checks.
            Address = File.Exists(PickupConfigFile) ? PickupConfigFile.Deserialize<SendAddressInfo>() : new SendAddressInfo();
            // Address has a private auto-setter with no notification, so the change is raised
            // here.
            OnPropertyChanged("Address");
        }

        public void SavePickupAddress()
        {
            Address.Serialize(PickupConfigFile);
        }

        public void WriteConfig(bool isMatchingCustomsCode)
        {
            File.WriteAllText(MatchingConfigFile, isMatchingCustomsCode.ToString());
        }

        public void SaveShipWayHidden(List<string> hiddenIds)
        {
            File.WriteAllLines(HiddenConfigFile, hiddenIds);
            // Expects Channels to be loaded already. The visible list is rebuilt at once from the
            // new hidden ids.
            ShowChannels = Channels.Where(c => !hiddenIds.Contains(c.Id)).ToList();
        }

        private Qy6Channel[] GetChannels()
        {
            // IsWaiting is set from the worker thread and cleared in finally, even when the
            // download or parse fails.
            IsWaiting = true;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // The response is a JSON array whose product_id and product_shortname become
                    // each channel's id and name.
                    return JArray.Parse(client.DownloadString(LogisticsServer.GetUri(Helper.ServerUrl) + Helper.ChannelUrl))
                        .Select(c => new Qy6Channel { Id = (string)c["product_id"], Name = (string)c["product_shortname"] }).ToArray();
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        private void GetChannelsCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // A load failure shows a message and closes the dialog with false if it is still
                // open. A WebException is shown as the NotFoundServiceException message.
                MessageBoxHelper.ShowDialogMessage(obj.Error is WebException ? new NotFoundServiceException().Message : obj.Error.Message);
                if (_owner.IsOpen()) _owner.DialogResult = false;
                return;
            }
            Channels = ((Qy6Channel[])obj.Result).ToList();
            var hidden = LogisticsService;
            ShowChannels = Channels.Where(c => !hidden.Contains(c.Id)).ToList();
            // Mapping runs after the channel lists are set, so it works against the visible
            // channels.
            MappingWays();
        }

        public void MappingWays()
        {
            // Before the channels load there is nothing to map against.
            if (ShowChannels == null) return;
            // Old shipping ways are de-duplicated before they are mapped against the visible
            // channel names.
            var result = new LogisticsHelper().Mapping(ShopType, Helper.Company, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(),
                ShowChannels.Select(c => c.Name).ToArray(), true);
            if (result != null)
            {
                foreach (var order in Orders)
                {
                    string name;
                    if (result.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                    {
                        // The mapped name is looked up among the visible channels. If none
                        // matches, Channel becomes null and validation asks for one.
                        order.Channel = ShowChannels.FirstOrDefault(c => c.Name == name);
                    }
                }
            }
        }

        public bool Submit(Qy6Order order)
        {
            return Submit(new[] { order });
        }

        /// <summary>
        /// 逐个提交，有一个成功即返回true
        /// </summary>
        public bool Submit(Qy6Order[] orders)
        {
            IsWaiting = true;
            try
            {
                bool result = false;
                foreach (var order in orders)
                {
                    // With the HS-code check on, an order with any blank HS code is skipped with
                    // an error and not sent.
                    if (IsMatchingCustomsCode && order.OrderProduct.Any(p => string.IsNullOrWhiteSpace(p.HsCode)))
                    {
                        order.ErrorMessage = "海关编码" + Properties.Resources.NotNull;
                        continue;
                    }
                    // |= evaluates every Submit, so all orders are tried. The result is true if at
                    // least one succeeded, including orders already submitted earlier.
                    result |= order.Submit(Account, Address);
                }
                return result;
            }
            finally
            {
                IsWaiting = false;
            }
        }
    }
}
