/*
 * Holds reminder items for orders along with the time they were refreshed and a currency choice.
 * OrderRemindCollection is a read-only list fixed at construction, with a currency defaulting to
 * '美元' and a preset list of four currency names. Enpty builds a zeroed collection with one item
 * per reminder type. OrderRemindCollectionCopy carries the same currency and time fields, but
 * keeps the items in a settable list and can be created empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 提醒信息集合
    /// </summary>
    [Serializable]
    public class OrderRemindCollection : ReadOnlyCollection<OrderRemindItem>
    {
        /// <summary>
        /// Enpty reads this array by index 0 to 5, so it must keep at least six entries, and their
        /// order sets the order of the empty items.
        /// </summary>
        public static readonly OrderRemindType[] Types = new[] {
            OrderRemindType.Abnormal,
            OrderRemindType.WaitSendForOneDays,
            OrderRemindType.SalesReturn,
            OrderRemindType.WaitSendForThreeDays,
            OrderRemindType.WaitSendFor24Hours,
            OrderRemindType.AllWaitSend
        };
        public string _currency;
        private List<string> _currencys = new List<string> { "美元", "人民币", "欧元", "俄罗斯卢布" };
        /// <param name="items"></param>
        /// <param name="updateTime">更新时间</param>
        public OrderRemindCollection(IList<OrderRemindItem> items, DateTime updateTime)
            : base(items)
        {
            this.UpdateTime = updateTime;
            // Every instance starts with '美元' as its currency, whatever items it holds.
            this.Currency = "美元";
        }

        /// <summary>
        /// 提醒信息的更新时间
        /// </summary>
        public DateTime UpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 币种集合
        /// </summary>
        public List<string> Currencys
        {
            get { return this._currencys; }
            set
            {
                if (this._currencys != value)
                {
                    this._currencys = value;
                }
            }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string Currency
        {
            get { return this._currency; }
            set
            {
                if (this._currency != value)
                {
                    this._currency = value;
                }
            }
        }

        /// <summary>
        /// 提醒信息集合的空实例.
        /// <remarks>注意：为返回实例的链接不同</remarks>
        /// </summary>
        public static OrderRemindCollection Enpty
        {
            get
            {
                // Each call builds a new collection whose items have total 0 and null order lists,
                // with UpdateTime at DateTime.MinValue, so callers never share item objects.
                return new OrderRemindCollection(new[] { 
                    new OrderRemindItem(Types[0], 0, null, null),
                    new OrderRemindItem(Types[1], 0, null, null),
                    new OrderRemindItem(Types[2], 0, null, null),
                    new OrderRemindItem(Types[3], 0, null, null),
                    new OrderRemindItem(Types[4], 0, null, null),
                    new OrderRemindItem(Types[5], 0, null, null),
                }, DateTime.MinValue);
            }
        }

    }

    [Serializable]
    public class OrderRemindCollectionCopy
    {
        public string _currency;
        /// <summary>
        /// Unlike the collection, Currency here starts null; only the currency list has a default.
        /// </summary>
        private List<string> _currencys = new List<string>() { "美元", "人民币", "欧元", "俄罗斯卢布" };
        public OrderRemindCollectionCopy()
        { }

        /// <summary>
        /// 提醒信息的更新时间
        /// </summary>
        public DateTime UpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 币种集合
        /// </summary>
        public List<string> Currencys
        {
            get { return this._currencys; }
            set
            {
                if (this._currencys != value)
                {
                    this._currencys = value;
                }
            }
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string Currency
        {
            get { return this._currency; }
            set
            {
                if (this._currency != value)
                {
                    this._currency = value;
                }
            }
        }


        /// <summary>
        /// Items are a plain settable list, so the copy can be filled after creation.
        /// </summary>
        public List<OrderRemindItem> OrderRemindItem { get; set; }

    }
}
