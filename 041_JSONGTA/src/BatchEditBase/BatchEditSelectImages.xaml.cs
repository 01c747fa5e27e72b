/*
 * Shows the images found in a product detail in a selection window and returns the ones the user
 * picks. The constructor preselects the given images in the list box and binds a view model over
 * the full collection. In replace mode, and each time the filter checkbox is checked,
 * IsFilterImage is passed to ThreadProxy.Execute; it may collapse images with identical content
 * through FilterImage, and IsFilterImageCallbackResult replaces the view model with the result.
 * Unchecking restores the collection kept in _imagesInDetail. Confirming copies the selection into
 * Datas and saves the filter choice as a setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// BatchEditSelectImages.xaml 的交互逻辑
    /// </summary>
    public partial class BatchEditSelectImages : BaseWindow
    {
        /// <summary>
        /// 数据源
        /// </summary>
        private BatchEditSelectImagesViewModels ViewModels;

        /// <summary>
        /// Unfiltered collection, assigned only in replace mode; FilterImage_Checked rebuilds from
        /// it when the checkbox is cleared.
        /// </summary>
        private ReadOnlyCollection<DetailImageInfo> _imagesInDetail;

        /// <summary>
        /// 窗体数据
        /// </summary>
        public BatchEditSelectImages(ReadOnlyCollection<DetailImageInfo> ImagesInDetail, ObservableCollection<DetailImageInfo> detailImageInfos,bool isImageReplace=false)
        {
            // Always false, so the first view model starts as unfiltered.
            bool isFilterImage = false;
            InitializeComponent(); 
            // Null entries are skipped so that only real images are preselected.
            foreach (var item in detailImageInfos)
            {
                if(item!=null)
                    _listBox.SelectedItems.Add(item);
            }
            DataContext = ViewModels = new BatchEditSelectImagesViewModels(ImagesInDetail, isFilterImage,isImageReplace);
            if(isImageReplace)
            {
                _imagesInDetail = ImagesInDetail;
                // IsFilterImage runs first with the full collection, and
                // IsFilterImageCallbackResult then receives its return value and replaces the
                // unfiltered view model.
                ThreadProxy.Execute<ReadOnlyCollection<DetailImageInfo>, ReadOnlyCollection<DetailImageInfo>>(IsFilterImage, ImagesInDetail, IsFilterImageCallbackResult);

            }
             
        }

        private ReadOnlyCollection<DetailImageInfo> IsFilterImage(ReadOnlyCollection<DetailImageInfo> ImagesInDetail)
        {
            // The busy flag and message stay set until IsFilterImageCallbackResult clears them.
            ViewModels.IsWaiting = true;
            ViewModels.WaiMessage = "图片加载中...";
            // Filtering runs when the dialog returns the text of its first button. Otherwise it
            // also runs when both the FilterImage and IsFilterImage settings convert to true;
            // Determine_Click writes IsFilterImage.
            if (MessageBoxHelper.ShowDialogWindow("提示", "是否过滤相同图片！", SettingKeys.FilterImage, new string[] { "是", "否" }, "是", "否", false) == "是")
            {
                ImagesInDetail = FilterImage(ImagesInDetail);
                ViewModels.IsFilterImage = true;
            }
            else if (SettingBLL.CreateInstance().GetSetting(SettingKeys.FilterImage).ToBoolean(true) && SettingBLL.CreateInstance().GetSetting(SettingKeys.IsFilterImage).ToBoolean(true))
            {
                ImagesInDetail = FilterImage(ImagesInDetail);
                ViewModels.IsFilterImage = true;

            }
            // When neither branch filters, the collection comes back unchanged and IsFilterImage
            // keeps its value.
            return ImagesInDetail;

        }

        private void IsFilterImageCallbackResult(ThreadProxyCallbackResult result)
        {
            // The busy state is cleared before the error check, so a failed run does not leave the
            // window waiting.
            ViewModels.IsWaiting = false;
            ViewModels.WaiMessage = String.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    // On error the current view model and its images stay bound.
                    return;
                }
                var ImagesInDetail = result.Result as ReadOnlyCollection<DetailImageInfo>;
                // IsFilterImage is read from the old model, which IsFilterImage set during the
                // run, before the new model replaces it.
                DataContext = ViewModels = new BatchEditSelectImagesViewModels(ImagesInDetail, ViewModels.IsFilterImage,true);
            }

        }
        /// <summary>
        /// 过滤图片
        /// </summary>
        private ReadOnlyCollection<DetailImageInfo> FilterImage(ReadOnlyCollection<DetailImageInfo> ImagesInDetail)
        {
            // Groups images by the MD5 of their downloaded bytes. For A, B and C where A and C
            // hash the same, the result holds A with ImageMergeList [A.Src, C.Src] and B with
            // [B.Src], so C is merged away. Note that the input objects themselves receive the
            // hash and merge list.
            List<DetailImageInfo> imageList = new List<DetailImageInfo>();
            for (int i = 0; i < ImagesInDetail.Count; i++)
            {
                try
                {
                    var content = ImageUtility.DownloadImage(ImagesInDetail[i].Src);
                    if (content.Length == 0)
                    {
                        // An image that downloads as empty is reported and left out of the result.
                        MessageBoxHelper.ShowMessage("未找到图片路径:" + ImagesInDetail[i].Src);
                        continue;
                    }
                    string HashMd5 = ImageUtility.GetMD5HashFromFile(content);
                    // Linear search over the groups kept so far; the first image with a given hash
                    // becomes the group's representative.
                    DetailImageInfo filter = imageList.Where(e => e.ImageMd5String == HashMd5).FirstOrDefault();
                    if (filter == null)
                    {
                        filter = ImagesInDetail[i];
                        filter.ImageMd5String = HashMd5;
                        filter.ImageMergeList = new List<string>();
                        filter.ImageMergeList.Add(ImagesInDetail[i].Src);
                        imageList.Add(filter);
                    }
                    else
                    {
                        filter.ImageMergeList.Add(ImagesInDetail[i].Src);
                    }
                }
                catch (Exception)
                {
                    // When download or hashing throws, the image is kept as it is, with no hash or
                    // merge list assigned in this run.
                    imageList.Add(ImagesInDetail[i]);
                }
            }
            // Sorted by occurrence Count, largest first. LINQ ordering is stable, so images with
            // equal counts keep their first-seen order.
            return ImagesInDetail = new ReadOnlyCollection<DetailImageInfo>(imageList.OrderByDescending(item => item.Count).ToArray());
        }

        /// <summary>
        /// Null until Determine_Click runs; callers read it after the dialog returns true.
        /// </summary>
        public List<DetailImageInfo> Datas { get; set; }

        /// <summary>
        /// 确定
        /// </summary>
        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            Datas = _listBox.SelectedItems.OfType<DetailImageInfo>().ToList();
            // Saved as lowercase "true" or "false", which the constructor's next run reads back
            // through the IsFilterImage setting.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.IsFilterImage, ViewModels.IsFilterImage.ToString().ToLower());
            DialogResult = true;

        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Canel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        /// <summary>
        /// 过滤图片
        /// </summary>
        private void FilterImage_Checked(object sender, RoutedEventArgs e)
        {
            // Checking filters the collection currently bound, so the dialog is asked again on
            // every check. Unchecking rebuilds from the saved unfiltered collection with the
            // filter flag off and replace mode on.
            if (((CheckBox)sender).IsChecked == true)
            {
                ThreadProxy.Execute<ReadOnlyCollection<DetailImageInfo>, ReadOnlyCollection<DetailImageInfo>>(IsFilterImage, ViewModels.ImagesInDetail, IsFilterImageCallbackResult);
            }
            else
                DataContext = ViewModels = new BatchEditSelectImagesViewModels(_imagesInDetail, false, true);
        }
        /// <summary>
        /// 数据转换类
        /// </summary>
        class BatchEditSelectImagesViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// 图片展示属性绑定改变事件
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// 图片数据
            /// </summary>
            public ReadOnlyCollection<DetailImageInfo> ImagesInDetail
            {
                get { return _imagesInDetail; }
                // The setter is private, so the collection can only change by building a new view
                // model, which is why the window replaces DataContext each time.
                private set
                {
                    // Reference comparison: PropertyChanged is raised only when a different
                    // collection instance is assigned. The other setters follow the same rule with
                    // value equality.
                    if (_imagesInDetail != value)
                    {
                        _imagesInDetail = value;
                        OnPropertyChanged("ImagesInDetail");
                    }
                }
            }
            private ReadOnlyCollection<DetailImageInfo> _imagesInDetail;

            /// <summary>
            /// 是否过滤图片
            /// </summary>
            public bool IsFilterImage
            {
                get { return _isFilterImage; }
                set
                {
                    if (_isFilterImage != value)
                    {
                        _isFilterImage = value;
                        OnPropertyChanged("IsFilterImage");
                    }
                }
            }
            private bool _isFilterImage;
            /// <summary>
            /// 是否是替换原来图片
            /// </summary>
            public bool IsImageReplace
            {
                get { return _isImageReplace; }
                set
                {
                    if (_isImageReplace != value)
                    {
                        _isImageReplace = value;
                        OnPropertyChanged("IsImageReplace");
                    }
                }
            }
            private bool _isImageReplace;

            private bool _isWaiting;
            /// <summary>
            /// 是否在等待中
            /// </summary>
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

            private string _waiMessage;

            /// <summary>
            /// 等待消息
            /// </summary>
            public string WaiMessage
            {
                get { return _waiMessage; }
                set
                {
                    if (_waiMessage != value)
                    {
                        _waiMessage = value;
                        OnPropertyChanged("WaiMessage");
                    }
                }
            }

            /// <summary>
            /// Fields start as null and false, so assigning null or false here raises no change
            /// notification.
            /// </summary>
            public BatchEditSelectImagesViewModels(ReadOnlyCollection<DetailImageInfo> imagesInDetail, bool isFilterImage, bool isImageReplace)
            {
                ImagesInDetail = imagesInDetail;
                IsFilterImage = isFilterImage;
                IsImageReplace = isImageReplace;
            }
        }
    }
}
