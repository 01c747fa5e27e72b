/*
 * Describes one shop's database file and keeps figures about it for display. The constructor
 * resolves the file path against the application folder and measures the file once;
 * RefreshFileSize can be called again later. DBFileSize, OrderQtd and ExpectedDeleteOrderQtd raise
 * PropertyChanged only when their value actually changes. ConnectionString is rebuilt from the
 * file path and password on every read.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.DAL
{
    /// <summary>
    /// 账户数据库及附加信息的实体类
    /// </summary>
    public class ShopDB: INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute targets the event's backing field, so serialization skips the subscribers.
        /// </summary>
        [field: NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;


        private string _dbFileSize;
        private int? _orderQtd;
        private int? _expectedDeleteOrderQtd;


        public ShopDB(int shopId, string shopLoginId, string dbFile,
            string dbPassword, int shopType)
        {
            this.ShopId = shopId;
            this.ShopLoginId = shopLoginId;
            // Path.Combine returns dbFile unchanged when it is already an absolute path; otherwise
            // the file is placed under the assembly directory.
            this.DBFile = System.IO.Path.Combine(AppContextClearSpace.RootPath, dbFile);
            this.DBPassword = dbPassword;
            this.ShopType = shopType;
            this.RefreshFileSize();
        }

        public void RefreshFileSize()
        {
            // Any error, such as a missing file, leaves DBFileSize unchanged, which means null
            // when the constructor makes the call.
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(this.DBFile);
                // This is integer division, so the byte count is truncated to whole kilobytes
                // before it becomes a double.
                double qlong = fileInfo.Length / 1024;
                // Below 1024 KB the size shows as whole kilobytes, so 500,000 bytes gives 488 KB.
                // Larger files show in megabytes with up to two decimals: 5,000,000 bytes gives
                // 4882 KB, then 4.77 MB.
                if (qlong < 1024)
                {
                    this.DBFileSize = qlong.ToString("#,##0 KB");
                }
                else
                {
                    qlong = qlong / 1024;
                    this.DBFileSize = qlong.ToString("#,##0.## MB");
                }
            }
            catch (System.Exception)
            {
            }

        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribers are kept in the non-serialized field declared above.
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

        /// <summary>
        /// 子账号ID
        /// </summary>
        public int ShopId { get; private set; }

        /// <summary>
        /// 子账号名称
        /// </summary>
        public string ShopLoginId { get; private set; }

        /// <summary>
        /// 子账号类型
        /// </summary>
        public int ShopType { get; private set; }

        /// <summary>
        /// 数据库文件地址
        /// </summary>
        public string DBFile { get; private set; }

        /// <summary>
        /// 数据库文件大小
        /// </summary>
        public string DBFileSize
        {
            get { return _dbFileSize; }
            set
            {
                // Assigning the same value again raises no notification; the same holds for the
                // two order counts.
                if (_dbFileSize != value)
                {
                    _dbFileSize = value;
                    OnPropertyChanged("DBFileSize");
                }
            }
        }
        /// <summary>
        /// 数据库密码
        /// </summary>
        public string DBPassword { get; private set; }

        /// <summary>
        /// 数据库中订单数量,如果未空表示还没读取
        /// </summary>
        public int? OrderQtd
        {
            get { return _orderQtd; }
            set
            {
                if (_orderQtd != value)
                {
                    _orderQtd = value;
                    OnPropertyChanged("OrderQtd");
                }
            }
        }

        /// <summary>
        /// 预计删除的订单数量
        /// </summary>
        public int? ExpectedDeleteOrderQtd
        {
            get { return _expectedDeleteOrderQtd; }
            set
            {
                if (_expectedDeleteOrderQtd != value)
                {
                    _expectedDeleteOrderQtd = value;
                    OnPropertyChanged("ExpectedDeleteOrderQtd");
                }
            }
        }

        public string ConnectionString
        {
            get
            {
                // Computed on every read from DBFile and DBPassword, so it always uses the
                // resolved file path.
                return JSON.GTA.Entity.DatabaseInfo.GenConnectionString(this.DBFile, this.DBPassword, false);
            }
        }
    }
}
