/*
 * Describes saved order filters and rules. An OrderFilterInfo holds OrderFilterItem conditions and
 * OrderFilterEvent actions, and FilterType records what the saved entry is used for.
 * CombinationFilterInfo groups several filters by their SeqId, and EventType gives each action
 * several names that share one value.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.API.Contract.Entity.Filter
{
    /// <summary>
    /// 订单筛选条件的用途
    /// </summary>
    public enum FilterType : byte
    {
        /// <summary>
        /// Byte-backed with explicit values 0 to 13, so Normal is what OrderFilterInfo.FilterType
        /// holds when never set.
        /// </summary>
        Normal = 0,
        Custom = 1,
        Order = 2,
        OrderFilter = 3,
        Edit = 4,
        Forbid = 5,
        Filter = 6,
        Intercept = 7,
        ExamineFilter = 8,
        TOneFilter = 9,
        OrderRule = 10,
        Auto = 11,
        ExamineOrder = 12,
        ALIEXPRESS = 13,
    }

    /// <summary>
    /// 筛选条件的一项：字段与其条件（JSON）
    /// </summary>
    public class OrderFilterItem
    {
        public int FilterId { get; set; }

        public int FieldId { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 满足条件后对订单执行的动作
    /// </summary>
    public enum EventType : byte
    {
        /// <summary>
        /// 写备注，Value 为备注
        /// </summary>
        Notes = 1,
        /// <summary>
        /// MarkRemark and Mark equal Notes, ProductBinding and Products equal Product, and MarkTag
        /// and Tags equal Tag. Parsing any of these names gives the shared value. For such a value,
        /// Enum.ToString may return any of the names that share it. No member has the value 0, so
        /// an unset ActionType matches none of them.
        /// </summary>
        MarkRemark = Notes,
        Mark = Notes,
        /// <summary>
        /// 绑定库存产品，Value 为 "skuId|数量" 以逗号分隔
        /// </summary>
        Product = 2,
        ProductBinding = Product,
        Products = Product,
        /// <summary>
        /// 标记，Value 为标签 SeqId 以逗号分隔
        /// </summary>
        Tag = 3,
        MarkTag = Tag,
        Tags = Tag,
        /// <summary>
        /// 已付款
        /// </summary>
        Paid = 4,
    }

    public class OrderFilterEvent
    {
        public EventType ActionType { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 会员保存的订单筛选条件（或规则）
    /// </summary>
    public class OrderFilterInfo
    {
        public int SeqId { get; set; }

        public int MemberId { get; set; }

        public string Name { get; set; }

        public FilterType FilterType { get; set; }

        public ShopType ShopType { get; set; }

        public bool IsEnable { get; set; }

        /// <summary>
        /// 是否常用
        /// </summary>
        public bool IsOftened { get; set; }

        public int Sort { get; set; }

        public List<OrderFilterItem> OrderFilterItems { get; set; }

        public List<OrderFilterEvent> OrderFilterEvents { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// 由多个筛选条件（FilterItems 为其 SeqId）组成的组合条件
    /// </summary>
    public class CombinationFilterInfo
    {
        public int SeqId { get; set; }

        public string Name { get; set; }

        public ShopType ShopType { get; set; }

        public bool IsEnable { get; set; }

        public bool IsOftened { get; set; }

        public int Sort { get; set; }

        public List<int> FilterItems { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
