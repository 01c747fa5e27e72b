/*
 * Page that lists a shop's videos through a VideoBLL, which is also its DataContext, and lets the
 * user search, play, sync, upload or pick one. On construction it loads the shop's videos. Unless
 * IsDelInvalidVideo is true, it then deletes records with neither a video URL nor a thumbnail URL
 * and keeps the rest in Videos. Sync and upload are done by the SanycVideoEvent and
 * UploadVideoEvent delegates, run through ThreadProxy. Each of their callbacks reloads the list
 * for the selected shop, or for AppContext.CurrentShop when none is selected. Picking a video
 * stores it in videos and sets the parent window's DialogResult to true.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// VideoManage.xaml 的交互逻辑
    /// </summary>
    public partial class VideoManage : Page
    {
        private readonly VideoBLL _videoBLL;
        private readonly OnlineShop _currentShop;
        public VideoManage(OnlineShop currentShop, bool IsDelInvalidVideo = false)
        {
            // The VideoBLL is both the source for the page's bindings and the holder of the loaded
            // Videos array; the first search uses an empty name filter.
            DataContext = _videoBLL = new VideoBLL(currentShop);
            InitializeComponent();
            _videoBLL.SearchVideoFromData("", currentShop.ShopId);
            _currentShop = currentShop;
            _videoBLL.SelectShop = _currentShop;
            // Cleanup runs only when the flag is false, which is the default.
            if (!IsDelInvalidVideo) {
                List<VideoInfo> lstInvalidVideo = new List<VideoInfo>();
                List<VideoInfo> lstValidVideo = new List<VideoInfo>();
                for (int i = 0; i < _videoBLL.Videos.Length; i++) {
                    // A record is invalid only when both URLs are blank; for example, a record
                    // with a thumbnail but no video URL is kept.
                    if (string.IsNullOrWhiteSpace(_videoBLL.Videos[i].VideoUrl) && string.IsNullOrWhiteSpace(_videoBLL.Videos[i].ThumbnailUrl)) {
                        lstInvalidVideo.Add(_videoBLL.Videos[i]);
                    } else {
                        lstValidVideo.Add(_videoBLL.Videos[i]);
                    }
                }
                // Videos is replaced only when something was removed, so the array is left as
                // loaded when every record is valid.
                if (lstInvalidVideo.Count > 0) {
                    DelInvalidVideoID(lstInvalidVideo.ToArray());
                    _videoBLL.Videos = lstValidVideo.ToArray();
                }
            }
        }
        private void DelInvalidVideoID(VideoInfo[] listModel) {
            _videoBLL.DeleteVideo(listModel);
        }

        private void QueryVideo_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.视频管理查询);
            // Falls back to AppContext.CurrentShop when no shop is selected, the same rule the
            // sync and upload callbacks use.
            int shopId = (_videoBLL.SelectShop == null ? AppContext.CurrentShop.ShopId : _videoBLL.SelectShop.ShopId);
            _videoBLL.SearchVideoFromData(TxtVideoName.Text, shopId);
        }
        private void TxtVideoName_KeyUp(object sender, KeyEventArgs e)
        {
        }

        public VideoInfo videos { get; private set; }

        private void QuoteVideo_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            // The clicked hyperlink's DataContext is the row's VideoInfo; it stays available
            // through videos once the parent window's DialogResult is set.
            videos = hyperlink.DataContext as VideoInfo;
            ((Window)this.Parent).DialogResult = true;
        }
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            VideoInfo video = (sender as Hyperlink).DataContext as VideoInfo;
            // Opens the link only when the row has a video URL; otherwise it shows a message that
            // the link is empty.
            if (video != null && !string.IsNullOrWhiteSpace(video.VideoUrl))
            {
                WebUtility.OpenUrl(video.VideoUrl);
            }
            else
            {
                MessageBoxHelper.ShowMessage("视频链接为空");
            }
        }
        /// <summary>
        /// Supplied by the code that hosts the page; while it is null the sync button does nothing.
        /// </summary>
        public Action<OnlineShop> SanycVideoEvent;
        private void SanycVideo_Click(object sender, RoutedEventArgs e)
        {
            if (SanycVideoEvent != null)
            {
                _videoBLL.IsWaiting = true;
                _videoBLL.Message = "视频同步中.";
                // Runs the delegate with the selected shop on the ThreadProxy path; the callback
                // clears IsWaiting and Message whatever the outcome.
                ThreadProxy.Execute(SanycVideoEvent, _videoBLL.SelectShop, SanycVideoCallback);
            }
        }
        private void SanycVideoCallback(ThreadProxyCallbackResult result)
        {
            _videoBLL.IsWaiting = false;
            _videoBLL.Message = string.Empty;
            int shopId = AppContext.CurrentShop.ShopId;
            if (_videoBLL.SelectShop != null)
            {
                shopId = _videoBLL.SelectShop.ShopId;
            }
            _videoBLL.SearchVideoFromData("", shopId);
        }
        public Action<string, int> UploadVideoEvent;
        private void UploadVideo_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "图像文件(*.mp4;*.wmv;*.avi;*.vob;*.mov)|*.mp4;*.wmv;*.avi;*.vob;*.mov";
            fileDialog.CheckFileExists = true;
            fileDialog.CheckPathExists = true;
            fileDialog.ReadOnlyChecked = true;
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog(Window.GetWindow(this)) == true) {
                if (UploadVideoEvent != null) {
                    // Each chosen file gets its own empty VideoInfo for the current shop. The
                    // record is appended to Videos and saved first, so the id returned by
                    // SaveVideo can be passed to the upload delegate along with the file path.
                    for (int i = 0; i < fileDialog.FileNames.Length; i++) {
                        List<VideoInfo> lstVideo = new List<VideoInfo>();
                        lstVideo = _videoBLL.Videos.ToList();
                        VideoInfo model = new VideoInfo();
                        model.ShopId = _currentShop.ShopId;
                        lstVideo.Add(model);
                        _videoBLL.Videos = lstVideo.ToArray();
                        int VideoID = _videoBLL.SaveVideo(model);
                        // One upload starts per file without waiting on the others, and each
                        // completion reloads the list.
                        ThreadProxy.Execute(UploadVideoEvent, fileDialog.FileNames[i], VideoID, UploadVideoCallback);
                    }
                }
            }
        }
        public void UploadVideoCallback(ThreadProxyCallbackResult result)
        {
            int shopId = AppContext.CurrentShop.ShopId;
            if (_videoBLL.SelectShop != null)
            {
                shopId = _videoBLL.SelectShop.ShopId;
            }
            _videoBLL.SearchVideoFromData("", shopId);
        }
        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e) {

        }
        private void cmbShops_Changed(object sender, SelectionChangedEventArgs e) {
            ComboBox cmbShop = sender as ComboBox;
            // Null selections are ignored; switching shop keeps the current name filter for the
            // new search.
            if (cmbShop.SelectedItem != null) {
                _videoBLL.SelectShop = cmbShop.SelectedItem as OnlineShop;
                if (_videoBLL.SelectShop != null) {
                    _videoBLL.SearchVideoFromData(TxtVideoName.Text, _videoBLL.SelectShop.ShopId);
                }
            }
        }
    }
}
