/*
 * Keeps user-defined message categories as XML files, one per category, each named by its Guid, in
 * AppUtility.MessageCustomCategoryPath. Constructing the object reads the directory into
 * CustomFilter. Saving writes a file and then reloads the whole collection from disk, and deleting
 * removes both the file and the entry. Files whose names are not Guids, or which fail to
 * deserialize, are skipped without notice.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 信息分类管理（自定义）
    /// </summary>
    public class MsgCustomFilterBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// 单例对象
        /// </summary>
        private static MsgCustomFilterBLL _instance = new MsgCustomFilterBLL();
        /// <summary>
        /// 单例对象操作方法
        /// </summary>
        /// <returns></returns>
        public static MsgCustomFilterBLL Current()
        {
            // The field initializer has already created the instance. The constructor is public,
            // though, so other instances can be created, and each one loads from disk on its own.
            if (_instance == null)
            {
                _instance = new MsgCustomFilterBLL();
            }
            return _instance;
        }
        /// <summary>
        /// 文件幕布路径
        /// </summary>
        public readonly string _path = Path.Combine(AppUtility.MessageCustomCategoryPath, "{0}.xml");
        /// <summary>
        /// 构造函数
        /// </summary>
        public MsgCustomFilterBLL()
        {
            this.LoadDatas();
        }
        /// <summary>
        /// 加载分类数据
        /// </summary>
        private void LoadDatas()
        {
           
            // When the directory is missing or empty, CustomFilter becomes an empty collection
            // rather than null.
            var filters = GetCustomFilter();
            if (filters != null && filters.Count>0)
            {
                this.CustomFilter = new ObservableCollection<MsgCustomFilter>(filters);            
            }
        
            else{
                this.CustomFilter = new ObservableCollection<MsgCustomFilter>();
            }
            
        }

        /// <summary>
        /// 获取分类数据
        /// </summary>
        /// <returns></returns>
        public List<MsgCustomFilter> GetCustomFilter()
        {
            var fileDatas = ReaderDirectoryFilterDatas<MsgCustomFilter>(AppUtility.MessageCustomCategoryPath);
            if (fileDatas == null)
            {
                return null;
            }
            return fileDatas.ToList();
        }
        private List<T> ReaderDirectoryFilterDatas<T>(string directoryPath)
        {
            var datas = new List<T>();

            if (Directory.Exists(directoryPath))
            {
                // Only the top level of the directory is read, and only files with the .xml
                // extension.
                foreach (var file in Directory.GetFiles(directoryPath, "*.xml", SearchOption.TopDirectoryOnly))
                {

                    try
                    {
                        Guid gid;
                        // The Id is taken from the file name and overrides any Id stored in the
                        // file. This keeps an entry tied to the file that save and delete address.
                        if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out gid))
                        {
                            // Any exception from deserializing a file drops just that file, and
                            // reading carries on with the rest.
                            var targetObj = SerializeHelper.Deserialize<T>(file, SerializeType.XML);
                            if (targetObj is MsgCustomFilter)
                            {
                                (targetObj as MsgCustomFilter).Id = gid;
                            }
                            datas.Add(targetObj);
                        }

                    }
                    catch
                    {
                    }
                }
            }
            return datas;
        }
        #region INotifyPropertyChanged
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// 分类数据集合
        /// </summary>
        private ObservableCollection<MsgCustomFilter> _customFilter;

        /// <summary>
        /// 分类数据集合
        /// </summary>
        public ObservableCollection<MsgCustomFilter> CustomFilter
        {
            get { return _customFilter; }
            set
            {
                if (_customFilter != value)
                {
                    _customFilter = value;
                    this.OnPropertyChanged("CustomFilter");
                }
            }
        }
        /// <summary>
        /// 添加和修改保存过滤文件方法
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public bool SaveOrEditorFilterFile(MsgCustomFilter filter)
        {
            try
            {

                // A new filter gets a fresh Guid, so its first save creates a file and later saves
                // overwrite that same file.
                filter.Id = filter.Id == Guid.Empty ? Guid.NewGuid() : filter.Id;
                SerializeHelper.Serialize<MsgCustomFilter>(filter, string.Format(this._path, filter.Id), SerializeType.XML);
                this.CustomFilter.InsertOrReplaceForThread(filter, (arg1, arg2) => arg1.Id == arg2.Id);
                // Reloading after the in-memory update replaces CustomFilter with a new collection
                // read from disk, which raises its change notification.
                LoadDatas();
                return true;
            }
            catch (Exception)
            {
                // Any failure in the Id assignment, the write or the collection update returns
                // false.
                return false;
            }

        }

        /// <summary>
        /// 删除过滤文件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteFilterFile(Guid id)
        {
            try
            {
                // Guid.Empty is rejected because a saved filter is always given a real Guid first.
                if (id == Guid.Empty)
                {
                    return false;
                }
                // File.Delete does not throw when the file is already gone, so the entry is still
                // removed from the collection. Other errors are shown in a message box and return
                // false.
                File.Delete(string.Format(this._path, id));
                this.CustomFilter.RemoveForThread(f => f.Id == id);
            }
            catch(Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
                return false;
            }
            return true;
        }
    }
}
