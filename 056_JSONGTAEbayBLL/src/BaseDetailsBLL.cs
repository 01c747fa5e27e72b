/*
 * Keeps a per-type array of platform detail items, cached as an XML file in a Config folder beside
 * the assembly and exposed through the Datas property. The constructor resolves the file path and
 * loads whatever the file holds. Refresh takes a fresh array from the subclass's GetOnlineList,
 * writes it and swaps it in, while AddNew and Remove replace the array with a caller's list. Each
 * assignment of a different array to Datas raises PropertyChanged for Datas and ShippingDatas, so
 * bound listeners update.
 */
using System;
using System.ComponentModel;

using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using System.IO;

using System.Xml.Serialization;
using System.Collections.Generic;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// 平台明细BLL的基类。
    /// </summary>
    public abstract partial class BaseDetailsBLL<TItem> : INotifyPropertyChanged
        where TItem : class
    {
        #region 私有字段

        /// <summary>
        /// 数据文件名。
        /// </summary>
        private readonly string _datasFile;

        #endregion

        #region 构造函数 BaseDetailsBLL<TItem>(string typeName)

        /// <summary>
        /// 初始化BaseDetailsBLL类的新实例。
        /// </summary>
        /// <param name="typeName">明细数据对象名称。</param>
        public BaseDetailsBLL(string typeName)
        {
            // The path must be set before GetLocalList runs, since loading reads from it.
            this._datasFile = GetDatasFile(typeName);
            Datas = GetLocalList();
            
        }

        /// <summary>
        /// 获取数据文件名。
        /// </summary>
        /// <param name="typeName">明细数据对象名称。</param>
        /// <returns>数据文件名。</returns>
        private string GetDatasFile(string typeName)
        {
            // For typeName "ShippingServiceDetails" the file becomes
            // Config\ShippingServiceDetails.xml under the assembly folder; the folder is created
            // here so later writes do not fail on a missing directory.
            string configFilePath = Path.Combine(AssemblyUtility.GetAssemblyDirectory(GetType().Assembly), "Config");
            if (!Directory.Exists(configFilePath))
            {
                Directory.CreateDirectory(configFilePath);
            }
            return Path.Combine(configFilePath, typeName + ".xml");
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 获取本地数据列表。
        /// </summary>
        /// <returns>本地数据列表。</returns>
        private TItem[] GetLocalList()
        {
            // A missing file and any read or deserialization error both end in an empty array, so
            // Datas is not left null after loading.
            try
            {
                if (File.Exists(this._datasFile))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(TItem[]));
                    using (FileStream fs = new FileStream(this._datasFile, FileMode.Open))
                    {
                        return (TItem[])xmlSerializer.Deserialize(fs);
                    }
                }
            }
            catch
            {

            }

            return new TItem[] { };
        }

        /// <summary>
        /// 保存数据列表。
        /// </summary>
        /// <param name="datas">数据列表。</param>
        private void Save(TItem[] datas)
        {
            try
            {
                // Null or empty arrays are not written, so the file keeps its previous contents;
                // write errors are ignored silently.
                if (datas != null && datas.Length > 0)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(TItem[]));
                    // FileMode.Create truncates an existing file, so the array replaces the old
                    // contents rather than being appended.
                    using (FileStream fs = new FileStream(this._datasFile, FileMode.Create))
                    {
                        xmlSerializer.Serialize(fs, datas);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Writes the current Datas to the data file, then reloads it from disk; the reload yields
        /// a new array instance, so the setter's reference check passes and change notifications
        /// fire.
        /// </summary>
        public void Add()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TItem[]));

            if (!Directory.Exists(_datasFile))
            {
                using (FileStream fs = new FileStream(this._datasFile, FileMode.Create))
                {
                    serializer.Serialize(fs, Datas.ToArray());
                }
            }

            this.Datas = GetLocalList();
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="datas"></param>
        public void AddNew(List<TItem> datas)
        {
            // A null or empty list is ignored. Otherwise the list replaces Datas entirely rather
            // than being merged, and the file is rewritten and reloaded as in Add.
            if (datas != null && datas.Count() > 0)
            {
                this.Datas = datas.ToArray();

                XmlSerializer serializer = new XmlSerializer(typeof(TItem[]));

                if (!Directory.Exists(_datasFile))
                {
                    using (FileStream fs = new FileStream(this._datasFile, FileMode.Create))
                    {
                        serializer.Serialize(fs, Datas.ToArray());
                    }
                }

                this.Datas = GetLocalList();
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="datas"></param>
        public void Remove(List<TItem> datas)
        {
            // The given list becomes the whole new contents. With an empty list Datas becomes
            // empty in memory, but Save skips writing, so the file keeps the old items and the
            // next load returns them.
            this.Datas = datas.ToArray();
            Save(Datas);             
        }
    }

    /// <summary>
    /// 平台明细BLL的基类。
    /// </summary>
    partial class BaseDetailsBLL<TItem> : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性改变事件。
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性改变事件。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept in the private delegate field so OnPropertyChanged can invoke them
            // directly.
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// 属性改变时触发的事件。
        /// </summary>
        /// <param name="propertyName">属性的名称。</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// 平台明细BLL的基类。
    /// </summary>
    public abstract partial class BaseDetailsBLL<TItem> : INotifyPropertyChanged
        where TItem : class
    {
        #region 私有字段

        /// <summary>
        /// 明细数据列表。
        /// </summary>
        private TItem[] _datas;

        #endregion

        #region 公共属性

        /// <summary>
        /// 获取明细数据列表。
        /// </summary>
        public TItem[] Datas
        {
            get
            {
                return this._datas;
            }
            private set
            {
                // The comparison is by reference: assigning the same array instance raises
                // nothing, while a new array with equal items still notifies.
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                    // Listeners bound to the name ShippingDatas are also told to re-read whenever
                    // the array changes.
                    this.OnPropertyChanged("ShippingDatas");
                }
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 刷新数据。
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="siteID"></param>
        public void Refresh(ONLINE_SHOP currentShop, int siteID)
        {
            // The file is written before Datas is set, so disk and memory agree by the time
            // listeners are notified; a null or empty result leaves both unchanged and throws
            // ApiException instead.
            TItem[] datas = GetOnlineList(currentShop, siteID);
            if (datas != null && datas.Length > 0)
            {
                this.Save(datas);
                this.Datas = datas;
            }
            else
            {
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
            }
        }

        /// <summary>
        /// 获取最新的在线明细数据列表。
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        protected abstract TItem[] GetOnlineList(ONLINE_SHOP currentShop, int siteID);

        #endregion
    }
}
