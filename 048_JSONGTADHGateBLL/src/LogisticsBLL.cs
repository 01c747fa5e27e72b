/*
 * Manages the shipping methods shown for the DhGate shop by merging the online list with two local
 * settings files: one names the default method by id, the other lists which methods to show.
 * GetOnlineLogistics fetches the list and sets IsDefault and IsShow on each item from those files.
 * Assigning the result to AllLogisticses then derives the visible Logisticses subset and
 * DefaultLogisitics. DefaultLogisitics moves the IsDefault flag to the item it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using System.ComponentModel;

namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 物流方式BLL
    /// </summary>
    public class LogisticsBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first EnsureInstance call; the public constructor still allows separate
        /// instances.
        /// </summary>
        private static LogisticsBLL instance;
        /// <summary>
        /// 初始化物流方式BLL
        /// </summary>
        public LogisticsBLL()
        {
        }

        /// <summary>
        /// 静态构造
        /// </summary>
        /// <returns></returns>
        public static LogisticsBLL EnsureInstance()
        {
            if (instance == null)
            {
                instance = new LogisticsBLL();
            }

            return instance;
        }

        private readonly ManualResetEvent loadingDataEvent = new ManualResetEvent(false);

        private JSONObservableCollection<MemberAliLogisticsWay> _allLogisticses;
        /// <summary>
        /// 所有物流方式
        /// </summary>
        public JSONObservableCollection<MemberAliLogisticsWay> AllLogisticses
        {
            get { return _allLogisticses; }
            set
            {
                if (_allLogisticses != value)
                {
                    _allLogisticses = value;
                    OnPropertyChanged("AllLogisticses");

                    // Assigning null stores null but leaves Logisticses and DefaultLogisitics as
                    // they were.
                    if (value != null)
                    {
                        // Rebuilt as a new collection of only the IsShow items each time a
                        // different list is assigned.
                        Logisticses = new JSONObservableCollection<MemberAliLogisticsWay>(value.Where(p => p.IsShow));
                        // Takes the first item flagged IsDefault, or else the first item. An empty
                        // list makes the default null, which clears the flag on the previous
                        // default.
                        DefaultLogisitics = value.FirstOrDefault(item => item.IsDefault);  //此处需要统一 因为每次会绑定 订单界面和 类目界面 VM
                        if (DefaultLogisitics == null)
                        {
                            DefaultLogisitics = value.FirstOrDefault();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 是否正在请求数据
        /// </summary>
        private bool isLoadingData;
        /// <summary>
        /// 是否正在请求数据
        /// </summary>
        public bool IsLoadingData
        {
            get { return isLoadingData; }
            set
            {
                // Notifies only when the value actually changes.
                if (isLoadingData != value)
                {
                    isLoadingData = value;
                    OnPropertyChanged("IsLoadingData");
                }
            }
        }



        #region INotifyPropertyChanged Members
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 当绑定属性的值发生变化时触发的事件(适用范围：指定的VM对象属性值 -->>显示到界面)
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 触发属性值发生变化触发事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion



        /// <summary>
        /// 活动物流方式集合
        /// </summary>
        private JSONObservableCollection<MemberAliLogisticsWay> logisticses;
        /// <summary>
        /// 活动物流方式集合
        /// </summary>
        public JSONObservableCollection<MemberAliLogisticsWay> Logisticses
        {
            get { return logisticses; }
            private set
            {
                // There is no equality check, so every assignment raises PropertyChanged.
                logisticses = value;
                OnPropertyChanged("Logisticses");
            }
        }



        private MemberAliLogisticsWay _defaultLogisitice;
        public MemberAliLogisticsWay DefaultLogisitics
        {
            get { return _defaultLogisitice; }
            set
            {
                if (_defaultLogisitice != value)
                {
                    // The outgoing item loses its IsDefault flag before the new one gains it, so
                    // the flag follows this property.
                    if (_defaultLogisitice != null)
                    {
                        _defaultLogisitice.IsDefault = false;
                    }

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
        /// 返回所有启用物流方式集合
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public JSONObservableCollection<MemberAliLogisticsWay> GetOnlineLogistics(OnlineShop shop = null)
        {
            //申明物流业务【参考：http://open.dhgate.com/dev_doc/apidoc/api_doc.jsp?title=%E8%8E%B7%E5%8F%96%E5%B7%B2%E5%90%AF%E7%94%A8%E7%89%A9%E6%B5%81%E7%9A%84%E4%BF%A1%E6%81%AF&requestType=SELLER&apiType=2.0&methodName=dhgate.api.member.ali.logisticsway.active.getlist&skin=&distribution=】

            List<MemberAliLogisticsWay> logisticsList = ApiClient.GetMemberClient().GetAllLogisticsWays();

            // Flags each item whose SeqId text equals the trimmed default file content. Example: a
            // file holding "12" flags SeqId 12 and clears the flag on all others.
            var defaultVal = GetDefaultLogistics();
            logisticsList.ForEach(i => i.IsDefault = i.SeqId.ToString() == defaultVal);


            var showVal = GetShowLogistics();
            int showVal_int;
            // Only the first entry decides the format: "3,7" is read as ids, while "Ems,DHL" is
            // read as names. An empty list counts as ids but shows everything.
            bool isIdList = showVal.Length == 0 || int.TryParse(showVal[0], out showVal_int);
            // With names, an item is shown when its ServiceName is listed. With ids, it is shown
            // when its SeqId is not listed: for "3,7", SeqId 3 is hidden and SeqId 5 is shown.
            foreach (var item in logisticsList)
            {
                //如果配置文件不存在，或者对应的文件中没有信息则显示全部物流；否则如果是以前的方式保存的id则对比id，如果是名称则对比名称
                item.IsShow = showVal.Length == 0 || (!isIdList ? showVal.Contains(item.ServiceName) : !showVal.Contains(item.SeqId.ToString()));
            }

            // AllLogisticses is not assigned here, so the caller must assign the result to update
            // Logisticses and DefaultLogisitics.
            return new JSONObservableCollection<MemberAliLogisticsWay>(logisticsList);
        }

        /// <summary>
        /// 获取显示物流方式
        /// </summary>
        /// <returns>获取配置的物流名称集合</returns>
        private string[] GetShowLogistics()
        {
            try
            {
                string logisticsFile = GetLogisticsIsShowPath();
                if (File.Exists(logisticsFile))
                {
                    string json = File.ReadAllText(logisticsFile);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // Entries are split on commas, and empty entries are dropped but not
                        // trimmed, so "a, b" yields "a" and " b".
                        return json.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                
            }
            catch
            {
            }

            // A missing, empty or unreadable file gives an empty array, which GetOnlineLogistics
            // treats as showing every method.
            return new string[0];
        }

        /// <summary>
        /// 获取默认物流
        /// </summary>
        /// <returns></returns>
        private string GetDefaultLogistics()
        {
            try
            {
                string logisticsFile = GetLogisticsIsDefaultPath();
                if (File.Exists(logisticsFile))
                {
                    string json = File.ReadAllText(logisticsFile);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The whole trimmed content is taken as one id.
                        return json.Trim();
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取默认物流配置文件路径
        /// </summary>
        /// <returns></returns>
        private string GetLogisticsIsDefaultPath()
        {
            // Both settings files live under the platform setting path, not the Config folder used
            // by BasicDataBLL.
            return Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.DhGate), "DefaultLogisticsList.txt");
        }

        /// <summary>
        /// 获取显示物流配置文件路径
        /// </summary>
        /// <returns></returns>
        private string GetLogisticsIsShowPath()
        {
            return Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.DhGate), "ShowLogisticsList.txt");
        }
    }
}
