/*
 * Central service for application settings, shared as one instance through CreateInstance. Local
 * settings, logistics accounts, estimate templates and EU VAT rates go straight to SettingDAL. The
 * Client methods send the same kinds of data to the cloud API through a LogisticsAccountsClient,
 * which is created again on demand if the constructor could not get one. Declaration settings are
 * held either as one DeclareSetter or as a per-shop DeclareSetters array, and every change
 * republishes DeclareSetterInfo.Current. Static helpers keep per-account auto-login flags in a
 * JSON file under AppUtility.SettingsPath.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Utilities;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace JSON.GTA.BLL
{
    public class SettingBLL : INotifyPropertyChanged
    {
        ISettingDAL settingDAL;
        LogisticsAccountsClient client;
        static SettingBLL _settingBLL;
        /// <summary>
        /// A failure to reach the API is swallowed so that construction still succeeds; client then
        /// stays null and each cloud method tries to create it again.
        /// </summary>
        private SettingBLL()
        {
            try
            {
                client = ApiClient.GetLogisticsAccountsClient();
            }
            catch (Exception)
            {

            }
            settingDAL = new SettingDAL();
        }

        /// <summary>
        /// Creates the shared instance on the first call; later calls return the same object.
        /// </summary>
        public static SettingBLL CreateInstance()
        {
            if (_settingBLL == null)
            {
                _settingBLL = new SettingBLL();
            }
            return _settingBLL;
        }
        /// <summary>
        /// The handler field is declared explicitly so it can carry [field: NonSerialized], which
        /// excludes subscribers from binary serialization of this object.
        /// </summary>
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
                this._propertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 绝对品牌词
        /// </summary>
        public string[] SmtProOfWordcquireData { set; get; }
        /// <summary>
        /// 获取绝对品牌词
        /// </summary>
        public string[] QueryServerWordcquiredata()
        {
            // Returns the cached words when there are any. Otherwise it asks the member API and
            // caches what comes back, which may be null if the API returns null. On any error the
            // failure is logged and an empty array is returned without touching the cache, so the
            // next call tries again.
            try
            {
                if (SmtProOfWordcquireData != null && SmtProOfWordcquireData.Any())
                    return SmtProOfWordcquireData;
                else
                {
                    var smtProOfWordcquireData = ApiClient.GetMemberClient().AInfrinGementOfWordcquireData()?.ToArray();
                    SmtProOfWordcquireData = smtProOfWordcquireData;
                    return smtProOfWordcquireData;
                }
            }
            catch (Exception ex)
            {
                AppUtility.WriteLog("GTA.BLL.SettingBLL.WORDC", ex);
                return new string[0];
            }
        }

        /// <summary>
        /// An empty array fails the Any() check, so the next QueryServerWordcquiredata call fetches
        /// from the server again.
        /// </summary>
        public void ClearWords()
        {
            SmtProOfWordcquireData = new string[0];
        }

        /// <summary>
        /// 保存申报设置
        /// </summary>
        public bool SaveDeclareInfo(DeclareSetterInfo declare)
        {
            var isOK = settingDAL.SaveDeclareInfo(declare);
            // The single setting and the array are mutually exclusive: a successful save of one
            // clears the other, and nothing is cached when the DAL reports failure.
            if (isOK)
            {
                DeclareSetter = declare;
                DeclareSetters = null;
            }
            return isOK;
        }

        public bool SaveDeclareInfo(DeclareSetterInfo[] declares)
        {
            // Each setter recomputes DeclareSetterInfo.Current. The first pass here may still see
            // an old single setting, so only clearing DeclareSetter afterwards leaves the array's
            // first entry as Current.
            var isOK = settingDAL.SaveDeclareInfo(declares);
            if (isOK)
            {
                DeclareSetters = declares;
                DeclareSetter = null;
            }
            return isOK;
        }
        /// <summary>
        /// 获取申报设置
        /// </summary>
        public DeclareSetterInfo DeclareSetter
        {
            get { return _declareSetter; }
            // Every assignment also refreshes DeclareSetterInfo.Current.
            private set { _declareSetter = value; UpdateCurrentDeclareSetter(); }
        }
        private DeclareSetterInfo _declareSetter;
        /// <summary>
        /// 获取申报设置
        /// </summary>
        public DeclareSetterInfo[] DeclareSetters
        {
            get { return _declareSetters; }
            private set { _declareSetters = value; UpdateCurrentDeclareSetter(); }
        }
        private DeclareSetterInfo[] _declareSetters;

        /// <summary>
        /// 承运商从 DeclareSetterInfo.GetInstance() 取用户的申报设置
        /// </summary>
        private void UpdateCurrentDeclareSetter()
        {
            // The single setting wins; otherwise the first array entry is used, or null when both
            // are unset or the array is empty.
            DeclareSetterInfo.Current = _declareSetter ?? _declareSetters?.FirstOrDefault();
        }

        /// <summary>
        /// Lookup order: first the single setting. Next, an empty DeclareSetterInfo when the
        /// IsEmptyAndGreaterThanZero check on DeclareSetters fails. Then the first entry whose
        /// ShopInfos has an Id equal to shop.ShopId. Last, a blank setting that only inherits
        /// DecalreReadWay from the first entry. Example: with entries for shops 3 and 7, a request
        /// for shop 9 gets a blank setting carrying entry one's read way.
        /// </summary>
        public DeclareSetterInfo GetDeclareSetter(OnlineShop shop)
        {
            if (DeclareSetter != null)
            {
                return DeclareSetter;
            }
            else if (!DeclareSetters.IsEmptyAndGreaterThanZero())
            {
                return new DeclareSetterInfo();
            }
            else
            {
                if (DeclareSetters.FirstOrDefault(o => o.ShopInfos?.Contains(p => p.Id == shop.ShopId) == true) != null)
                {
                    return DeclareSetters.FirstOrDefault(o => o.ShopInfos?.Contains(p => p.Id == shop.ShopId) == true);
                }
                else
                {
                    return new DeclareSetterInfo()
                    {
                        DecalreReadWay = DeclareSetters.FirstOrDefault().DecalreReadWay
                    };
                }
            }
        }

        /// <summary>
        /// 查询申报设置
        /// </summary>
        public void GetDeclareInfo()
        {
            DeclareSetterInfo[] declaresetters;
            // The DAL result is published first. If it fails the IsEmptyAndGreaterThanZero check,
            // Data\DeclareSetter.xml beside the entry assembly is read instead, and any read or
            // parse error falls back to an empty setting.
            declaresetters = settingDAL.GetDeclareInfo();
            DeclareSetters = declaresetters;
            if (!declaresetters.IsEmptyAndGreaterThanZero())
            {
                try
                {
                    DeclareSetter = SerializeHelper.Deserialize<DeclareSetterInfo>(
                       Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Data\DeclareSetter.xml"), SerializeType.Xml);
                }
                catch
                {
                    DeclareSetter = new DeclareSetterInfo();
                }
            }
            else
            {
                // A lone entry without ShopInfos becomes the single DeclareSetter, which then
                // takes precedence in GetDeclareSetter and UpdateCurrentDeclareSetter.
                // DeclareSetters still holds the same array.
                if (declaresetters.Count() == 1 && declaresetters.FirstOrDefault().ShopInfos == null)
                {
                    DeclareSetter = declaresetters.FirstOrDefault();
                    return;
                }
                DeclareSetters = declaresetters;
            }
        }
        #region 公共参数设置
        /// <summary>
        /// 保存设置项
        /// </summary>
        public bool SaveSetting(SettingKeys key, string content)
        {
            return settingDAL.SaveSetting(key, content);
        }
        /// <summary>
        /// 获取设置项
        /// </summary>
        public string GetSetting(SettingKeys key)
        {
            return settingDAL.GetSetting(key);
        }
        /// <summary>
        /// 获取设置项转成对应实体
        /// </summary>
        public t GetSettingToJsonData<t>(SettingKeys key)
        {
            // Reads the raw stored string and converts it to the requested type with the
            // ToJsonData extension.
            return settingDAL.GetSetting(key).ToJsonData<t>();
        }

        #endregion

        #region 物流账户管理
        /// <summary>
        /// 保存物流账户信息
        /// </summary>
        public bool SaveLogistiAccount(LogisticsAccount[] accounts)
        {
            // Each account is saved on its own and the per-account results are discarded, so true
            // does not mean every save succeeded; an exception from the DAL propagates to the
            // caller.
            foreach (var item in accounts)
            {
                settingDAL.SaveLogistiAccount(item);
            }
            return true;
        }

        public bool SaveLogistiAccount(LogisticsAccount account)
        {
            return settingDAL.SaveLogistiAccount(account);
        }

        /// <summary>
        /// 查询物流公司账户信息
        /// </summary>
        public LogisticsAccount[] GetAccounts(int logistCompanyId)
        {
            return settingDAL.GetAccounts(logistCompanyId);
        }

        /// <summary>
        /// 设置默认物流账户
        /// </summary>
        public bool SetIsDefault(int logistCompanyId, int seqId)
        {
            return settingDAL.SetAccountDefault(logistCompanyId, seqId);
        }

        /// <summary>
        /// 删除物流公司
        /// </summary>
        public bool DeleteAccount(int seqId)
        {
            return settingDAL.DeleteAccount(seqId);
        }
        #endregion

        #region 公共参数设置(云端)
        /// <summary>
        /// 保存云端设置项
        /// </summary>
        public bool SaveSettingClient(SettingKeys key, string content)
        {
            try
            {
                // Creates the client if the constructor or an earlier attempt left it null. Any
                // API or connection error is shown to the user and reported as false.
                if (client == null)
                {
                    client = ApiClient.GetLogisticsAccountsClient();
                }
                return client.SaveSetting((int)key, content);
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// 获取云端设置项
        /// </summary>
        public string GetSettingClient(SettingKeys key)
        {
            try
            {
                if (client == null)
                {
                    client = ApiClient.GetLogisticsAccountsClient();
                }
                // Same client handling, but an error yields null, so callers have to treat null as
                // failure.
                return client.GetSetting((int)key);
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
                return null;
            }
        }

        #endregion
        #region 物流账户管理(云端)

        /// <summary>
        /// 保存云端物流账户信息
        /// </summary>
        public bool SaveLogistiAccountsClient(API.Contract.Entity.LogisticsAccount[] accounts)
        {
            try
            {
                if (client == null)
                {
                    client = ApiClient.GetLogisticsAccountsClient();
                }
                return client.SaveLogistiAccounts(accounts);
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// 保存云端物流账户信息
        /// </summary>
        public bool SaveLogistiAccountClient(API.Contract.Entity.LogisticsAccount account)
        {
            try
            {
                if (client == null)
                {
                    client = ApiClient.GetLogisticsAccountsClient();
                }
                return client.SaveLogistiAccount(account);
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// 查询云端物流公司账户信息
        /// </summary>
        public API.Contract.Entity.LogisticsAccount[] GetAccountsClient(int logistCompanyId)
        {
            try
            {
                if (client == null)
                {
                    client = ApiClient.GetLogisticsAccountsClient();
                }
                // Returns null rather than an empty array when the call fails.
                return client.GetAccounts(logistCompanyId);
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 删除云端物流公司
        /// </summary>
        public bool DeleteAccountClient(int seqId)
        {
            try
            {
                if (client == null)
                {
                    client = ApiClient.GetLogisticsAccountsClient();
                }
                return client.DeleteAccount(seqId);
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
                return false;
            }

        }
        #endregion

        #region 模板维护
        /// <summary>
        /// 获取模板
        /// </summary>
        public List<EstimateTemplate> GetTemplates()
        {
            return settingDAL.GetTemplates();
        }
        /// <summary>
        /// 保存模板
        /// </summary>
        public int  SaveEstimateTemplate(EstimateTemplate template)
        {
            return settingDAL.SaveEstimateTemplate(template);
        }

        public bool DeleteTemplate(int seqId)
        {
            return settingDAL.DeleteTemplate(seqId);
        }

        #endregion

        #region 欧盟增值税管理
        /// <summary>
        /// 获取欧盟增值税集合
        /// </summary>
        public List<EUVTATax> GetEUVTATaxs()
        {
            return settingDAL.GetEUVTATaxs();
        }
        /// <summary>
        /// 获取欧盟增值税集合 根据店铺ID  转成string 传入 -1 是识别中间表全部 
        /// </summary>
        public string GetTax(int ShopID)
        {
            return settingDAL.GetTax(ShopID);
        }


        public bool SaveEUVTATaxs(EUVTATax[] eUVTATaxes)
        {
            return settingDAL.SaveEUVTATaxs(eUVTATaxes);
        }
        #endregion
        /// <summary>
        /// 设置用户是否自动登录
        /// </summary>
        /// <param name="isAutomaticLogin"></param>
        public static void SaveAutomaticLoginSetting(bool isAutomaticLogin,string AccountName)
        {
            // Every exception is swallowed, including I/O errors and a null list from the JSON, so
            // the flag is then silently left unchanged.
            try
            {
                // The file holds a JSON array of UserIsAutomaticLogin records. Every entry whose
                // AccountName matches is updated, and a new one is appended only when none
                // matches.
                string aptu = System.IO.Path.Combine(AppUtility.SettingsPath, @"AutomaticLogin.txt");
                if (File.Exists(aptu))
                {
                    string content = string.Empty;
                    using (StreamReader sr = new StreamReader(aptu))
                    {
                        var settingUserList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserIsAutomaticLogin>>(sr.ReadToEnd());
                        foreach (var item in settingUserList)
                        {
                            if (item.AccountName==AccountName)
                            {
                                item.AutomaticLogin = isAutomaticLogin;
                            }
                        }
                        if (!settingUserList.Exists(e=>e.AccountName==AccountName))
                        {
                            UserIsAutomaticLogin user = new UserIsAutomaticLogin()
                            {
                                AccountName = AccountName,
                                AutomaticLogin = isAutomaticLogin
                            };
                            settingUserList.Add(user);
                        }
                        content = Newtonsoft.Json.JsonConvert.SerializeObject(settingUserList);
                    }
                    //覆盖之前的所有内容
                    using (FileStream fsw = new FileStream(aptu, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        // The reader is closed by now. Setting the length to zero empties the
                        // file, and the appending StreamWriter below then writes the new JSON plus
                        // a line break into the empty file, which amounts to overwriting it.
                        fsw.Seek(0, SeekOrigin.Begin);
                        fsw.SetLength(0);//清空文件 
                    }
                    //重新添加Json格式内容
                    using (StreamWriter sw = new StreamWriter(aptu, true))
                    {
                        sw.WriteLine(content);
                    }
                }
                else
                {
                    //使用StreamWriter在文本文件中写入文本
                    List<UserIsAutomaticLogin> userIsAutomatics = new List<UserIsAutomaticLogin>();
                    // With no file yet, a one-entry list is written; StreamWriter in append mode
                    // creates the file.
                    UserIsAutomaticLogin userIsAutomatic = new UserIsAutomaticLogin()
                    {
                        AccountName = AccountName,
                        AutomaticLogin = isAutomaticLogin
                    };
                    userIsAutomatics.Add(userIsAutomatic);
                    string content = Newtonsoft.Json.JsonConvert.SerializeObject(userIsAutomatics);
                    using (StreamWriter sw = new StreamWriter(aptu, true))
                    {
                        sw.WriteLine(content);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 判断是否已经设置了自动登录，如果有则跳过此界面
        /// </summary>
        public static bool ExistsAutomaticLogin(string AccountName)
        {
            // Returns true only when the file exists and an entry for AccountName has
            // AutomaticLogin set. A missing file, unreadable content or any exception gives false.
            try
            {
                string aptu = System.IO.Path.Combine(AppUtility.SettingsPath, @"AutomaticLogin.txt");
                if (File.Exists(aptu))
                {
                    bool result = false;
                    using (StreamReader sr = new StreamReader(aptu))
                    {
                        var settingUserList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserIsAutomaticLogin>>(sr.ReadToEnd());
                        result = settingUserList.Exists(e=>e.AccountName==AccountName && e.AutomaticLogin);
                    }
                    return result;
                }
                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

    }


}
