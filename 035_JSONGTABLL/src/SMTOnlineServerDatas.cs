/*
 * Provides one shared list of domestic logistics providers, downloaded from the API host, and
 * filtered copies of it for callers. OrderLoad fetches a JSON array from the API's Data path and
 * assigns it through the WlbDomesticLogisticsDatas property, which raises a change notification.
 * GetLogisticsDatas returns an empty list until OrderLoad has run. It narrows the providers to
 * names configured in a text file under the Ali platform's Setting folder.
 */
using System;
using JSON.GTA.API.Contract;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using JSON.GTA.Entity;
using JSON.GTA.DetailsTemplate;
using System.Runtime.Serialization.Formatters.Binary;
using HtmlAgilityPack;
using JSON.GTA.BasicLibrary;
using System.Web;
using System.ComponentModel;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    public class SMTOnlineServerDatas : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private static SMTOnlineServerDatas instance;

        #region 国内物流

        /// <summary>
        /// GetLogisticsDatas matches each line read from this file against provider names.
        /// </summary>
        private string _fileDomesticLogisticsName = System.IO.Path.Combine(
                    System.IO.Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "Setting", "OnlineDomesticLogistics.txt"));
        private List<WlbDomesticLogistics> _wlbDomesticLogisticsDatas;

        #endregion

        #region 属性通知
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            }
        }
        #endregion

        public static SMTOnlineServerDatas EnsureInstance()
        {
            // Created lazily on the first call, without locking. The constructor is public, so
            // other instances can also be built directly.
            if (instance == null)
            {
                instance = new SMTOnlineServerDatas();
            }
            return instance;
        }


        public SMTOnlineServerDatas()
        {

        }

        /// <summary>
        /// 加载国内物流
        /// </summary>
        public void OrderLoad()
        {
            using (var web = new WebClient())
            {
                #region 国内物流
                // A blocking download decoded as UTF-8. A network error or malformed JSON throws
                // out of OrderLoad before the assignment, leaving the previous list in place.
                var wlbc = JArray.Parse(Encoding.UTF8.GetString(web.DownloadData(JSON.GTA.Utilities.WebUtility.GetApiUri() + "/Data/WlbDomesticLogisticsDatas.txt")));
                var wlbdata = new List<WlbDomesticLogistics>();
                foreach (var item in wlbc)
                {
                    wlbdata.Add(new WlbDomesticLogistics(item.Value<long>("Id"), item.Value<string>("Name"), item.Value<string>("Code")));
                }
                // Always a new list object, so the setter's reference check lets the notification
                // fire.
                WlbDomesticLogisticsDatas = wlbdata;
                #endregion

            }

        }



        /// <summary>
        /// 配置的国内物流
        /// </summary>
        public List<WlbDomesticLogistics> WlbDomesticLogisticsDatas
        {
            get { return _wlbDomesticLogisticsDatas; }
            set
            {
                if (!ReferenceEquals(_wlbDomesticLogisticsDatas, value))
                {
                    _wlbDomesticLogisticsDatas = value;
                    OnPropertyChanged("WlbDomesticLogisticsDatas");
                }
            }
        }

        /// <summary>
        /// 获取物流数据
        /// </summary>
        /// <param name="isRemoveOther">是否移除其他渠道配送方式</param>
        /// <returns></returns>
        public List<WlbDomesticLogistics> GetLogisticsDatas(bool isRemoveOther = false)
        {
            // Works on a copy, so filtering and RemoveAll never alter the stored list; a null list
            // gives an empty result.
            var logistics = (WlbDomesticLogisticsDatas?.ToArray() ?? new WlbDomesticLogistics[0]).ToList();
            string[] SettingLogisticsServiceIds = AppUtility.ReadFileForTxt(_fileDomesticLogisticsName);
            // Names must equal a line exactly. When the line array fails the check, no name filter
            // is applied and every provider is kept.
            if (SettingLogisticsServiceIds.IsEmptyAndGreaterThanZero())
            {
                logistics = logistics.Where(s => SettingLogisticsServiceIds.Contains(s.Name)).ToList();
            }
            if (isRemoveOther)
            {
                // Entries with Id -10000 are dropped only when the caller asks for it.
                logistics.RemoveAll(t => t.Id == -10000);
            }
            return logistics;
        }

    }
}
