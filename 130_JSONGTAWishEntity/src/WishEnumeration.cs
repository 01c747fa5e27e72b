/*
 * Defines the value sets that the Wish entity layer uses for order, product, customs, notice and
 * scanning states. Most members carry a Display attribute whose Name is the Chinese label shown to
 * users. Several enums add alias members that reuse an existing value, so a name read from an API,
 * OrderBLL or product editing parses to the same number as the canonical member. Aliases carry no
 * Display attribute, and because names share values, Enum.ToString on an aliased value may return
 * any of the names that share it. Compare values with the canonical member, not by name.
 */
using System;

namespace JSON.GTA.Wish.Entity{
	/// <summary>
	/// Result of comparing a local address with the online one: 0 means same, 1 means different, 2
	/// means different because the online side is empty.
	/// </summary>
	public enum AddressIsConsistentEunm
	{
		[System.ComponentModel.DataAnnotations.Display(Name="一致")]
		consistent = 0,
		[System.ComponentModel.DataAnnotations.Display(Name="不一致")]
		NotTheSame = 1,
		[System.ComponentModel.DataAnnotations.Display(Name="不一致(线上为空)")]
		OnlineIsEmpty = 2,
		// 同一结果的其它名称（OrderBLL）
		consistency = consistent,
		inconsistency = NotTheSame,
		Empty = OnlineIsEmpty,
	}

	/// <summary>
	/// 属性输入形式
	/// </summary>
	public enum AttributeInputType
	{
		/// <summary>
		/// Zero is the default value of any field of this type, so an unset input type reads as
		/// UNSPECIFIED.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="未知")]
		UNSPECIFIED = 0,
		/// <summary>
		/// 输入文本
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="文本输入")]
		FREE_TEXT = 1,
		/// <summary>
		/// 单一下拉选择框
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="单选")]
		SINGLE_SELECTION = 2,
		/// <summary>
		/// 多选选项
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="多选")]
		MULTI_SELECTION = 3,
		// 同一输入方式的其它名称（ProductAPI 按接口的名称读取）
		None = UNSPECIFIED,
		/// <summary>
		/// TextBox, ShortText and Input all equal FREE_TEXT (1), so a check such as type ==
		/// AttributeInputType.FREE_TEXT matches whichever of these names was parsed.
		/// </summary>
		TextBox = FREE_TEXT,
		SuggestBox = SINGLE_SELECTION,
		MultiSelect = MULTI_SELECTION,
		// 同一输入方式的其它名称（126 产品编辑、采集导入）
		ShortText = FREE_TEXT,
		Input = FREE_TEXT,
		SingleSelection = SINGLE_SELECTION,
		Select = SINGLE_SELECTION,
		MuileSelection = MULTI_SELECTION,
		MultipleSelect = MULTI_SELECTION,
	}

	/// <summary>
	/// Data kind of an attribute value; None is an alias of UNSPECIFIED (0).
	/// </summary>
	public enum DataType
	{
		[System.ComponentModel.DataAnnotations.Display(Name="未知")]
		UNSPECIFIED = 0,
		[System.ComponentModel.DataAnnotations.Display(Name="数字")]
		NUMBER = 1,
		[System.ComponentModel.DataAnnotations.Display(Name="字符串")]
		STRING = 2,
		[System.ComponentModel.DataAnnotations.Display(Name="日期")]
		DATE = 3,
		None = UNSPECIFIED,
	}

	/// <summary>
	/// Number and date layouts with Display labels for integer, floating point, year, year-month
	/// and year-month-day; None aliases 0.
	/// </summary>
	public enum DataTypeFormat
	{
		[System.ComponentModel.DataAnnotations.Display(Name="未知")]
		UNSPECIFIED = 0,
		[System.ComponentModel.DataAnnotations.Display(Name="数字")]
		NUMBER_INT32 = 1,
		[System.ComponentModel.DataAnnotations.Display(Name="浮点型")]
		NUMBER_DOUBLE = 2,
		[System.ComponentModel.DataAnnotations.Display(Name="年份")]
		DATE_YYYY = 3,
		[System.ComponentModel.DataAnnotations.Display(Name="年月")]
		DATE_YYYY_MM = 4,
		[System.ComponentModel.DataAnnotations.Display(Name="年月日")]
		DATE_YYYY_MM_DD = 5,
		None = UNSPECIFIED,
	}

	/// <summary>
	/// Delivery is 0, so a newly created field of this type reads as the stock customs information
	/// source until set to Local.
	/// </summary>
	public enum DefaultDeclare
	{
		[System.ComponentModel.DataAnnotations.Display(Name="库存报关信息")]
		Delivery = 0,
		[System.ComponentModel.DataAnnotations.Display(Name="本地报关信息")]
		Local = 1,
	}

	/// <summary>
	/// none is declared last but equals 0, so it is still the default value; success, Done and
	/// Download all equal READY (3).
	/// </summary>
	public enum JobTaskStatus
	{
		PENDING = 1, // 等待处理
		CREATING = 2, // 正在创建
		READY = 3, // 可获取创建结果
		EXCEPTION = 4, // 执行异常
		none = 0, // 未知状态
		// 同一状态的其它名称：接口的 success，OrderBLL 的 Done/Download
		success = READY,
		Done = READY,
		Download = READY,
	}

	public enum LogisticsState
	{
		[System.ComponentModel.DataAnnotations.Display(Name="未填写")]
		NoInput = 0,
		[System.ComponentModel.DataAnnotations.Display(Name="填写有误")]
		Error = 1,
		[System.ComponentModel.DataAnnotations.Display(Name="部分填写")]
		PartInput = 2,
		[System.ComponentModel.DataAnnotations.Display(Name="已填写")]
		All = 3,
	}

	/// <summary>
	/// Values start at 1 with no zero member, so default(NotifyType) is 0, which matches no named
	/// notice type.
	/// </summary>
	public enum NotifyType
	{
		/// <summary>
		/// 一般公告
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="通知")]
		Notify = 1,
		/// <summary>
		/// 数据库公告
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="拓展公告")]
		DbAnnouncement = 2,
		/// <summary>
		/// Wish系统功能更新,仅做提示
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="Wish更新通知")]
		SysUpdatesNotify = 3,
		/// <summary>
		/// 违规行为
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="违规行为")]
		Infractions = 4,
	}

	/// <summary>
	/// The two download filters: 0 for all orders, 1 for orders waiting to ship; All and
	/// Waiting_for_shipment are aliases of these.
	/// </summary>
	public enum OrderDownloadStatus
	{
		[System.ComponentModel.DataAnnotations.Display(Name="所有订单")]
		AllOrder = 0,
		[System.ComponentModel.DataAnnotations.Display(Name="等待发货")]
		WaitingOrder = 1,
		// 同一状态的其它名称（下载订单窗口与订单页）
		All = AllOrder,
		Waiting_for_shipment = WaitingOrder,
	}

	/// <summary>
	/// No zero member exists, so an unset condition is 0 and matches none of the named values.
	/// </summary>
	public enum ProductConditionEnum
	{
		[System.ComponentModel.DataAnnotations.Display(Name="全新")]
		NEW = 1,

		[System.ComponentModel.DataAnnotations.Display(Name="二手")]
		USED = 2,

		[System.ComponentModel.DataAnnotations.Display(Name="翻新")]
		REFURBISHED = 3,
		// 同一新旧程度的其它名称（接口的名称）
		New = NEW,
		Used = USED,
		Refurbished = REFURBISHED,
		// 126 产品编辑的新旧程度选项
		Brand_New = NEW,
		/// <summary>
		/// Like_New equals USED (2), so an item chosen as like new is stored as used and its
		/// Display label is the one on USED.
		/// </summary>
		Like_New = USED,
	}

	/// <summary>
	/// 订单商品状态
	/// </summary>
	public enum RecordsType
	{
		/// <summary>
		/// Zero is the default and means no record state; None below is an alias of it.
		/// </summary>
		none = 0,
		/// <summary>
		/// 已揽收订单
		/// </summary>
		ORDER_RELEASED = 1,
		/// <summary>
		/// 已发货
		/// </summary>
		MARK_SHIPPED = 2,
		/// <summary>
		/// 已填单未收货
		/// </summary>
		CONFIRM_FULFILLED = 3,
		/// <summary>
		/// 订单已送达
		/// </summary>
		ORDER_DELIVERED = 4,
		/// <summary>
		/// 订单已取消
		/// </summary>
		TRACKING_CANCELLED = 5,
		/// <summary>
		/// 原此订单撤单重发
		/// </summary>
		ORDER_RE_RELEASED = 6,

		/// <summary>
		/// Alias of none (0); the member after it continues the explicit numbering at 7.
		/// </summary>
		None = none,
		/// <summary>
		/// 运单号（转运码）已被删除
		/// </summary>
		TransferVectorCode_Deleted = 7,
	}
	/// <summary>
	/// 限制标签,多个标签用逗号隔开
	/// </summary>
	public enum RestrictedFlagsEnum
	{
		/// <summary>
		/// Values run 1 to 8 in sequence, not as bit values, so several flags cannot be packed into
		/// one value with |: HAS_POWDER | HAS_LIQUID gives 3, which is HAS_BATTERY.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="含粉末")]
		HAS_POWDER = 1,
		[System.ComponentModel.DataAnnotations.Display(Name="含液体")]
		HAS_LIQUID = 2,
		[System.ComponentModel.DataAnnotations.Display(Name="含电池")]
		HAS_BATTERY = 3,
		[System.ComponentModel.DataAnnotations.Display(Name="含金属")]
		HAS_METAL = 4,
		[System.ComponentModel.DataAnnotations.Display(Name="含食品")]
		Food = 5,
		// 同一标签的其它名称（接口的名称）
		LithiumBattery = HAS_BATTERY,
		Liquid = HAS_LIQUID,
		Powder = HAS_POWDER,
		// 126 报关信息的限运标签
		[System.ComponentModel.DataAnnotations.Display(Name="高压")]
		High_Voltage = 6,
		[System.ComponentModel.DataAnnotations.Display(Name="含磁")]
		Magnetic = 7,
		[System.ComponentModel.DataAnnotations.Display(Name="尖锐物品")]
		Sharp = 8,
	}

	/// <summary>
	/// rejected (3) and REJECTED (5) are two distinct states with different labels; the alias
	/// Rejected equals 3, not 5.
	/// </summary>
	public enum ReviewStatusEnum
	{
		/// <summary>
		/// 未发布/未通过
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="未发布")]
		None = 0,
		/// <summary>
		/// 待审核
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="待审核")]
		pending = 1,
		/// <summary>
		/// 审核通过
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="批准")]
		approved = 2,
		/// <summary>
		/// 审核拒绝
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="未通过")]
		rejected = 3,
		/// <summary>
		/// 空
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="未同步")]
		Null = 4,
		/// <summary>
		/// 已拒绝
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="已拒绝")]
		REJECTED = 5,
		// 同一状态的其它名称（ProductAPI）
		Pending = pending,
		/// <summary>
		/// PascalCase aliases of the lowercase members, values 1 to 3.
		/// </summary>
		Approved = approved,
		Rejected = rejected,
	}
}
namespace JSON.GTA.Wish.Entity
{
	//订单扫描方式
	[Serializable]
	public enum ScanningOrder
	{
		/// <summary>
		/// How an order is identified when scanned: 0 is manual entry, and 1 to 5 combine tracking
		/// number, package number and weight as their Display labels state; TrackingNumber (2) is
		/// tracking number plus weight.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(Name="手动输入")]
		ManuallyEnter = 0, //手动输入
		[System.ComponentModel.DataAnnotations.Display(Name="运单号")]
		OnlyTracking = 1,  //只有运单
		[System.ComponentModel.DataAnnotations.Display(Name="运单号和重量")]
		TrackingNumber = 2,//运单和重量
		[System.ComponentModel.DataAnnotations.Display(Name="包裹号和重量")]
		packAndWeigth = 3, //包裹号和重量
		[System.ComponentModel.DataAnnotations.Display(Name="包裹号和追踪号")]
		packAndTrack = 4,  //包裹号和追踪号
		[System.ComponentModel.DataAnnotations.Display(Name="包裹号、追踪号和重量")]
		packAndTrackAndWeigth = 5,//包裹号、追踪号和重量
	}
}
