/*
 * Caches eBay site details for one shop, with one instance per ShopId from EnsureInstances.
 * Refresh loads Config\<siteID>\EbayDetails.xml and fetches from the API when there is no file
 * data, when the file is older than 30 days, or when forced. It saves and publishes fetched data
 * through Data, then sorts the country list by description. An instance makes at most one online
 * request in its lifetime, and Refresh reports errors as a message instead of throwing.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ebay.API;
using System.IO;
using System.Xml.Serialization;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ebay.BLL
{
    public class EbayBaseDetailsBLL:INotifyPropertyChanged
    {
        public OnlineShop CurrentShop { get; private set; }
        private EbayBaseDetailsBLL(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        private static readonly Dictionary<long, EbayBaseDetailsBLL> _instance = new Dictionary<long, EbayBaseDetailsBLL>();

        public static EbayBaseDetailsBLL EnsureInstances(OnlineShop shop)
        {
            lock (_instance)
            {
                EbayBaseDetailsBLL instance;
                if (!_instance.TryGetValue(shop.ShopId, out instance))
                {
                    instance = new EbayBaseDetailsBLL(shop);
                    _instance[shop.ShopId] = instance;
                }

                return instance;
            }
        }

        /// <summary>
        /// Cleared before the API call, so even a failed call uses up the single fetch. After that,
        /// GetOnLineData returns null and Refresh keeps whatever the file supplied.
        /// </summary>
        bool isRefreshDetails = true;
        /// <summary>
        /// 在线获取
        /// </summary>
        /// <param name="siteID"></param>
        /// <returns></returns>
        private EbayGeteBayDetails GetOnLineData(int siteID)
        {
            try
            {
                if (isRefreshDetails)
                {
                    isRefreshDetails = false;
                    return new eBayDetailsAPI(CurrentShop).GetEbayDetails(siteID);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// For example, siteID 0 gives &lt;platform path&gt;\Config\0\EbayDetails.xml, and the
        /// folder is created if missing.
        /// </summary>
        private string CreatePath(int siteID)
        {
            string path = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ebay), @"Config", siteID.ToString());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, "EbayDetails.xml");
        }

        private void GetData(int siteID)
        {
            // Locks this instance so two loads on it don't read the file into Data at the same
            // time. With no file, Data is left unchanged.
            lock (this)
            {
                try
                {
                    _dataFileName = CreatePath(siteID);
                    if (File.Exists(_dataFileName))
                    {
                        XmlSerializer xmls = new XmlSerializer(typeof(EbayGeteBayDetails));
                        using (FileStream fs = new FileStream(_dataFileName, FileMode.Open))
                        {
                            Data = (EbayGeteBayDetails)xmls.Deserialize(fs);
                        }
                    }
                    return;
                }
                catch
                {
                    throw;
                }
            }
        }

        private void SaveData(EbayGeteBayDetails data, int siteID)
        {
            try
            {
                _dataFileName=CreatePath(siteID);
                // A null result writes nothing and leaves any existing file in place. Otherwise
                // FileMode.Create overwrites the file.
                if (data != null)
                {
                    XmlSerializer xmls = new XmlSerializer(typeof(EbayGeteBayDetails));
                    using (FileStream fs = new FileStream(_dataFileName, FileMode.Create))
                    {
                        xmls.Serialize(fs, data);
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        private string _dataFileName;

        private EbayGeteBayDetails _data;
        /// <summary>
        /// Raises PropertyChanged only when a different object is assigned.
        /// </summary>
        public EbayGeteBayDetails Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="isRefresh"></param>
        public void Refresh(OnlineShop currentShop, int siteID, bool isRefresh = false)
        {
            // With the file present and 10 days old and isRefresh false, the file data is kept. At
            // 40 days old the API is asked, and if it returns null, as every call after the first
            // does, the file data stays. When Data is still null after loading, a non-null API
            // result becomes Data and is written to disk.
            try
            {
                GetData(siteID);
                if (Data != null)
                {
                    FileInfo fi = new FileInfo(CreatePath(siteID));
                    if (isRefresh || (DateTime.Now - fi.LastWriteTime).TotalDays > 30)
                    {
                        var tempData = GetOnLineData(siteID);
                        if (tempData != null)
                        {
                            SaveData(tempData, siteID);
                            Data = tempData;
                        }
                    }
                }
                else
                {
                    var tempData = GetOnLineData(siteID);
                    if (tempData != null)
                    {
                        SaveData(tempData, siteID);
                        Data = tempData;
                    }
                }

                if (Data != null && Data.CountryDetails != null)
                {
                    // Sorting runs after every refresh, whether the data came from the file or the
                    // API. It replaces the array inside the same Data object, so no Data change
                    // notification follows.
                    Data.CountryDetails = Data.CountryDetails.OrderBy(c => c.Description).ToArray();
                }
            }
            catch (Exception exc)
            {
                // Exceptions from loading, fetching or saving are shown to the user here and don't
                // reach the caller.
                UserInterfaceFactory.Message.ShowMessage(exc.Message);
            }
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
