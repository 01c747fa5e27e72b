/*
 * Entity types for parcel tracking: the channel used to query a package, the package's status, one
 * timestamped tracking event, and a country with its numeric id. EventInfo and Country are
 * immutable once constructed.
 */
using System;

namespace JSON.Trackers.Entity
{
    /// <summary>
    /// 物流（查询渠道）的种类
    /// </summary>
    public enum LogisticsType
    {
        Unknown,
        /// <summary>
        /// 菜鸟
        /// </summary>
        CaiNiao,
        /// <summary>
        /// 速卖通线上发货（菜鸟查询）
        /// </summary>
        Aliexpress,
        /// <summary>
        /// 国际物流（菜鸟查询）
        /// </summary>
        International,
        /// <summary>
        /// 国内物流
        /// </summary>
        Local,
        /// <summary>
        /// 中国邮政国际小包
        /// </summary>
        GlobalPostal,
        DHL,
        UPS,
        Fedex,
        TNT,
        Other,
        /// <summary>
        /// Cainiao is an alias with the same value as CaiNiao, so both spellings parse to the same
        /// member. Converting that value back to a string may give either name.
        /// </summary>
        Cainiao = CaiNiao
    }

    /// <summary>
    /// 包裹的物流状态（Exception 为查询出错）
    /// </summary>
    public enum LogisticsStatus
    {
        None,
        WaitPickup,
        PickedUp,
        Shipping,
        Shipment,
        DepartFromOriginalCountry,
        DepartFromOriginalCountryExc,
        ArrivedAtDestCountry,
        ArrivedAtDestCountryExc,
        WaitSignin,
        Signin,
        SigninExc,
        Delivered,
        Return,
        ShippingOverTime,
        OrderNotExists,
        NotLazadaOrder,
        Exception
    }

    /// <summary>
    /// 一条物流轨迹
    /// </summary>
    [Serializable]
    public class EventInfo
    {
        public EventInfo(DateTime time, string description)
        {
            Time = time;
            Description = description;
        }

        public DateTime Time { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// 事件说明（物流追踪窗口读这个名字）
        /// </summary>
        public string Message { get { return Description; } }

        public override string ToString()
        {
            // Formats the time as year-month-day with a 24-hour clock to the second, followed by a
            // space and the description.
            return Time.ToString("yyyy-MM-dd HH:mm:ss") + " " + Description;
        }
    }

    /// <summary>
    /// 国家（编号与中文名）
    /// </summary>
    public class Country
    {
        public Country(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }
}
