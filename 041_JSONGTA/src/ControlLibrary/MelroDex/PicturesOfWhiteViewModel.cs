/*
 * Removes duplicate source URLs from the input, then passes the list to Load. For each image, Load
 * asks the SDK to process it, polls for the result, saves the processed image as a JPG in a local
 * cache file, and republishes the growing list as Datas. IsWaiting and WaitMessage carry the
 * progress that the window binds to. The owning window is kept so that selection changes can
 * update its arrow buttons, and the window sets IsStop on close. If a call fails because the
 * balance is too low, a payment dialog opens on the UI thread, and the same image is retried if
 * the user completes it.
 */
using GTA.AliTranslate.SdkModel;
using PicturesOfWhiteEntity = GTA.AliTranslate.SdkModel.PicturesOfWhiteEntity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.MelroDexSDK;
using ImageItem = JSON.GTA.Ali.Entity.ImageItem;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using IOPath = System.IO.Path;
namespace JSON.GTA.ControlLibrary.MelroDex
{
    class PicturesOfWhiteViewModel : INotifyPropertyChanged
    {
 
        /// <summary>
        /// The attribute targets the delegate field behind the event, so subscribers are excluded
        /// from field serialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged += value;
            }
            remove
            {
                this._PropertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
            {
                this._PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ObservableCollection<PicturesOfWhiteEntity> _datas;
        public ObservableCollection<PicturesOfWhiteEntity> Datas
        {
            get
            {
                return this._datas;
            }
            set
            {
                // This is a reference check: Load assigns a new collection each time, so every
                // assignment raises the notification.
                if (this._datas == value)
                {
                    return;
                }
                else
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }
        private PicturesOfWhiteEntity _selectedItem;
        public PicturesOfWhiteEntity SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                if (this._selectedItem == value)
                {
                    return;
                }
                else
                {
                    this._selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");
                    // IndexOf gives the position used to enable or disable the window's arrow
                    // buttons.
                    Onwn.ImageButtonVisibility(Datas.IndexOf(SelectedItem));
                }
            }
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        PicturesOfWhite Onwn;
        public PicturesOfWhiteViewModel(List<ImagesData> imagesDatas, PicturesOfWhite onwn)
        {
            // This must be assigned before anything can set SelectedItem, because the setter calls
            // into the window.
            Onwn = onwn;
            IsWaiting = true;
            WaitMessage = "正在加载....";
            //去重
            var imgs = imagesDatas.DistinctBy(o => o.InitialImagesUrl).ToList();
            // Load receives the deduplicated list, and LoadCallbackMethod receives its outcome,
            // whether it succeeds or throws.
            ThreadProxy.Execute(
                Load,
                imgs,
                LoadCallbackMethod, 
                null);
        }
        void LoadCallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // The first entry is selected only if something loaded; otherwise no item is
                // selected and the arrow buttons keep their initial state.
                if (this.Datas.IsEmptyAndGreaterThanZero())
                {
                    SelectedItem = Datas.FirstOrDefault();
                    Onwn.ImageButtonVisibility(0);
                }
            }
        }
        private void DownloadCompletedCallback(ImageDownlaodResult result)
        {
            var K = result.Tag as ImageItem;
            if (K != null)
            {
                if (result.Error == null)
                {
                    try
                    {
                        K.Picture = System.IO.File.ReadAllBytes(result.LocalFile);
                    }
                    catch
                    {

                    }
                    K.IsDownloaded = true;
                }
                else
                {
                    K.IsDownloaded = false;
                }
            }
        }

        private void DownImage(string url)
        {
            var m_threadTimestamp = 0;
            var K = new ImageItem();
            ImageDownloader.Download(url, this.DownloadCompletedCallback, K);
            while (K.IsDownloaded == false)
            {
                Thread.Sleep(300);
                m_threadTimestamp += 300;
                if (m_threadTimestamp > 30000)
                {
                    K.IsDownloaded = true;
                    throw new Exception("加载产品图片网络超时,建议重试！");
                }
            }
        }

        public bool IsStop { get; set; }
        public void Load(List<ImagesData> imagesDatas)
        {
            // Results build up across iterations, and Datas is replaced after each image so the
            // list grows while loading continues.
            var imgs = new List<PicturesOfWhiteEntity>();
            int index = 0;
            foreach (var item in imagesDatas)
            {
                index++;
                // The counter is incremented before the image is processed, so the first of 4
                // shows 25%.
                SetWaitMessage(index, imagesDatas.Count());
                var datas = new List<PicturesOfWhiteEntity>();
                // The first SDK call returns an id for the source URL. It is kept in OpaqueUrl
                // until the result replaces it, and results are matched to it by InitialOssKey.
                var id = MelroDexSDKApi.CreateInstance().PicturesOfWhite(item.InitialImagesUrl);
                datas.Add(new PicturesOfWhiteEntity
                {
                    ImageUrl = item.InitialImagesUrl,
                    OpaqueUrl = id
                });
                // datas holds one entry per iteration, so array has one id, and polling ends once
                // the query returns one item.
                var array = datas.Select(o => o.OpaqueUrl).Distinct().ToArray();

            // This label is the retry target after a successful payment.
            again:
                try
                {
                    // The submit call returns a key that SelectPicturesOfWhites uses to query the
                    // results.
                    var guid = MelroDexSDKApi.CreateInstance().PicturesOfWhite(array);
                    while (true)
                    {
                        // If the window is closed, the loop exits without filling results, and the
                        // entry is still added with its id in OpaqueUrl.
                        if (IsStop)
                        {
                            break;
                        }
                        Thread.Sleep(500);
                        var d = MelroDexSDKApi.CreateInstance().SelectPicturesOfWhites(guid);
                        // The loop polls every 500 ms until the number of results equals the
                        // number of ids submitted; only IsStop ends it earlier.
                        if (d.Count() == array.Count())
                        {
                            var exList = new List<string>();
                            foreach (var data in datas)
                            {
                                var task = d.FirstOrDefault(o => o.InitialOssKey == data.OpaqueUrl);
                                if (task != null && string.IsNullOrWhiteSpace(task.Exception))
                                {
                                    // The cache path comes from the result URL, and its directory
                                    // is created if missing before the converted JPG bytes are
                                    // written.
                                    data.OpaqueUrl = ImageDownloader.GetCacheFile(task.WhiteIImageUrl);
                                    var ps = IOPath.GetDirectoryName(data.OpaqueUrl);
                                    if (!System.IO.Directory.Exists(ps))
                                    {
                                        System.IO.Directory.CreateDirectory(ps);
                                    }

                                    System.IO.File.WriteAllBytes(data.OpaqueUrl,
                                        ImageUtility.ConvertToJPG(ImageUtility.DownloadImage(task.WhiteIImageUrl)));
                                }
                                else
                                {
                                    // A missing task or a non-empty Exception clears the path, and
                                    // the image's failure is added to exList.
                                    data.OpaqueUrl = "";
                                    exList.Add(string.Format("图片：{0},异常：{1}", data.ImageUrl, task != null ? task.Exception : ""));
                                }
                            }
                            if (exList.IsEmptyAndGreaterThanZero())
                            {
                                // All failures for this image are shown in one message, one line
                                // each.
                                MessageBoxHelper.ShowMessage(string.Join("\r\n", exList));
                            }
                            break;
                        }
                    }
                    imgs.AddRange(datas);
                    Datas = new ObservableCollection<PicturesOfWhiteEntity>(imgs);
                }
                catch (Exception ex)
                {
                    // Only this exact message text triggers the payment flow; any other exception
                    // is rethrown.
                    if (ex.Message == "-1:余额不足，请您先充值后再使用！")
                    {
                        // The module is looked up by its title, and its Id opens the payment
                        // dialog.
                        var module = ApiClient.GetModuleClient().Query().FirstOrDefault(x => x.Title == "高级翻译");
                        if (module != null)
                        {
                            var isResult = IsShowDialog(module.Id);
                            if (isResult)
                            {
                                // After payment, AppContext data is reread and control jumps back
                                // to again, which submits the same array again.
                                AppContext.ReadData();
                                goto again;
                            }
                            // If the user declines, Load stops there; Datas keeps the images
                            // finished so far, and the rest are not processed.
                            return;
                        }
                        else
                        {
                            // Without the module, a message is shown and the loop moves on to the
                            // next image.
                            MessageBoxHelper.ShowMessage("当前版本没开通高级翻译服务,请您更新版本再尝试。");
                        }
                    }
                    else
                    {
                        // Other exceptions leave Load, and later images are not processed.
                        throw;
                    }
                }
            }
         
        }
        public bool IsShowDialog(Guid Id)
        {
            // Off the UI thread, Dispatcher.Invoke calls this method again on the UI thread, where
            // the first branch shows the dialog; the boxed result is cast back to bool.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                var win = new ModuleByPay(Id, true);
                return win.ShowDialog() == true;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<Guid, bool>(this.IsShowDialog), Id);
            }
        }
        public void SetWaitMessage(int index, int count)
        {
            //循环显示进度
            double a = Math.Round((index * 100) * 1.0 / count, 2);
            WaitMessage = $"当前进度 {a}%";
        }
    }
}
