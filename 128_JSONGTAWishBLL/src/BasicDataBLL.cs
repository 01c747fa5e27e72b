/*
 * Keeps a list of items cached in an XML file under the Wish platform's Config folder and
 * refreshes it from an online source that subclasses supply. The constructor reads the cached file
 * straight into Datas, and Refresh fetches the list through GetOnlineList, writes it to the same
 * file, then replaces Datas. Each replacement raises PropertyChanged and DatasChanged, and
 * IsLoading is true while the constructor or Refresh is loading. FilterConditionsChangedEventArgs
 * only carries a Guid for listeners.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Wish.BLL
{
    public abstract class BasicDataBLL<TItem> : INotifyPropertyChanged where TItem : class
    {
        /// <summary>
        /// Called only by Refresh; returning null or an empty array makes Refresh throw
        /// ApiException, leaving Datas and the cache file as they were.
        /// </summary>
        protected abstract TItem[] GetOnlineList(OnlineShop currentShop);

        //缓存数据文件
        private readonly string _datasFile;
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private ObservableCollection<TItem> _datas;
        //缓存的数据列表
        public ObservableCollection<TItem> Datas
        {
            get { return _datas; }
            set
            {
                // The comparison is by reference, so assigning the same collection raises nothing;
                // the constructor and Refresh always assign a new collection, so their loads
                // always raise both events.
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                    if (DatasChanged != null)
                        DatasChanged(this, EventArgs.Empty);
                }
            }
        }

        // 列表是否正在加载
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

        //事件
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        //数据变更
        public event EventHandler DatasChanged;

        /// <summary>
        /// typeName becomes the cache file name, so a typeName of "Tags" reads and writes
        /// Config/Tags.xml. Events raised here reach no subscriber, because none can attach before
        /// construction ends.
        /// </summary>
        public BasicDataBLL(string typeName)
        {
            IsLoading = true;

            _datasFile = GetDatasFile(typeName);

            Datas = new ObservableCollection<TItem>(GetLocalList());
            IsLoading = false;
        }

        /// <summary>
        /// 获取数据缓存文件
        /// </summary>
        /// <returns></returns>
        private string GetDatasFile(string typeName)
        {
            //创建config文件夹存放基类数据
            var configPath = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Wish), "Config");
            // CreateDirectory also creates missing parent folders of the Config path.
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            return Path.Combine(configPath, typeName + ".xml");
        }

        /// <summary>
        /// 获取本地缓存的文件
        /// </summary>
        /// <returns></returns>
        private TItem[] GetLocalList()
        {
            // A missing file gives an empty list, but a file that cannot be opened or deserialized
            // throws out of the constructor, because the catch only rethrows.
            try
            {
                if (File.Exists(_datasFile))
                {
                    var xs = new XmlSerializer(typeof(TItem[]));
                    using (FileStream fs = new FileStream(_datasFile, FileMode.Open))
                    {
                        return (TItem[])xs.Deserialize(fs);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return new TItem[0];
        }

        /// <summary>
        /// 本地保存
        /// </summary>
        /// <param name="datas"></param>
        private void Save(TItem[] datas)
        {
            // Write errors are swallowed, so Refresh still updates Datas when the cache file could
            // not be written.
            try
            {
                // A null or empty list is not written, so the previous cache file survives.
                if (datas != null && datas.Length > 0)
                {
                    XmlSerializer xs = new XmlSerializer(typeof(TItem[]));
                    // FileMode.Create overwrites an existing cache file from the start rather than
                    // appending to it.
                    using (FileStream fs = new FileStream(_datasFile, FileMode.Create))
                    {
                        xs.Serialize(fs, datas);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 刷新基础数据
        /// </summary>
        public void Refresh(OnlineShop currentShop)
        {
            // The finally block resets IsLoading even when the fetch or the empty-result check
            // throws.
            IsLoading = true;
            try
            {
                var results = GetOnlineList(currentShop);
                if (results != null && results.Length > 0)
                {
                    // Saving before replacing Datas means the file already holds the new list when
                    // DatasChanged listeners run.
                    Save(results);

                    Datas = new ObservableCollection<TItem>(results);
                }
                else
                {
                    throw new ApiException(Lang.ApiUnknownExceptionMessage);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

    }

    //筛选条件变更事件参数
    public class FilterConditionsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Id is set once here and is read-only afterwards.
        /// </summary>
        public FilterConditionsChangedEventArgs(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }
    }
}
