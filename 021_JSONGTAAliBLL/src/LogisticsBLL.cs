/*
 * Keeps one shared list of AliExpress logistics ways and the list of logistics carriers. It also
 * stores which ways are hidden and which one is the default in two text files under the Ali
 * platform setting path. The private constructor, reached through EnsureInstance, loads the ways
 * from the online account and adds the shop database's custom ways that the member service lacks.
 * It then applies the saved default and hidden flags. Assigning AllLogisticses rebuilds the
 * visible Logisticses and picks DefaultLogisitics, so the edit methods copy the list, change the
 * copy and assign a new collection. Property-change events let bound views follow these lists.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.ComponentModel;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Caching;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using JSON.GTA.BLL;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Entity.AliWarehouse;
using JSON.Trackers;
using JSON.Trackers.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL
{
	/// <summary>
	/// 表示淘网物流信息的业务逻辑实体。
	/// </summary>
	public class LogisticsBLL : INotifyPropertyChanged
	{

		#region Private Fields

		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;
		private readonly ILogisticsDAL logisticsDAL;
		/// <summary>
		/// Derived list holding only the shown ways; it is rebuilt each time AllLogisticses is
		/// assigned with a new non-null value.
		/// </summary>
		private JSONObservableCollection<MemberAliLogisticsWay> logisticses;
		private JSONObservableCollection<MemberAliLogisticsWay> _allLogisticses;
		private MemberAliLogisticsWay _defaultLogisitice;
		private readonly ILogisticsApi _logisticsApi;
		private static LogisticsBLL instance;
		/// <summary>
		/// Reset when GetAllLogistics starts and set in its finally block, so it is signalled once
		/// a load ends, whether or not the load failed.
		/// </summary>
		private ManualResetEvent loadingDataEvent = new ManualResetEvent(false);
		/// <summary>
		/// 获取或设置物流公司
		/// </summary>
		/// <value>物流公司</value>
		private List<LogisticsCarrierModel> LogisticsCarriers { get; set; } = new List<LogisticsCarrierModel>();

		#endregion

		/// <summary>
		/// 在属性的值更改之后发生。
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Delegate.Combine accepts a null first operand, so the first subscriber needs no
				// special case.
				this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value);
			}
			remove
			{
				this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value);
			}
		}

		/// <summary>
		/// 引发 System.ComponentModel.INotifyPropertyChanged.PropertyChanged 事件。
		/// </summary>
		/// <param name="propertyName">属性名称。</param>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this._propertyChanged != null)
			{
				this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}


		/// <summary>
		/// 获取或设置物流公司列表。
		/// </summary>
		public JSONObservableCollection<MemberAliLogisticsWay> Logisticses
		{
			get
			{
				return logisticses;
			}
			private set
			{
				logisticses = value;
				OnPropertyChanged("Logisticses");
			}
		}

		/// <summary>
		/// 获取或设置显示所有物流公司列表。
		/// </summary>
		public JSONObservableCollection<MemberAliLogisticsWay> AllLogisticses
		{
			get
			{
				return _allLogisticses;
			}
			set
			{
				// This is a reference comparison, so assigning the same collection instance again
				// does not rebuild Logisticses or reselect the default.
				if (_allLogisticses != value)
				{
					_allLogisticses = value;
					OnPropertyChanged("AllLogisticses");
					//在AllLogisticses被赋值的时候，同步去修改一下Logisticses的数据
					if (value != null)
					{
						// Hidden ways are dropped and the rest are ordered by their ToString text.
						Logisticses = new JSONObservableCollection<MemberAliLogisticsWay>(value.Where(p => p.IsShow).OrderBy(s => s.ToString()));
						// The first way flagged IsDefault wins, otherwise the first way in the
						// list; an empty list leaves the default null.
						DefaultLogisitics = value.FirstOrDefault(item => item.IsDefault);
						if (DefaultLogisitics == null)
							DefaultLogisitics = value.FirstOrDefault();
					}
				}
			}
		}

		/// <summary>
		/// 获取或设置默认物流方式
		/// </summary>
		/// <value>
		/// 默认物流方式
		/// </value>
		public MemberAliLogisticsWay DefaultLogisitics
		{
			get
			{
				return _defaultLogisitice;
			}
			set
			{
				if (_defaultLogisitice != value)
				{
					// Clearing the old flag before setting the new one keeps at most one way
					// flagged through this property. For example, with A as default, assigning B
					// sets A.IsDefault to false and B.IsDefault to true.
					if (_defaultLogisitice != null)
						_defaultLogisitice.IsDefault = false;
					_defaultLogisitice = value;
					OnPropertyChanged("DefaultLogisitics");
					if (value != null)
					{
						value.IsDefault = true;
					}
				}
			}
		}

		/// <summary>
		/// Both loads run synchronously, so creating the instance waits on the database and network
		/// calls. _logisticsApi must be assigned before GetLogisticsCarriers runs.
		/// </summary>
		private LogisticsBLL()
		{
			_logisticsApi = LogisticsQmApi.Current;
			GetAllLogistics();
			GetLogisticsCarriers();
		}

		/// <summary>
		/// 正在加载物流数据
		/// </summary>
		public bool IsLoadingData
		{ 
			get => isLoadingData; 
			set
			{
				if (isLoadingData != value)
				{
					isLoadingData = value;
					OnPropertyChanged("IsLoadingData");
				}
			}
		}
		private bool isLoadingData;

		#region 构造函数和实例化
		/// <summary>
		/// 获取物流业务逻辑实例
		/// </summary>
		/// <returns></returns>
		public static LogisticsBLL EnsureInstance()
		{
			// Created on the first call and returned unchanged after that.
			if (instance != null) return instance;
			instance = new LogisticsBLL();
			return instance;
		}
		#endregion

		#region 物流公司

		/// <summary>
		/// 获取物流公司
		/// </summary>
		/// <returns>物流公司</returns>
		public List<LogisticsCarrierModel> GetLogisticsCarriers()
		{
			// The result is cached only once it is non-empty; if every shop fails or returns
			// nothing, the next call tries again.
			if (LogisticsCarriers.Any()) return LogisticsCarriers;
			// Authorized AliExpress shops are tried in order, and the first one that returns a
			// non-null list wins. Exceptions skip to the next shop.
			foreach (var account in AppContext.AssociatedShops.Where(s => s.ShopType == ShopType.Ali && s.Authrized))
			{
				if (account == null) continue;
				try
				{
					var logisticsCarriers = _logisticsApi.GetLogisticsCarriers(account, string.Empty);
					if (logisticsCarriers == null) continue;
					// Stored sorted by CourierName.
					LogisticsCarriers = logisticsCarriers.OrderBy(s => s.CourierName).ToList();
					break;
				}
				catch (Exception)
				{
					continue;
				}
			}
			return LogisticsCarriers;
		}
		#endregion


		/// <summary>
		/// Fetches the logistics services for an order. It keeps only services that are not in
		/// BasicDataBLL.OnlineLogistics or that differ there in address, warehouse or timeliness,
		/// and sends those to the logistics service. It returns true only when services came back
		/// and RefreshChannel succeeds.
		/// </summary>
		public bool RefreshOnlineLogisticsService(OnlineShop onlineShop, long orderId, params long?[] childIds)
		{
			try
			{
				var datas = LogisticsQmApi.Current.GetOnlineLogisticsServiceListByOrderId(onlineShop, orderId, null, null, null, null, childIds);
				if (datas != null && datas.Any())
				{
					var channelData = new List<JSON.GTA.API.Contract.LogisticsChannelInfo>();
					foreach (var item in datas)
					{
						var LogisticsChannelInfo=  BasicDataBLL.OnlineLogistics.FirstOrDefault(t => t.LogisticsServiceId == item.LogisticsServiceId);
						if (LogisticsChannelInfo== null
							|| LogisticsChannelInfo.DeliveryAddress != item.DeliveryAddress
							|| LogisticsChannelInfo.Warehouse != item.Warehouse
							|| LogisticsChannelInfo.LogisticsTimeliness != item.LogisticsTimeliness)
						{
							var serviceName = item.LogisticsServiceName;
							// Cuts the name at the first full-width parenthesis:
							// "Express（Standard）" becomes "Express". A name that starts with the
							// parenthesis (index 0) is kept whole.
							if (item.LogisticsServiceName.Contains("（"))
							{
								var index = item.LogisticsServiceName.IndexOf("（");
								if (index > 0) serviceName = item.LogisticsServiceName.Substring(0, index);
							}
							var data = new JSON.GTA.API.Contract.LogisticsChannelInfo()
							{
								DeliveryAddress = item.DeliveryAddress == null ? "" : item.DeliveryAddress,
								IsExpressLogisticsService = item.IsExpressLogisticsService,
								LogisticsServiceId = item.LogisticsServiceId,
								LogisticsServiceName = serviceName,
								LogisticsTimeliness = item.LogisticsTimeliness == null ? "" : item.LogisticsTimeliness,
								TrialResult = item.TrialResult == null ? "" : item.TrialResult,
								Warehouse = item.Warehouse == null ? "" : item.Warehouse
							};
							channelData.Add(data);
						}
					}
					//刷新本地存物流渠道通道库
					ApiClient.GetLogisticsClient().InsertOrUpdateChannel(channelData);
					if (BasicDataBLL.RefreshChannel())
					{
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				// Only the message is kept, so callers lose the original exception type and stack
				// trace.
				throw new Exception(ex.Message);
			}
		}
		/// <summary>
		/// Replaces the entry with the same SeqId at its current position, or appends the value
		/// when none matches. It then reassigns the collection and rewrites the hidden-ways file.
		/// </summary>
		public void EnsureLocalLatest(MemberAliLogisticsWay val)
		{
			if (null == val)
				throw new ArgumentNullException("val");
			val.LogisticsShowType = (this.CurrentShop.Setting as AliShopSetting).LogisticsType;
			var list = AllLogisticses.ToList();
			var index = list.IndexOf(i => i.SeqId == val.SeqId);
			if (index != -1)
			{
				list.RemoveAt(index);
				list.Insert(index, val);
			}
			else
				list.Add(val);
			AllLogisticses = new JSONObservableCollection<MemberAliLogisticsWay>(list);
			SaveShowLogistics();
		}
		public bool SetDefault(MemberAliLogisticsWay val)
		{
			var item = AllLogisticses.FirstOrDefault(item2 => item2.IsDefault);
			// The property setter moves the IsDefault flag; the new default's SeqId is then
			// written to disk.
			DefaultLogisitics = val;
			SaveDefaultLogistics();
			return true;
		}
		/// <summary>
		/// Database delete errors are swallowed, and the way is still removed from memory.
		/// Reassigning the collection picks a new default if the removed way held it.
		/// </summary>
		public void Delete(MemberAliLogisticsWay item)
		{
			try
			{
				logisticsDAL.DeleteLogistics(item.SeqId);
			}
			catch { }
			var list = AllLogisticses.ToList();
			var index = list.IndexOf(i => i.SeqId == item.SeqId);
			if (index > -1)
			{
				list.RemoveAt(index);
				AllLogisticses = new JSONObservableCollection<MemberAliLogisticsWay>(list);
			}
		}
		public static bool TryGetLogisticsType(MemberAliLogisticsWay logistics, out LogisticsType type)
		{
			type = LogisticsType.Unknown;
			return true;
		}
		/// <summary>
		/// Polls every 100 ms until AllLogisticses has been assigned, then returns the first system
		/// way whose ServiceName is "CPAM", or null.
		/// </summary>
		public MemberAliLogisticsWay GetChinaPostAirMail()
		{
			while (AllLogisticses == null)
				Thread.Sleep(100);
			return AllLogisticses.FirstOrDefault(tmp => tmp.IsSystem && tmp.ServiceName == "CPAM");
		}
		public JSON.GTA.Entity.OnlineShop CurrentShop
		{
			get
			{
				// Uses the current shop when it is an Ali shop. Otherwise it uses the first
				// displayed, authorized Ali shop, which may be null.
				if (AppContext.CurrentShop.ShopType == ShopType.Ali)
					return AppContext.CurrentShop;
				return AppContext.AssociatedShops.FirstOrDefault(s => s.IsDisplay && s.Authrized && s.ShopType == ShopType.Ali);
			}
		}
		public void SetIsShow(MemberAliLogisticsWay item)
		{
			var blist = AllLogisticses.ToList();
			// Matches on both SeqId and ServiceName. The hidden-ways file is rewritten even when
			// nothing matched.
			var index = blist.FindIndex(i => i.SeqId == item.SeqId && i.ServiceName == item.ServiceName);
			if (index >= 0)
			{
				item.LogisticsShowType = (this.CurrentShop.Setting as AliShopSetting).LogisticsType;
				blist.RemoveAt(index);
				item.IsShow = item.IsShow;
				blist.Insert(index, item);
				AllLogisticses = new JSONObservableCollection<MemberAliLogisticsWay>(blist);
			}
			SaveShowLogistics();
		}
		/// <summary>
		/// Returns the comma-separated entries of the hidden-ways file, with empty entries removed.
		/// A missing file, an empty file or any read error gives an empty array.
		/// </summary>
		private string[] GetShowLogistics()
		{
			try
			{
				string fileName = GetLogisticsIsShowPath();
				if (File.Exists(fileName))
				{
					var content = File.ReadAllText(fileName);
					if (!string.IsNullOrEmpty(content))
					{
						return content.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					}
				}
			}
			catch { }
			return new string[0];
		}
		private void SaveShowLogistics()
		{
			try
			{
				// Writes the SeqIds of the hidden ways only. For example, hidden ways 12 and 40
				// give "12,40", and a file with no entries means every way is shown.
				var result = string.Join(",", AllLogisticses.Where(i => !i.IsShow).Select(p => p.SeqId.ToString()).ToList());
				File.WriteAllText(GetLogisticsIsShowPath(), result);
			}
			catch (Exception)
			{
			}
		}
		private string GetLogisticsIsShowPath()
		{
			return Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "ShowLogisticsList.txt");
		}
		/// <summary>
		/// Returns the trimmed file content, or an empty string when the file is missing, empty or
		/// unreadable.
		/// </summary>
		private string GetDefaultLogistics()
		{
			try
			{
				string fileName = GetLogisticsIsDefaultPath();
				if (File.Exists(fileName))
				{
					var content = File.ReadAllText(fileName);
					if (!string.IsNullOrEmpty(content))
					{
						return content.Trim();
					}
				}
			}
			catch { }
			return string.Empty;
		}
		private void SaveDefaultLogistics()
		{
			// DefaultLogisitics must be non-null here. Unlike the other file writes, errors here
			// reach the caller.
			File.WriteAllText(GetLogisticsIsDefaultPath(), DefaultLogisitics.SeqId.ToString());
		}
		private string GetLogisticsIsDefaultPath()
		{
			return Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "DefaultLogisticsList.txt");
		}
		private static Hashtable instances = new Hashtable();
		private void GetAllLogistics()
		{
			loadingDataEvent.Reset();
			IsLoadingData = true;
			try
			{
				var logisticsList = new List<MemberAliLogisticsWay>();
				logisticsList = AppContext.OnlineAccount.AliLogisticsWays.ToList();
				var logisticsDALInstance = DALFactory.EnsureInstance.CreateLogisticsDAL(CurrentShop.CommonDBConnStr);

				var sysLogisticsList = logisticsDALInstance.GetAllLogistics();
				// Only non-system ways from the shop database are considered for merging.
				foreach (var item in sysLogisticsList.ToList().Where(i => i.IsSystem == false).ToList())
				{
					// SeqId is cleared before the match test and the AddOrUpdate call, and set
					// again only when the service returns a positive id.
					item.SeqId = 0;
					// A database way is sent to the member service only if no non-system account
					// way has the same service name, display name, tracking regex and tracking
					// site.
					if (logisticsList.Count(i => i.IsSystem == false && i.ServiceName == item.ServiceName && i.DisplayName == item.DisplayName && i.TrackingNoRegex == item.TrackingNoRegex && i.TrackingWebSite == item.TrackingWebSite) == 0)
					{
						//数据为空时，添加到系统
						var off = ApiClient.GetMemberClient().AddOrUpdateLogisticsWay(item);
						if (off > 0)
						{
							item.SeqId = off;
							//添加到本地集合
							logisticsList.Add(item);
						}
					}
				}

				var defaultVal = GetDefaultLogistics();
				// Flags as default only the way whose SeqId text equals the stored value.
				logisticsList.ForEach(i => i.IsDefault = (i.SeqId.ToString() == defaultVal));
				var showVal = GetShowLogistics();
				int seqIdVal = 0;
				// The file is read as hidden SeqIds when it is empty or its first entry parses as
				// an int. Otherwise it is read as the service names that should be shown.
				var flagVal = (showVal.Length == 0) || (int.TryParse(showVal[0], out seqIdVal));
				foreach (var item in logisticsList)
				{
					item.LogisticsShowType = (CurrentShop.Setting as AliShopSetting).LogisticsType;
					// With ids ["12","40"], SeqId 12 is hidden and SeqId 7 is shown. With names
					// ["A","B"], only ways whose ServiceName is A or B are shown.
					item.IsShow = (showVal.Length == 0 || (!flagVal && showVal.Contains(item.ServiceName)) || (flagVal && !showVal.Contains(item.SeqId.ToString())));
				}
				AllLogisticses = new JSONObservableCollection<MemberAliLogisticsWay>(logisticsList);
				// The handler is attached only to the collection built here; collections assigned
				// later by other methods do not carry it.
				AllLogisticses.ItemAdding += Logisticses_ItemAdding;
				// Rewrites the file as hidden SeqIds, so a name-based file is turned into the id
				// form on load.
				SaveShowLogistics();
			}
			finally
			{
				// In the finally block, so the event is signalled and IsLoadingData is cleared
				// even when loading throws.
				loadingDataEvent.Set();
				IsLoadingData = false;
			}
		}
		private void Logisticses_ItemAdding(object sender, ItemAddingEventArgs<MemberAliLogisticsWay> e)
		{
			lock (AllLogisticses)
			{
				for (int i = 0; i < AllLogisticses.Count; i++)
				{
					// An incoming way whose SeqId already exists replaces that entry in place, and
					// the add is cancelled so the list never holds two entries with one SeqId.
					if (AllLogisticses[i].SeqId == e.AddingItem.SeqId)
					{
						e.AddingItem.LogisticsShowType = (this.CurrentShop.Setting as AliShopSetting).LogisticsType;
						AllLogisticses.RemoveAt(i);
						AllLogisticses.Insert(i, e.AddingItem);
						e.Cancel = true;
						break;
					}
				}
				// The added way becomes default if it is flagged default, if there is no default
				// yet, or if it replaces the current default's SeqId.
				if (e.AddingItem.IsDefault || DefaultLogisitics == null || DefaultLogisitics.SeqId == e.AddingItem.SeqId)
				{
					DefaultLogisitics = e.AddingItem;
				}
			}
		}

		/// <summary>
		/// 获取线上物流
		/// </summary>
		/// <returns></returns>
		public JSONObservableCollection<MemberAliLogisticsWay> GetOnlineLogistics(OnlineShop shop=null)
		{
			// Reads the ways straight from the member service and applies the same default and
			// show rules as GetAllLogistics. It returns a new list sorted by DisplayName and
			// leaves AllLogisticses unchanged.
			var sysLogisticsList = ApiClient.GetMemberClient().GetAllLogisticsWays();
			var arrayList = sysLogisticsList;

			var defaultVal = GetDefaultLogistics();
			arrayList.ForEach(i => i.IsDefault = (i.SeqId.ToString() == defaultVal));
			var showVal = GetShowLogistics();
			int seqIdVal = 0;
			// Same file-format rule as in GetAllLogistics: empty or numeric first entry means
			// hidden SeqIds, otherwise shown service names.
			var flagVal = (showVal.Length == 0) || int.TryParse(showVal[0], out seqIdVal);
			foreach (var item in arrayList)
			{
				item.IsShow = (showVal.Length == 0 || (!flagVal && showVal.Contains(item.ServiceName)) || (flagVal && !showVal.Contains(item.SeqId.ToString())));
			}

			return new JSONObservableCollection<MemberAliLogisticsWay>(arrayList.OrderBy(s => s.DisplayName));
		}
	}
}
