/*
 * Mirrors a shop's online product groups into the local database and serves reads from that copy.
 * GetProductGroups returns the local groups. When none exist it fills them synchronously through
 * GetAllOnlineProductGroups; when the GroupSync log reports NeedSync it queues that same method as
 * a background task. GetAllOnlineProductGroups pages through the API and appends a no-group entry
 * with ID 0. It then clears the local table, re-adds each group through EnsureLatest and stamps
 * the sync time. The remaining public methods are thin DAL wrappers, and the enums name the sync
 * kinds, states and scopes passed to SyncLog.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 线上的分组。
    /// </summary>
    public class ProductGroup
    {
        private IProductGroupDAL productGroupDAL;
        private IProductGroup productGroupAPI;
        public ProductGroup(ONLINE_SHOP shop)
        {
            CurrentShop = shop;
            productGroupDAL = DALFactory.DALFactory.CreateProductGroupDAL(CurrentShop);
            productGroupAPI = AliFactory.APIFactory.CreateProductGroupAPI(shop);
        }
        public ONLINE_SHOP CurrentShop
        {
            get;
            private set;
        }
        /// <summary>
        /// 分页获取线上的群组。
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageCount"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public IList<AliProductGroup> GetOnlineProductGroupsWithPaging(int pageIndex, out int pageCount, out int total)
        {
            // The API writes back pageCount and total, which tell the caller how far to keep
            // paging.
            return productGroupAPI.GetProductGroups(pageIndex, out pageCount, out total, CurrentShop);
        }
        /// <summary>
        /// 获取所有线上的分组。
        /// </summary>
        /// <returns></returns>
        public IList<AliProductGroup> GetAllOnlineProductGroups(bool updateToDB = true)
        {
            IList<AliProductGroup> result = new List<AliProductGroup>();
            // Starting pageCount at 1 guarantees the first request, and each call then overwrites
            // it. A reply of 3 drives requests for pages 1, 2 and 3; a reply of 0 stops after page
            // 1.
            int pageCount = 1;
            int pageIndex = 1;
            int total = 0;
            while (pageIndex <= pageCount)
            {
                var groups = GetOnlineProductGroupsWithPaging(pageIndex, out pageCount, out total);
                if (groups != null)
                {
                    // Union drops repeated items under the element type's equality and places each
                    // newer page ahead of the groups already collected.
                    result = groups.Union(result).ToList();
                }
                pageIndex++;
            }
            // The ID 0 entry is added after paging, so it is always in the result and, when
            // updateToDB is true, is stored locally as well.
            result.Add(new AliProductGroup() { ID = 0, Name = RSBll.NoGroup });
            // The local table is cleared before updateToDB is checked, so a call with false still
            // empties it and leaves it unfilled. A failed clear returns the online list without
            // storing it or stamping the sync log.
            if (!DelLocalAllGroups())
                return result;
            if (updateToDB && result != null && result.Count > 0)
            {
                foreach (var item in result)
                    EnsureLatest(item);
            }
            if (updateToDB)
            {
                var syncLog = SyncLog.GetInstance(CurrentShop);
                syncLog.SetLastAsyncTime(SyncLogType.GroupSync, DateTime.Now, SynlogScope.EveryShop, null, true);
            }
            return result;
        }
        public bool EnsureLatest(AliProductGroup group)
        {
            if (group == null)
                return false;
            // Existence is decided by ID through a local lookup: a missing row is added and a
            // found one is updated.
            if (GetGroupFromLocal(group.ID) == null)
            {
                return AddLocal(group);
            }
            else
                return UpdateLocal(group);
        }

        /// <summary>
        /// 为了提升性能，本地操作为主，只为关键操作（如，添加或更新商品）做线上的操作。
        /// 当线上和本地不一致的时候需要检查程序有无bug。
        /// </summary>
        /// <returns></returns>
        public IList<AliProductGroup> GetProductGroups(out GTATask task)
        {
            var syncLog = SyncLog.GetInstance(CurrentShop);
            bool needSync = false;
            needSync = syncLog.IsAsyncData(SyncLogType.GroupSync, SynlogScope.EveryShop) == SynclogState.NeedSync;
            IList<AliProductGroup> groups = GetLocalProductGroups();
            if (groups == null || groups.Count <= 0)
            {
                groups = GetAllOnlineProductGroups();
                task = null;
            }
            else
            {
                if (needSync)
                {
                    var taskName = string.Format(RSBll.SyncGroups, CurrentShop.ToString());
                    // The cast selects the bool-taking signature of GetAllOnlineProductGroups as
                    // the task's delegate.
                    task = new GTATask(taskName, (Func<bool, IList<AliProductGroup>>)GetAllOnlineProductGroups, false, true, true);
                    TaskEngine.AddTask(task);
                }
                else
                    task = null;
            }
            return groups;
        }
        /// <summary>
        /// 得到本地的分组。
        /// </summary>
        /// <returns></returns>
        public IList<AliProductGroup> GetLocalProductGroups()
        {
            return productGroupDAL.GetProductGroups();
        }
        /// <summary>
        /// 给数据库添加一个分组。
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool AddLocal(AliProductGroup group)
        {
            if (group == null)
                return false;
            return productGroupDAL.Add(group);
        }
        /// <summary>
        /// 从本地获取一个分组的详细信息.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public AliProductGroup GetGroupFromLocal(long groupId)
        {
            return productGroupDAL.GetGroup(groupId);
        }
        /// <summary>
        /// 从本地删除一个Group.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool DelLocalGroup(AliProductGroup group)
        {
            if (group == null)
                return false;
            // Deletion goes by the group's ID, so only the ID of the passed object matters.
            return DelLocalGroup(group.ID);
        }
        /// <summary>
        /// 从本地删除所有数据.
        /// </summary>
        /// <returns></returns>
        private bool DelLocalAllGroups()
        {
            return productGroupDAL.DelAllGroups();
        }
        /// <summary>
        /// 从数据库中删除一个Group.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public bool DelLocalGroup(long groupId)
        {
            return productGroupDAL.Del(groupId);
        }
        /// <summary>
        /// 修改数据库中的一个Group.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool UpdateLocal(AliProductGroup group)
        {
            return productGroupDAL.Update(group);
        }
    }

    public enum SyncLogType
    {
        GroupSync,
        ProductSync,
        ProductSyncByState,
        ProductSyncByGroup,
        CategorySync,
        CategoryAttrSync,
        ImageGroupSync,
        ImagesSync,
        GroupImageSync,
        FreightTemplateSync,
        CountrySync,
        AllCategorySync,
    }

    public enum SynclogState
    {
        Running,
        /// <summary>
        /// 其他店铺的进程正在进行同步操作.
        /// </summary>
        Notsync,
        /// <summary>
        /// In the shown Get methods, NeedSync is the only state compared, and it is what triggers a
        /// refresh.
        /// </summary>
        NeedSync
    }
    /// <summary>
    /// Country sync uses Platform, while freight templates and groups use EveryShop and put the
    /// shop into their task names.
    /// </summary>
    public enum SynlogScope
    {
        /// <summary>
        /// 适用于每个店铺.
        /// </summary>
        EveryShop,
        /// <summary>
        /// 适用平台.
        /// </summary>
        Platform
    }
}
