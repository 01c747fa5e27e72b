/*
 * Drives an image-picking dialog that offers a set of image source tabs: online URLs, local files,
 * a shop photo bank and product images. The constructor decides which tabs appear and then sets
 * the starting tab. That setter lazily loads product images or photo-bank pages on a worker thread
 * through ThreadProxy. It also toggles the add and cancel buttons on the NewAddImages view. Each
 * loaded ImageDatas has its SelectedChanged event wired back to this view model, which keeps the
 * ImageDatas collection of picked images in step and shows or hides the selection panel.
 * Photo-bank paging, sorting, searching and group choice each reload the current page through
 * ImageDAL when changed, while group lists come from QimenTools requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using System.Net;
using System.Drawing;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using MS.Qm.Sdk;
using JSON.GTA.Ali.Entity;
using QimenCloud.Api.scene6h9hgk3463.Request;
using QimenCloud.Api.scene6h9hgk3463.Response;
using ConvertExt = JSON.GTA.ConvertExt;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.ControlLibrary
{
    public class NewAddImagesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the product image URLs for the Product tab; when the constructor receives null,
        /// the Product tab is left out of SelectImageTypes.
        /// </summary>
        private Func<string[]> GetProductImages;
        public OnlineShop CurrentShop { get; private set; }
        public QimenTools qimenTools;
        /// <summary>
        /// View whose _AddImage and _cancel controls the SelectImageType setter shows, hides or
        /// relabels, so it must be assigned before that setter first runs.
        /// </summary>
        private NewAddImages AddImages;
        /// <summary>
        /// Built from the current shop in the constructor; GetImageDadas1 asks it for one page of
        /// photo-bank images using the current sort, search and reference filter.
        /// </summary>
        private ImageDAL imageDAL;
        private ImageDatas[] _productImageDatas;
        private bool _isWaiting;
        private string _waitMessage;
        private string _selectedVisibility = "Collapsed";
        /// <summary>
        /// Starts empty and only ever changes through SelectedChanged, which adds an image when it
        /// is ticked and removes it when it is unticked.
        /// </summary>
        private ObservableCollection<ImageDatas> _imageDatas = new ObservableCollection<ImageDatas>();
        private int _count;
        #region 属性
        /// <summary>
        /// Marked NonSerialized so that serializing the view model does not carry the subscriber
        /// list; the event below adds and removes handlers on this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Builds the tab list in three passes, where each later pass overrides the earlier one.
        /// Example: an Ali shop with getImages null and isImmobilization false ends with Online,
        /// Local and OnlineBank; with isImmobilization true it has only the passed selectImageType.
        /// </summary>
        public NewAddImagesViewModel(Func<string[]> getImages, OnlineShop currentShop, int count, Entity.SelectImageType selectImageType, NewAddImages addImages, bool isImmobilization)
        {
            this.GetProductImages = getImages;
            this.CurrentShop = currentShop;
            this.AddImages = addImages;
            // Both helpers are bound to this shop, so the photo-bank requests and the paging
            // further down always target CurrentShop.
            this.imageDAL = new ImageDAL(CurrentShop);
            qimenTools = new QimenTools(CurrentShop.ShopIdentity, new MS.Qm.SDK.Common.UserInfo(AppContext.AccountId, AppContext.AccountName, AppContext.AccountPassword),false);
            this.Count = count;
            if (currentShop.ShopType == API.Contract.ShopType.Ali)
            {
                this.SelectImageTypes = new Entity.SelectImageType[] { Entity.SelectImageType.Online,Entity.SelectImageType.Local, Entity.SelectImageType.OnlineBank, Entity.SelectImageType.Product };
            }
            else
            {
                this.SelectImageTypes = new Entity.SelectImageType[] { Entity.SelectImageType.Online,Entity.SelectImageType.Local, Entity.SelectImageType.Product };
            }
            if (getImages == null)
            {
                if (currentShop.ShopType == API.Contract.ShopType.Ali)
                {
                    this.SelectImageTypes = new Entity.SelectImageType[] { Entity.SelectImageType.Online,Entity.SelectImageType.Local, Entity.SelectImageType.OnlineBank};
                }
                else
                {
                    this.SelectImageTypes = new Entity.SelectImageType[] {Entity.SelectImageType.Online, Entity.SelectImageType.Local};
                }
            }
            if (isImmobilization)
            {
                // A fixed mode keeps only the requested tab, whatever shop type or product
                // delegate was given.
                this.SelectImageTypes = new Entity.SelectImageType[] { selectImageType };
            }
            // Assigned last so the setter's lazy loading finds GetProductImages, qimenTools,
            // imageDAL and AddImages already set. If selectImageType equals the field's default
            // enum value, the setter sees no change and skips loading and button updates.
            this.SelectImageType = selectImageType;
        }

        public ImageDatas[] ProductImageDatas
        {
            get
            {
                return _productImageDatas;
            }

            set
            {
                if (_productImageDatas != value)
                {
                    _productImageDatas = value;
                    OnPropertyChanged("ProductImageDatas");
                }
            }
        }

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
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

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
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public string SelectedVisibility
        {
            get
            {
                return _selectedVisibility;
            }

            set
            {
                if (_selectedVisibility != value)
                {
                    _selectedVisibility = value;
                    OnPropertyChanged("SelectedVisibility");
                }
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }

            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged synchronously on the calling thread, including the ThreadProxy
        /// worker when the load methods set properties.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region
        private Entity.SelectImageType[] _selectImageTypes;
        private Entity.SelectImageType _selectImageType;
        public Entity.SelectImageType[] SelectImageTypes
        {
            get
            {
                return _selectImageTypes;
            }

            set
            {
                if (_selectImageTypes != value)
                {
                    _selectImageTypes = value;
                    OnPropertyChanged("SelectImageTypes");
                }
            }
        }

        /// <summary>
        /// Changing the tab first lets OnSelectImageType start any lazy load. Then the add button
        /// is shown only for Online and Local. The cancel button gets the continue-upload caption
        /// when the other of those two tabs has an upload in progress.
        /// </summary>
        public Entity.SelectImageType SelectImageType
        {
            get
            {
                return _selectImageType;
            }

            set
            {
                if (_selectImageType != value)
                {
                    _selectImageType = value;
                    OnPropertyChanged("SelectImageType");
                    OnSelectImageType();
                    if (SelectImageType == Entity.SelectImageType.Online || SelectImageType == Entity.SelectImageType.Local)
                    {
                        AddImages._AddImage.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        AddImages._AddImage.Visibility = Visibility.Collapsed;
                    }
                    // Example: while a local upload is running (IsLocalUploading true), switching
                    // to Online shows the continue caption; switching to Product shows the plain
                    // cancel caption.
                    if ((SelectImageType == Entity.SelectImageType.Online && IsLocalUploading) || (SelectImageType == Entity.SelectImageType.Local && IsOnlineUploading))
                    {
                        AddImages._cancel.Content = "继续上传";
                    }
                    else
                    {
                        AddImages._cancel.Content = "取消";
                    }
                }
            }
        }

        /// <summary>
        /// Loads each data source at most once per null marker: ProductImages and Images stay null
        /// only until their first load, which sets them to an array, even an empty one.
        /// </summary>
        public void OnSelectImageType()
        {
            if (SelectImageType == Entity.SelectImageType.Product && ProductImages == null)
            {

                OnProductImage();
            }
            if (SelectImageType == Entity.SelectImageType.OnlineBank && Images == null)
            {
                OnGroupsImages();
            }
        }

        /// <summary>
        /// Fetches URLs through the product delegate on a worker thread and turns each into a
        /// selectable ImageDatas. IsWaiting and WaitMessage are set before the work starts and
        /// cleared in the completion callback, so the wait overlay covers the whole load.
        /// </summary>
        public void OnProductImage()
        {
            IsWaiting = true;
            WaitMessage = "正在加载产品图片数据";
            ThreadProxy.Execute(() =>
            {
                ProductImages = GetProductImages();
                // When IsEmptyAndGreaterThanZero does not hold, the else branch stores an empty
                // array, so OnSelectImageType sees a non-null value and does not fetch again.
                if(ProductImages.IsEmptyAndGreaterThanZero())
                {
                    List<ImageDatas> list = new List<ImageDatas>();
                    foreach (var item in ProductImages)
                    {
                        // A URL that new Uri cannot parse is skipped, and the remaining URLs still
                        // become entries.
                        try
                        {
                            ImageDatas image = new ImageDatas() { ImageUrl = new Uri(item) };
                            // Subscribing here is what connects ticking a product image to the
                            // shared ImageDatas selection list.
                            image.SelectedChanged += SelectedChanged;
                            list.Add(image);
                        }
                        catch(Exception ex)
                        {

                        }
                    }
                    this.ProductImageDatas = list.ToArray();
                }
                else
                {
                    ProductImages = new string[0];
                }
            }, (ThreadProxyCallbackResult obj) =>
            {
                IsWaiting = false;
                WaitMessage = "";
            });
        }

        /// <summary>
        /// Handler for every ImageDatas created in this class. Because Selected only raises the
        /// event on a real change, each add is matched by a later remove of the same instance, and
        /// the selection panel's visibility is refreshed after every change.
        /// </summary>
        public void SelectedChanged(object sender, EventArgs eventArgs)
        {
            ImageDatas image = sender as ImageDatas;
            if(image.Selected)
            {
                ImageDatas.Add(image);
            }
            else
            {
                ImageDatas.Remove(image);
            }
            OnSelectedVisibility();
        }
        #endregion


        #region 数据集
        /// <summary>
        /// Raw product URLs; null means not loaded yet, which OnSelectImageType uses as its
        /// trigger.
        /// </summary>
        public string[] ProductImages { get; set; }

        public ObservableCollection<ImageDatas> ImageDatas
        {
            get
            {
                return _imageDatas;
            }

            set
            {
                if (_imageDatas != value)
                {
                    _imageDatas = value;
                    OnPropertyChanged("ImageDatas");
                }
            }
        }

        #endregion

        #region 第二步
        /// <summary>
        /// Upload state for the local and online tabs; the SelectImageType setter reads the two
        /// flags to pick the cancel button caption, and OnSelectedVisibility(true) clears both when
        /// nothing is selected.
        /// </summary>
        private bool _isLocalUploading;
        public bool IsLocalUploading
        {
            get
            {
                return _isLocalUploading;
            }

            set
            {
                if (_isLocalUploading != value)
                {
                    _isLocalUploading = value;
                    OnPropertyChanged("IsLocalUploading");
                }
            }
        }

        private ImageDatas[] _localUploadingDatas;
        public ImageDatas[] LocalUploadingDatas
        {
            get
            {
                return _localUploadingDatas;
            }

            set
            {
                if (_localUploadingDatas != value)
                {
                    _localUploadingDatas = value;
                    OnPropertyChanged("LocalUploadingDatas");
                }
            }
        }


        private bool _isOnlineUploading;
        public bool IsOnlineUploading
        {
            get
            {
                return _isOnlineUploading;
            }

            set
            {
                if (_isOnlineUploading != value)
                {
                    _isOnlineUploading = value;
                    OnPropertyChanged("IsOnlineUploading");
                }
            }
        }

        private ImageDatas[] _onlineUploadingDatas;
        public ImageDatas[] OnlineUploadingDatas
        {
            get
            {
                return _onlineUploadingDatas;
            }

            set
            {
                if (_onlineUploadingDatas != value)
                {
                    _onlineUploadingDatas = value;
                    OnPropertyChanged("OnlineUploadingDatas");
                }
            }
        }

        private string _onlineUrlsText;
        public string OnlineUrlsText
        {
            get
            {
                return _onlineUrlsText;
            }

            set
            {
                if (_onlineUrlsText != value)
                {
                    _onlineUrlsText = value;
                    OnPropertyChanged("OnlineUrlsText");
                }
            }
        }
        #endregion

        #region 第四步
        /// <summary>
        /// Fixed list of sort options shown to the user; the chosen text is passed unchanged to
        /// ImageDAL.GetPageItems, so these strings must match what that method recognises.
        /// </summary>
        public static readonly string[] _sortingWayNames = new[] {
            "默认排序",
"序号 - 升序", 
"序号 - 降序", 
"图片名称 - 升序",
"图片名称 - 降序", 
"图片大小 - 升序", 
"图片大小 - 降序",
"引用次数 - 升序", 
"引用次数 - 降序" };
        public string[] SortingWayNames
        {
            get
            {
                return _sortingWayNames;
            }
            // Writes are discarded, so the option list always stays the static array.
            set
            {
            }
        }

        /// <summary>
        /// Starts on the first entry of _sortingWayNames; any change reloads the current photo-bank
        /// page.
        /// </summary>
        private string _sortingWayName = "默认排序";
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
                    OnPropertyChanged("SortingWayName");
                    OnGroupsImages();
                }
            }
        }

        /// <summary>
        /// Passed to ImageDAL with each page request; changing it does not reload by itself and
        /// takes effect on the next reload.
        /// </summary>
        private string _searchText;
        /// <summary>
        /// 用于查询和过滤
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged("SearchText");
                }
            }
        }
        /// <summary>
        /// Reference filter passed to ImageDAL with each page request; like SearchText, a change
        /// waits for the next reload.
        /// </summary>
        private HasReferenceImage _selectImageReference;
        /// <summary>
        /// 选择引用
        /// </summary>
        public HasReferenceImage SelectImageReference
        {
            get
            {
                return _selectImageReference;
            }

            set
            {
                if (_selectImageReference != value)
                {
                    _selectImageReference = value;
                    OnPropertyChanged("SelectImageReference");
                }
            }
        }

        /// <summary>
        /// Page size used by OnGroupsImages; setting PageSize, SelectedGroup, SortingWayName or
        /// CurrentPageIndex to a new value starts a fresh background load.
        /// </summary>
        private int _pageSize = 30;
        private int _totalCount;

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
                    OnPropertyChanged("TotalCount");
                }
            }
        }

        public int PageSize
        {
            get
            {
                return _pageSize;
            }

            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                    OnGroupsImages();
                }
            }
        }

        /// <summary>
        /// Tree roots shown for the photo bank; refreshGroups replaces it with a single root whose
        /// children are the shop's groups.
        /// </summary>
        private AliImageGroup2[] _groups;
        public AliImageGroup2[] Groups
        {
            get
            {
                return _groups;
            }

            set
            {
                if (_groups != value)
                {
                    _groups = value;
                    OnPropertyChanged("Groups");
                }
            }
        }
        private AliImageGroup2 _selectedGroup;
        public AliImageGroup2 SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }

            set
            {
                if (_selectedGroup != value)
                {
                    _selectedGroup = value;
                    OnPropertyChanged("SelectedGroup");
                    OnGroupsImages();
                }
            }
        }
        private ImageDatas[] _groupsImages;
        public ImageDatas[] GroupsImages
        {
            get
            {
                return _groupsImages;
            }

            set
            {
                if (_groupsImages != value)
                {
                    _groupsImages = value;
                    OnPropertyChanged("GroupsImages");
                }
            }
        }

        /// <summary>
        /// Runs refreshGroups on a worker thread for the given group. A failure is reported to the
        /// user through the callback and is not rethrown.
        /// </summary>
        public void RefrehGroups(AliImageGroup2 group)
        {
            ThreadProxy.Execute(refreshGroups, group, refreshGroupsCallback);
        }

        private void refreshGroupsCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                UserInterfaceFactory.Message.ShowMessage("同步分组失败，失败的原因：" + result.Error.Message);
            }
        }

        /// <summary>
        /// Loads one photo-bank page in the background. On the first call (Images still null) it
        /// also builds the group tree, then pages through ImageDAL with SelectedGroup,
        /// CurrentPageIndex and PageSize. GetImageDadas1 updates TotalCount as a side effect.
        /// </summary>
        public void OnGroupsImages()
        {
            IsWaiting = true;
            WaitMessage = "正在加载图片银行数据";
            ThreadProxy.Execute(() =>
            {
                if (Images == null)
                {
                    refreshGroups(null);
                }
                Images = GetImageDadas1(SelectedGroup, CurrentPageIndex, PageSize);
                if (Images.IsEmptyAndGreaterThanZero())
                {
                    List<ImageDatas> list = new List<ImageDatas>();
                    foreach (var item in Images)
                    {
                        try
                        {
                            // FileName is set after ImageUrl in the initializer, so the photo
                            // bank's display name replaces the name the ImageUrl setter takes from
                            // the URL path.
                            ImageDatas image = new ImageDatas() { ImageUrl = new Uri(item.Url), FileName = item.DisplayName};
                            image.SelectedChanged += SelectedChanged;
                            list.Add(image);
                        }
                        catch(Exception ex)
                        {

                        }
                    }
                    GroupsImages = list.ToArray();
                }
                else
                {
                    // An empty page still leaves Images non-null, so later calls skip rebuilding
                    // the group tree and the tab switch does not reload; the grid is cleared
                    // through GroupsImages.
                    Images = new AliImage2[0];
                    GroupsImages = new ImageDatas[0];
                }
            }, (ThreadProxyCallbackResult obj) =>
            {
                IsWaiting = false;
                WaitMessage = "";
            });
        }
        /// <summary>
        /// Last page of photo-bank images; null means the photo bank has never been loaded, which
        /// both OnSelectImageType and OnGroupsImages check.
        /// </summary>
        private AliImage2[] Images;
        private int _currentPageIndex;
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
                    OnGroupsImages();
                }
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Requests one page of images straight through QimenTools instead of ImageDAL. Each pass
        /// builds the request anew. When the result carries error code 1180531, it waits 10 seconds
        /// and tries again, up to 3 retries, so there are at most 4 requests.
        /// </summary>
        public AliImage2[] ListImagePagination(ImageLocationType locationType, long? groupId, int currentPage, int pageSize, out int totalCount)
        {
            int stepCount = 0;
            AliexpressPhotobankListimagepaginatioResponse rsp;
            while (true)
            {
                AliexpressPhotobankListimagepaginatioRequest request = new AliexpressPhotobankListimagepaginatioRequest()
                {
                    Id = this.CurrentShop.ShopIdentity,
                    AeopImagePaginationRequest_ = new AliexpressPhotobankListimagepaginatioRequest.AeopImagePaginationRequestDomain()
                    {
                        GroupId = groupId != null ? groupId.ToString() : null,
                        CurrentPage = currentPage,
                        LocationType = locationType.ToString(),
                        PageSize = pageSize,
                    }
                };
                // From page 140 onward every attempt first waits 20 seconds, and this also applies
                // to each retry.
                if (currentPage >= 140)
                {
                    System.Threading.Thread.Sleep(20000);
                }
                rsp = qimenTools.PhotobankListimagepaginatio(request);
                // stepCount counts retries: at 0, 1 and 2 it sleeps and loops; at 3 the loop
                // breaks and the last response is used as it is.
                if (rsp?.Result?.ErrorCode == 1180531 && stepCount <3)
                {
                    System.Threading.Thread.Sleep(10000);
                    stepCount++;
                    continue;
                }
                break;
            }
            // A missing response or total reports 1 rather than 0; the images come from Mapping1,
            // which returns an empty array for a null or empty result.
            totalCount = rsp?.Result?.Total != null ? (int)rsp.Result.Total : 1;
            var images = Mapping1(rsp);
            return images;
        }

        /// <summary>
        /// Converts each response image into an AliImage2 in the same order. Group id, width,
        /// height and reference count go through ConvertExt with 0 as the second argument; any
        /// missing level of the response gives an empty array, not null.
        /// </summary>
        public static AliImage2[] Mapping1(AliexpressPhotobankListimagepaginatioResponse response)
        {
            if (response != null && response.Result != null && response.Result.Images != null && response.Result.Images.Any())
            {
                var list = response.Result?.Images;
                AliImage2[] items = new AliImage2[list.Count];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new AliImage2(
                    list[i].Iid,
                    list[i].DisplayName,
                    list[i].Url,
                    ConvertExt.ToInt64(list[i].GroupId, 0),
                    ConvertExt.ToInt32(list[i].Width, 0),
                    ConvertExt.ToInt32(list[i].Height, 0),
                    ConvertExt.ToInt32(list[i].ReferenceCount, 0),
                    list[i].FileSize
                    );
                }
                return items;
            }
            return new AliImage2[0];
        }

        /// <summary>
        /// Passes a null group id when no group is selected, and stores the total reported by
        /// ImageDAL in TotalCount before returning the page.
        /// </summary>
        public AliImage2[] GetImageDadas1(AliImageGroup2 imageGroup, int pageIndex, int pageSize)
        {
            int totalCount = 0;
            var items = imageDAL.GetPageItems(imageGroup?.GroupId, pageIndex, pageSize, out totalCount, SortingWayName, SearchText, SelectImageReference);
            this.TotalCount = totalCount;
            return items;
        }

        /// <summary>
        /// A null groupId sends no group id in the request, which refreshGroups uses for the
        /// top-level list; the response is mapped by Mapping.
        /// </summary>
        public AliImageGroup2[] ListGroup(long? groupId)
        {
            AliexpressPhotobankListgroupRequest request = new AliexpressPhotobankListgroupRequest()
            {
                Id = CurrentShop.ShopIdentity,
                GroupId = groupId != null ? groupId.Value.ToString() : null,
            };
            var rsp = qimenTools.PhotobankListgroup(request);
            var groups = Mapping(rsp);
            return groups;
        }

        /// <summary>
        /// Same null handling as Mapping1: any missing or empty level of the response gives an
        /// empty array, and each entry keeps only id and name.
        /// </summary>
        public static AliImageGroup2[] Mapping(AliexpressPhotobankListgroupResponse response)
        {
            if (response != null && response.Result != null && response.Result.PhotoBankImageGroupList != null && response.Result.PhotoBankImageGroupList.Any())
            {
                var list = response.Result?.PhotoBankImageGroupList;
                AliImageGroup2[] groups = new AliImageGroup2[list.Count()];
                for (int i = 0; i < groups.Length; i++)
                {
                    groups[i] = new AliImageGroup2(ConvertExt.ToInt64(list[i].GroupId, 0), list[i].GroupName);
                }
                return groups;
            }
            return new AliImageGroup2[0];
        }

        /// <summary>
        /// With null it rebuilds the whole tree under one root group with id 0. With a group it
        /// reloads only that group's children, and only when its id is positive, so the root (id 0)
        /// is left as it is.
        /// </summary>
        private void refreshGroups(AliImageGroup2 imageGroup)
        {
            if (imageGroup == null)
            {
                var childrenGroups = ListGroup(null);
                AliImageGroup2[] newChildrenGroups;
                if (childrenGroups != null && childrenGroups.Length > 0)
                {
                    // One extra slot is reserved so AliImageGroup2.Other always comes last.
                    // Example: 3 groups give an array of 4 with Other at index 3, and no groups
                    // give an array holding only Other.
                    newChildrenGroups = new AliImageGroup2[childrenGroups.Length + 1];
                    childrenGroups.CopyTo(newChildrenGroups, 0);
                }
                else
                {
                    newChildrenGroups = new AliImageGroup2[1];
                }
                newChildrenGroups[newChildrenGroups.Length - 1] = AliImageGroup2.Other;

                Groups = new AliImageGroup2[]
                {
                    new AliImageGroup2(0, "图片银行")
                    {
                    ChildrenGroups = newChildrenGroups
                    }
                };
            }
            else
            {
                if (imageGroup.GroupId > 0)
                {
                    // Children are cleared before the request, so the tree shows no stale children
                    // while ListGroup runs or if it throws.
                    imageGroup.ChildrenGroups = AliImageGroup2.EmptyArray;
                    imageGroup.ChildrenGroups = ListGroup(imageGroup.GroupId);
                }
            }

        }
        #endregion

        /// <summary>
        /// Returns exactly one entry per input, in input order, whether or not the image passed. A
        /// bad URI, a failed download or an oversize file sets IsException and puts the exception
        /// text in Message, and the loop moves on to the next image.
        /// </summary>
        public ImageDatas[] VerifyImageDatas(IEnumerable<string> images)
        {
            List<ImageDatas> list1 = new List<ImageDatas>();
            foreach (var item in images)
            {
                ImageDatas image = new ImageDatas();
                try
                {
                    image.ImageUrl = new Uri(item);
                    byte[] byArray = null;
                    Image imgso = GetPictureImage(item,out byArray);
                    // Size1 is the byte count in kilobytes rounded to two places, so the limit
                    // check compares against 5*1024 = 5120 KB. Example: 6,291,456 bytes gives 6144
                    // KB and is rejected; 1,048,576 bytes gives 1024 KB and passes.
                    image.Size1 = Math.Round(byArray.Length/1024.0, 2);
                    if(image.Size1 > 5*1024)
                    {
                        throw new Exception("图片大于5M");
                    }
                    // Width and height come from the decoded image, so this line is reached only
                    // after the download and decode succeeded.
                    image.Size = new System.Windows.Size(imgso.Width, imgso.Height);
                    image.Message = "校验通过";
                }
                catch(Exception ex)
                {
                    image.IsException = true;
                    image.Message = ex.Message;
                }
                list1.Add(image);
            }
            return list1.ToArray();
        }

        /// <summary>
        /// 获取远程图片对象
        /// </summary>
        /// <param name="Url">图片地址，如http://127.0.0.1:8080/logo.png</param>
        public static Image GetPictureImage(string Url, out byte[] imgByte)
        {
            // Downloads the whole file into memory and hands the bytes out before decoding, so the
            // caller gets the raw size even when the decode takes the fallback path. A download
            // failure propagates from DownloadData to the caller.
            using (WebClient ImageWebClient = new WebClient())
            {
                byte[] myDataBuffer = ImageWebClient.DownloadData(Url);
                imgByte = myDataBuffer;
                try
                {
                    return Image.FromStream(new MemoryStream(myDataBuffer, false));
                }
                catch(Exception ex)
                {
                    // Bytes that Image.FromStream cannot read are passed to
                    // Watermarker.WebpConvrtJpg, and its result is returned in place of the
                    // decoded image.
                    return Watermarker.WebpConvrtJpg(myDataBuffer);
                }
            }
        }

        /// <summary>
        /// The selection panel is visible while IsEmptyAndGreaterThanZero holds for ImageDatas.
        /// Only when a caller passes isTrigger true does an empty selection also clear both upload
        /// flags; SelectedChanged calls it without that flag.
        /// </summary>
        public void OnSelectedVisibility(bool isTrigger = false)
        {
            if(ImageDatas.IsEmptyAndGreaterThanZero())
            {
                this.SelectedVisibility = "Visible";
            }
            else
            {
                this.SelectedVisibility = "Collapsed";
                if(isTrigger)
                {
                    this.IsLocalUploading = false;
                    this.IsOnlineUploading = false;
                }
            }
        }
    }

    /// <summary>
    /// One image entry in the dialog: its URL, derived file name, pixel size, size in kilobytes and
    /// check result. Its Selected flag reports changes both through PropertyChanged and through
    /// SelectedChanged, which NewAddImagesViewModel listens to.
    /// </summary>
    public class ImageDatas : INotifyPropertyChanged
    {
        private bool _selected;
        public event EventHandler SelectedChanged;
        protected void OnSelectedChanged()
        {
            if (SelectedChanged != null)
            {
                SelectedChanged(this, EventArgs.Empty);
            }
        }
        public bool Selected
        {
            get
            {
                return _selected;
            }

            // PropertyChanged for bindings is raised before SelectedChanged, and neither fires
            // when the value is unchanged, so repeated ticks do not add duplicates to the view
            // model's list.
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged("Selected");
                    OnSelectedChanged();
                }
            }
        }

        #region 属性
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private Uri _imageUrl;
        private string _fileName;
        private System.Windows.Size _size;
        private double _size1;
        private string _message;
        private bool _isException;

        public ImageDatas ProductImageData { get; set; }
        public Uri ImageUrl
        {
            get
            {
                return _imageUrl;
            }

            // Setting a URL also derives FileName from the last path segment. Loopback URIs are
            // split on a backslash and others on a forward slash. Example: a URL with path
            // /img/a.jpg gives a.jpg; a path with no separator makes LastIndexOf return -1 and
            // keeps the whole path. Setting null leaves FileName unchanged.
            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                    OnPropertyChanged("ImageUrl");
                    if(ImageUrl != null && ImageUrl.IsLoopback)
                    {
                        var index = ImageUrl.LocalPath.LastIndexOf("\\");
                        this.FileName = ImageUrl.LocalPath.Substring(index + 1);
                    }
                    else if (ImageUrl != null)
                    {
                        var index = ImageUrl.LocalPath.LastIndexOf("/");
                        this.FileName = ImageUrl.LocalPath.Substring(index + 1);
                    }
                }
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public System.Windows.Size Size
        {
            get
            {
                return _size;
            }

            set
            {
                if (_size != value)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Size in kilobytes, rounded to two decimals by VerifyImageDatas, which compares it with
        /// the 5120 KB limit.
        /// </summary>
        public double Size1
        {
            get
            {
                return _size1;
            }

            set
            {
                if (_size1 != value)
                {
                    _size1 = value;
                    OnPropertyChanged("Size1");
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
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Set by VerifyImageDatas when any step of checking this image threw; Message then holds
        /// that exception's text instead of the pass text.
        /// </summary>
        public bool IsException
        {
            get
            {
                return _isException;
            }

            set
            {
                if (_isException != value)
                {
                    _isException = value;
                    OnPropertyChanged("IsException");
                }
            }
        }
        #endregion
    }
}
