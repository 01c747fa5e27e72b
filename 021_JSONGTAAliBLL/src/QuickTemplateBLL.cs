/*
 * One QuickTemplateBLL, made lazily, serves as the view model for quick templates. This part holds
 * the risk-country table read from a JSON file and the account's freight templates kept on the
 * server. The risk table is read only on first access and then reused. Freight templates are
 * fetched, saved and deleted through the LogisticsFreight API client, converting between the
 * client's LogisticsFreightInfo and the local LogisticsFreight. The Freights collection is the
 * list the UI binds to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Ali.Entity.Logistics;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 线上发货的快速模板：风险国家表（平台目录下 RiskRates.json：[{"CountryCode","CountryName","Level"}]，
    /// 第一次用到时读出），账号的自定义运费模板（程序服务器的 LogisticsFreight）。
    /// </summary>
    public partial class QuickTemplateBLL : JSON.GTA.ControlLibrary.ProcessViewModelBase
    {
        /// <summary>
        /// Lazy with the default mode builds the instance once, even when several threads call at
        /// the same time.
        /// </summary>
        private static readonly Lazy<QuickTemplateBLL> _instance = new Lazy<QuickTemplateBLL>(() => new QuickTemplateBLL());

        private readonly Lazy<List<LogisticsRiskRate>> _riskRates;

        private QuickTemplateBLL()
        {
            // Only the path is fixed here. The file is read at the first RiskRates access.
            _riskRates = new Lazy<List<LogisticsRiskRate>>(() => ReadRiskRates(Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "RiskRates.json")));
        }

        public static QuickTemplateBLL CreateInstances()
        {
            return _instance.Value;
        }

        /// <summary>
        /// 各国的风险等级（按国家代码查；表中没有的国家无风险等级）
        /// </summary>
        public List<LogisticsRiskRate> RiskRates
        {
            get { return _riskRates.Value; }
        }

        private static List<LogisticsRiskRate> ReadRiskRates(string file)
        {
            if (!File.Exists(file))
                return new List<LogisticsRiskRate>();
            // A missing file, or JSON that is null, gives an empty list. Malformed JSON throws,
            // and the Lazy keeps that exception for every later access.
            return JsonConvert.DeserializeObject<List<LogisticsRiskRate>>(File.ReadAllText(file)) ?? new List<LogisticsRiskRate>();
        }

        #region 自定义运费模板
        private ObservableCollection<LogisticsFreight> _freights = new ObservableCollection<LogisticsFreight>();

        /// <summary>
        /// 运费模板（运费模板管理的列表）
        /// </summary>
        public ObservableCollection<LogisticsFreight> Freights
        {
            get { return _freights; }
            set
            {
                _freights = value;
                // Only replacing the whole collection raises this notification. Adding or removing
                // items is reported by the collection itself.
                OnPropertyChanged("Freights");
            }
        }

        /// <summary>
        /// 从服务器取账号的运费模板
        /// </summary>
        public List<LogisticsFreight> GetFreights()
        {
            // A null reply gives an empty result, and a template with no items gets an empty
            // array.
            var list = ApiClient.GetLogisticsFreightClient().GetList1() ?? new List<LogisticsFreightInfo>();
            return list.Select(f => new LogisticsFreight
            {
                SeqId = f.SeqId,
                MemberId = f.MemberId,
                Name = f.Name,
                LogisticsFreightItems = (f.FreightItems ?? new List<LogisticsFreightItem>()).ToArray(),
            }).ToList();
        }

        /// <summary>
        /// 保存一个运费模板（SeqId 为 0 时新增）；成功后它带上服务器给的 SeqId
        /// </summary>
        public bool SaveFreightData(LogisticsFreight freight)
        {
            // A null template or a blank name returns false with no server call.
            if (freight == null || string.IsNullOrWhiteSpace(freight.Name))
                return false;
            int seqId = ApiClient.GetLogisticsFreightClient().Save(new LogisticsFreightInfo
            {
                SeqId = freight.SeqId,
                MemberId = freight.MemberId,
                Name = freight.Name,
                FreightItems = (freight.LogisticsFreightItems ?? new LogisticsFreightItem[0]).ToList(),
            });
            // A SeqId of zero or less counts as failure, and the template keeps its old SeqId.
            if (seqId <= 0)
                return false;
            freight.SeqId = seqId;
            return true;
        }

        /// <summary>
        /// 删除一个运费模板，并从列表中去掉
        /// </summary>
        public bool DeleteFreight(int seqId)
        {
            // When the server delete fails, the list is left unchanged.
            if (!ApiClient.GetLogisticsFreightClient().Delete(seqId))
                return false;
            var item = Freights.FirstOrDefault(f => f.SeqId == seqId);
            // A template that is not in the list is not an error, and true is still returned.
            if (item != null)
                Freights.RemoveForThread(item);
            return true;
        }
        #endregion
    }
}
