/*
 * Holds the logistics choices for shipping. OnlineLogisticsService is a service whose values are
 * set only in the constructor, with a display name built from service and delivery place, a
 * freight figure parsed from its trial text, and ordering by that display name.
 * WlbDomesticLogistics is a domestic carrier; its static list is replaced by Remember and copied
 * by CreateDomesticLogistics, which can append the "other" entry.
 */
using System.Collections.Generic;
using System.Linq;
namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 平台线上发货的一个物流服务（渠道），值在创建时确定
    /// </summary>
    public class OnlineLogisticsService : System.IComparable
    {
        public OnlineLogisticsService(string logisticsServiceId, string logisticsServiceName, string trialResult, string logisticsTimeliness,
            string deliveryAddress, string warehouse, bool isExpressLogisticsService)
        {
            LogisticsServiceId = logisticsServiceId;
            LogisticsServiceName = logisticsServiceName;
            TrialResult = trialResult;
            LogisticsTimeliness = logisticsTimeliness;
            DeliveryAddress = deliveryAddress;
            Warehouse = warehouse;
            IsExpressLogisticsService = isExpressLogisticsService;
        }

        public string LogisticsServiceId { get; private set; }

        public string LogisticsServiceName { get; private set; }

        public string TrialResult { get; private set; }

        public string LogisticsTimeliness { get; private set; }

        public string DeliveryAddress { get; private set; }

        /// <summary>
        /// 所属仓库
        /// </summary>
        public string Warehouse { get; private set; }

        public bool IsExpressLogisticsService { get; private set; }

        /// <summary>
        /// 试算运费的金额（TrialResult 中的数字，如 "CNY 23.50" 为 23.5）；没有试算结果的服务排在最后（double.MaxValue）
        /// </summary>
        public double TrialResultMoney
        {
            get
            {
                // Takes the first run of digits with an optional decimal part, so "CNY 23.50"
                // gives 23.5; text with no digits gives double.MaxValue.
                var match = System.Text.RegularExpressions.Regex.Match(TrialResult ?? string.Empty, @"\d+(\.\d+)?");
                // Parsing with the invariant culture keeps the dot as the decimal mark whatever
                // the machine's locale.
                return match.Success ? double.Parse(match.Value, System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
            }
        }

        /// <summary>
        /// 渠道的显示名：服务名与发货地（如“菜鸟无忧物流-标准(义乌)”）
        /// </summary>
        public string ChannelName
        {
            get { return string.Format("{0}({1})", LogisticsServiceName, DeliveryAddress); }
        }

        public override string ToString()
        {
            return ChannelName;
        }

        /// <summary>
        /// 按显示名排序（对应物流的下拉列表）
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as OnlineLogisticsService;
            // A null or non-service argument returns 1, placing this one after it; otherwise
            // display names are compared ordinally, so character codes and case decide the order.
            return other == null ? 1 : string.CompareOrdinal(ChannelName, other.ChannelName);
        }
    }

    /// <summary>
    /// 国内段物流公司（编号 -10000 为“其他”）
    /// </summary>
    public class WlbDomesticLogistics
    {
        public WlbDomesticLogistics(long id, string name, string code)
        {
            Id = id;
            Name = name;
            Code = code;
        }

        public long Id { get; private set; }

        public string Name { get; private set; }

        public string Code { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// “其他”：国内段物流公司不在列表中，名字由卖家填写
        /// </summary>
        public const long OtherId = -10000;

        private static WlbDomesticLogistics[] _known = new WlbDomesticLogistics[0];

        /// <summary>
        /// 记下平台最近一次给出的国内段物流公司（查询国内快递公司时）
        /// </summary>
        public static void Remember(IEnumerable<WlbDomesticLogistics> companies)
        {
            // Drops null entries and any "other" entry so CreateDomesticLogistics adds it at most
            // once; a null argument clears the list.
            _known = (companies ?? new WlbDomesticLogistics[0]).Where(c => c != null && c.Id != OtherId).ToArray();
        }

        /// <summary>
        /// 已知的国内段物流公司；includeOther 时末尾加“其他”
        /// </summary>
        public static WlbDomesticLogistics[] CreateDomesticLogistics(bool includeOther)
        {
            // Works on a copy of the remembered array, so adding the "other" entry never changes
            // the shared list; before any Remember the result is empty or only "other".
            var result = _known.ToList();
            if (includeOther)
                result.Add(new WlbDomesticLogistics(OtherId, "其他", "OTHER"));
            return result.ToArray();
        }
    }
}
