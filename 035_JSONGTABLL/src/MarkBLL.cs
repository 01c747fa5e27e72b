/*
 * Keeps the single in-memory list of member marks (labels), joins it with marks stored locally,
 * and builds the filtered, sorted collections the UI binds to. A static constructor creates the
 * one Instance. Loading that instance merges the online account's marks with local bindings and
 * applies the hidden-mark list saved in a settings file. Assigning Items triggers the visibility
 * pass and rebuilds both order and product collections. Saving, uploading and deleting call the
 * member API first and change Items only after the server accepts. They then rebuild those derived
 * collections.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.BLL
{
    public class MarkBLL : INotifyPropertyChanged
    {
        IMarkDAL dal;

        private MarkBLL()
        {
            // The data-access object reads local marks and stores local-to-online id bindings.
            dal = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateMarkDAL();
            Types = Enum.GetValues(typeof(MarkType)).OfType<MarkType>().ToArray();
            // The derived collections must exist before Items is assigned below, because the Items
            // setter clears and refills them.
            NormalOrderMarks = new ObservableCollection<MarkItem>();
            ExceptionOrderMarks = new ObservableCollection<MarkItem>();
            ProductMarks = new ObservableCollection<MarkItem>();
            Items = new ObservableCollection<MemberMark>(LoadMark());
        }

        private void LoadMarkIsShow()
        {
            string[] showMarkids = GetShowMark();
            foreach (MemberMark item in Items)
            {
                // The ids read from the file are hidden marks, so a mark is shown unless its SeqId
                // is listed; with an empty file every mark is shown.
                item.IsShow = !(showMarkids.Length != 0 && showMarkids.Contains(item.SeqId.ToString()));
            }
       
        }

        #region Heads

        public MarkType[] Types { get; private set; }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        private ObservableCollection<MemberMark> _items;
        /// <summary>
        /// 获取或设置 标签列表
        /// </summary>
        public ObservableCollection<MemberMark> Items
        {
            get { return _items; }
            // Replacing the list also publishes it to DataStorage.Marks. It then reapplies saved
            // visibility and rebuilds the product and order collections; assigning the same
            // instance does nothing.
            set
            {
                if (_items != value)
                {
                    _items = value;
                    DataStorage.Marks = value;
                    OnPropertyChanged("Items");
                    LoadMarkIsShow();
                    RefreshProductMarks();
                    RefreshOrderMarks();
                }
            }
        }

        /// <summary>
        /// Sets the busy flag and hands SaveAndUpdate to ThreadProxy; DefaultCallBack clears the
        /// flag and shows any error message.
        /// </summary>
        public void Save(MemberMark item)
        {
            IsWaiting = true;
            WaitMessage = "请稍后...";
            ThreadProxy.Execute(SaveAndUpdate, item, DefaultCallBack, null);
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result != null && result.HasError)
                UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
        }

        public bool SaveAndUpdate(MemberMark item)
        {
            try
            {
                if (item == null) throw new ArgumentNullException("item");
                // Validation: the short title may have at most 5 characters and the title at most
                // 100; a longer value throws before any API call.
                if (item.ShortTitle.ToCharArray().Length > 5) { throw new Exception("简称长度不能超过5字符"); }
                if (item.Title.Length >100) { throw new Exception("名称长度不能超过100字符"); }

                int seqId = ApiClient.GetMemberClient().AddOrUpdateMark(item);
                if (seqId > 0)
                {
                    // A new mark (SeqId zero or below) takes the id returned by the server;
                    // existing marks keep theirs.
                    if (item.SeqId <= 0)
                    {
                        item.SeqId = seqId;
                    }
                    // Replaces the entry with the same SeqId, or inserts it when none matches, and
                    // then rebuilds the derived collections.
                    Items.InsertOrReplaceForThread(item, (x, y) => x.SeqId == y.SeqId);
                    RefreshOrderMarks();
                    RefreshProductMarks();
                }
                return seqId > 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Pushes a local mark to the server as Exception or Normal type, depending only on
        /// IsException. Returns false on a non-positive id or any exception.
        /// </summary>
        public bool Upload(Mark item)
        {
            try
            {
                MemberMark mark = new MemberMark();
                mark.Background = item.Background;
                mark.Foreground = item.Foreground;
                if (item.IsException)
                {
                    mark.MType = MarkType.Exception;
                }
                else
                {
                    mark.MType = MarkType.Normal;
                }
                mark.ShortTitle = item.ShortTitle;
                mark.Sort = item.Sort;
                mark.Title = item.Title;
                mark.LocalSeqId = item.Id;
             
                //获取线上的Id
                mark.SeqId = ApiClient.GetMemberClient().AddOrUpdateMark(mark);

                //将获取到的线上ID保存到本地去
                    item.OnlineSeqId = mark.SeqId;
                //更新绑定到线上的ID
                if (mark.SeqId > 0)
                {
                    // Stores the local-id to online-id binding before the mark is added to Items.
                    dal.UpdateMark(mark.LocalSeqId, mark.SeqId);
                    Items.AddForThread(mark);
                    RefreshOrderMarks();
                    RefreshProductMarks();
                    return true;
                }
                else
                {
                    return false;
                }
             } catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Updates the stored binding. When OnlineId is -1 only storage changes; otherwise the
        /// matching in-memory mark also gets the local id.
        /// </summary>
        public bool UpdateMark(int LocalId, int OnlineId)
        {
          var result = dal.UpdateMark(LocalId, OnlineId);
            if (result)
            {
                if(OnlineId!=-1)
                {
                    var mark = Items.FirstOrDefault(m => m.SeqId == OnlineId);
                    if (mark != null)
                    {
                        mark.LocalSeqId = LocalId;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Fetches the server list without touching Items or the derived collections.
        /// </summary>
        public List<MemberMark> RefreshMark()
        {
            return ApiClient.GetMemberClient().GetAllMarks();
        }

        public bool Delete(MemberMark item)
        {
            try
            {
                if (item == null) throw new ArgumentNullException("item");
                // Items changes only when the server confirms the deletion.
                if (ApiClient.GetMemberClient().DeleteMark(item.SeqId))
                {
                    Items.RemoveForThread(item);
                    RefreshOrderMarks();
                    RefreshProductMarks();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 查找指定简称的标签，如果没有找到则添加并保存
        /// </summary>
        /// <param name="shortTitle"></param>
        /// <returns></returns>
        public MemberMark FindOrAdd(string shortTitle)
        {
            // Short titles are compared case-insensitively. A missing mark is created with the
            // short title as its title and passed to Save. The caller gets item.Clone(false)
            // either way.
            var item = this.Items.FirstOrDefault(o => String.Compare(o.ShortTitle, shortTitle, true) == 0);
            if (item == null)
            {
                item = new MemberMark() { ShortTitle = shortTitle, Title = shortTitle };
                this.Save(item);
            }
            return item.Clone(false);
        }

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 触发属性改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Heads

        public static MarkBLL Instance { get; private set; }

        /// <summary>
        /// Builds the single Instance when MarkBLL is first used, which also runs the initial
        /// LoadMark.
        /// </summary>
        static MarkBLL()
        {
            Instance = new MarkBLL();
        }

        public ObservableCollection<MarkItem> NormalOrderMarks { get; }

        public ObservableCollection<MarkItem> ExceptionOrderMarks { get; private set; }

        private ObservableCollection<MarkItem> _productMarks;
        public ObservableCollection<MarkItem> ProductMarks
        {
            get { return _productMarks; }
            set
            {
                if (_productMarks != value)
                {
                    _productMarks = value;
                    OnPropertyChanged("ProductMarks");
                }
            }
        }

        /// <summary>
        /// Lists shown product marks except SeqId 8, ordered by Sort. It ends with the cancel-all
        /// entry, plus the edit entry for the main account.
        /// </summary>
        public void RefreshProductMarks()
        {
            ProductMarks.ClearForThread();
            var marks = AppContext.OnlineAccount.Marks.ToList();
            foreach (var item in Items.Where(m => m.MType == MarkType.ProductMark && m.IsShow&&m.SeqId!=8).OrderBy(i => i.Sort))
            {
                ProductMarks.AddForThread(new MarkItem(item));
            }
            ProductMarks.AddForThread(MarkItem.CancelAllItem);
            if (AppContext.IsMainAccount)
            {
                ProductMarks.AddForThread(MarkItem.EditItem);
            }
        }

        public void RefreshOrderMarks()
        {
            ExceptionOrderMarks.ClearForThread();
            NormalOrderMarks.ClearForThread();

            // OrderByDescending after OrderBy keeps the Sort order as a tiebreaker. For example,
            // system marks with Sort 2 and 1 come first as 1, 2, then non-system marks by Sort.
            foreach (var item in Items.OrderBy(i => i.Sort).OrderByDescending(i => i.IsSystem))
            {
                if (item.MType == MarkType.Exception && item.IsShow)
                {
                    ExceptionOrderMarks.AddForThread(new MarkItem(item));
                }
                else if (item.MType == MarkType.Normal && item.IsShow && item.IsCancel)
                {
                    NormalOrderMarks.AddForThread(new MarkItem(item));
                }
            }

            // Each list ends with cancel-all, plus edit for the main account.
            ExceptionOrderMarks.AddForThread(MarkItem.CancelAllItem);
            if (AppContext.IsMainAccount)
            {
                ExceptionOrderMarks.AddForThread(MarkItem.EditItem);
            }
            NormalOrderMarks.AddForThread(MarkItem.CancelAllItem);
            if (AppContext.IsMainAccount)
            {
                NormalOrderMarks.AddForThread(MarkItem.EditItem);
            }
        }

        /// <summary>
        /// 临时的Mark标签
        /// </summary>
        private ObservableCollection<Mark> _localMarks;
        public ObservableCollection<Mark> LocalMarks
        {
            get { return _localMarks; }
            set
            {
                if (_localMarks != value)
                {
                    _localMarks = value;
                    OnPropertyChanged("LocalMarks");
                }
            }
        }

        /// <summary>
        /// Returns the online account's marks with LocalSeqId filled in. Unbound non-system local
        /// marks become LocalMarks. Unbound system marks are linked to the online system mark with
        /// the same title and the binding stored. The stored bindings are applied last.
        /// </summary>
        public List<MemberMark> LoadMark()
        {

            //获取本地Mark
            var items = dal.LoadItems().Where(d => d.OnlineSeqId == 0);
            var list = AppContext.OnlineAccount.Marks.ToList();
            if (items != null && items.Count() > 0)
            {
                var systems = items.Where(l => l.IsSystem);
                var others = items.Where(l => !l.IsSystem);
                if (others != null)
                {
                    LocalMarks = new ObservableCollection<Mark>(others);
                }
               
                foreach (var item in systems)
                {
                    var online = list.FirstOrDefault(o => o.Title == item.Title&&o.IsSystem);
                    if (online != null)
                    {
                        online.LocalSeqId =item.Id;
                        dal.UpdateMark(online.LocalSeqId, online.SeqId);
                    }
                }
                
            }

            //更新本地和线上的绑定
            var line = dal.GetAllMarkRelate();
            if (line!= null)
            {
                foreach (var item in line)
                {
                    // Each stored relation maps a local id (Key) to an online SeqId (Value);
                    // relations with no matching online mark are ignored.
                    var online = list.FirstOrDefault(s => s.SeqId == item.Value);
                    if (online != null)
                    {
                        online.LocalSeqId = item.Key;
                    }
                }
            }


            return list;
        }


        #region
        /// <summary>
        /// 获取显示或隐藏
        /// </summary>
        /// <returns></returns>
        private string[] GetShowMark()
        {
            
            // Any read error gives an empty array, the same result as a missing or empty file;
            // e.g. "3,17" yields ["3", "17"].
            try
            {
                var path = GetMarkIsShowPath();
                if (System.IO.File.Exists(path))
                {
                    string sellerIds = System.IO.File.ReadAllText(path);
                    if (String.IsNullOrEmpty(sellerIds) == false)
                    {
                        return sellerIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
            }
            catch { };
            return new string[0];
        }

        /// <summary>
        /// 保存显示或隐藏到配置文件
        /// </summary>
        private void SaveShowMark()
        {
            try
            {
                // Writes the SeqIds of hidden marks, e.g. hidden marks 3 and 17 give "3,17";
                // LoadMarkIsShow reads this file back on the next Items assignment.
                string ids = String.Join(",", Items.Where(i => !i.IsShow).Select(p => p.SeqId.ToString()).ToList());
                System.IO.File.WriteAllText(GetMarkIsShowPath(), ids);
            }
            catch (Exception)
            {
            };
        }


        /// <summary>
        /// 设置隐藏或显示
        /// </summary>
        /// <param name="item"></param>
        public void SetIsShow(MemberMark item)
        {
            // Flips IsShow on the passed item and rebuilds the collections only when a mark with
            // its SeqId is in Items. The file is rewritten in every case.
            List<MemberMark> linshi = Items.ToList();
            var index = linshi.FindIndex(i => i.SeqId == item.SeqId);
            if (index >= 0)
            {
                linshi.RemoveAt(index);
                item.IsShow = !item.IsShow;
                linshi.Insert(index, item);
                RefreshOrderMarks();
                RefreshProductMarks();
            }
            SaveShowMark();
        }

        private string GetMarkIsShowPath()
        {
            // The file lives in a Setting folder beside the executing assembly, created on first
            // use.
            string settingPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Setting");
            if (System.IO.Directory.Exists(settingPath) == false)
            {
                System.IO.Directory.CreateDirectory(settingPath);
            }
            return System.IO.Path.Combine(settingPath, "ShowMarkList.txt");
        }

        #endregion
    }
}
