/*
 * Backs a paged list of one shop's videos. It reads pages of VideoInfo rows through an IVideoDAL
 * from the DAL factory and exposes them, with wait state, messages and a count prompt, as
 * properties that raise PropertyChanged. Every load goes through ListVideoPagination. It is
 * reached from SearchVideoFromData, from any page index change after the first, and after a
 * successful delete. The search text and the last total count sit in fields that later page loads
 * reuse. SanycVideo, SaveVideo and UpdateVideo write through the DAL without reloading the list.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;

namespace JSON.GTA.BLL
{
public  class VideoBLL : INotifyPropertyChanged
    {
        private readonly IVideoDAL _videoDAL;

        /// <summary>
        /// CurrentShop is set before CurrentPageIndex because later page changes reload by
        /// CurrentShop.ShopId. Setting the index to 1 here moves it off 0, but it only arms
        /// isSumit1, so construction loads no videos.
        /// </summary>
        public VideoBLL(OnlineShop currentShop)
        {
            this._videoDAL = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateVideoDAL();
            CurrentShop = currentShop;
            CurrentPageIndex = 1;
            // The picker lists displayed shops of the current shop's type. OrderBy is stable and
            // each call re-sorts, so Sort is the main key, ShopType breaks ties and ShopId breaks
            // the rest. For example, ids 7, 3, 5 with Sort 1, 1, 0 come out as 5, 3, 7.
            this.SelectShopInfos =
                new System.Collections.ObjectModel.ObservableCollection<OnlineShop>(
                    AppContext.AssociatedShops.Where(t => t.ShopType == currentShop.ShopType && t.IsDisplay).OrderBy(o => o.ShopId).OrderBy(o => o.ShopType).OrderBy(o => o.Sort));


            // TaoBao shops set StoreType and every other type sets IsNotAli, so the constructor
            // sets exactly one of the two.
            if (currentShop.ShopType == ShopType.TaoBao|| currentShop.ShopType == ShopType.TaoBao)
            {
                StoreType = true;
            }
            else
            {
                IsNotAli = true;
            }

            if (currentShop.ShopType != ShopType.Shopee)
            {
                IsNotShopee = true;
            }

        }
        #region INotifyPropertyChanged Implement

        /// <summary>
        /// [field: NonSerialized] keeps the handler list out of serialization; the explicit add and
        /// remove only combine delegates into this field.
        /// </summary>
        [field: NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        System.Collections.ObjectModel.ObservableCollection<OnlineShop> _selectShopInfos;
        public System.Collections.ObjectModel.ObservableCollection<OnlineShop> SelectShopInfos
        {
            get { return _selectShopInfos; }
            set
            {
                if (_selectShopInfos != value)
                {
                    _selectShopInfos = value;
                    OnPropertyChanged("SelectShopInfos");
                }
            }
        }


        OnlineShop _selectShop;
        public OnlineShop SelectShop
        {
            get { return _selectShop; }
            set
            {
                if (_selectShop != value)
                {
                    _selectShop = value;
                    OnPropertyChanged("SelectShop");
                }
            }
        }

        bool _storeType;
        /// <summary>
        /// 判断是否是主图，true：主图类型，false:视频图类型
        /// </summary>
        public bool StoreType
        {
            get { return _storeType; }
            set
            {
                if (_storeType != value)
                {
                    _storeType = value;
                    OnPropertyChanged("StoreType");
                }
            }
        }


        bool _isNotAli;
        /// <summary>
        /// 判断是否是非淘系
        /// </summary>
        public bool IsNotAli
        {
            get { return _isNotAli; }
            set
            {
                if (_isNotAli != value)
                {
                    _isNotAli = value;
                    OnPropertyChanged("IsNotAli");
                }
            }
        }

        bool _isNotShopee;
        /// <summary>
        /// 判断是否不是 Shopee
        /// </summary>
        public bool IsNotShopee
        {
            get { return _isNotShopee; }
            set
            {
                if (_isNotShopee != value)
                {
                    _isNotShopee = value;
                    OnPropertyChanged("IsNotShopee");
                }
            }
        }



        public OnlineShop CurrentShop { get; private set; }

        VideoInfo[] _videos;
        public VideoInfo[] Videos
        {
            get
            {
                return _videos;
            }
            set
            {
                if (_videos != value)
                {
                    _videos = value;
                    this.OnPropertyChanged("Videos");
                }
            }
        }

        /// <summary>
        /// Any change of the wait flag clears Message, so callers set IsWaiting before writing
        /// their progress text, as DeleteVideo and ListVideoPagination do.
        /// </summary>
        bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    Message = String.Empty;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        string _message;
        public string Message
        {
            get { return _message; }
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
        /// A page change reloads with the stored search text, except the first change, which only
        /// sets isSumit1; that first change is the constructor's assignment of 1.
        /// </summary>
        int _currentPageIndex;
        public int CurrentPageIndex
        {
            get
            {
                return this._currentPageIndex;
            }
            set
            {
                if (this._currentPageIndex != value)
                {
                    this._currentPageIndex = value;
                    OnPropertyChanged("CurrentPageIndex");
                    if (this.isSumit1)
                    {
                        this.ListVideoPagination(CurrentShop.ShopId);
                    }
                    else
                    {
                        this.isSumit1 = true;
                    }
                }
            }
        }

        string _promptMessage;
        public string PromptMessage
        {
            get
            {
                return this._promptMessage;
            }
            set
            {
                if (this._promptMessage != value)
                {
                    this._promptMessage = value;
                    OnPropertyChanged("PromptMessage");
                }
            }
        }

        bool isSumit1;

        /// <summary>
        /// The prompt is rebuilt only when the count changes. A null search text gives the plain
        /// count, and a non-blank text with a positive totalCount field gives the search wording.
        /// An empty text sets neither. Assigning an unchanged count clears PromptMessage.
        /// </summary>
        int _totalCount;
        public int TotalCount
        {
            get { return this._totalCount; }
            set
            {
                if (this._totalCount != value)
                {
                    this._totalCount = value;
                    if (SerchText==null )
                    {
                        PromptMessage = "当前包含" + this._totalCount.ToString() + "个视频";
                    }
                    if ((totalCount>0)&& !String.IsNullOrWhiteSpace(SerchText ))
                    {
                        PromptMessage = "共搜索到" + this._totalCount.ToString() + "个名称含有\"" + SerchText + "\"的视频";
                    }
                    OnPropertyChanged("TotalCount");
                }
                else
                {
                    PromptMessage = String.Empty;
                }
            }
        }

        const int _pageSize = 50;
        public int PageSize
        {
            get { return _pageSize; }
        }

        /// <summary>
        /// versionPic takes a fresh number from _imageVersion on each load, totalCount receives the
        /// DAL's out count, and SerchText is the filter for every page query.
        /// </summary>
        long versionPic;
        int totalCount;
        string SerchText;

        /// <summary>
        /// Sets the wait state, then passes the current Videos and the selection to delVideo
        /// through ThreadProxy.Execute, with delUnUseCallback as its completion.
        /// </summary>
        public void DeleteVideo(VideoInfo[] videos)
        {
            this.IsWaiting = true;
            this.Message = "正在删除选中视频";
            ThreadProxy.Execute<VideoInfo[], VideoInfo[]>(delVideo, this.Videos, videos, this.delUnUseCallback);
        }
        /// <summary>
        /// Deletes by VideoID in one DAL call. On success it reloads the current shop with an empty
        /// search text, which also replaces any earlier filter, and reports the count; three videos
        /// give 已成功删除&lt;B&gt;3&lt;/B&gt;个视频。. A false result shows nothing.
        /// </summary>
        void delVideo(VideoInfo[] sourceImages, VideoInfo[] selectedVideos)
        {
            List<VideoInfo> notDeleteVideoInfos = new List<VideoInfo>(sourceImages);
            List<Int32> ids = selectedVideos.Select(e => e.VideoID).ToList();
            if (this._videoDAL.Delete(ids))
            {

                this.SearchVideoFromData("", this.CurrentShop.ShopId);
                UserInterfaceFactory.Message.ShowMessage(String.Format("已成功删除<B>{0}</B>个视频。", ids.Count));
            }
        }

        /// <summary>
        /// Always ends the wait state, and shows the error text only when the run reported one.
        /// </summary>
        void delUnUseCallback(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            this.Message = string.Empty;
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage("删除未引用视频失败，失败的原因：" + result.Error.Message);
            }
        }

        /// <summary>
        /// Adds incoming videos that are missing from the shop's stored rows, matched on VideoUrl
        /// and VideoUploadId together, and queues input duplicates once. Input A, A, B with B
        /// stored saves one A. With nothing to add it returns true without writing; otherwise it
        /// returns whether Saves reported more than zero rows.
        /// </summary>
        public bool SanycVideo(List<VideoInfo> list,int shopid)
        {
            List<VideoInfo> cueeent=this._videoDAL.GetItems (shopid );
            List<VideoInfo> list2 = new List<VideoInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                if (!cueeent.Exists(e=>e.VideoUrl==list[i].VideoUrl && e.VideoUploadId ==list[i].VideoUploadId))
                {
                    if (!list2.Exists(e => e.VideoUploadId == list[i].VideoUploadId && e.VideoUrl == list[i].VideoUrl))
                    {
                        list2.Add(new VideoInfo
                        {
                            ShopId=shopid,
                            ThumbnailUrl=list[i].ThumbnailUrl ,
                            VideoUploadId=list[i].VideoUploadId ,
                            VideoUrl=list[i].VideoUrl ,
                        });
                    }
                }
            }
            if (list2.Count==0)
            {
                return true;
            }
            return   this._videoDAL.Saves (list2)>0;
        }

        /// <summary>
        /// Wraps one video for the batch Saves call and returns its count; the shown page is not
        /// reloaded.
        /// </summary>
        public int SaveVideo(VideoInfo info)
        {
            List<VideoInfo> list = new List<VideoInfo>();
            list.Add(info);
            return this._videoDAL.Saves(list);
        }

        public bool UpdateVideo(VideoInfo info)
        {
            return this._videoDAL.Update(info);
        }


        /// <summary>
        /// 查找视频数据
        /// </summary>
        public void SearchVideoFromData(string searchText, int ShopId)
        {
            // The text stays in SerchText, so later page changes keep filtering by it.
            this.SerchText = searchText;
            this.ListVideoPagination(ShopId);
            TotalCount = this.totalCount;
        }


        /// <summary>
        /// Loads the page at CurrentPageIndex on the calling thread; TotalCount is set only after
        /// the query has filled totalCount.
        /// </summary>
        void ListVideoPagination(int ShopId)
        {
            this.IsWaiting = true;
            this.Message = "正在努力加载数据……";
            this.versionPic = System.Threading.Interlocked.Increment(ref this._imageVersion);
            Videos = listImagePagination(ShopId, CurrentPageIndex, PageSize);
            this.IsWaiting = false;
            this.Message = string.Empty;
            TotalCount = this.totalCount;
        }


        long _imageVersion;
        VideoInfo[] listImagePagination(int ShopId , int pageIndex, int pageSize)
        {
            // The DAL writes the filtered total into totalCount, which callers read right after
            // this returns.
            return this._videoDAL.GetPageItems(ShopId, pageIndex, pageSize, out totalCount, this.SerchText);
        }
    }
}
