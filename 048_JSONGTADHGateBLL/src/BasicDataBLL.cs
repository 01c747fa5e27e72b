/*
 * Keeps a cached array of one kind of DhGate reference data, stored as an XML file named after the
 * type name in the platform's Config folder. The constructor loads that file synchronously, so
 * Datas can be used at once. Refresh later pulls a fresh list through the subclass's
 * GetOnlineList, writes it back to the file and swaps it in. Datas and IsLoading raise
 * PropertyChanged, and Datas also raises DatasChanged, so views can rebind. File read and write
 * errors are swallowed, which leaves an empty or older list rather than an exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using System.ComponentModel;


namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 基础数据BLL基类
    /// </summary>
    public abstract class BasicDataBLL<TItem> : INotifyPropertyChanged where TItem : class
    {
        private readonly string _datasFile;

        /// <summary>
        /// 初始化BLL
        /// </summary>
        /// <param name="typeName"></param>
        public BasicDataBLL(string typeName)
        {
            // No subscriber can be attached yet, so toggling IsLoading here notifies no one; it
            // only leaves IsLoading false once construction ends.
            IsLoading = true;
            // The path must be set before GetLocalList runs, because that method reads _datasFile.
            _datasFile = GetDatasFile(typeName);
            Datas = GetLocalList();
            IsLoading = false;
        }

        /// <summary>
        /// Supplies the online list for the given shop; only Refresh calls it, and a null or empty
        /// result there counts as failure.
        /// </summary>
        protected abstract TItem[] GetOnlineList(OnlineShop currentShop);

        private string GetDatasFile(string typeName)
        {
            // Example: typeName "Countries" gives <platform path>/Config/Countries.xml. The folder
            // is created if it is missing so that Save can write into it.
            string configDirectory = Path.Combine(OnlineShop.GetPlatformPath(ShopType.DhGate), "Config");
            if (!Directory.Exists(configDirectory))
            {
                Directory.CreateDirectory(configDirectory);
            }

            return Path.Combine(configDirectory, typeName + ".xml");
        }

        private TItem[] GetLocalList()
        {
            try
            {
                if (File.Exists(_datasFile))
                {
                    // The serializer uses the same TItem[] type that Save writes, so the file
                    // round-trips.
                    XmlSerializer serialize = new XmlSerializer(typeof(TItem[]));
                    using (FileStream stream = new FileStream(_datasFile, FileMode.Open))
                    {
                        return (TItem[])serialize.Deserialize(stream);
                    }
                }
            }
            catch
            {
            }

            // A missing file, or any read or parse exception, yields an empty array, so Datas is
            // not null after construction.
            return new TItem[0];
        }

        private void Save(TItem[] datas)
        {
            try
            {
                // Null or empty input is skipped, so an existing file is never overwritten with an
                // empty list; FileMode.Create truncates any older file.
                if (datas != null && datas.Length > 0)
                {
                    XmlSerializer serialize = new XmlSerializer(typeof(TItem[]));
                    using (FileStream stream = new FileStream(_datasFile, FileMode.Create))
                    {
                        serialize.Serialize(stream, datas);
                    }
                }
            }
            catch
            {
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



        private TItem[] _datas;
        public TItem[] Datas
        {
            get { return _datas; }
            private set
            {
                // The comparison is by reference, so each new array from Refresh notifies, even
                // when its contents are equal.
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");

                    if (DatasChanged != null)
                        DatasChanged(this, EventArgs.Empty);
                }
            }
        }


        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// Raised after PropertyChanged("Datas"), whenever Datas gets a different array.
        /// </summary>
        public event EventHandler DatasChanged;


        public void Refresh(OnlineShop currentShop)
        {
            IsLoading = true;

            try
            {
                TItem[] list = GetOnlineList(currentShop);
                // An empty or null result keeps the previous Datas and file and throws
                // ApiException; the finally block still resets IsLoading.
                if (list != null && list.Length > 0)
                {
                    // Save swallows its own errors, so Datas is updated even when the file write
                    // fails.
                    Save(list);
                    Datas = list;
                }
                else
                {
                    throw new JSON.GTA.Exceptions.ApiException(Lang.ApiUnknownExceptionMessage);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
