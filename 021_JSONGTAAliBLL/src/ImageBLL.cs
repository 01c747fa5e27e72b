/*
 * Manages one online shop's image bank: it keeps the group list, one page of images, and the sort,
 * search and reference filters, and reports each change through PropertyChanged. Page listings are
 * read from the local store (_imagedal) on a ThreadProxy worker, and the callback applies the
 * result only when the version numbers match. Synchronisation first deletes the local rows for the
 * chosen scope, then queues a task that pages through the remote API (_imageAPI) and saves each
 * page locally. Deleting unreferenced images calls the remote API first and removes the local row
 * only when that succeeds. Image lists can also be exported to a workbook file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.ComponentModel;

using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Excel;
using System.Drawing;
using System.Drawing.Imaging;


using System.Data;
using System.IO;
using JSON.GTA.Tasks;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using PDO = JSON.GTA.Entity;
using System.Web;
using NPOI.SS.UserModel;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.BLL
{
    public class ImageBLL : INotifyPropertyChanged
    {
        #region 私有字段

        /// <summary>
        /// Remote image-bank API for CurrentShop. It is assigned once in the constructor and used
        /// for group lists, paged fetches, uploads, deletes and capacity queries.
        /// </summary>
        private readonly IImageAPI _imageAPI;
        /// <summary>
        /// Local store that mirrors the remote images. Every page shown in Images is read from
        /// here, not from the API.
        /// </summary>
        private IImageDAL _imagedal=null;

         /// <summary>
         /// The attribute targets the compiler-generated delegate field of the event, so
         /// subscribers are left out when the object is binary-serialized.
         /// </summary>
         [field: NonSerialized]
        private event PropertyChangedEventHandler _propertyChanged;

        private bool _isWaiting;
        private string _waitMessage;

        private string _message;

        private HasReferenceImage _selectImageReference;//图片引用状态

        /// <summary>
        /// 排序方式
        /// </summary>
        private string _sortingWayName;
        /// <summary>
        /// Index 0 is the constructor's default. The selected string itself is passed to
        /// GetPageItems as the sort argument.
        /// </summary>
        public static readonly string[] _sortingWayNames = new string[]
        {
            "默认排序", "序号 - 升序", "序号 - 降序", "图片名称 - 升序", "图片名称 - 降序", "图片大小 - 升序", "图片大小 - 降序", "引用次数 - 升序", "引用次数 - 降序"
        };

        private AliImageGroup2[] _groups;
        private AliImageGroup2 _selectedGroup;

        private AliImage2[] _images;
        private int _currentPageIndex;
        /// <summary>
        /// Set true by the first change of CurrentPageIndex, which the constructor triggers (0 to
        /// 1) without running a query. Every later page change does query.
        /// </summary>
        private bool isSumit1;//过滤查询事件执行两次
        /// <summary>
        /// These counters are static, so every ImageBLL instance shares them, and they carry over
        /// between calls of GetImageDatas2 for a group.
        /// </summary>
        private static int pageCount = 10;
        private static int CurrentPage = 1;

        private string _promptMessage;
        private int _totalCount;

        /// <summary>
        /// Static counters for the all-groups branch of GetImageDatas2, kept separately from
        /// pageCount and CurrentPage.
        /// </summary>
        private static  int AliPageCount = 10;
        private static  int AliCurrentPage = 1;

        /// <summary>
        /// A page size of 50 is used both for local listings and for remote page fetches.
        /// </summary>
        private const int _pageSize = 50;

        /// <summary>
        /// Raised by each ListImagePagination. versionPic holds the number stored by the latest
        /// listImagePagination, and the callback compares the two.
        /// </summary>
        private long _imageVersion;
        private long versionPic;
        
        /// <summary>
        /// Written through the out parameter in listImagePagination1 on a worker thread. It is read
        /// later by the callback, DoWork and SearchImagesFromData to set TotalCount.
        /// </summary>
        private int totalCount;
        private int imageTotalCount;

        private BackgroundWorker m_BackgroundWorker;

        /// <summary>
        /// Null means no name search. It is passed to GetPageItems and chooses the PromptMessage
        /// wording. SelectedGroup resets it.
        /// </summary>
        private string SerchText;
        #endregion

        #region 构造方法

        /// <summary>
        /// Name of the group being synchronised, shown in the task progress message.
        /// </summary>
        string groupName = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="currentShop">处理的店铺</param>
        public ImageBLL(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;

            // Both data sources are built from the same shop, so the API and the local store
            // always refer to one shop.
            _imageAPI = ImageQmAPI.Current(currentShop);
            _imagedal = DALFactory.EnsureInstance.CreateImageDAL(currentShop);

            this.SortingWayName = _sortingWayNames[0];

            // Starts empty until RefrehGroups fills it.
            this.Groups = AliImageGroup2.EmptyArray;
            // Uses up the one skipped page change (see isSumit1), so constructing the object
            // starts no query.
            this.CurrentPageIndex = 1;

        }
        #endregion

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the notification is simply dropped.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region 公共属性
        /// <summary>
        /// 是否正在等待
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    // Every change of the waiting state clears Message. Callers must therefore set
                    // IsWaiting before setting their own message, as listImagePagination does.
                    this.Message = string.Empty;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }


        /// <summary>
        /// 等待消息
        /// </summary>
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// 图片引用状态
        /// </summary>
        public HasReferenceImage SelectImageReference
        {
            get
            {
                return this._selectImageReference;
            }
            set
            {
                if (this._selectImageReference != value)
                {
                    _selectImageReference = value;
                    this.OnPropertyChanged("SelectImageReference");
                    // Changing the reference filter reruns the query for the current group and
                    // page. Changing SortingWayName does not; it only takes effect on the next
                    // query.
                    this.ListImagePagination();
                }
            }
        }

        /// <summary>
        /// 排序方式名称列表
        /// </summary>
        public string[] SortingWayNames
        {
            get
            {
                return ImageBLL._sortingWayNames;
            }
            set
            { }
        }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string SortingWayName
        {
            get
            {
                return _sortingWayName;
            }
            set
            {
                if (_sortingWayName != value)
                {
                    _sortingWayName = value;
                    this.OnPropertyChanged("SortingWayName");
                }
            }
        }

        public OnlineShop CurrentShop { private set; get; }




        public AliImageGroup2[] Groups
        {
            get { return _groups; }
            set
            {
                if (_groups != value)
                {
                    _groups = value;
                    OnPropertyChanged("Groups");
                }
            }
        }

        public AliImageGroup2 SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (_selectedGroup != value)
                {
                    _selectedGroup = value;
                    OnPropertyChanged("SelectedGroup");
                    // The search text is cleared before querying, so the new group is listed
                    // unfiltered by name and PromptMessage uses the group wording.
                    // CurrentPageIndex is not reset.
                    SerchText = null;
                    ListImagePagination();
                }
            }
        }



        /// <summary>
        /// 刷新指定分组
        /// </summary> 
        /// <param name="group">要刷新的分组，如果指定null则刷新最顶层分组列表</param>
        public void RefrehGroups(AliImageGroup2 group)
        {
            // refreshGroups runs on a ThreadProxy worker, and any exception it throws reaches
            // refreshGroupsCallback as result.Error.
            ThreadProxy.Execute<AliImageGroup2>(refreshGroups, group, refreshGroupsCallback, null);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="imageGroup">要刷新的分组，如果指定null则刷新最顶层分组列表</param>
        private void refreshGroups(AliImageGroup2 imageGroup)
        {
            // A null group rebuilds the top-level list with AliImageGroup2.Other appended as the
            // last slot. For example, 3 remote groups give an array of 4 with Other at index 3,
            // and a null or empty result gives an array holding only Other.
            if (imageGroup == null)
            {
                AliImageGroup2[] result = _imageAPI.ListGroup();
                AliImageGroup2[] groups;

                if (result != null && result.Length > 0)
                {
                    groups = new AliImageGroup2[result.Length + 1];
                    result.CopyTo(groups, 0);
                }
                else
                    groups = new AliImageGroup2[1];

                groups[groups.Length - 1] = AliImageGroup2.Other;

                Groups = groups;
            }
            else
                if (imageGroup.GroupId > 0)
                {
                    // The empty array is assigned before the remote call, so a failing ListGroup
                    // leaves the group with no children instead of the previous list.
                    imageGroup.ChildrenGroups = AliImageGroup2.EmptyArray;
                    imageGroup.ChildrenGroups = _imageAPI.ListGroup(imageGroup.GroupId);
                }
        }

        private void refreshGroupsCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage("同步分组失败，失败的原因：" + result.Error.Message);
            }
        }

        public AliImage2[] Images
        {
            get { return _images; }
            set
            {
                if (_images != value)
                {
                    _images = value;
                    OnPropertyChanged("Images");
                }
            }
        }



        /// <summary>
        /// 当前页索引
        /// </summary>
        public int CurrentPageIndex
        {
            get
            {
                return _currentPageIndex;
            }
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    OnPropertyChanged("CurrentPageIndex");              

                    // The first change after construction only arms the flag. Later changes reload
                    // the page through ListImagePagination.
                    if (isSumit1)
                    {
                        ListImagePagination();                        
                    }                
                    else
                    {
                        isSumit1 = true;   
                    }
                }
            }
        }



        /// <summary>
        /// 分页提示消息
        /// </summary>
        public string PromptMessage
        {
            get
            {
                return _promptMessage;
            }
            set
            {
                if (_promptMessage != value)
                {
                    _promptMessage = value;
                    OnPropertyChanged("PromptMessage");
                }

            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    // PromptMessage is rebuilt only when the count changes. For example, a count
                    // of 120 with no search shows "当前分组包含120张图片". A search that returns the same
                    // count as before keeps the previous wording.
                    if (SerchText == null)
                    {
                        PromptMessage = "当前分组包含" + this._totalCount.ToString("") + "张图片";
                    }
                    else
                    {
                        PromptMessage = "共搜索到" + this._totalCount.ToString() + "张图片名称含有\"" + SerchText + "\"的图片";
                    }
                    OnPropertyChanged("TotalCount");
                }
            }
        }

        /// <summary>
        /// 分页大小
        /// </summary>
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 查询图片
        /// </summary>
        public void ListImagePagination()
        {
            // Interlocked.Increment gives each call a distinct, increasing version even when calls
            // come from different threads.
            long imageVersion = Interlocked.Increment(ref _imageVersion);
            listImagePagination(SelectedGroup, CurrentPageIndex, PageSize, imageVersion);
        }


        #region 查看图片
        /// <summary>
        /// 从数据库中查询图片
        /// </summary>
        private void listImagePagination(AliImageGroup2 imageGroup, int pageIndex, int pageSize, long version)
        {
            IsWaiting = true;
            this.Message = "正在努力加载数据……";
            // Stores this request's version for the comparison in listImagePaginationCallback.
            versionPic = version;
            // The worker receives SelectedGroup, CurrentPageIndex and PageSize as read at this
            // moment. Its return value arrives in the callback as result.Result.
            ThreadProxy.Execute<AliImageGroup2, int, int, AliImage2[]>(listImagePagination1, SelectedGroup, CurrentPageIndex, PageSize, listImagePaginationCallback, null);


        }

        private AliImage2[] listImagePagination1(AliImageGroup2 imageGroup, int pageIndex, int pageSize)
        {
            // The count goes into the totalCount field, not a local, so the callback can copy it
            // into TotalCount afterwards.
            return GetImageDadas(imageGroup, pageIndex, pageSize, out totalCount);

        }


        /// <summary>
        /// 获取图片信息
        /// </summary>
        public AliImage2[] GetImageDadas(AliImageGroup2 imageGroup, int pageIndex, int pageSize, out int totalCount)
        {

            // With a null group, a null group id is passed, so the local store is queried without
            // a group filter. Sort, search text and reference filter always come from the current
            // properties.
            if (imageGroup == null)
            {
                return _imagedal.GetPageItems(null, pageIndex, pageSize, out totalCount, SortingWayName, SerchText, SelectImageReference);
            }
            else
                return _imagedal.GetPageItems(imageGroup.GroupId, pageIndex, pageSize, out totalCount, SortingWayName, SerchText, SelectImageReference);
        }

        /// <summary>
        /// 导出图片多页 未引用全部
        /// </summary>
        /// <param name="imageGroup"></param>
        public AliImage2[] GetImageDatas2(AliImageGroup2 imageGroup)
        {
            long imageVersion = 0;
            if (imageGroup != null)
            {
                List<AliImage2> mylist = new List<AliImage2>();
                // Local rows for this group are deleted before fetching, so after SaveImages the
                // store holds only this call's batch for the group.
                _imagedal.DeleteImageByGroupId(imageGroup.GroupId);
                // Up to ten pages are fetched per call, and the static cursor continues on the
                // next call. With 1000 images (20 pages), the first call fetches pages 1 to 10;
                // CurrentPage ends at 11, which equals pageCount + 1, so pageCount becomes 21. The
                // next call fetches pages 11 to 20, because pageCount is lowered to 20 on the
                // first pass.
                for (int i = CurrentPage; i <= pageCount; i++)
                {
                    int totalCount;
                    AliImage2[] value = GetImageDadas1(imageGroup, CurrentPage, PageSize, out totalCount);
                    int value1 = (totalCount + PageSize - 1) / PageSize;
                    // The loop bound is re-read on every pass, so lowering pageCount to the real
                    // page count (rounded up, e.g. 120 images give 3) ends the loop early.
                    if (pageCount > value1)
                    {
                        pageCount = value1;
                    }
                    mylist.AddRange(value);
                    CurrentPage++;
                }
                if (pageCount + 1 == CurrentPage)
                {
                    pageCount = CurrentPage + 10;
                }
                else
                {
                    CurrentPage = pageCount - 1;
                }

                _imagedal.SaveImages(mylist.ToArray(), ref imageVersion);

                // Every fetched image is saved, but only those with HasReference false are
                // returned.
                return mylist.Where(img => !img.HasReference).ToArray();

            }


            else
            {
                // This branch clears the whole local store and uses the separate AliCurrentPage
                // and AliPageCount cursors, with the same ten-page stepping.
                _imagedal.DeleteImages();

                List<AliImage2> mylist = new List<AliImage2>();

                for (int i = AliCurrentPage; i <= AliPageCount; i++)
                {
                    int totalCount;
                    AliImage2[] value = GetImageDadas1(null, AliCurrentPage, PageSize, out totalCount);
                    int value1 = (totalCount + PageSize - 1) / PageSize;
                    if (AliPageCount > value1)
                    {
                        AliPageCount = value1;
                    }
                    mylist.AddRange(value);
                    AliCurrentPage++;

                }
                if (AliPageCount + 1 == AliCurrentPage)
                {
                    AliPageCount = AliCurrentPage + 10;
                }
                else
                {
                    AliCurrentPage = AliPageCount - 1;
                }

                _imagedal.SaveImages(mylist.ToArray(), ref imageVersion);
                return mylist.Where(img => !img.HasReference).ToArray();

            }

        }



        /// <summary>
        /// 获取图片信息(图片银行 分页获取)
        /// </summary>
        /// <param name="imageGroup"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        public AliImage2[] GetImageDadas1(AliImageGroup2 imageGroup, int pageIndex, int pageSize, out int totalCount)
        {
            // The argument picks the remote location: null lists all groups, GroupId 0 lists
            // ungrouped images, and any other id lists that group.
            if (imageGroup == null)
            {
                return _imageAPI.ListImagePagination(ImageLocationType.allGroup, null, pageIndex, pageSize, out totalCount);
            }

            else
            {
                if (imageGroup?.GroupId == 0)
                {
                    return _imageAPI.ListImagePagination(ImageLocationType.unGroup, null, pageIndex, pageSize, out totalCount);
                }
                else
                    return _imageAPI.ListImagePagination(ImageLocationType.subGroup, imageGroup.GroupId, pageIndex, pageSize, out totalCount);
            }

        }



        /// <summary>
        /// 未引用图片
        /// </summary>
        public AliImage2[] UnreferencedImages { get; set; }

        /// <summary>
        /// 取出所有分组下的所有图片（并且存到数据库）
        /// </summary>
        /// <param name="task"></param>
        public AliImage2[] GetAllImages(GTATask task)
        {
            List<AliImage2> images = new List<AliImage2>();
            // A null group makes GetAllGroupImages page through all groups. Each page is also
            // saved to the local store.
            GetAllGroupImages(null, images, task);
            return images.ToArray();
        }

        private List<AliImage2> GetAllGroupImages(AliImageGroup2 group, List<AliImage2> images, GTATask task)
        {
            int pageIndex = 1;
            int totalCount = 0;
            long imageVersion = 0;
            // Reset so the progress percentage counts only this run.
            simultaneousCount = 0;

            // The bound starts at 1 and is replaced after each fetch with the real page count. For
            // example, 120 images give 3 pages, and 0 images give 0, which ends the loop after the
            // first fetch.
            for (int i = 1; i <= pageIndex; i++)
            {
                AliImage2[] value;
                value = GetImageDadas1(group, i, PageSize, out totalCount);
                simultaneousCount += value.Length;
                this.imageTotalCount = totalCount;
                groupName = group != null ? group.GroupName : "所有分组";
                // The totalCount > 0 check prevents a division by zero. With 120 images, after
                // page 1 the message shows 50*100/120 = 41 percent (integer division).
                if (totalCount > 0 && !string.IsNullOrWhiteSpace(groupName))
                    task.Message = string.Format("同步分组'{1}'图片中…{0:0}%", simultaneousCount * 100 / totalCount, groupName);
                pageIndex = (totalCount + PageSize - 1) / PageSize;
                // The same imageVersion variable is passed by ref on every page of one run.
                _imagedal.SaveImages(value, ref imageVersion);
                images.AddRange(value);
            }

            return images;
        }



        public void SynchronousImages(AliImageGroup2 group)
        {
            // A second sync is refused while DoWork is running, because both share
            // selectQueryGroup and simultaneousCount.
            if (this.IsSynchronize)
            {
                UserInterfaceFactory.Message.ShowMessage("正在同步图片，无法执行此操作，请同步图片后在操作。");
                return;
            }
            // Local rows for the scope are deleted right away on the caller's thread, before the
            // task starts. selectQueryGroup tells DoWork which scope to fetch.
            if (group == null)
            {
                selectQueryGroup = null;
                _imagedal.DeleteImages();
            }
            else
            {
                selectQueryGroup = group;
                _imagedal.DeleteImageByGroupId(group.GroupId);
            }
            TaskEngine.AddTask(new GTATask("同步图片银行数据", new Action<GTATask>(DoWork), true, true, null));
        }

        private AliImageGroup2 selectQueryGroup;

        public bool IsSynchronize;

        private int simultaneousCount = 0;


        private void DoWork(GTATask task)
        {
            // The flag is cleared in the finally block, so a failed sync still allows a later one.
            this.IsSynchronize = true;
            task.Message = "正在努力同步数据中……";

            try
            {
                if (selectQueryGroup == null)
                {
                    GetAllImages(task);
                }
                else
                {
                    List<AliImage2> images = new List<AliImage2>();
                    GetAllGroupImages(selectQueryGroup, images, task);
                }

                try
                {
                    // After the sync, the current page is reloaded synchronously on the task
                    // thread. Images and TotalCount are set directly, without the version check.
                    Images = listImagePagination1(SelectedGroup, CurrentPageIndex, PageSize);
                    TotalCount = totalCount;
                }
                catch (Exception ex)
                {
                    UserInterfaceFactory.Message.ShowMessage("获取图片类别失败，失败的原因：" + ex.Message);
                }
                simultaneousCount = 0;
                m_BackgroundWorker = null;
            }
            finally
            {
                IsSynchronize = false;
            }
        }




        /// <summary>
        /// 图片查询事件
        /// </summary>
        /// <param name="searchText"></param>
        public void SearchImagesFromData(string searchText)
        {
            this.SerchText = searchText;
            ListImagePagination();
            // At this point totalCount holds whatever the last finished query wrote.
            // listImagePaginationCallback assigns TotalCount again when this query completes.
            TotalCount = totalCount;//数据库操作方法里被修改了
        }

        /// <summary>
        /// 取出{分组}下的未引用图片
        /// </summary>
        /// <param name="group"></param>
        public bool GetGroupUnreferencedImages(AliImageGroup2 group)
        {
            AliImage2[] images;
            try
            {
                IsWaiting = true;

                List<AliImage2> unreferencedImages = new List<AliImage2>();

                int pageTotal = 1;
                int totalCount;

                // The local store is paged synchronously, so the current sort, search text and
                // reference filter apply. The progress value is the page number times 100 divided
                // by the page total; for example, page 2 of 4 gives 50.
                for (int i = 1; i <= pageTotal; i++)
                {
                    images = GetImageDadas(group, i, PageSize, out totalCount);

                    pageTotal = (totalCount + PageSize - 1) / PageSize;

                    if (pageTotal > 0)
                        Message = string.Format(RSBll.LoadData, i * 100 / pageTotal);


                    unreferencedImages.AddRange(images.Where(img => !img.HasReference));

                }

                UnreferencedImages = unreferencedImages.ToArray();

                // Returns true when no unreferenced image was found.
                return UnreferencedImages.Length == 0;
            }
            finally
            {
                // Runs on success and on exception. Setting IsWaiting to false also clears
                // Message.
                IsWaiting = false;
            }
        }


        #endregion


        private void listImagePaginationCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage("获取图片类别失败，失败的原因：" + result.Error.Message);
            }
            else
                if (versionPic == _imageVersion)
            {
                Images = result.Result as AliImage2[];
                TotalCount = totalCount;
            }

            // Waiting is ended whether the query failed or its result was skipped.
            IsWaiting = false;
            this.Message = string.Empty;
        }
        #endregion

        #region 删除未引用图片


        public void DelUnUse(AliImage2[] images)
        {
            IsWaiting = true;
            this.Message = "正在删除选中图片";
            // The worker receives the currently listed Images together with the caller's
            // selection. delUnUseCallback ends the waiting state.
            ThreadProxy.Execute<AliImage2[], AliImage2[]>(delUnUse, Images, images, delUnUseCallback, null);

        }

        private void delUnUse(AliImage2[] sourceImages, AliImage2[] selectedImages)
        {
            List<AliImage2> source = new List<AliImage2>(sourceImages);
            int i = 0;
            foreach (AliImage2 item in selectedImages)
            {
                // Only deletions that return true are counted. The message then reports that
                // count, e.g. 3 of 5 selected.
                if (DelUnUse(item))
                    i++;
            }
            // Starts a fresh asynchronous page query so the list no longer shows the removed
            // images.
            ListImagePagination();//执行一遍查询
            UserInterfaceFactory.Message.ShowMessage(string.Format("已成功删除<B>{0}</B>张未引用的图片。", i));
        }

        private void delUnUseCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            this.Message = string.Empty;
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage("删除未引用图片失败，失败的原因：" + result.Error.Message);
            }
        }

        public bool DelUnUse(AliImage2 image)
        {
            // Short-circuit order: the remote delete is attempted only when ReferenceCount is 0 or
            // less, and the local row is removed only after the remote delete returns true.
            // Otherwise both stores are left as they were and false is returned.
            if (image.ReferenceCount <= 0 && _imageAPI.DelUnUsePhoto(image.Id))
            {
                _imagedal.DeleteImage(image.Id);
                return true;
            }
            return false;
        }
        #endregion



        #region 图片银行基本信息

        /// <summary>
        /// 上传临时图片
        /// </summary>
        /// <param name="imageURL"></param>
        /// <param name="imageName"></param>
        public string UploadTempImage(string imageURL, string imageName)
        {
            return _imageAPI.UploadTempImage(imageURL, imageName);
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="imageURL"></param>
        /// <param name="imageName"></param>
        /// <param name="groupId"></param>
        public UploadImageResult UploadImage(string imageURL, string imageName, long? groupId = null)
        {
            // A null groupId is passed on to the API unchanged.
            return _imageAPI.UploadImage(imageURL, imageName, groupId);
        }

        /// <summary>
        /// 容量
        /// </summary>
        public double Capicity
        {
            get { return _capicity; }
            private set
            {
                if (_capicity != value)
                {
                    _capicity = value;
                    OnPropertyChanged("Capicity");
                    // Unused is derived from Capicity and Useage, so it is announced whenever
                    // either one changes.
                    OnPropertyChanged("Unused");
                }
            }
        }

        private double _capicity;

        /// <summary>
        /// 已使用空间
        /// </summary>
        public double Useage
        {
            get { return _useage; }
            private set
            {
                if (_useage != value)
                {
                    _useage = value;
                    OnPropertyChanged("Useage");
                    OnPropertyChanged("Unused");
                }
            }
        }

        private double _useage;

        /// <summary>
        /// 未使用空间
        /// </summary>
        public double Unused { get { return Capicity - Useage; } }

        /// <summary>
        /// 获取图片银行容量
        /// </summary>
        public void GetPhotoBankInfo()
        {
            ThreadProxy.Execute(getPhotoBankInfo, getPhotoBankInfoCallback, null);
        }

        private void getPhotoBankInfo()
        {
            long capicity;
            long useage;
            // The values are updated only when the API returns true. Otherwise the previous
            // Capicity and Useage stay.
            if (_imageAPI.GetPhotoBankInfo(out capicity, out useage))
            {
                // Each raw value is divided by 1,048,576; for example, 2,097,152 becomes 2.
                double unit = 1024 * 1024;
                Capicity = capicity / unit;
                Useage = useage / unit;
            }
        }

        private void getPhotoBankInfoCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage("获取图片银行容量失败，失败的原因：" + result.Error.Message);
            }
        }

        #endregion
        #region 图片水印
        /// <summary>
        /// 为图片添加水印
        /// </summary>
        /// <param name="targetImage"></param>
        /// <param name="watermark"></param>
        /// <param name="name"></param>
        /// <param name="minPrice"></param>
        public Uri WatermarkImages(Uri targetImage, ImageWaterMark watermark, string name, double minPrice)
        {
            return watermark.WatermarkImages(targetImage, name, minPrice);
        } 
        #endregion

        #region 导出图片信息
        public void ImportImageData(AliImage2[] issueInfos, string fileName)
        {
            try
            {
                // Any exception from the export is shown as a message instead of being rethrown.
                ImportIssueData(issueInfos, fileName);
                MessageBoxHelper.ShowMessage("成功导出图片信息");
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        public void ImportIssueData(AliImage2[] issueInfos, string fileName)
        {
            ExportSheet[] sheets = GetSheets_Issue();
            // Every column is marked selected, so the SelectedColumns check below passes whenever
            // ImageExcelColumn has values.
            foreach (ExportColumn item in sheets[0].Columns)
            {
                item.IsSelected = true;
            }
            // FileMode.Create replaces an existing file. The workbook format follows the file
            // extension, and the stream closes after the workbook is written.
            using (FileStream file0 = new FileStream(fileName, FileMode.Create))
            {
                IWorkbook excel = ExcelUtility.CreateWorkbook(Path.GetExtension(fileName));
                Dictionary<string, int> emptyRowIndexList = new Dictionary<string, int>();
                if (sheets[0].SelectedColumns?.Length > 0)
                {
                    sheets[0].Export(excel, issueInfos, ref emptyRowIndexList, GetExcelColumnForIssue, false);
                }

                excel.Write(file0);
                excel.Close();
            }
        }
        public ExportSheet[] GetSheets_Issue()
        {
            // One export column is created for each ImageExcelColumn value, all in a single sheet.
            List<ExportColumn> columns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ImageExcelColumn)).Cast<ImageExcelColumn>().ToArray()));
            return new ExportSheet[]
            {
                new ExportSheet(ExportDataSource.Image, columns.ToArray())
            };
        }
        private ExcelColumn<AliImage2> GetExcelColumnForIssue(ExportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }
            // Maps each column id to the AliImage2 value it writes. ImageUrl and ImagePath both
            // take Url, and any other id throws ArgumentOutOfRangeException.
            switch ((ImageExcelColumn)(column.Id))
            {
                case ImageExcelColumn.ImageName:
                    return new ExcelColumn<AliImage2>(column, o => o.DisplayName);

                case ImageExcelColumn.ImageUrl:
                    return new ExcelColumn<AliImage2>(column, o => o.Url);

                case ImageExcelColumn.ImagePath:
                    return new ExcelColumn<AliImage2>(column, o => o.Url);

                default:
                    throw new ArgumentOutOfRangeException(nameof(column.Id));
            }
        }
        #endregion
    }
}
