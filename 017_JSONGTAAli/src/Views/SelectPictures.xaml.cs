/*
 * Collects local or online image URIs, lets the user mark local ones for a watermark, and uploads
 * the pending ones through ImageBLL on a BackgroundWorker. The window's click handlers edit
 * PicModel.Items, the ObservableCollection it binds to, and enable or disable buttons from the
 * selection and item counts. PicModel.UploadImage starts a worker whose LoadImages method walks
 * the items whose IsSubmitted is true, uploads each one, writes status text into the PicItem and
 * sets IsSubmitted to false on success. CompletedWork then reports the counts and offers to remove
 * the uploaded items. While the worker field is set, closing the window is cancelled; once a run
 * has had a success, closing queues the supplied callback on the thread pool.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectPictures.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPictures : BaseWindow
    {
        /// <summary>
        /// Every action button starts disabled and is enabled later by adds, selection or upload
        /// results. The PicModel is built last because its constructor hooks this window's Closing
        /// event and keeps the Del callback.
        /// </summary>
        public SelectPictures(ImageBLL imgBll, AliImageGroup2 group, Action Del)
        {
            InitializeComponent();
            BtnEditPicName.IsEnabled = false;
            BtnAddWatermark.IsEnabled = false;
            BtnDelWatermark.IsEnabled = false;
            BtnDelCheckedPic.IsEnabled = false;
            BtnDelLoadImages.IsEnabled = false;
            BtnUploadImage.IsEnabled = false;
            // DataContext and _picModel hold the same instance, so XAML bindings and these
            // handlers work on the same Items collection.
            this.DataContext = _picModel = new PicModel(imgBll, group, this, Del);
        }

        PicModel _picModel;

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so a null (indeterminate) state takes the unselect branch.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listBox.SelectAll();
                BtnAddWatermark.IsEnabled = true;
                BtnDelCheckedPic.IsEnabled = true;
            }
            else
            {
                this.listBox.UnselectAll();
                BtnAddWatermark.IsEnabled = false;
                BtnDelWatermark.IsEnabled = false;
                BtnDelCheckedPic.IsEnabled = false;
            }
        }

        private void AddPic_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<Uri> imgs;
            bool showMessage;
            // The clicked button must carry a CommandParameter, or ToString throws. "Online" picks
            // the online dialog; any other value opens the local file dialog.
            if (((ButtonBase)e.Source).CommandParameter.ToString() == "Online")
                showMessage = SelectImageHelper.SelectOnlineImages(out imgs, true);
            else
                showMessage = SelectImageHelper.SelectLocalImages(out imgs, true, false, true);
            if (showMessage)
            {
                // The cap covers existing plus new items. For example, 95 existing and 10 chosen
                // gives 105, so the whole batch is rejected and nothing is added.
                if (_picModel.Items.Count + imgs.Count() <= 100)
                {
                    _picModel.AddItems(imgs);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("单次仅支持100张图片！");
                }
                // These are enabled whenever the dialog returned true, even when the batch was
                // rejected by the cap.
                BtnEditPicName.IsEnabled = true;
                BtnUploadImage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Unlike AddPic_Click, this path neither checks the 100-image cap nor changes any button
        /// state.
        /// </summary>
        private void AddPicLocal_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<Uri> imgs;
            if (SelectImageHelper.SelectLocalImages(out imgs, true, true, true))
                _picModel.AddItems(imgs);
        }

        /// <summary>
        /// Online counterpart of AddPicLocal_Click, also without the cap or button updates.
        /// </summary>
        private void AddPicInt_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<Uri> imgs;
            if (SelectImageHelper.SelectOnlineImages(out imgs, true))
                _picModel.AddItems(imgs);
        }

        private void RemovePic_Click(object sender, RoutedEventArgs e)
        {
            if (listBox != null && listBox.SelectedItems.Count > 0)
            {
                // ToArray takes a snapshot, because removing from Items also changes
                // listBox.SelectedItems while it is being enumerated.
                foreach (PicItem it in GetSelectedItems().ToArray())
                {
                    _picModel.Items.Remove(it);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选中要移除的图片！");
            }

            // Once the list is empty there is nothing to rename or upload, so those buttons go
            // back to disabled.
            if (_picModel.Items.Count <= 0)
            {
                BtnEditPicName.IsEnabled = false;
                BtnUploadImage.IsEnabled = false;
            }
        }

        private IEnumerable<PicItem> GetSelectedItems()
        {
            // OfType skips anything in the selection that is not a PicItem. A null listBox yields
            // an empty sequence rather than throwing.
            return listBox != null ? listBox.SelectedItems.OfType<PicItem>() : new PicItem[0];
        }

        private void AddWatermark_Click(object sender, RoutedEventArgs e)
        {
            // The watermark settings check runs before the selection test, so it happens even when
            // nothing is selected.
            WatermarkSetting.CheckIsSetting(AppContext.CurrentShop, this);

            if (listBox != null && listBox.SelectedItems.Count > 0)
            {
                // Local items are flagged for watermarking at upload time. The warning is shown
                // once for each online item in the selection.
                foreach (PicItem it in GetSelectedItems().ToArray())
                {
                    if (it.IsFile == true)
                    {
                        it.AddWatermark = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("网络图片不能添加水印！");
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选中要添加水印的图片！");
            }
        }

        private void RemoveWatermark_Click(object sender, RoutedEventArgs e)
        {
            // The removal runs only if at least one selected item is currently flagged. It then
            // clears the flag on every selected local item.
            PicItem picItem = GetSelectedItems().FirstOrDefault(item => item.AddWatermark == true);
            if (picItem != null)
            {
                foreach (PicItem it in GetSelectedItems().ToArray())
                {
                    if (it.IsFile == true)
                    {
                        it.AddWatermark = false;
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选中要移除水印的图片！");
            }
        }

        private void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            _picModel.UploadImage();
        }

        private void RemoveLoadImages_Click(object sender, RoutedEventArgs e)
        {
            // IsSubmitted false marks items that LoadImages uploaded successfully, since new items
            // start with it set to true. Only those are removed here.
            PicItem[] picItem = _picModel.Items.ToArray();
            if (picItem.FirstOrDefault(s => s.IsSubmitted == false) != null)
            {
                foreach (PicItem it in picItem)
                {
                    if (it.IsSubmitted == false)
                    {
                        _picModel.Items.Remove(it);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有已上传的图片！");
            }
            // The button is disabled after the click whether or not anything was removed.
            BtnDelLoadImages.IsEnabled = false;
        }

        private void EditPicName_Click(object sender, RoutedEventArgs e)
        {
            // The rename dialog opens only if at least one item is still pending, that is,
            // IsSubmitted is true.
            if (_picModel.Items.FirstOrDefault(s => s.IsSubmitted == true) != null)
            {
                ImagesBulkModifyName bulkName = new ImagesBulkModifyName(_picModel);
                bulkName.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("批量修改名称仅针对于未上传或失败的图片");
            }
        }

        /// <summary>
        /// Removal, add-watermark and remove-watermark all follow the current selection count
        /// together.
        /// </summary>
        private void listBox_Selected(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                BtnDelCheckedPic.IsEnabled = true;
                BtnAddWatermark.IsEnabled = true;
                BtnDelWatermark.IsEnabled = true;
            }
            else
            {
                BtnDelCheckedPic.IsEnabled = false;
                BtnAddWatermark.IsEnabled = false;
                BtnDelWatermark.IsEnabled = false;
            }
        }
    }

    //选择图片dataContext
    public class PicModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for the explicitly implemented PropertyChanged event, excluded from
        /// serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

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

        public ObservableCollection<PicItem> Items { get; set; }
        public string Title { get; set; }

        private readonly ImageBLL _imgBll;
        private readonly AliImageGroup2 _group;
        SelectPictures _selectPictures;
        private bool _autoWatermark;

        /// <summary>
        /// Subscribing to Closing here lets the model block closing during an upload and run the
        /// callback afterwards. New items start unwatermarked because _autoWatermark is false.
        /// </summary>
        public PicModel(ImageBLL imgBll, AliImageGroup2 group, SelectPictures selectPictures, Action del)
        {
            _imgBll = imgBll;
            this.del = del;
            this._group = group;
            this._selectPictures = selectPictures;
            selectPictures.Closing += selectPictures_Closing;

            Title = string.Format("上传图片至{0}", group.GroupName);
            _autoWatermark = false;
            Items = new ObservableCollection<PicItem>();
        }

        /// <summary>
        /// m_BackgroundWorker is non-null only between UploadImage and the end of CompletedWork, so
        /// closing is refused during that window. Any exception raised here is swallowed.
        /// </summary>
        private void selectPictures_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (m_BackgroundWorker != null)
                {
                    MessageBoxHelper.ShowMessage(string.Format("不能关闭窗体，正在{0}", Title));
                    e.Cancel = true;
                }
                else if (isLoad == true)
                {
                    // isLoad becomes true in CompletedWork after a run with at least one success.
                    // The callback then runs on a thread-pool thread, not the UI thread.
                    ThreadPool.QueueUserWorkItem(EMth);
                }
            }
            catch
            { }
        }

        Action del;
        /// <summary>
        /// Its signature matches WaitCallback; the state object is ignored.
        /// </summary>
        public void EMth(object obj)
        {
            del();
        }
        /// <summary>
        /// Each URI becomes a new PicItem. Duplicates are not checked, so the same image can be
        /// added twice.
        /// </summary>
        internal void AddItems(IEnumerable<Uri> imgs)
        {
            foreach (Uri uri in imgs)
            {
                Items.Add(new PicItem(uri, _autoWatermark));
            }
        }

        /// <summary>
        /// A fresh worker is created per call and only when some item is still pending. Its
        /// completion handler disposes it and clears the field.
        /// </summary>
        internal void UploadImage()
        {
            if (Items.FirstOrDefault(s => s.IsSubmitted == true) != null)
            {
                m_BackgroundWorker = new BackgroundWorker();
                m_BackgroundWorker.WorkerReportsProgress = true;
                m_BackgroundWorker.DoWork += LoadImages;
                m_BackgroundWorker.ProgressChanged += UpDataProgress;
                m_BackgroundWorker.RunWorkerCompleted += CompletedWork;
                m_BackgroundWorker.RunWorkerAsync();
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有要上传的图片！");
            }
        }

        /// <summary>
        /// The worker was created on the UI thread, so RunWorkerCompleted is raised there, which
        /// lets this method touch the window's buttons and show dialogs.
        /// </summary>
        private void CompletedWork(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;

            if (e.Error != null)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                // This branch is taken if any item was uploaded successfully in this or an earlier
                // run. Otherwise a general failure message is shown.
                if (Items.FirstOrDefault(s => s.IsSubmitted == false) != null)
                {
                    isLoad = true;
                    if (MessageBoxHelper.Confirm("提示", "是否移除已上传的图片？") == true)
                    {
                        _selectPictures.BtnDelLoadImages.IsEnabled = false;
                        foreach (PicItem it in Items.ToArray())
                        {
                            if (it.IsSubmitted == false)
                            {
                                Items.Remove(it);
                            }
                        }
                        if (Items.Count <= 0)
                        {
                            _selectPictures.BtnUploadImage.IsEnabled = false;
                        }
                    }
                    else
                    {
                        _selectPictures.BtnDelLoadImages.IsEnabled = true;
                    }
                    // FalseCount comes from the last run, so renaming is enabled only if that run
                    // had failures.
                    if (FalseCount != 0)
                    {
                        _selectPictures.BtnEditPicName.IsEnabled = true;
                    }
                    else
                    {
                        _selectPictures.BtnEditPicName.IsEnabled = false;
                    }

                    // For example, 5 pending items with 3 successes and 2 failures show 3, 2 and
                    // 5.
                    MessageBoxHelper.ShowMessage(string.Format("上传图片\r\n成功:{0}张，失败:{1}张，共{2}张要上传的图片，如有图片上传失败，请查看失败原因！", OkCount, FalseCount, SumCount));
                }
                else
                {
                    MessageBoxHelper.ShowMessage("图片上传失败，请查看失败原因！");
                }
            }
            // Clearing the field lets the window close again and lets the next UploadImage build a
            // new worker.
            this.m_BackgroundWorker.Dispose();
            this.m_BackgroundWorker = null;
        }

        private void UpDataProgress(object sender, ProgressChangedEventArgs e)
        {
            // The value passed is OkCount before its post-increment in LoadImages, so the first
            // success reports 0, the second 1, and so on.
            int okCount = e.ProgressPercentage;
            WaitMessage = string.Format("已上传{0}张图片，共{1}张图片要上传！", okCount, SumCount);
        }

        int OkCount;
        int FalseCount;
        int SumCount;

        BackgroundWorker m_BackgroundWorker;
        bool isLoad;
        /// <summary>
        /// Runs on the worker thread. It works on a snapshot of the pending items and updates the
        /// shared counters that CompletedWork and UpDataProgress read.
        /// </summary>
        private void LoadImages(object sender, DoWorkEventArgs e)
        {
            this.IsWaiting = true;
            // Only pending items are uploaded, and SumCount is their count. For example, 7 items
            // with 2 already uploaded gives SumCount 5.
            PicItem[] picItem = Items.Where(s => s.IsSubmitted == true).Select(s => s).ToArray();
            SumCount = picItem.Length;
            OkCount = 0;
            FalseCount = 0;
            foreach (PicItem it in picItem)
            {
                UploadImageResult imageResult;
                Uri uri = it.UriSource;
                // With a group, the possibly watermarked URI is uploaded under _group.GroupId.
                // Without one, the upload is called with a null group id.
                if (_group != null)
                {
                    it.Title = "上传中...";
                    if (it.AddWatermark == true)
                    {
                        // WatermarkImages returns a new URI. It replaces UriSource after the
                        // upload, so the item then shows the watermarked image.
                        uri = _imgBll.WatermarkImages(uri, ImageWaterMark.EnsureInstance(AppContext.CurrentShop), it.Name, 999);
                    }
                    imageResult = _imgBll.UploadImage(uri.ToString(), it.Name, _group.GroupId);
                    it.UriSource = uri;
                }
                else
                {
                    if (it.AddWatermark == true)
                    {
                        uri = _imgBll.WatermarkImages(uri, ImageWaterMark.EnsureInstance(AppContext.CurrentShop), it.Name, 999);
                    }
                    imageResult = _imgBll.UploadImage(it.UriSource.ToString(), it.Name, null);
                    it.UriSource = uri;

                }
                // Each upload status maps to a title and a message on the item. Any status not
                // listed falls into the unknown-error branch.
                if (imageResult.Status == UploadImageStatus.SUCCESS)
                {
                    it.Title = "上传成功";
                    it.Messages = "图片上传成功！";
                }
                else if (imageResult.Status == UploadImageStatus.NOCAPACITY)
                {
                    it.Title = "空间不足";
                    it.Messages = "速卖通服务器图片银行分配的空间不足";
                }
                else if (imageResult.Status == UploadImageStatus.DUPLICATE)
                {
                    it.Title = "重复上传";
                    it.Messages = "图片重复上传，速卖通服务器已存在此图片";
                }
                else
                {
                    it.Title = "未知错误";
                    it.Messages = "未知错误";
                }
                // Success is decided by comparing Messages with the success text set above. The
                // indexer compares against the same literal, so all three places must stay
                // identical.
                if (it.Messages != "图片上传成功！")
                {
                    // Setting ErrorMessage also sets HasErrorMessage on the item.
                    it.ErrorMessage = it.Messages;
                    FalseCount++;
                }
                else
                {
                    it.IsSubmitted = false;
                    // ReportProgress raises ProgressChanged on the UI thread. Each success then
                    // pauses 100 ms before the next item.
                    m_BackgroundWorker.ReportProgress(OkCount++);
                    Thread.Sleep(100);
                }
            }

            // After the loop, the WatermarkImages folder under the executable path is deleted
            // recursively if it exists.
            string filePath = Path.Combine(AppUtility.ExecPath, "Platforms", "Ali", "WatermarkImages");
            if (Directory.Exists(filePath))
            {
                Directory.Delete(filePath, true);
            }
        }
    }

    //图片渲染
    public class PicItem : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected void OnPropertyChanged(String propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private Uri _uriSource;
        public Uri UriSource
        {
            get { return this._uriSource; }
            set
            {
                if (this._uriSource != value)
                {
                    this._uriSource = value;
                    this.OnPropertyChanged("UriSource");
                }
            }
        }

        private bool _addWatermark;
        public bool AddWatermark
        {
            get { return _addWatermark; }
            set
            {
                if (_addWatermark != value)
                {
                    _addWatermark = value;
                    OnPropertyChanged("AddWatermark");
                }
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _messages;
        public string Messages
        {
            get { return _messages; }
            set
            {
                if (_messages != value)
                {
                    _messages = value;
                    OnPropertyChanged("Messages");
                }
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Fixed at construction from Uri.IsFile, so file URIs count as local and only they can be
        /// watermarked.
        /// </summary>
        public bool IsFile { get; private set; }

        private bool _isSubmitted;
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                if (_isSubmitted != value)
                {
                    _isSubmitted = value;
                    OnPropertyChanged("IsSubmitted");
                }
            }
        }

        public PicItem(Uri uriSource, bool addWatermark)
        {
            UriSource = uriSource;
            IsFile = UriSource.IsFile;
            IsSubmitted = true;
            if (uriSource.Segments.Length > 0)
            {
                Name = Path.GetFileNameWithoutExtension(uriSource.LocalPath);
            }
            AddWatermark = addWatermark;
        }

        //是否未上传成功
        private bool _hasErrorMessage;
        /// <summary>
        /// It has a private setter and changes only through the ErrorMessage setter.
        /// </summary>
        public bool HasErrorMessage
        {
            get { return _hasErrorMessage; }
            private set
            {
                if (_hasErrorMessage != value)
                {
                    _hasErrorMessage = value;
                    this.OnPropertyChanged("HasErrorMessage");
                }
            }
        }

        //上传失败原因
        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    // A null, empty or whitespace-only message counts as no error.
                    HasErrorMessage = !string.IsNullOrWhiteSpace(value);
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// Combines the non-empty indexer results, here only "Messages", joined with "、". It
        /// returns null when the message is empty or is the success text.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>() { this["Messages"] };
                errors.RemoveAll(e => string.IsNullOrEmpty(e));
                if (errors.Count > 0)
                {
                    return string.Join("、", errors);
                }
                return null;
            }
        }


        /// <summary>
        /// For "Messages" it returns the message unless it equals the upload success text. Any
        /// other column name yields an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = String.Empty;

                if (columnName == "Messages")
                {
                    if (Messages != "图片上传成功！")
                    {
                        result = Messages;
                    }
                }
                return result;
            }
        }
    }
}
