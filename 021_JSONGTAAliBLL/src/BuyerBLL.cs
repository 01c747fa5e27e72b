/*
 * Keeps a shop's buyer list and buyer groups in sync with the data layer and exposes them,
 * together with IsWaiting and WaitMessage, as change-notifying properties for binding. LoadDatas
 * reads buyers on a background thread through ThreadProxy. Its callback attaches country records,
 * publishes a new Items collection, and then runs AutoMoveTo in the background so buyers in auto
 * groups are regrouped by country code. Moves, level updates, export and upload each call the DAL
 * or API per buyer, and they update the matching entry in Items only when the remote call
 * succeeds. The long-running methods raise IsWaiting for their duration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using System.IO;

namespace JSON.GTA.Ali.BLL
{
    public partial class BuyerBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared instance handed out by EnsureInstance; once it is created, later calls return it
        /// whatever shop they pass.
        /// </summary>
        private static BuyerBLL instance;

        private readonly IMSOrderDAL _dal;
        private readonly Message2BLL _messageBLL;
        private readonly IBuyerGroupDAL _buyerGroupDAL;
        private readonly IAliBuyerLevelDAL levelDal;

        private string _waitMessage;

        private bool _isWaiting;

        private ObservableCollection<BuyerPersonInfo> _items;

        OnlineShop currentShop;

        /// <summary>
        /// CurrentShop is assigned before the DALs and LoadDatas use it. LoadDatas only starts the
        /// background read, so Items stays null until LoadDatasCallback runs.
        /// </summary>
        public BuyerBLL(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
            _messageBLL = new Message2BLL();
            _dal = DALFactory.EnsureInstance.CreateMSOrderDAL();
            _buyerGroupDAL = BuyerGroupDAL.CreateInstance(currentShop);
            levelDal = DALFactory.EnsureInstance.CreateBuyerLevelDAL();
            LoadDatas();
        }

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        /// <param name="currentShop"></param>
        /// <returns></returns>
        public static BuyerBLL EnsureInstance(OnlineShop currentShop)
        {
            if (instance == null)
                instance = new BuyerBLL(currentShop);
            return instance;
        }

        public ObservableCollection<AliBuyerGroup> Groups
        {
            // Returns the group DAL's own collection, so group saves and deletes made through that
            // DAL show up here directly.
            get { return _buyerGroupDAL.Datas; }
        }

        public OnlineShop CurrentShop { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public String WaitMessage
        {
            get { return this._waitMessage; }
            private set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public bool IsWaiting
        {
            get { return this._isWaiting; }
            // Clearing the flag also clears WaitMessage, so a finished operation never leaves an
            // old progress text behind.
            private set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                    if (!value)
                        WaitMessage = string.Empty;
                }
            }
        }

        public ObservableCollection<BuyerPersonInfo> Items
        {
            get { return this._items; }
            // Notifies only when a different collection reference is assigned; changes to the
            // elements inside the collection are reported by the collection itself.
            private set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        #region
        /// <summary>
        /// 在后台读出店铺的买家，读完由 LoadDatasCallback 发布到 Items。
        /// </summary>
        public void LoadDatas()
        {
            IsWaiting = true;
            ThreadProxy.Execute<IEnumerable<BuyerPersonInfo>>(() => _dal.GetBuyers(CurrentShop), LoadDatasCallback);
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult result)
        {
            // The flag is cleared before the error check so a failed load still ends the waiting
            // state.
            IsWaiting = false;
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                return;
            }
            var the = result.Result as IEnumerable<BuyerPersonInfo>;
            foreach (var item in the)
            {
                // Compares the upper-cased buyer code with each known Code; if several match, the
                // last one in CountryCodes wins.
                foreach (var code in CountryCodeBll.EnsureInstance().CountryCodes)
                {
                    if (item.CountryCode.ToUpper() == code.Code)
                        item.Country = code;
                }
            }
            Items = new ObservableCollection<BuyerPersonInfo>(the);
            // Only buyers whose current group is an auto group are passed on, and AutoMoveTo runs
            // on a background thread after Items is published so it can update entries in place.
            var groups = Groups.Where(x=>x.IsAutoGroup).ToArray();
            var autoGroupItems = Items.Where(x => groups.Contains(g => g.GroupId == x.Group.GroupId)).ToArray();
            ThreadProxy.Execute(AutoMoveTo,
                autoGroupItems,
                groups,
                AutoMoveToCallback);
        }

        private void AutoMoveToCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage(obj.Error.Message);
            }
        }

        public void UpdateBuyerMsgCount(BuyerPersonInfo[] datas)
        {
            IsWaiting = true;
            try
            {
                // Drives progress text such as "3 of 10" for the message-center sync.
                var i = 0;  // 进度计数变量
                foreach (var item in datas)
                {
                    i++;
                    WaitMessage = string.Format(Lang.SynchronizeProgress, Lang.AliMsgSourcesMsgCenter, i, datas.Length);
                    _messageBLL.UpdateBuyerMsgCount(item);
                }
            }
            catch{}
            finally
            {
                IsWaiting = false;
            }
        }

        public void MarkReadBuyerMsg(BuyerPersonInfo[] datas)
        {
            IsWaiting = true;
            try
            {
                var i = 0;
                foreach (var item in datas)
                {
                    i++;
                    WaitMessage = string.Format(Lang.MarkProgress, Lang.AliMsgSourcesMsgCenter, i, datas.Length);
                }

            }
            finally
            {
                IsWaiting = false;
            }
        }

        public void DeleteGroup(AliBuyerGroup group)
        {
            _buyerGroupDAL.Delete(group);
        }

        public void SaveGroup(AliBuyerGroup group, string groupName, string groupDesc)
        {
            _buyerGroupDAL.Save(group, groupName, groupDesc);
        }

        public void MoveTo(BuyerPersonInfo[] items, AliBuyerGroup group)
        {
            IsWaiting = true;
            try
            {
                foreach (var item in items)
                {
                    // The local group and the Items entry change only for buyers whose remote
                    // update returned true; the rest keep their old group.
                    if (_dal.SetBuyerGroup(CurrentShop, item.LoginId, group.GroupId))
                    {
                        item.Group = group;
                        Items.InsertOrReplaceForThread(item);
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Applies each group in turn to the same buyer array, and a rethrown error skips the
        /// remaining groups; finally still clears IsWaiting.
        /// </summary>
        public void AutoMoveTo(BuyerPersonInfo[] items, AliBuyerGroup[] groups)
        {
            try
            {
                IsWaiting = true;
                foreach (var group in groups)
                {
                    AutoMoveTo(items, group);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        public void AutoMoveTo(BuyerPersonInfo[] items, AliBuyerGroup group)
        {
            // Compares by reference with the shared Ungrouped object.
            if (group == AliBuyerGroup.Ungrouped)
                return;
            foreach (var item in items)
            {
                var isChange = false;
                AliBuyerGroup targetGroup = null;

                // Example: for a group listing US and CA, an ungrouped buyer with code "us" is
                // upper-cased to "US" and moves into the group, while a buyer already in it with
                // "FR" goes back to Ungrouped.
                if (item.Group.GroupId == AliBuyerGroup.Ungrouped.GroupId 
                    && group.ContainCountryCodes.Contains(t => t == item.CountryCode.ToUpper()))
                {
                    isChange = true;
                    targetGroup = group;
                }
                else if (item.Group.GroupId == group.GroupId)
                {
                    // A group with no code list releases every buyer currently in it.
                    if (group.ContainCountryCodes == null || !group.ContainCountryCodes.Contains(t => t == item.CountryCode.ToUpper()))
                    {
                        isChange = true;
                        targetGroup = AliBuyerGroup.Ungrouped;
                    }
                }

                if (!isChange) continue;

                // The local object is updated only after the remote change succeeds, which keeps
                // Items consistent with the server.
                if (!_dal.SetBuyerGroup(CurrentShop, item.LoginId, targetGroup.GroupId)) continue;

                // 同步本地
                item.Group = targetGroup;
                Items.InsertOrReplaceForThread(item);
            }
        }

        public void UpdateLevel(BuyerPersonInfo[] buyerList)
        {
            IsWaiting = true;
            try
            {
                int current = 0;
                SmtBuyer[] buyers = new SmtBuyer[buyerList.Length];
                foreach (var item in buyerList)
                {
                    current++;
                    // The Chinese progress text reads like "updating member level 3/10".
                    WaitMessage = string.Format("正在更新第{0}/{1}个会员等级…", current, buyerList.Length);
                    // 更新本地会员等级
                    var level = levelDal.GetBuyerLevel(item.LoginId);
                    if (string.IsNullOrWhiteSpace(level))
                    {
                        level = OrderQmApi.Current.QueryAccountLevel(CurrentShop, new[] { item.LoginId })?.FirstOrDefault();
                        levelDal.SaveOrReplate(item.LoginId, level);
                    }
                    // The buyer record is written back only when the level actually changed.
                    if (item.AccountLevel != level)
                    {
                        item.AccountLevel = level;
                        _dal.UpdateBuyer(CurrentShop, item);
                    }
                    buyers[current - 1] = new SmtBuyer()
                    {
                        BuyerLoginId = item.LoginId,
                        BuyerName = item.Name,
                        BuyerEmail = item.Email,
                        BuyerCountry = item.CountryCode,
                        BuyerLevel = item.AccountLevel,
                    };
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        #region ReadExcel
        public void ExportBuyerInfo(TemplateInfo templateInfo, string destFile,
            IEnumerable<BuyerPersonInfo> buyerInfos)
        {
            IsWaiting = true;
            WaitMessage = "正在导出买家信息...";
            // Export runs on a background thread, and ExportDatasCallback clears the waiting state
            // and reports any failure.
            ThreadProxy.Execute(Export, templateInfo, destFile, buyerInfos, ExportDatasCallback);
        }

        private void ExportDatasCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result.HasError)
            {
                // An IOException is reported with the file-in-use message rather than the raw
                // error text.
                if (result.Error is IOException)
                {
                    UserInterfaceFactory.Message.ShowMessage(Lang.FileIsOpen);
                    return;
                }
                UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
            }
        }

        private void Export(TemplateInfo templateInfo, string destFile,
            IEnumerable<BuyerPersonInfo> buyerInfos)
        {
            // Returns without writing any file when the module check fails.
            if (!VerifyHelper.VerifyAli(Modules.Customer, false, true))
                return;
            List<BuyerPersonInfo> buyerList = new List<BuyerPersonInfo>();
            foreach (var item in buyerInfos)
            {
                buyerList.Add(item);
            }
            // The buyers are copied into a List before being handed to the template engine along
            // with the namespace list.
            ExcelTemplates.Export(destFile, templateInfo, buyerList, GetNamespaces());
        }

        private IList<string> GetNamespaces()
        {
            List<string> namespaces = new List<string>();
            namespaces.Add("JSON.GTA.Ali.Entity");
            namespaces.Add("JSON.GTA.Ali.BLL");
            namespaces.Add("JSON.GTA.BLL");
            namespaces.Add("JSON.GTA.Entity");
            namespaces.Add("JSON.GTA.Security");
            namespaces.Add("JSON.GTA");
            namespaces.Add("JSON.Libraries.ExcelTemplate");
            namespaces.Add("System.Text");
            return namespaces;
        }
        #endregion
        
        public void UploadBuyers(BuyerPersonInfo[] buyerList)
        {
            // No callback is passed, so failures are reported only by the catch inside
            // OnUploadBuyers.
            ThreadProxy.Execute(OnUploadBuyers, buyerList, null);
        }

        private void OnUploadBuyers(BuyerPersonInfo[] buyerList)
        {
            IsWaiting = true;
            WaitMessage = "正在上传买家信息……";
            try
            {
                var shopId = CurrentShop.ShopId;
                SmtBuyer[] buyers = new SmtBuyer[buyerList.Length];
                for (int i = 0; i < buyerList.Length; i++)
                {
                    buyers[i] = new SmtBuyer()
                    {
                        BuyerLoginId = buyerList[i].LoginId,
                        BuyerName = buyerList[i].Name,
                        BuyerEmail = buyerList[i].Email,
                        BuyerCountry = buyerList[i].CountryCode,
                        BuyerLevel = buyerList[i].AccountLevel,
                    };
                }
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
            }
            finally
            {
                IsWaiting = false;
            }
        }
        #endregion
    }
}
