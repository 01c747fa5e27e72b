/*
 * Backs the dialog that creates or edits a timed watermark task for a shop's products. The
 * constructor sets a default time window, builds six main-image choices and shows the preview
 * image unchanged. When an existing task is passed in, it also copies that task's times, name,
 * remark, template and image choices. IDataErrorInfo checks the time window, template and name.
 * Choosing a template renders a watermark preview on a worker thread and hands the bitmap back to
 * the UI thread. Determine builds a new task and lets the user drop products already in a running
 * task before adding it; Update writes the edited fields back to the given task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.WatermarkTemplate;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <remarks>
    /// 这只是一种简便实用的实现方式，它无法应用到大型企业级项目中，因为：
    /// 1. ViewModel中引用了System.Windows命名空间（WPF图像类型）；
    /// 2. ViewModel中使用了Dispatcher类（用于UI线程界面更新）；
    /// 3. ViewModel需要针对单元测试技术（例如TDD、Mock、MockBuilder等）进行重构与调整。
    /// 
    /// 应用程序的规模越大，则该种方式的缺点就越明显，为了让它能够在企业级项目中得以应用，就必须投入更多的时间和精力。
    /// </remarks>
    public class TimingAddViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Constructors

        /// <summary>
        /// 构造时间水印添加模型
        /// </summary>
        /// <param name="FileName">预览图片文件</param>
        /// <param name="shop">阿里店铺</param>
        /// <param name="aliProducts">待水印产品</param>
        /// <param name="updateTiming">需要进行修改的时间水印任务</param>
        public TimingAddViewModel(string FileName, OnlineShop shop, AliProductItem[] aliProducts, WatermarkTaskInfo updateTiming)
        {
            // The defaults give a window starting about one hour from now and lasting about twelve
            // hours, which meets the minimum span the EndTime rule accepts. For example, at 10:00
            // the window is 11:00 to 23:00.
            BeginTime = DateTime.Now.AddHours(1);
            EndTime = DateTime.Now.AddHours(13);
            _aliProducts = aliProducts;
            OnlineShop = shop;
            UpdateTiming = updateTiming;
            // _bll supplies the template list searched below in edit mode; _timeWatermarkApi
            // reads, adds and updates tasks.
            _bll = WatermarkTemplateDefaultBLL.EnsureInstance(shop);
            _timeWatermarkApi = WatermarkTemplatTaskDataBLL.EnsureInstance(shop);
            var datas = new List<ImageTypeItem>();
            // Each of the six entries is labelled 主图 followed by a numeral. Its list index, 0 to
            // 5, is the value kept in MainFigureConfiguration. Every entry starts ticked because
            // the ImageTypeItem constructor sets IsSelected.
            string[] strArray = new string[] { "一", "二", "三", "四", "五", "六" };
            for (int i = 0; i < strArray.Length; i++)
            {
                datas.Add(new ImageTypeItem(string.Format("主图{0}", strArray[i])));
            }
            Datas = datas;
            // The source image is shown once without a watermark, so a preview appears before any
            // template is chosen.
            _water = new Watermarker(FileName, null, null);
            CreatePreviewImage(_water.Image);
            if (updateTiming != null)
            {
                this.EndTime = updateTiming.EndTime;
                this.BeginTime = updateTiming.BeginTime;
                this.TaskName = updateTiming.TaskName;
                this.TaskRemark = updateTiming.TaskRemark;
                // The stored template is matched on both Id and WatermarkType. Assigning it
                // through WatermarkSetting also starts the asynchronous preview render. If nothing
                // matches, the initial template object stays in place and is judged by the Id rule
                // in the indexer.
                WatermarlTemplat item = _bll._datasBLL.WatermarlTemplatDatas.FirstOrDefault(o => o.Id == updateTiming.WatermarkTemplatesId && o.WatermarkType == updateTiming.WatermarkType);
                if (item != null)
                {
                    this.WatermarkSetting = item;
                }
                // ImageTypeItem does not override Equals and every entry is a separate object, so
                // IndexOf returns i. Any index missing from the saved configuration is unticked.
                // For example, a saved list of 0 and 2 leaves only the first and third images
                // ticked.
                for (int i = 0; i < _datas.Count; i++)
                {
                    if (!updateTiming.MainFigureConfiguration.Contains(_datas.IndexOf(_datas[i])))
                    {
                        _datas[i].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Joins the non-empty messages for the four validated properties with CRLF; an empty
        /// result means the form passes.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Join("\r\n", new[]
                {
                    this["BeginTime"],
                    this["EndTime"],
                    this["WatermarkSetting"],
                    this["TaskName"]
                }.Where(o => !string.IsNullOrEmpty(o)));
            }
        }

        /// <summary>
        /// Returns the validation message for one bound property. Properties not handled here, such
        /// as TaskRemark, always get an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "BeginTime":
                        // BeginTime must be later than now and earlier than EndTime.
                        if (BeginTime <= DateTime.Now)
                            return "开始时间需要大于当前时间";
                        else if (EndTime <= BeginTime)
                            return "开始时间需小于结束时间";
                        break;
                    case "EndTime":
                        // EndTime must be later than now and later than BeginTime. The span must
                        // be from 12 hours up to 14 days, both ends included. So 11:00 to 22:00
                        // (11 hours) fails, 11:00 to 23:00 passes, exactly 14 days passes, and 15
                        // days fails.
                        if (EndTime <= DateTime.Now)
                            return "结束时间需大于当前时间";
                        if (EndTime <= BeginTime)
                            return "结束时间需大于开始时间";
                        else if ((EndTime - BeginTime).TotalDays > 14)
                            return "开始时间与结束时间最多14天";
                        else if ((EndTime - BeginTime).TotalHours < 12)
                            return "开始时间与结束时间最少十二小时";
                        break;
                    case "WatermarkSetting":
                        // A template Id of 0 counts as no template chosen.
                        if (WatermarkSetting.Id == 0)
                            return "需选择水印配置";
                        break;
                    case "TaskName":
                        // A name made only of whitespace is rejected as well.
                        if (string.IsNullOrWhiteSpace(TaskName))
                            return "任务名称不能为空";
                        break;
                }
                return string.Empty;
            }
        }

        #endregion

        #region Public Events

        // 通过PropertyChanged事件通知ViewModel中的数据发生了变化。
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Binding Properties

        /// <summary>
        /// 等待状态
        /// </summary>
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
                    // Leaving the waiting state also clears the message, so the next wait does not
                    // show stale text.
                    if (!_isWaiting)
                        WaitMessage = null;
                }
            }
        }

        /// <summary>
        /// 等待界面信息
        /// </summary>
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

        /// <summary>
        /// 图片类型数据资源
        /// </summary>
        private List<ImageTypeItem> _datas;
        public List<ImageTypeItem> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
        /// <summary>
        /// 水印设置
        /// </summary>
        private WatermarlTemplat _watermarkSetting = new WatermarlTemplat();
        public WatermarlTemplat WatermarkSetting
        {
            get { return _watermarkSetting; }
            set
            {
                // Assigning a different template shows the waiting overlay and runs Preview
                // through ThreadProxy; PreviewCallbackMethod hides the overlay again. Assigning
                // the same instance does nothing.
                if (_watermarkSetting != value)
                {
                    _watermarkSetting = value;
                    OnPropertyChanged("WatermarkSetting");
                    IsWaiting = true;
                    WaitMessage = "正在应用模版....";
                    ThreadProxy.Execute(Preview, PreviewCallbackMethod, null);
                }
            }
        }

        /// <summary>
        /// Runs after Preview completes. Clears the overlay first, then shows in a message box any
        /// error that ThreadProxy reports in obj.
        /// </summary>
        private void PreviewCallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            this.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// 预览图片
        /// </summary>
        private BitmapImage _previewImage;
        public BitmapImage PreviewImage
        {
            get { return _previewImage; }
            set
            {
                if (_previewImage != value)
                {
                    _previewImage = value;
                    OnPropertyChanged("PreviewImage");
                }
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime _beginTime;
        public DateTime BeginTime
        {
            get { return _beginTime; }
            set
            {
                if (_beginTime != value)
                {
                    _beginTime = value;
                    OnPropertyChanged("BeginTime");
                }
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime _endTime;
        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged("EndTime");
                }
            }
        }
        /// <summary>
        /// 任务名称
        /// </summary>
        private string _taskName;
        public string TaskName
        {
            get { return _taskName; }
            set
            {
                if (_taskName != value)
                {
                    _taskName = value;
                    OnPropertyChanged("TaskName");
                }
            }
        }

        private string _taskRemark = "";
        public string TaskRemark
        {
            get { return _taskRemark; }
            set
            {
                if (_taskRemark != value)
                {
                    _taskRemark = value;
                    OnPropertyChanged("TaskRemark");
                }
            }
        }
        #endregion
        /// <summary>
        /// Holds the preview source image; Preview calls ResetImage on it before each
        /// DrawWatermark.
        /// </summary>
        private Watermarker _water;
        /// <summary>
        /// 时间水印API数据
        /// </summary>
        private WatermarkTemplatTaskDataBLL _timeWatermarkApi;
        /// <summary>
        /// 阿里产品集合
        /// </summary>
        private AliProductItem[] _aliProducts;
        /// <summary>
        /// 阿里店铺
        /// </summary>
        public OnlineShop OnlineShop;

        public WatermarkTemplateDefaultBLL _bll { get; set; }
        /// <summary>
        /// The task being edited, or null when creating. Update dereferences it, so Update needs a
        /// non-null task.
        /// </summary>
        private WatermarkTaskInfo UpdateTiming;
        /// <summary>
        /// 修改时间水印任务信息
        /// </summary>
        internal void Update()
        {
            // Copies the edited fields onto the existing task object and saves it through
            // _timeWatermarkApi. The task's product details are not changed here.
            UpdateTiming.EndTime = EndTime;
            UpdateTiming.BeginTime = BeginTime;
            UpdateTiming.TaskName = TaskName;
            UpdateTiming.TaskRemark = TaskRemark;
            UpdateTiming.WatermarkTemplatesId = WatermarkSetting.Id;
            // Stores the indexes of the ticked images; with the first and third ticked, this is 0
            // and 2.
            UpdateTiming.MainFigureConfiguration = Datas.Where(o => o.IsSelected).Select(i => Datas.IndexOf(i)).ToList();
            _timeWatermarkApi.Update(UpdateTiming);
        }

        /// <summary>
        /// 添加时间水印任务信息
        /// </summary>
        public void Determine()
        {
            // Called before _timeWatermarkApi.Datas is read by the duplicate check below.
            _timeWatermarkApi.GetTaskInfo();

            var task = new WatermarkTaskInfo();
            task.EndTime = EndTime;
            task.BeginTime = BeginTime;
            task.WatermarkTemplatesId = WatermarkSetting.Id;
            task.WatermarkType = WatermarkSetting.WatermarkType;
            task.TaskName = TaskName;
            task.ShopId = OnlineShop.ShopId;
            task.ShopIdentity = OnlineShop.ShopIdentity;
            task.TaskRemark = TaskRemark;
            task.MainFigureConfiguration = Datas.Where(o => o.IsSelected).Select(i => Datas.IndexOf(i)).ToList();
            var taskDetails = new List<WatermarkTaskDetail>();
            #region 过滤
            List<AliProductItem> repeatedProducts = new List<AliProductItem>();
            DateTime dateNow = DateTime.Now;
            // Details are fetched only for tasks whose EndTime is still after dateNow.
            if (_timeWatermarkApi.Datas.IsEmptyAndGreaterThanZero())
                foreach (var item in _timeWatermarkApi.Datas)
                    if (item.EndTime > dateNow)
                        item.Details = _timeWatermarkApi.GetTaskDetails(item.Id);
            #endregion
            // Every product becomes a detail. The inner loop also records a product as repeated
            // when an existing task already holds its ProductId and that task ends less than six
            // hours after the new BeginTime. For example, an existing task ending at 20:00 with a
            // new BeginTime of 01:00 the next day gives a 5-hour gap and counts as repeated; 02:00
            // gives exactly 6 hours and does not. The break keeps each product in the list at most
            // once.
            foreach (var item in _aliProducts)
            {
                var detail = new WatermarkTaskDetail();
                detail.Title = item.Subject;
                // A null ProductId becomes the type's default value.
                detail.ProductId = item.ProductId.GetValueOrDefault();
                detail.Image = item.Image;
                #region 过滤
                if (_timeWatermarkApi.Datas.IsEmptyAndGreaterThanZero())
                    foreach (WatermarkTaskInfo info in _timeWatermarkApi.Datas)
                    {
                        if (info.Details.IsEmptyAndGreaterThanZero())
                        {
                            if (info.Details.FirstOrDefault(o=>o.ProductId == detail.ProductId) != null)
                            {
                                if (info.EndTime.AddHours(6) > BeginTime)
                                {
                                    repeatedProducts.Add(item);
                                    break;
                                }   
                            }
                        }
                    }
                #endregion
                taskDetails.Add(detail);
            }
            #region 选择过滤
            // When repeats exist, the user decides in the RepeatedProduct dialog. Confirming
            // removes the first detail with each repeated ProductId and then adds the task.
            // Declining throws, so the task is never added and the caller receives the exception
            // message.
            if (repeatedProducts.IsEmptyAndGreaterThanZero())
            {
                if (IsShowDialog(repeatedProducts))
                {
                    foreach (var item in repeatedProducts)
                    {
                        var ser = taskDetails.FirstOrDefault(o => o.ProductId == item.ProductId);
                        if (ser != null)
                        {
                            taskDetails.Remove(ser);
                        }
                    }
                    MessageBoxHelper.ShowMessage("过滤成功");
                }
                else
                {
                    throw new Exception("已取消创建任务");
                }
            }
            #endregion
            task.Details = taskDetails;
            _timeWatermarkApi.Add(task);
        }

        /// <summary>
        /// Shows RepeatedProduct modally and returns true only when it closes with DialogResult
        /// true. When called off the UI thread, it runs itself through the application Dispatcher,
        /// which waits for the dialog to close and returns the same result.
        /// </summary>
        public bool IsShowDialog(List<AliProductItem> taskDetails)
        {

            if (Application.Current.IsUIThread())
            {
                RepeatedProduct repeatedProduct = new RepeatedProduct(taskDetails);
                return repeatedProduct.ShowDialog() == true;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<List<AliProductItem>, bool>(IsShowDialog), taskDetails);
            }
        }

        /// <summary>
        /// 预览
        /// </summary>
        public void Preview()
        {
            try
            {
                // Draws the chosen template's promotion and settings onto the reset source image.
                // A null result becomes an exception, which reaches PreviewCallbackMethod through
                // ThreadProxy.
                _water.ResetImage();
                var wImage = _water.DrawWatermark(WatermarkTemplateDatasBLL.GetWatermarkPromotion(WatermarkSetting.Id, WatermarkSetting.WatermarkType),
                    WatermarkTemplateDatasBLL.GetWatermarkSetting(WatermarkSetting.Id, WatermarkSetting.WatermarkType));
                if(wImage == null)
                    throw new Exception("水印图片不存在或存在其他异常,请重新上传后预览提交");
                // Dispatcher.Invoke waits until the UI thread finishes, so CreatePreviewImage has
                // already read wImage before the next line disposes it.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    CreatePreviewImage(wImage);
                }));
                wImage.Dispose();
            }
            catch 
            {
                throw;
            }
        }

        private void CreatePreviewImage(System.Drawing.Image image)
        {
            // Paints the image onto a white background, encodes it as BMP into memory and loads
            // that into a BitmapImage. With BitmapCacheOption.OnLoad, EndInit reads the whole
            // stream at once. That is why the stream can be closed right away, and the bitmap no
            // longer depends on the source image.
            using (MemoryStream ms = new MemoryStream())
            {
                using (System.Drawing.Image img = image.SetImageBackground(System.Drawing.Color.White))
                {
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = ms;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                ms.Close();
                PreviewImage = bitmap;
            }
        }

    }
    /// <summary>
    /// 主图类型选项
    /// </summary>
    public class ImageTypeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the checkbox state for one main-image slot; the constructor ticks each new item.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="title">描述</param>
        public ImageTypeItem(string title)
        {
            Title = title;
            IsSelected = true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
 
        /// <summary>
        /// Only the constructor sets Title, so the label never changes after creation.
        /// </summary>
        public string Title { get; private set; }

        #endregion
    }
}
