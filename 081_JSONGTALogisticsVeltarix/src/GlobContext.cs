/*
 * Keeps one shared context for the carrier integration: the logged-in user, the package settings,
 * the label print format and the list of shipping channels. The package settings, print format and
 * user credentials are stored in files under the shared config path and read back from them. The
 * constructor loads the package file and starts a channel query. QueryChannels and
 * QueryChannelsCallback load the channel list, and the Channels setter raises change notifications
 * both for itself and for the derived ChannelsWithNull list. HandleException and
 * GetExceptionMessage turn service errors into a login prompt or a message for the other windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA;
using JSON.GTA.BLL;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// Veltarix上下文
    /// </summary>
    class GlobContext : INotifyPropertyChanged
    {
        // Fields
        private static readonly GlobContext _current = new GlobContext();
        /// <summary>
        /// The constructor assigns this once; SavePackage copies new values into the same object,
        /// so anyone holding the reference from Package sees the update.
        /// </summary>
        private readonly GlobPackageConfig _package;
        /// <summary>
        /// True from the start of QueryChannels until its callback finishes, so the Channels getter
        /// does not start a second query while one is pending.
        /// </summary>
        private bool _isLoadChannels;
        /// <summary>
        /// Stays null when nothing has loaded yet, when the last query failed, or when it returned
        /// no entries.
        /// </summary>
        private ReadOnlyCollection<ChannelBasic> _channels;
        private readonly string _serviceUri = "http://api.b2c-global.com/";
        /// <summary>
        /// The handler list is kept out of serialization, so subscribers are never written out with
        /// the object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private GlobContext()
        {
            try
            {
                // Any failure, such as a missing file or bad JSON, drops to the catch below and
                // leaves a default configuration.
                this._package = SerializeHelper.Deserialize<GlobPackageConfig>(this.GetPackageConfigFile(), SerializeType.JsonString);
                if (this._package.ChannelKind == ChannelKinds.Express)
                {
                    this._package.ChannelKind = ChannelKinds.Express;
                }
            }
            catch
            {
                this._package = new GlobPackageConfig();
            }
            // Runs after the package is set, so even a failed load still starts the channel query.
            this.QueryChannels();
        }
        #region INotifyPropertyChanged成员

        /// <summary>
        /// 属性改变事件
        /// </summary>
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

        /// <summary>
        /// 属性改变时执行
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The check skips raising the event when no one has subscribed.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        // Properties
        /// <summary>
        /// 获取 Veltarix的静态实例
        /// </summary>
        /// <value>Veltarix的静态实例</value>
        public static GlobContext Current
        {
            get
            {
                // The static field initializer creates the only instance, so every caller shares
                // the same user, package and channels.
                return _current;
            }
        }

        /// <summary>
        /// 获取 服务地址
        /// </summary>
        /// <value>服务地址</value>
        public string ServiceUri
        {
            get
            {
                return this._serviceUri;
            }
        }

        /// <summary>
        /// 登陆用户
        /// </summary>
        public UserInfo User { get; private set; }

        #region save
        /// <summary>
        /// 保存登陆用户
        /// </summary>
        /// <param name="user">登陆用户</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="user" /> is null.</exception>
        public void SaveUser(UserInfo user)
        {
            // A null user is rejected before anything is written to the credential store.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            // Saved in the order id, password, name; VerifyUser reads indexes 0, 1 and 2 in that
            // same order, so the two must stay in step.
            LogisticsClientHelper.Save(LogisticsCompany.VELTARIX, new string[] { user.ClientId, user.Pwd, user.ClientName });
            this.User = user;
        }

        /// <summary>
        /// 验证用户
        /// </summary>
        public bool VerifyUser()
        {
            try
            {
                // A cached user is accepted at once. Otherwise the saved credentials are read, and
                // if there are not exactly three of them the login dialog decides the result.
                if (this.User == null)
                {
                    string[] configs = LogisticsClientHelper.Read(LogisticsCompany.VELTARIX);
                    if ((configs == null) || (configs.Length != 3))
                    {
                        return GlobLogin.ShowLogin();
                    }
                    // Rebuilds the user from the saved triple without contacting the service.
                    this.User = new UserInfo(configs[0], configs[1], configs[2]);
                    return true;
                }
                return true;
            }
            catch (Exception exception)
            {
                // Errors are shown to the user, and the method then returns false.
                MessageBoxHelper.ShowDialogMessage(exception.Message);
            }
            return false;
        }

        /// <summary>
        /// 读取面单打印格式
        /// </summary>
        public PrintInfo ReadPrint()
        {
            try
            {
                // Any read or parse error gives null, so callers must treat null as meaning no
                // saved format.
                return JSON.GTA.Utilities.SerializeHelper.Deserialize<PrintInfo>(GetPrintFile(), SerializeType.JsonString);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 保存面单打印格式
        /// </summary>
        /// <param name="printInfo">The print info.</param>
        public void SavePrint(PrintInfo printInfo)
        {
            // There is no catch here, so write errors reach the caller.
            JSON.GTA.Utilities.SerializeHelper.Serialize(printInfo, this.GetPrintFile(), SerializeType.JsonString);
        }

        /// <summary>
        /// 获取Veltarix的面单打印位置
        /// </summary>
        /// <returns>返回Veltarix的面单打印位置</returns>
        private string GetPrintFile()
        {
            // The file sits in the shared config folder and is named after the company constant
            // with a .Print extension.
            return Path.Combine(LogisticsClientHelper.GetConfigPath(), LogisticsCompany.VELTARIX + ".Print");
        }

        /// <summary>
        /// 保存包装设置
        /// </summary>
        /// <param name="pacageInfo">包装设置参数</param>
        public void SavePackage(GlobPackageConfig pacageInfo)
        {
            // The file is written before the in-memory copy, so if the write throws, Package keeps
            // its old values.
            SerializeHelper.Serialize(pacageInfo, this.GetPackageConfigFile(), SerializeType.JsonString);
            this._package.Copy(pacageInfo);
        }

        /// <summary>
        /// 获取Veltarix配置文件位置
        /// </summary>
        /// <returns>返回Veltarix配置文件位置</returns>
        private string GetPackageConfigFile()
        {
            return Path.Combine(LogisticsClientHelper.GetConfigPath(), LogisticsCompany.VELTARIX + ".Package");
        }

        /// <summary>
        /// 获取包装设置信息
        /// </summary>
        public GlobPackageConfig Package
        {
            get
            {
                return this._package;
            }
        }

        #endregion

        #region 异常处理
        /// <summary>
        /// 处理异常信息并返回是否处理过
        /// </summary>
        /// <param name="ex">需要处理的异常对象</param>
        /// <param name="isHandle">是否重新抛出异常信息</param>
        public bool HandleException(Exception ex, bool isHandle = true)
        {
            // For an authorisation failure the login dialog is shown. True means the login
            // succeeded and the caller may retry. If the login is cancelled and isHandle is false,
            // a new UnlicensedException is thrown; otherwise the result is false.
            if (ex is UnlicensedException)
            {
                if (GlobLogin.ShowLogin())
                {
                    return true;
                }
                if (!isHandle)
                {
                    throw new UnlicensedException("无效的授权");
                }
                return false;
            }
            // Any other exception only shows its message and returns false.
            MessageBoxHelper.ShowMessage(ex.Message);
            return false;
        }

        /// <summary>
        /// 返回异常信息
        /// </summary>
        /// <param name="ex">异常对象</param>
        public string GetExceptionMessage(Exception ex)
        {
            // Service faults that carry an ErrorMsg detail report the detail's message; every
            // other exception reports its own Message.
            var fault = ex as System.ServiceModel.FaultException<ErrorMsg>;
            if (fault != null)
            {
                return fault.Detail.Message;
            }
            return ex.Message;
        }
        #endregion
        /// <summary>
        /// 查询渠道与产品的关联信息
        /// </summary>
        public void QueryChannels()
        {
            // The flag is set before the query starts and is cleared only in the callback.
            this._isLoadChannels = true;
            // QueryShipType runs with the current User, which can be null when this runs from the
            // constructor before anyone logs in.
            ThreadProxy.Execute<UserInfo, ChannelBasic[]>(new VeltarixBLL().QueryShipType, this.User, this.QueryChannelsCallback);
        }

        /// <summary>
        /// 查询产品的回调方法
        /// </summary>
        /// <param name="obj">返回的查询产品信息</param>
        private void QueryChannelsCallback(ThreadProxyCallbackResult obj)
        {
            // An error, a null result and an empty array all end as a null Channels value.
            if (!obj.HasError)
            {
                ChannelBasic[] result = obj.Result as ChannelBasic[];
                if ((result != null) && (result.Length > 0))
                {
                    // The result is wrapped read-only so consumers cannot change the shared list.
                    this.Channels = new ReadOnlyCollection<ChannelBasic>(result);
                }
                else
                {
                    this.Channels = null;
                }
            }
            else
            {
                this.Channels = null;
            }
            // The flag is cleared after Channels is set, so handlers that read Channels during the
            // change notification do not start a new query.
            this._isLoadChannels = false;
        }

        /// <summary>
        /// 获取或设置渠道与产品的关联信息
        /// </summary>
        public ReadOnlyCollection<ChannelBasic> Channels
        {
            get
            {
                // Lazy reload: a null list with no query pending starts QueryChannels, and the
                // getter then returns whatever _channels holds, which may still be null.
                if ((this._channels == null) && !this._isLoadChannels)
                {
                    this.QueryChannels();
                }
                return this._channels;
            }
            set
            {
                // Reference comparison. Both names are raised because ChannelsWithNull is built
                // from Channels.
                if (this._channels != value)
                {
                    this._channels = value;
                    this.OnPropertyChanged("Channels");
                    this.OnPropertyChanged("ChannelsWithNull");
                }
            }
        }
        /// <summary>
        /// 获取渠道与产品信息带null空
        /// </summary>
        /// <value>带null空的渠道产品信息</value>
        public ReadOnlyCollection<ChannelBasic> ChannelsWithNull
        {
            get
            {
                // A new list is built on each read with a "NULL" placeholder first; three channels
                // give four entries, with the placeholder at index 0. It returns null while
                // Channels is null.
                if (this.Channels != null)
                {
                    List<ChannelBasic> list = new List<ChannelBasic>();
                    list.Add(new ChannelBasic("NULL", "请选择", "1"));
                    list.AddRange(this.Channels);
                    return new ReadOnlyCollection<ChannelBasic>(list);
                }
                return null;
            }
        }
    }
}
