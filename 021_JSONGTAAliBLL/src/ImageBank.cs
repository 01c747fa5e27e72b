/*
 * Keeps a per-shop image bank: an in-memory collection of images and one of image groups, mirrored
 * in a local store and synchronised with the online image bank API. The constructor loads local
 * images and groups in the background, and each load sets a reset event that the online sync
 * methods wait on before they touch the collections. It also starts a worker that drains an upload
 * queue for the life of the instance. Images enter through that queue, through a direct upload, or
 * through HandImageToLocalTemp, which copies or downloads a file to a local path, converts it to
 * JPEG, can watermark it and records it; each change is written to the store and passed to the
 * collections through Send. Sync requests consult the sync log and then either reuse a queued
 * GTATask or create one that pulls images online, drops local ones whose URL now answers 404, and
 * stamps sync times across the group tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Net;
using JSON.GTA.Ali.AliFactory;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.DALFactory;
using JSON.GTA.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System.Collections;
using JSON.GTA.BLL;
using System.Drawing.Imaging;
using JSON.GTA.Ali.Exceptions;


namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// Instances are obtained only through EnsureInstance, one per shop key, because the
    /// constructor is private.
    /// </summary>
    public class ImageBank : BaseBll
    {
        /// <summary>
        /// Online calls and local store access are both created for the shop passed to the
        /// constructor and are kept for the life of the instance.
        /// </summary>
        private IImageBankAPI imageBankAPI;
        private IImageBankDAL imageBankDAL;
        /// <summary>
        /// Shared watermark settings for the shop; whenever its Setting is null, no watermark is
        /// drawn.
        /// </summary>
        private ImageWaterMark watermark;


        /// <summary>
        /// Cache of every instance created, keyed by shop type text plus shop name; the dictionary
        /// doubles as the lock so two concurrent callers get the same object.
        /// </summary>
        private static Dictionary<string, ImageBank> instances = new Dictionary<string, ImageBank>();
        public static ImageBank EnsureInstance(ONLINE_SHOP shop)
        {
            lock (instances)
            {
                // The key joins the type's string form and the name with no separator between
                // them.
                string key = shop.SHOP_TYPE.ToString() + shop.SHOP_NAME;
                if (instances.ContainsKey(key))
                {
                    return instances[key];
                }
                else
                {
                    ImageBank bll = new ImageBank(shop);
                    instances[key] = bll;
                    return bll;
                }
            }
        }

        /// <summary>
        /// Handle of the long-running upload worker started by the constructor.
        /// </summary>
        private System.Threading.Tasks.Task uploadImageTask;
        private System.Threading.Tasks.TaskFactory factory;
        /// <summary>
        /// Groups is created and its ItemAdding hook attached before the group load starts, so
        /// equal groups read later replace entries instead of duplicating them. Images is only
        /// assigned inside GetAllLocalImages, so it stays null until that background load reaches
        /// its assignment.
        /// </summary>
        private ImageBank(ONLINE_SHOP shop)
        {
            this.CurrentShop = shop;
            imageBankAPI = APIFactory.CreateImageBankAPI(shop);
            imageBankDAL = DALFactory.CreateImageBankDAL(shop);
            watermark = ImageWaterMark.EnsureInstance(shop);
            this.Groups = new JSONObservableCollection<AliImageGroup>();
            this.Groups.ItemAdding += new EventHandler<ItemAddingEventArgs<AliImageGroup>>(Groups_ItemAdding);
            Action loadImages = new Action(GetAllLocalImages);
            // The callback calls EndInvoke to collect the load's outcome, which rethrows any
            // exception from GetAllLocalImages, and sets imgLoadingDataEvent in finally so waiters
            // are released even when the load fails.
            loadImages.BeginInvoke((result) =>
            {
                try
                {
                    Action action = result.AsyncState as Action;
                    action.EndInvoke(result);
                }
                finally
                {
                    imgLoadingDataEvent.Set();
                }
            }, loadImages);

            ((Action)(() =>
            {
                GetAllLocalGroups();
            })).BeginInvoke((result) =>
            {
                 groupLoadingDataEvent.Set();
            }, null);

            // The worker starts at once but sleeps on addImageToQueueEvent, which
            // GetAllLocalImages and AddImageToUploadQueue set.
            factory = new System.Threading.Tasks.TaskFactory();
            uploadImageTask = factory.StartNew(new Action(UploadImageFromQueue));
        }


        /// <summary>
        /// Both events start unsignalled and are never reset, so after the first Set every later
        /// WaitOne in the online sync methods returns immediately.
        /// </summary>
        private System.Threading.ManualResetEvent imgLoadingDataEvent = new System.Threading.ManualResetEvent(false);
        private System.Threading.ManualResetEvent groupLoadingDataEvent = new System.Threading.ManualResetEvent(false);

        public event EventHandler LoadedImages;
        /// <summary>
        /// Raised on the background thread that ran GetAllLocalImages, after the local images are
        /// in the collection.
        /// </summary>
        private void OnLoadedImages()
        {
            if (LoadedImages != null)
            {
                LoadedImages(this, EventArgs.Empty);
            }
        }

        private JSONObservableCollection<AliImage> images;
        /// <summary>
        /// Replacing the collection raises PropertyChanged; the ItemAdding handler is attached only
        /// by GetAllLocalImages, not by this setter.
        /// </summary>
        public JSONObservableCollection<AliImage> Images
        {
            get { return images; }
            set
            {
                images = value;
                OnPropertyChanged("Images");
            }
        }
        /// <summary>
        /// Guards replacement, removal, de-duplication and snapshots of Images across the loader,
        /// the upload worker and sync tasks.
        /// </summary>
        private object lockImage = new object();
        /// <summary>
        /// Keeps one entry per image: if an equal item (as IndexOf judges equality) is already
        /// present, it is overwritten in place with the new one, carrying over the old IsSelected,
        /// and the add is cancelled.
        /// </summary>
        private void Images_ItemAdding(object sender, ItemAddingEventArgs<AliImage> e)
        {
            lock (lockImage)
            {
                int index = Images.IndexOf(e.AddingItem);
                if (index != -1)
                {
                    e.AddingItem.IsSelected = Images[index].IsSelected;
                    this.Images[index] = e.AddingItem;
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// The object overload is the callback handed to Send; the typed overload drops nulls and
        /// dispatches through Send.
        /// </summary>
        private void AddToImages(object img)
        {
            Images.Add(img as AliImage);
        }
        private void AddToImages(AliImage img)
        {
            if (img != null)
            {
                Send(AddToImages, img);
            }
        }

        /// <summary>
        /// Inserts at index 0 so newly handled images appear first.
        /// </summary>
        private void InsertToImages(object img)
        {
            Images.Insert(0, img as AliImage);
        }
        private void InsertToImages(AliImage img)
        {
            if (img != null)
            {
                Send(InsertToImages, img);
            }
        }

        /// <summary>
        /// Removal runs under lockImage so it cannot interleave with the de-duplication in
        /// Images_ItemAdding.
        /// </summary>
        private void DelImageFromCollection(object img)
        {
            lock (lockImage)
            {
                Images.Remove(img as AliImage);
            }
        }
        private void DelImageFromCollection(AliImage img)
        {
            if (img != null)
            {
                Send(DelImageFromCollection, img);
            }
        }

        //图片组
        public event EventHandler LoadedGroups;
        /// <summary>
        /// Raised from the background group load once every stored group has been added.
        /// </summary>
        private void OnLoadedGroups()
        {
            if (LoadedGroups != null)
            {
                LoadedGroups(this, EventArgs.Empty);
            }
        }

        private JSONObservableCollection<AliImageGroup> groups;
        /// <summary>
        /// Set once in the constructor and never replaced, so handlers and locks on this object
        /// stay valid.
        /// </summary>
        public JSONObservableCollection<AliImageGroup> Groups
        {
            get { return groups; }
            private set
            {
                groups = value;
                OnPropertyChanged("Groups");
            }
        }

        /// <summary>
        /// Same replace-instead-of-add rule as for images, but locked on the Groups collection
        /// itself, the object ClearDatas also locks.
        /// </summary>
        private void Groups_ItemAdding(object sender, ItemAddingEventArgs<AliImageGroup> e)
        {
            lock (this.Groups)
            {
                int index = this.Groups.IndexOf(e.AddingItem);
                if (index != -1)
                {
                    this.Groups[index] = e.AddingItem;
                    e.Cancel = true;
                }
            }
        }

        private void AddToGroups(object group)
        {
            this.Groups.Add(group as AliImageGroup);
        }
        private void AddToGroups(AliImageGroup group)
        {
            if (group != null)
            {
                Send(AddToGroups, group);
            }
        }

        /// <summary>
        /// Locks Groups whichever list is passed in; the only caller passes Groups.
        /// </summary>
        private void ClearDatas(object datas)
        {
            lock (this.Groups)
            {
                (datas as System.Collections.IList).Clear();
            }
        }
        /// <summary>
        /// Typed wrapper that only dispatches through Send; D exists just to satisfy the constraint
        /// on T.
        /// </summary>
        private void ClearDatas<T, D>(T datas)
            where T : JSONObservableCollection<D>
        {
            Send(ClearDatas, datas);
        }

        /// <summary>
        /// Upserts one group: it is added to the store if its GroupId is unknown, otherwise
        /// updated, and then added to Groups, where ItemAdding swaps it for any equal entry. The
        /// return reflects only the store write, and the in-memory add happens even when that write
        /// fails; a null group returns false and changes nothing.
        /// </summary>
        private bool EnsureGroupLatest(AliImageGroup group)
        {
            if (group == null)
            {
                return false;
            }
            bool isSucceed = false;
            if (!imageBankDAL.ExistGroup(group.GroupId))
            {
                isSucceed = imageBankDAL.AddGroup(group);
            }
            else
            {
                isSucceed = imageBankDAL.UpdateGroup(group);
            }
            AddToGroups(group);
            return isSucceed;
        }

        //图片处理

        private bool isLoadingImages = false;
        /// <summary>
        /// Change-notifying flag that is true while GetAllLocalImages is running.
        /// </summary>
        public bool IsLoadingImages
        {
            set
            {
                isLoadingImages = value;
                this.OnPropertyChanged("IsLoadingImages");
            }
            get
            {
                return isLoadingImages;
            }
        }
        /// <summary>
        /// Splits stored images: Synced ones form the initial collection, and Product images in any
        /// other state are reset to ToUpload, queued for the worker and shown afterwards.
        /// Non-product images that are not Synced are not shown. For example, a stored set of one
        /// Synced image, one Failed product image and one Unknown description image yields one item
        /// in Images, one queued upload and one image left out.
        /// </summary>
        private void GetAllLocalImages()
        {
            IsLoadingImages = true;
            IList<AliImage> toUploadImgs = new List<AliImage>();
            IList<AliImage> uploadingImgs = new List<AliImage>();
            foreach (AliImage img in imageBankDAL.GetAllImages())
            {
                if (img.ImageState == ImageState.Synced)
                {
                    uploadingImgs.Add(img);
                    continue;
                }
                if (img.ImageType == ImageType.Product && img.ImageState != ImageState.Synced)
                {
                    img.ImageState = ImageState.ToUpload;
                    uploadImageQueue.Enqueue(img);
                    toUploadImgs.Add(img);
                }

            }
           
            // The collection is swapped under the lock, and the de-duplication handler is attached
            // only afterwards, so the initial Synced list is taken as is.
            lock (lockImage)
            {
                Images = new JSONObservableCollection<AliImage>(uploadingImgs);
            }
            Images.ItemAdding += new EventHandler<ItemAddingEventArgs<AliImage>>(Images_ItemAdding);
            // Every entry here was set to ToUpload above, so it is put at the top unless its state
            // has changed in the meantime.
            foreach (AliImage img in toUploadImgs)
            {
                if (img.ImageState != ImageState.Synced)
                {
                    InsertToImages(img);
                }
                else
                {
                    AddToImages(img);
                }
            }
            IsLoadingImages = false;
            // Sets the load event before the constructor's callback does, so sync waiters are
            // released before LoadedImages handlers run; it then wakes the worker for the images
            // queued above.
            imgLoadingDataEvent.Set();
            addImageToQueueEvent.Set();
            OnLoadedImages();
        }

        /// <summary>
        /// Each stored group goes through Send into Groups, so equal groups collapse through
        /// Groups_ItemAdding.
        /// </summary>
        private void GetAllLocalGroups()
        {
            foreach (AliImageGroup group in imageBankDAL.GetAllGroups())
            {
                AddToGroups(group);
            }
            OnLoadedGroups();
        }

        /// <summary>
        /// A null group yields null rather than an empty list.
        /// </summary>
        private IList<AliImage> GetLocalGroupImages(AliImageGroup group)
        {
            if (group == null)
            {
                return null;
            }
            return imageBankDAL.GetGroupImages(group.GroupId);
        }
        /// <summary>
        /// Writes the image straight to the store without touching Images.
        /// </summary>
        internal bool UpdateImage(AliImage img)
        {
            return imageBankDAL.UpdateImage(img);
        }


        /// <summary>
        /// 同步图片类目
        /// </summary>
        /// <returns></returns>
        public IList<AliImageGroup> GetOnlineAllGroups()
        {
            // Waits for the local group load so the diff below compares against what the store
            // held.
            groupLoadingDataEvent.WaitOne();
            IList<AliImageGroup> groups = null;
            try
            {
                groups = imageBankAPI.GetAllGroups();
                // Groups present locally but missing from the online list; their images are moved
                // to the no-group bucket in the store before all stored groups are dropped. The
                // lazy Where is evaluated by ToList here, before Groups is cleared.
                IEnumerable<AliImageGroup> willDelGroups = Groups.Where(p => !groups.Contains(p));
                if (willDelGroups != null)
                {
                    imageBankDAL.MoveGroupImagesToNoGroup(willDelGroups.ToList());
                }
                // Store and collection are emptied and then rebuilt from the online list, so a
                // group renamed online replaces the old record instead of sitting beside it.
                imageBankDAL.DelAllGroups();
                ClearDatas<JSONObservableCollection<AliImageGroup>, AliImageGroup>(Groups);
                if (groups != null)
                {
                    foreach (AliImageGroup group in groups)
                    {
                        EnsureGroupLatest(group);
                    }
                }
                // A synthetic group with id 0 and the RSBll.NoGroup name is re-added on every run;
                // it is the bucket that orphaned images were moved into above.
                EnsureGroupLatest(new AliImageGroup() { GroupId = 0L, Name = RSBll.NoGroup });
            }
            catch
            {
                throw;
            }

            // Exceptions propagate out of the try, so the group sync time is stamped only after a
            // run that did not throw.
            SyncLog logInfo = SyncLog.GetInstance(CurrentShop);
            logInfo.SetLastAsyncTime(SyncLogType.ImageGroupSync, DateTime.Now, SynlogScope.EveryShop);
            return groups;

        }

        /// <summary>
        /// A null group means the whole bank.
        /// </summary>
        private IList<AliImage> GetOnlineAllImages(GTATask task = null)
        {
            return GetOnlineGroupImages(null, task);
        }

        /// <summary>
        /// 同步图片
        /// </summary>
        /// <param name="imgGroup"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        private IList<AliImage> GetOnlineGroupImages(AliImageGroup imgGroup, GTATask task = null)
        {
            // Waits until the local image load has assigned Images. Each online image is upserted
            // in the store and added to Images, where an equal entry is replaced but keeps its
            // selection. Total is set only once at least one image has been counted: on the third
            // image, currentCount is 2, so Total takes img.TotalCount, and then the count rises to
            // 3, which is the progress reported.
            imgLoadingDataEvent.WaitOne();
            uint currentCount = 0;
            IList<AliImage> newImages = new List<AliImage>();
            foreach (AliImage img in imageBankAPI.GetImages(imgGroup))
            {
                if(task != null && currentCount > 0)
                {
                    task.Total = img.TotalCount;
                }
                imageBankDAL.EnsureImage(img);
                AddToImages(img);
                newImages.Add(img);
                currentCount++;
                task.PercentProgress = currentCount;
                task.Message = string.Format(RSBll.GetedImage, img.SrcFileName);
            }
            task.Message = RSBll.HandSyncProduct;
            // A whole-bank sync compares against all of Images, and a group sync compares only
            // against images carrying that GroupID. The images just added are in newImages, so
            // they are never deleted.
            if (imgGroup == null)
            {
                HandSyncedImages(Images, newImages);
            }
            else
            {
                IEnumerable<AliImage> oldImages = Images.Where(a => a.GroupID == imgGroup.GroupId);
                HandSyncedImages(oldImages, newImages);
            }
            task.Message = RSBll.SyncFinish;
            SyncLog logInfo = SyncLog.GetInstance(CurrentShop);
            if (imgGroup == null)
            {
                logInfo.SetLastAsyncTime(SyncLogType.ImagesSync, DateTime.Now, SynlogScope.EveryShop);
            }
            else
            {
                logInfo.SetLastAsyncTime(SyncLogType.GroupImageSync, DateTime.Now, imgGroup.GroupId, SynlogScope.EveryShop);
            }
            // Stamps the group and all its children, or every group when syncing the whole bank.
            SetSynced(imgGroup);
            task.Message = RSBll.SyncFinish;
            // The result is read back from Images under the lock, so it also includes local images
            // that were not listed online but were kept by HandSyncedImages.
            lock (lockImage)
            {
                if (imgGroup == null)
                {
                    return Images.ToList();
                }
                return Images.Where(p => p.GroupID == imgGroup.GroupId).ToList();
            }
        }

        /// <summary>
        /// Deletion candidates are old images missing from this online pass that have an ImageID.
        /// Each URL is probed with a GET request: 404 deletes the image, any exception also deletes
        /// it, and any other status keeps it. For example, a missing image whose URL still answers
        /// 200 stays in the bank.
        /// </summary>
        private void HandSyncedImages(IEnumerable<AliImage> oldImages, IEnumerable<AliImage> newImages)
        {
            IEnumerable<AliImage> willDel = oldImages.Where(p => !newImages.Contains(p) && p.ImageID.HasValue);
            if (willDel != null)
            {
                AliImage[] willDelArr = null;
                lock (lockImage)
                {
                    // Snapshot taken under the lock because DelImage removes items from Images
                    // while the loop runs.
                    willDelArr = willDel.ToArray();
                }
                foreach (var img in willDelArr)
                {

                    try
                    {
                       HttpWebResponse response = RequestHelper.CreateGetHttpResponse(img.Url);
                       try
                       {
                           if (response.StatusCode == HttpStatusCode.NotFound)
                           {
                               this.DelImage(img);
                           }
                       }
                       finally
                       {
                           if (response != null)
                           {
                               ((IDisposable)response).Dispose();
                           }
                       }
                    }
                    catch
                    {
                        this.DelImage(img);
                        continue;
                    }
                    
                }
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="localImage">本地图片</param>
        /// <returns></returns>
        public AliImage UploadImage(AliImage localImage, bool temp)
        {
            // Returns null for a null image or a missing source file, and returns the input
            // unchanged when the store already holds its Url as Synced or Copyed. Otherwise the
            // file is converted to a JPEG temp file, uploaded (as a template when temp is true),
            // and the returned image's Url is downloaded into that temp file to compute MD5. The
            // temp file is then moved to the shop's save path, stored, shown, and the original
            // file at the old Url is deleted.
            if (localImage == null)
            {
                return null;
            }

            AliImage dbimage = imageBankDAL.GetImageByUrl(localImage.Url);
            if (dbimage != null)
            {
                if (dbimage.ImageState == ImageState.Synced || dbimage.ImageState == ImageState.Copyed)
                {
                    return localImage;
                }
            }


            if (!File.Exists(localImage.Url))
            {
                return null;
            }
            string tempFile = Path.GetTempFileName();
            ImageUtility.ConvertImageFormatTo(localImage.Url, tempFile, ImageFormat.Jpeg);

            // The display name defaults to the source file's base name with a .jpg extension,
            // matching the JPEG conversion above.
            if (string.IsNullOrEmpty(localImage.SrcFileName))
            {
                string fileName = Path.GetFileNameWithoutExtension(localImage.Url) + ".jpg";
                localImage.SrcFileName = fileName;
            }
            // Keeps the pre-upload local path, because localImage is replaced by whatever the API
            // returns.
            string ps = localImage.Url;
            if(temp)
            {
                localImage = imageBankAPI.UploadTemplate(localImage);
            }
            else
            {
                try
                {
                    localImage = imageBankAPI.UploadImage(localImage);
                }
                catch (ImageDuplicateException idex)
                {
                    // On a duplicate, if the store has no record for the duplicate's URL, that
                    // duplicate becomes the result. If it does, the local record is marked Failed,
                    // removed from the store and from disk but left in the collection, and the
                    // stored duplicate is returned instead.
                    AliImage dupImage = idex.DuplicateImage;
                    AliImage isExist = imageBankDAL.GetImageByUrl(dupImage.Url);
                    if (isExist == null)
                    {
                        localImage.ImageState = ImageState.Synced;
                        localImage = dupImage;
                    }
                    else
                    {
                        localImage.ImageState = ImageState.Failed;
                        localImage.ErrorMessage = idex.Message;
                        DelImage(localImage, false);
                        return isExist;
                    }
                }
                
            }
            if (localImage != null)
            {
                // The temp file now receives the uploaded image fetched from its returned Url, so
                // MD5 and the saved file come from that download.
                RequestHelper.DownLoadFile(localImage.Url, tempFile);
                string md5 = FileUtility.GetMD5Hash(tempFile);
                localImage.MD5 = md5;

                string localFile = localImage.GetImageFileSavePath(CurrentShop);

                System.IO.File.Move(tempFile, localFile);
                localImage.LocalFileName = localImage.GetRelativePath(localFile);
                if (temp) 
                {
                    // Template uploads become Copyed, which the early check at the top of this
                    // method treats the same as Synced.
                    localImage.ImageState = ImageState.Copyed;
                }
 
                imageBankDAL.EnsureImage(localImage);
                AddToImages(localImage);
                try 
                {
                    // Deleting the original source is best effort; any failure is ignored.
                    if (File.Exists(ps))
                    {
                        File.Delete(ps);
                    }
                }
                catch { }
            }
            return localImage;
        }
        /// <summary>
        /// Reuses a stored record with this URI's string form if one exists; otherwise a new image
        /// is built from the local path for file URIs or the full string for web URIs.
        /// </summary>
        public AliImage UploadImage(Uri imgUri, bool temp, long groupId = 0L)
        {
            AliImage aliImage = imageBankDAL.GetImageByUrl(imgUri.ToString());
            if (aliImage == null)
            {
                aliImage = new AliImage(CurrentShop, imgUri.IsFile ? imgUri.LocalPath : imgUri.ToString(), groupId);
            }
            return UploadImage(aliImage, temp);
        }

        private static object fileNameLock = new object();
        /// <summary>
        /// The extension is the FileType enum name, so FileType.Jpg gives a name like
        /// "&lt;guid&gt;.Jpg".
        /// </summary>
        private string GenImageFileName(FileType imgType)
        {
            string fileName;
            lock (fileNameLock)
            {
                fileName = Guid.NewGuid().ToString() + "." + imgType;
            }
            return fileName;
        }

        
        /// <summary>
        /// The image is first localised as a Product (copied or downloaded, converted, stored and
        /// shown), then marked ToUpload, queued, and the worker is woken.
        /// </summary>
        public AliImage AddImageToUploadQueue(AliImage img)
        {
            HandImageToLocalTemp(img, true, ImageType.Product, true, true);
            img.ImageState = ImageState.ToUpload;
            uploadImageQueue.Enqueue(img);
            addImageToQueueEvent.Set();
            return img;
        }
        /// <summary>
        /// The group id and watermark flag are set before localising, so HandImageToLocalTemp can
        /// draw the watermark and the stored record carries the group.
        /// </summary>
        public AliImage AddImageToUploadQueue(string url, long groupId = 0L, bool watermark = false)
        {
            AliImage img = new AliImage(CurrentShop, url);
            img.AddWatermark = watermark;
            img.GroupID = groupId;
            return AddImageToUploadQueue(img);
        }

        /// <summary>
        /// Shared between callers that enqueue and the worker that dequeues; the event wakes the
        /// worker when new items arrive.
        /// </summary>
        private Queue<AliImage> uploadImageQueue = new Queue<AliImage>();
        private System.Threading.ManualResetEvent addImageToQueueEvent = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// Drains the queue one image at a time, marking each Uploading before uploading it as a
        /// non-template. An exception skips to the next image and leaves that image Uploading. When
        /// the queue is empty, it resets the event and blocks until it is set again.
        /// </summary>
        private void UploadImageFromQueue()
        {
            while (true)
            {
                while (uploadImageQueue.Count > 0)
                {
                    AliImage img = uploadImageQueue.Dequeue();
                    try
                    {
                        img.ImageState = ImageState.Uploading;
                        UploadImage(img, false);
                    }
                    catch
                    {
                        continue;
                    }
                }
                if (uploadImageQueue.Count <= 0)
                {
                    addImageToQueueEvent.Reset();
                }
                addImageToQueueEvent.WaitOne();
            }
        }
        private object imgNameLock = new object();
        /// <summary>
        /// Builds an image from the URL in the description image group from settings, then
        /// delegates. OSizeImageException, FileNotFoundException and UriFormatException count as
        /// handled and are simply rethrown. Any other exception during a sync also writes the bare
        /// image to the store in finally, before it propagates.
        /// </summary>
        internal AliImage HandImageToLocalTemp(string url, bool copyNewImages = false, ImageType imageType = ImageType.Unknown,
            bool saveToDB = true, bool download = true, bool isFromSync = false, bool addWatermark = false,bool reCopyImageBank = false)
        {
            AliImage image = new AliImage(CurrentShop, url);
            image.AddWatermark = addWatermark;
            bool isSucceed = false;
            try
            {
                image.GroupID = AliSetting.Default.DescImageGroup;
                image = HandImageToLocalTemp(image, copyNewImages, imageType, saveToDB, download, isFromSync,reCopyImageBank);
                isSucceed = true;
                return image;
            }
            catch (OSizeImageException)
            {
                isSucceed = true;
                throw;
            }
            catch (FileNotFoundException)
            {
                isSucceed = true;
                throw;
            }
            catch (UriFormatException)
            {
                isSucceed = true;
                throw;
            }
            catch (Exception)
            {
                isSucceed = false;
                throw;
            }
            finally
            {
                if (!isSucceed)
                {
                    if(isFromSync)
                    {
                        AddImageToBank(image);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an existing record when one can be reused. Otherwise it brings the file under a
        /// local path (a converted copy for files, a download for web URLs), sets ID, state and
        /// type, applies any pending watermark, optionally stores it, and inserts it at the top of
        /// Images.
        /// </summary>
        internal AliImage HandImageToLocalTemp(AliImage img, bool copyNewImages = false, ImageType imageType = ImageType.Unknown,
            bool saveToDB = true, bool download = true, bool isFromSync = false,bool reCopyImageBank=false)
        {

            Uri imgUri = new Uri(img.Url);
            // A web image that needs neither saving nor downloading is returned untouched.
            if (!saveToDB && !download && !imgUri.IsFile)
            {
                return img;
            }

            AliImage dbImage = null;

            // For an unsaved image, the store is searched by local path for files or by the raw
            // string for web URLs. Without a copy or recopy request, a Synced Product or
            // Description record for a web URL is reused directly.
            if (img.ID <= 0)
            {
                if (imgUri.IsFile)
                {
                    dbImage = imageBankDAL.GetImageByUrl(imgUri.LocalPath);
                }
                else
                {
                    dbImage = imageBankDAL.GetImageByUrl(imgUri.OriginalString);
                }
                if (!copyNewImages && !reCopyImageBank )
                {
                    if(dbImage != null && (dbImage.ImageType == ImageType.Product || dbImage.ImageType == ImageType.Description)
                        && dbImage.ImageState == ImageState.Synced && !imgUri.IsFile)
                    {
                        img.ID = dbImage.ID;
                        return dbImage;
                    }
                }
            }
            else
            {
                // An already stored Synced Product, Description or ModelBanner image is returned
                // unchanged unless a copy or recopy is requested.
                if (!copyNewImages && !reCopyImageBank)
                {
                    if(img.ImageType == ImageType.Product || img.ImageType == ImageType.Description || img.ImageType == ImageType.ModelBanner)
                    {
                        if(img.ImageState == ImageState.Synced)
                        {
                            return img;
                        }
                    }
                }
            }




            // Entered when no copy is requested, or when the stored record is a Synced Product or
            // Description image even though a copy was requested.
            if (!copyNewImages || (dbImage != null && (dbImage.ImageType == ImageType.Description || dbImage.ImageType == ImageType.Product) && dbImage.ImageState == ImageState.Synced))
            {
                if (img.ID <= 0)
                {
                    // Reuses the stored record when its state is known or it is a local file,
                    // unless a recopy is requested.
                    if (dbImage != null && (dbImage.ImageState !=  ImageState.Unknown || imgUri.IsFile) && !reCopyImageBank)
                    {
                        img.ID = dbImage.ID;
                        return dbImage;
                    }
                }
                else
                {
                    // For a stored local file with a pending watermark, the mark is drawn onto
                    // that file in place and the flag is cleared. Execution then falls through and
                    // the file is re-localised below. Any other stored image is returned if its
                    // state or type is known or it is a file.
                    if (img.AddWatermark && imgUri.IsFile)
                    { 
                        if (watermark.Setting != null)
                        {
                            using (Watermarker marker = new Watermarker(imgUri.LocalPath, watermark.Setting))
                            {
                                marker.DrawWatermark(watermark.Setting, imgUri.LocalPath, ImageFormat.Jpeg);
                                img.AddWatermark = false;
                            }
                        }
                    }
                    else
                    {
                        if (img.ImageState != ImageState.Unknown ||
                            img.ImageType != ImageType.Unknown ||
                            imgUri.IsFile)
                        {
                            return img;
                        }
                    }
                }
            }


            // A web image is redirected to its LocalImagePath; if that is a file path, the file
            // branch below copies it, and otherwise the original Url is downloaded.
            if (!imgUri.IsFile)
            {
                imgUri = new Uri(img.LocalImagePath);
            }

            if (imgUri.IsFile)
            {
                // Forcing copyNewImages here means a file source always ends with ID 0 further
                // down, even when a stored record was found.
                copyNewImages = true;
                if (File.Exists(imgUri.LocalPath))
                {
                    string md5 = FileUtility.GetMD5Hash(imgUri.LocalPath);
                    string saveFile = string.Empty;
                    string existFile = AliImage.ExistTempFile(CurrentShop, imgUri.LocalPath);
                    bool isCopy = string.IsNullOrEmpty(existFile);
                    if (!string.IsNullOrEmpty(existFile))
                    {
                        isCopy = !(imageBankDAL.GetImageByUrl(existFile) == null);
                    }
                    // The copy is written to a fresh temp path under imgNameLock, converted to
                    // JPEG unless FileUtility reports Jpg, and Url is pointed at the copy.
                    if (isCopy || copyNewImages)
                    {
                        lock (imgNameLock)
                        {
                            saveFile = AliImage.GetImageFileTempSavePath(CurrentShop, imgUri.LocalPath);
                            FileType type = FileUtility.GetFileType(imgUri.LocalPath);
                            if (type != FileType.Jpg)
                            {
                                ImageUtility.ConvertImageFormatTo(imgUri.LocalPath, saveFile, ImageFormat.Jpeg);
                            }
                            else
                            {
                                File.Copy(imgUri.LocalPath, saveFile);
                            }
                        }
                        img.Url = saveFile;
                    }
                    else
                    {
                        saveFile = existFile;
                        img.Url = saveFile;
                    }
                    // MD5 is hashed from the source file before any conversion, and the display
                    // name takes the source base name with .jpg.
                    img.SrcFileName = Path.GetFileNameWithoutExtension(imgUri.LocalPath) + ".jpg";
                    img.MD5 = md5;
                    img.LocalFileName = img.GetRelativePath(saveFile);
                }
                else
                {
                    // A missing source raises FileNotFoundException, which the string overload
                    // treats as handled.
                    throw new FileNotFoundException();
                }
            }
            else
            {
                // Downloads into a temp file. Content of unknown type is deleted and raised as
                // OSizeImageException. Sync downloads are moved unconverted into the permanent
                // save directory; other downloads go to the temp save directory, converted to JPEG
                // unless already Jpg.
                string file = Path.GetTempFileName();
                try
                {
                    if (download)
                    {
                        RequestHelper.DownLoadFile(img.Url, file);

                        string md5 = FileUtility.GetMD5Hash(file);
                        FileType type = FileUtility.GetFileType(file);
                        if (type == FileType.Unknown)
                        {
                            File.Delete(file);
                            throw new OSizeImageException(img.Url);
                        }
                        string fileName = string.Empty;
                        if (isFromSync)
                        {
                            lock (imgNameLock)
                            {
                                fileName = Path.Combine(AliImage.GetCanSaveImageDir(CurrentShop, false), GenImageFileName(type));
                                fileName = AliImage.GetImageFileSavePath(CurrentShop, fileName);
                                System.IO.File.Move(file, fileName);
                            }
                        }
                        else
                        {
                            lock (imgNameLock)
                            {
                                fileName = Path.Combine(AliImage.GetCanSaveImageDir(CurrentShop, true), GenImageFileName(type));
                                fileName = AliImage.GetImageFileTempSavePath(CurrentShop, fileName);
                                if (type != FileType.Jpg)
                                {
                                    ImageUtility.ConvertImageFormatTo(file, fileName, ImageFormat.Jpeg);
                                }
                                else
                                {
                                    System.IO.File.Move(file, fileName);
                                }
                            } 
                        }

                        // Sync images keep their online Url and only gain a local file name; other
                        // downloads point Url at the local copy.
                        if (!isFromSync)
                        {
                            img.Url = fileName;
                        }
                        img.SrcFileName = Path.GetFileNameWithoutExtension(fileName) + ".jpg";
                        img.MD5 = md5;
                        img.LocalFileName = img.GetRelativePath(fileName);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // After a Move the temp file no longer exists, so this only removes leftovers
                    // from failed or unknown-type downloads.
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }

            // The stored ID is kept only when a record was found and no copy was forced; otherwise
            // ID is 0.
            if (dbImage != null && !copyNewImages)
            {
                img.ID = dbImage.ID;
            }
            else
            {
                img.ID = 0;
            }
            // Sync imports are Synced, while everything else is Unknown, so upload checks treat it
            // as not yet online; the type is always overwritten with the argument.
            if (isFromSync)
            {
                img.ImageState = ImageState.Synced;
            }
            else
            {
                img.ImageState = ImageState.Unknown;
            }
            img.ImageType = imageType;
            // The mark is drawn in place on the file at img.Url, and the flag is cleared so it is
            // not applied again.
            if (img.AddWatermark)
            {
                if (watermark.Setting != null)
                {
                    using (Watermarker marker = new Watermarker(img.Url, watermark.Setting))
                    {
                        marker.DrawWatermark(watermark.Setting, img.Url, ImageFormat.Jpeg);
                        img.AddWatermark = false;
                    }
                }
            }
            if (saveToDB)
            {
                imageBankDAL.EnsureImage(img);
            }
            // Shown at the top even when saveToDB is false; an equal existing entry is replaced by
            // ItemAdding.
            InsertToImages(img);
            return img;
        }

        /// <summary>
        /// Store-only upsert with no collection update.
        /// </summary>
        internal bool AddImageToBank(AliImage img)
        {
            return imageBankDAL.EnsureImage(img);
        }

        /// <summary>
        /// The store delete runs first; only if it succeeds is the file removed. For Synced images
        /// that is the LocalImagePath file, otherwise the Url when it is an existing local file.
        /// Null input or a failed store delete returns false. With removeFromUi false, the item
        /// stays in Images.
        /// </summary>
        public bool DelImage(AliImage image, bool removeFromUi = true)
        {
            if (image != null)
            {
                if (imageBankDAL.DelImage(image.ID))
                {
                    if (image.ImageState == ImageState.Synced)
                    {
                        Uri uri = new Uri(image.LocalImagePath);
                        if (uri.IsFile)
                        {
                            File.Delete(image.LocalImagePath);
                        }
                    }
                    else
                    {
                        Uri uri = new Uri(image.Url);
                        if (uri.IsFile)
                        {
                            if (File.Exists(uri.LocalPath))
                            {
                                File.Delete(uri.LocalPath);
                            }
                        }
                    }

                    if (removeFromUi)
                    {
                        DelImageFromCollection(image);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns stored groups at once. An empty store triggers a blocking online fetch and
        /// returns null for the task. Otherwise a background group sync is queued only when the log
        /// says NeedSync, and the caller gets that task.
        /// </summary>
        public IList<AliImageGroup> GetAllGroups(out GTATask task)
        {
            SyncLog logInfo = SyncLog.GetInstance(CurrentShop);
            bool needSync = false;
            needSync = logInfo.IsAsyncData(SyncLogType.ImageGroupSync, SynlogScope.EveryShop) == SynclogState.NeedSync;
            IList<AliImageGroup> groups = imageBankDAL.GetAllGroups();
            if (groups == null || groups.Count <= 0)
            {
                groups = GetOnlineAllGroups();
                task = null;
            }
            else
            {
                if (needSync)
                {
                    string taskName = string.Format(RSBll.SyncImageGroups, CurrentShop.ToString());
                    task = new GTATask(taskName,
                        new Func<IList<AliImageGroup>>(GetOnlineAllGroups), false, true);
                    TaskEngine.AddTask(task);
                }
                else
                {
                    task = null;
                }
            }
            return groups;
        }
 
        /// <summary>
        /// Returns a snapshot of Images right away, filtered by GroupID or unfiltered for a null
        /// group, and decides separately whether to start a sync. A forced sync, NeedSync or
        /// Notsync leads to a task.
        /// </summary>
        public IList<AliImage> GetGroupImages(AliImageGroup group, out GTATask task, bool mustSync = false)
        {
            IList<AliImage> img = null;
            if (group != null)
            {
                img = Images.Where(p => p.GroupID == group.GroupId).ToList();
            }
            else
            {
                img = Images.ToList();
            }

            SyncLog logInfo = SyncLog.GetInstance(CurrentShop);
            string taskId;
            SynclogState state;
            if (group == null)
            {
                state = logInfo.IsAsyncData(SyncLogType.ImagesSync, SynlogScope.EveryShop, AliSetting.Default.SyncProductTime, out taskId);
            }
            else
            {
                state = logInfo.IsAsyncData(SyncLogType.GroupImageSync, group.GroupId, SynlogScope.EveryShop, AliSetting.Default.SyncIntervalTime, out taskId);
            }
            if (mustSync || state == SynclogState.NeedSync || state == SynclogState.Notsync)
            {
                // A Notsync entry whose recorded task is still in TaskEngine is reused: finished,
                // cancelled or faulted tasks restart, pending ones continue, and running ones are
                // left alone.
                if (!string.IsNullOrEmpty(taskId) && state  == SynclogState.Notsync && TaskEngine.Tasks[new Guid(taskId)] != null)
                {

                    task = TaskEngine.Tasks[new Guid(taskId)];
                    if (task.State == TaskState.Cancel || task.State == TaskState.Complete || task.State == TaskState.Faulted)
                    {
                        task.Restart();
                    }
                    else if (task.State == TaskState.Pending)
                    {
                        task.Continue();
                    }
                }
                else
                {
                    // Label choice: a null group gives AllGroup, id 0 gives NoGroup, and a
                    // positive id gives the group's name; negative ids keep the AllGroup label.
                    string groupName = RSBll.AllGroup;
                    if (group != null && group.GroupId == 0L)
                    {
                        groupName = RSBll.NoGroup;
                    }
                    else if (group != null && group.GroupId > 0L)
                    {
                        groupName = group.Name;
                    }
                    string taskName = string.Format(RSBll.GroupImageSync, CurrentShop.ToString(), groupName);
                    if (group == null)
                    {
                        task = new GTATask(taskName, new Func<GTATask, IList<AliImage>>(GetOnlineAllImages), true, true);
                    }
                    else
                    {
                        task = new GTATask(taskName, new Func<AliImageGroup, GTATask, IList<AliImage>>(GetOnlineGroupImages), true, true, group);
                    }
                    // The task id is recorded in the log, and through SetSyncing on every affected
                    // group, before the task is queued, so a later call finds it and reuses it.
                    if (group == null)
                        logInfo.SetLastAsyncTaskID(SyncLogType.ImagesSync, SynlogScope.EveryShop, task.TaskID.ToString());
                    else
                        logInfo.SetLastAsyncTaskID(SyncLogType.GroupImageSync, SynlogScope.EveryShop, group.GroupId, task.TaskID.ToString());

                    SetSyncing(group, task.TaskID.ToString());
                    TaskEngine.AddTask(task);
                }
            }
            else
            {
                task = null;
            }
            return img;
        }

        internal AliImage GetImage(string imgUrl)
        {
            AliImage img = imageBankDAL.GetImageByUrl(imgUrl);
            return img;
        }

        /// <summary>
        /// Stamps GroupImageSync time recursively through ChildGroups. For a null group, each
        /// top-level group is stamped in the loop and then again by the recursive call, so a bank
        /// of two top-level groups with one child each gets four top-level stamps and two child
        /// stamps.
        /// </summary>
        private void SetSynced(AliImageGroup group)
        {
            SyncLog logInfo = SyncLog.GetInstance(CurrentShop);
            if (group == null)
            {
                for (int i = 0; i < Groups.Count; i++)
                {
                    logInfo.SetLastAsyncTime(SyncLogType.GroupImageSync, DateTime.Now, Groups[i].GroupId, SynlogScope.EveryShop);
                    SetSynced(Groups[i]);
                }
            }
            else
            {
                logInfo.SetLastAsyncTime(SyncLogType.GroupImageSync, DateTime.Now, group.GroupId, SynlogScope.EveryShop);
                if (group.ChildGroups != null && group.ChildGroups.Count > 0)
                {
                    for (int i = 0; i < group.ChildGroups.Count; i++)
                    {
                        SetSynced(group.ChildGroups[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of SetSynced that records the task id instead of a time, over the same group tree
        /// with the same double write for top-level groups.
        /// </summary>
        private void SetSyncing(AliImageGroup group, string taskId)
        {
            SyncLog logInfo = SyncLog.GetInstance(CurrentShop);
            if (group == null)
            {
                for (int i = 0; i < Groups.Count; i++)
                {
                    logInfo.SetLastAsyncTaskID(SyncLogType.GroupImageSync, SynlogScope.EveryShop, Groups[i].GroupId, taskId);
                    SetSyncing(Groups[i], taskId);
                }
            }
            else
            {
                logInfo.SetLastAsyncTaskID(SyncLogType.GroupImageSync, SynlogScope.EveryShop, group.GroupId, taskId);
                if (group.ChildGroups != null && group.ChildGroups.Count > 0)
                {
                    for (int i = 0; i < group.ChildGroups.Count; i++)
                    {
                        SetSyncing(group.ChildGroups[i], taskId);
                    }
                }
            }
        }
    }
}
