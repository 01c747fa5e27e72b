/*
 * Holds the UI state for choosing product images grouped by target language and sending them to an
 * online image translation service. ConvertData turns a map of language to URLs into one
 * LanguagesImagesData group per language, each holding ImagesData items. The view model can then
 * take one of three paths. Initialize translates every group in the background, with IsWaiting and
 * WaitMessage set around it. TranslateImageUrl translates only the selected images of the first
 * group synchronously. SkipTranslateImageUrl submits a task and loops on a dialog until the user
 * confirms and results arrive. Each ImagesData keeps DisplayUrl in step with its Type, and can
 * download translated images to a temp folder as GIF or JPG files.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// 阿里图片翻译视图模型
    /// </summary>
    public class ImagesViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so that serializers honouring the attribute leave subscribers out;
        /// the custom PropertyChanged accessors below add to and remove from this field.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// One entry per language group, built by ConvertData; SkipTranslateImageUrl, Initialize
        /// and TranslateImageUrl all read from it.
        /// </summary>
        private List<LanguagesImagesData> _data;
        private bool _isWaiting;
        private string _waitMessage;
        /// <summary>
        /// Copied from AppContext in the parameterised constructor and not changed anywhere else in
        /// this class.
        /// </summary>
        public global::GTA.AliTranslate.Models.UserDepositModel userDepositModelShow;
        /// <summary>
        /// Remaining character balance; setting it through the property also recomputes Frame.
        /// </summary>
        double _deposiotCharacter;
        int _frame;
        private LanguagesEnum _SourceLang;
        private LanguagesEnum _targetLang;
        /// <summary>
        /// Sent as the platform of every image submitted in SkipTranslateImageUrl; only the
        /// parameterised constructor sets it.
        /// </summary>
        JSON.GTA.API.Contract.ShopType ShopType;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises the event only when at least one handler is attached, passing the name as given,
        /// so callers must spell it exactly like the property for bindings to refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 图片集合
        /// </summary>
        public List<LanguagesImagesData> Data
        {
            get { return _data; }
            set
            {
                // Compares references, not contents, so assigning a new list with the same items
                // still notifies, while changing the current list in place does not.
                if (ReferenceEquals(_data, value) == false)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// 处理阿里图片翻译翻译状态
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

        /// <summary>
        /// 正在图片翻译提示消息
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                // String inequality compares values, so assigning equal text raises nothing.
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public double DeposiotCharacter
        {
            get { return _deposiotCharacter; }
            set
            {
                if (_deposiotCharacter != value)
                {
                    _deposiotCharacter = value;
                    this.OnPropertyChanged("DeposiotCharacter");
                    // Frame is the balance times ten, truncated toward zero: 3.57 becomes 35.7 and
                    // is stored as 35. It is set after this property's own notification, and
                    // raises nothing if the result equals the current Frame.
                    Frame = (int)(DeposiotCharacter * 10d);
                }
            }
        }

        public int Frame
        {
            get { return _frame; }
            set
            {
                if (_frame != value)
                {
                    _frame = value;
                    OnPropertyChanged("Frame");
                }
            }
        }
        /// <summary>
        /// 跳过处理图片翻译
        /// </summary>
        /// <returns></returns>
        internal bool SkipTranslateImageUrl()
        {
            // Submits the selected images of the first group whose TargetLang matches the current
            // TargetLang as one task. It then loops on a dialog until the user confirms and at
            // least one result has come back. Returns false if nothing is selected or the user
            // cancels; otherwise it writes each returned result onto its image and returns true.
            var serchaHwTranslations = new List<Imagetranslate>();
            var dic = new Dictionary<int, ImagesData>();
            // Indexes start at 1 and rise with each submitted item; dic maps each index back to
            // its ImagesData so that results, matched by idx, reach the right image. Three
            // selected images get 1, 2 and 3.
            var idx = 1;
            // Where is lazy, so IsSelected is read each time DataImage is enumerated, both by the
            // emptiness check and by the loop below.
            var DataImage = Data.FirstOrDefault(o => o.TargetLang == this.TargetLang).ImagesDatas.Where(o => o.IsSelected);

            //无选择不处理
            if (!DataImage.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("请选择需要前往阿里优化的图片");
                return false;
            }
            foreach (var item in DataImage)
            {
                var data = new Imagetranslate
                {
                    Idx = idx,
                    ImageUrl = item.InitialImagesUrl,
                    ProductId = ProductId,
                    TargetLang = TargetLang,
                    SourceLang = SourceLang,
                    Platform = ShopType
                };
                serchaHwTranslations.Add(data);
                dic.Add(idx, item);
                idx++;
            }
            //提交任务
            long taskId = BLL.AlitranslateBLL.CreateInstance().ImagetranslateSubmit(serchaHwTranslations);
            //3.打开授权Url
            BLL.AlitranslateBLL.CreateInstance().OpenAuthUrlImage(taskId);
            IList<TaskResult> taskResults = null;
            // Results are fetched only after the user presses the confirm button; any other answer
            // returns false before the task id is recorded. The loop ends as soon as any entry has
            // a non-null result, even if other entries are still null.
            while (true)
            {
                if (MessageBoxHelper.ShowDialogWindow("操作", "请在阿里翻译完成图片翻译与编辑，完成翻译后点击完成编辑", new string[] { "翻译完成", "取消" }, "翻译完成", "取消") != "翻译完成")
                {
                    return false;
                }
                //3.根据taskid查看结果
                taskResults = BLL.AlitranslateBLL.CreateInstance().ImagetranslateResult(taskId);
                if (taskResults.Where(o => o.result != null).Count() != 0)
                {
                    break;
                }
                MessageBoxHelper.ShowMessage("翻译未完成，请在阿里翻译完成翻译，或者点击取消");
            }
            // Only tasks the user completes are recorded here; cancelled ones are not.
            TaskIdCollection.Add(taskId);
            if (taskResults.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in dic)
                {
                    // Images whose index has no entry in the results keep their previous
                    // TranslatedImagesUrl; an entry with a null result sets it to null.
                    if (taskResults.FirstOrDefault(o => o.idx == item.Key) != null)
                    {
                        item.Value.TranslatedImagesUrl = taskResults.FirstOrDefault(o => o.idx == item.Key)?.result;
                    }
                }
            }
            return true;
        }
        public LanguagesEnum SourceLang
        {
            get { return _SourceLang; }
            set
            {
                if (_SourceLang != value)
                {
                    _SourceLang = value;
                    OnPropertyChanged("SourceLang");
                }
            }
        }

        public LanguagesEnum TargetLang
        {
            get { return _targetLang; }
            set
            {
                if (_targetLang != value)
                {
                    _targetLang = value;
                    OnPropertyChanged("TargetLang");
                }
            }
        }
        /// <summary>
        /// 商品Id
        /// </summary>
        public string ProductId { get; set; }
        /// <summary>
        /// Builds the language groups first, then sets the source language to Chinese. It reloads
        /// AppContext before copying the remaining character count from it, which also sets Frame,
        /// and the deposit model.
        /// </summary>
        public ImagesViewModels(Dictionary<LanguagesEnum, string[]> images, JSON.GTA.API.Contract.ShopType shopType)
        {
            ShopType = shopType;
            ConvertData(images);
            SourceLang = LanguagesEnum.Chinese;
            AppContext.ReadData();
            DeposiotCharacter = AppContext.CharactersRemaining;
            userDepositModelShow = AppContext.staticDepositModelShow;
        }

        /// <summary>
        /// Leaves Data null and ShopType at its default, so the callers must set the properties
        /// they need themselves.
        /// </summary>
        public ImagesViewModels() { }

        ObservableCollection<LanguagesEnum> _languages = new ObservableCollection<LanguagesEnum>();

        /// <summary>
        /// Grows by one id for each task confirmed in SkipTranslateImageUrl; nothing in this class
        /// clears it.
        /// </summary>
        public List<long> TaskIdCollection = new List<long>();

        public ObservableCollection<LanguagesEnum> Languages
        {
            get
            {
                return _languages;
            }

            set
            {
                if (ReferenceEquals(_languages, value) == false)
                {
                    _languages = value;
                    OnPropertyChanged("Languages");
                }
            }
        }

        private void utilities(LanguagesEnum SourceLang)
        {
            //设置当前状态是否等待服务器响应
            IsWaiting = true;
            WaitMessage = "正在翻译......";
            // Runs Initialize through ThreadProxy; Initialize's finally block clears IsWaiting and
            // WaitMessage once all groups are done or an exception escapes.
            ThreadProxy.Execute<LanguagesEnum>(Initialize, SourceLang);
        }
        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="SourceLang"></param>

        public void Initialize(LanguagesEnum SourceLang)
        {
            // Translates every image of each group from SourceLang into that group's TargetLang.
            // Groups are handled one after another: each group's images go to a Multitask together
            // with the value 5, and WaitAll finishes before the next group starts. Each image's
            // outcome is written to its TranslatedImagesUrl.
            try
            {
                foreach (var item in Data)
                {
                    using (Multitask<ImagesData, ImagesData> multitask = new Multitask<ImagesData, ImagesData>(5, item.ImagesDatas.ToArray()
                        , o =>
                        {
                            // A group whose language equals the source is flagged and its images
                            // are returned untouched, so no service call is made for it.
                            if (SourceLang == item.TargetLang)
                            {
                                item.IsLanguageEqual = true;
                                return o;
                            }
                            else
                            {
                                item.IsLanguageEqual = false;

                            }
                            string TranslatedImagesUrl = null;
                            try
                            {
                                TranslatedImagesUrl = BLL.AlitranslateBLL.CreateInstance().Imagetranslate(o.InitialImagesUrl, SourceLang, item.TargetLang);
                            }
                            catch (Exception ex)
                            {
                                // A failure whose message contains the service's
                                // unsupported-language text records the group's language in
                                // Languages once and hides the group. Other errors are caught too.
                                // Either way the image's TranslatedImagesUrl is set to null below.
                                if (ex.Message.Contains("语向不支持") && !Languages.Contains(item.TargetLang))
                                {
                                    Languages.Add(item.TargetLang);
                                    item.IsDisplay = false;
                                }
                            }
                            o.TranslatedImagesUrl = TranslatedImagesUrl;
                            return o;
                        }))
                    {
                        multitask.Title = "翻译图片";
                        multitask.WaitAll();
                    }
                }
            }
            finally
            {
                //设置当前状态是否等待服务器响应
                IsWaiting = false;
                WaitMessage = "";
            }
        }

        /// <summary>
        /// 转换为界面数据模型
        /// </summary>
        public void ConvertData(Dictionary<LanguagesEnum, string[]> images)
        {
            // Fixed order for the first groups in Data; languages outside this set are appended
            // afterwards in dictionary enumeration order.
            var LanguagesEnums = new LanguagesEnum[]
            {
                LanguagesEnum.Chinese,
                LanguagesEnum.English,
                LanguagesEnum.Spanish,
                LanguagesEnum.Portugese,
            };

            // Data is replaced before the input is checked, so input that fails the check leaves
            // an empty list and shows a message.
            Data = new List<LanguagesImagesData>();
            if (!images.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage("数据为空");
                return;
            }

            foreach (var targetLang in LanguagesEnums)
            {
                string[] imageUrls;
                // One of the fixed languages becomes a group only if it is present and its array
                // passes the emptiness check. Duplicate URLs are dropped in first-seen order:
                // ["a", "b", "a"] gives two images, a then b.
                if (images.TryGetValue(targetLang, out imageUrls) && imageUrls.IsEmptyAndGreaterThanZero())
                {
                    var list = new ObservableCollection<ImagesData>(imageUrls.Distinct().Select(o => new ImagesData(o)).ToArray());
                    Data.Add(new LanguagesImagesData(targetLang, list));
                }
            }

            foreach (var item in images)
            {
                if (!LanguagesEnums.Contains(item.Key))
                {
                    // Languages outside the fixed set are added without the emptiness check on
                    // their arrays.
                    var list = new ObservableCollection<ImagesData>(item.Value.Distinct().Select(o => new ImagesData(o)).ToArray());
                    Data.Add(new LanguagesImagesData(item.Key, list));
                }
            }
        }

        public void Translation(LanguagesEnum TargetLang)
        {

        }
        /// <summary>
        /// 向阿里图片翻译询问翻译结果
        /// </summary>
        public void TranslateImageUrl()
        {
            // Translates the selected images of the first group from SourceLang to TargetLang, one
            // call per image. A failing call sets that image's TranslatedImagesUrl to null.
            // IsWaiting is set before and cleared afterwards, also when nothing was selected.
            if (Data != null)
            {
                IsWaiting = true;
                var DataImage = Data[0].ImagesDatas.Where(o => o.IsSelected);
                //无选择不处理
                if (!DataImage.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage("请选择需要前往阿里优化的图片");
                }
                else
                {
                    foreach (var DataItem in DataImage)
                    {
                        try
                        {
                            DataItem.TranslatedImagesUrl = BLL.AlitranslateBLL.CreateInstance().Imagetranslate(DataItem.InitialImagesUrl, SourceLang, TargetLang);
                        }
                        catch
                        {
                            DataItem.TranslatedImagesUrl = null;
                        }
                    }
                }

                IsWaiting = false;
            }
        }
    }

    /// <summary>
    /// LanguagesImagesData
    /// 图片语言容器
    /// </summary>
    public class LanguagesImagesData : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private LanguagesEnum _targetLang;

        private ObservableCollection<ImagesData> _ImagesDatas;
        /// <summary>
        /// Set by Initialize when the group's language equals the source language.
        /// </summary>
        bool _isLanguageEqual;
        /// <summary>
        /// Groups start visible; Initialize hides a group whose language the service rejects.
        /// </summary>
        bool _isdisplay = true;
        /// <summary>
        /// Property setters run here before any handler can be attached, so construction raises no
        /// events.
        /// </summary>
        public LanguagesImagesData(LanguagesEnum targetLang, ObservableCollection<ImagesData> imagesDatas)
        {
            this.TargetLang = targetLang;
            this.ImagesDatas = imagesDatas;
        }
        /// <summary>
        /// Leaves ImagesDatas null; a collection must be assigned before SelectChecked is read.
        /// </summary>
        public LanguagesImagesData(LanguagesEnum targetLang)
        {
            this.TargetLang = targetLang;
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public LanguagesEnum TargetLang
        {
            get { return _targetLang; }
            set
            {
                if (_targetLang != value)
                {
                    _targetLang = value;
                    OnPropertyChanged("TargetLang");
                }
            }
        }


        /// <summary>
        /// 获取或设置关联的原始图片
        /// </summary>
        public ObservableCollection<ImagesData> ImagesDatas
        {
            get { return _ImagesDatas; }
            set
            {
                if (ReferenceEquals(_ImagesDatas, value) == false)
                {
                    _ImagesDatas = value;
                    OnPropertyChanged("ImagesDatas");
                }
            }
        }

        /// <summary>
        /// 选择的图片
        /// </summary>
        public ImagesData[] SelectChecked
        {
            get
            {
                // Builds a new array from the current selection on each read; selection changes
                // raise no notification for this property.
                return ImagesDatas.Where(o => o.IsSelected).ToArray();
            }
        }

        /// <summary>
        /// 是否展示
        /// </summary>
        public bool IsDisplay
        {
            get
            {
                return _isdisplay;
            }

            set
            {
                if (_isdisplay != value)
                {
                    _isdisplay = value;
                    OnPropertyChanged("IsDisplay");
                }
            }
        }

        /// <summary>
        /// 指示图片来自和原始图片是否相同
        /// </summary>
        public bool IsLanguageEqual
        {
            get
            {
                return _isLanguageEqual;
            }

            set
            {
                if (_isLanguageEqual != value)
                {
                    _isLanguageEqual = value;
                    OnPropertyChanged("IsLanguageEqual");
                }
            }
        }

    }

    /// <summary>
    /// 图片数据模型
    /// </summary>
    public class ImagesData : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _initialImagesUrl;
        private ImagesDataType _type;
        private string _translatedImagesUrl;
        private bool _isSelected;
        private bool _isSelected1;
        /// <summary>
        /// Derived from Type: the translated URL for Translate and the initial URL for Initial. Any
        /// other Type leaves it unchanged, and each of the setters below recomputes it.
        /// </summary>
        private string _displayUrl;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 获取或设置图片信息来源
        /// </summary>
        public string InitialImagesUrl
        {
            get { return _initialImagesUrl; }
            // Private, so only the constructors set the source URL.
            private set
            {
                if (_initialImagesUrl != value)
                {
                    _initialImagesUrl = value;
                    OnPropertyChanged("InitialImagesUrl");

                    // Runs after the new value is stored, so under Initial DisplayUrl picks up the
                    // new URL.
                    switch (Type)
                    {
                        case ImagesDataType.Translate:
                            DisplayUrl = TranslatedImagesUrl;
                            break;
                        case ImagesDataType.Initial:
                            DisplayUrl = InitialImagesUrl;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public ImagesDataType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");

                    // Switching Type moves DisplayUrl to the matching URL; going from Initial to
                    // Translate shows TranslatedImagesUrl, which is null until a translation is
                    // set.
                    switch (Type)
                    {
                        case ImagesDataType.Translate:
                            DisplayUrl = TranslatedImagesUrl;
                            break;
                        case ImagesDataType.Initial:
                            DisplayUrl = InitialImagesUrl;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置阿里图片翻译优化后图片链接
        /// </summary>
        public string TranslatedImagesUrl
        {
            get { return _translatedImagesUrl; }
            set
            {
                if (_translatedImagesUrl != value)
                {
                    _translatedImagesUrl = value;
                    OnPropertyChanged("TranslatedImagesUrl");

                    // Under Initial, updating the translation leaves DisplayUrl on the initial
                    // URL.
                    switch (Type)
                    {
                        case ImagesDataType.Translate:
                            DisplayUrl = TranslatedImagesUrl;
                            break;
                        case ImagesDataType.Initial:
                            DisplayUrl = InitialImagesUrl;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置选择
        /// </summary>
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
        /// 获取或设置选择
        /// </summary>
        public bool IsSelected1
        {
            get { return _isSelected1; }
            set
            {
                if (_isSelected1 != value)
                {
                    _isSelected1 = value;
                    OnPropertyChanged("IsSelected1");
                }
            }
        }

        /// <summary>
        /// 获取或设置展示图片
        /// </summary>
        public string DisplayUrl
        {
            get { return _displayUrl; }
            set
            {
                if (_displayUrl != value)
                {
                    _displayUrl = value;
                    OnPropertyChanged("DisplayUrl");
                }
            }
        }

        public ImagesData()
        {
        }

        /// <summary>
        /// 下载到本机的文件（没有下载时为空）
        /// </summary>
        public string LocalFilePath { get; set; }

        /// <summary>
        /// 调用方的标记（如白底图库中产品的序号）
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 由页头、正文、页脚得出要处理的图片
        /// </summary>
        public Func<string, string, string, string> Img { get; set; }

        public ImagesData(string url)
        {
            // Only the source URL is set; DisplayUrl follows it only if Type's default value is
            // one of the two handled cases.
            InitialImagesUrl = url;
        }

        public ImagesData(string initialUrl, string translatedUrl)
        {
            InitialImagesUrl = initialUrl;
            // After both setters run, DisplayUrl is assigned the translated URL directly, whatever
            // Type is.
            DisplayUrl = TranslatedImagesUrl = translatedUrl;
        }
        /// <summary>
        /// 用于下载图片
        /// </summary>
        /// <param name="imagesDatas"></param>
        /// <returns></returns>
        public static ImagesData[] DownloadImages(ImagesData[] imagesDatas)
        {
            // Downloads each image's translated URL and saves the bytes in the temp images folder.
            // It then replaces TranslatedImagesUrl with the local path and returns the same array,
            // modified in place. There is no catch, so a failing image stops the loop, and earlier
            // items keep their new local paths.
            if (imagesDatas.IsEmptyAndGreaterThanZero())
            {
                foreach (var imagesData in imagesDatas)
                {
                    // The starting value is always overwritten by ConverterImage's out parameter.
                    FileType fileType = JSON.GTA.Utilities.FileType.JPG;
                    var datas = ConverterImage(JSON.GTA.Utilities.ImageUtility.DownloadImage(imagesData.TranslatedImagesUrl), out fileType);
                    // The name is the MD5 hash of the saved bytes plus the type name as the
                    // extension, such as a hash followed by .JPG, so identical images map to the
                    // same file, which is overwritten.
                    string path = System.IO.Path.Combine(AppUtility.Temp_Images, ImageUtility.GetMD5HashFromFile(datas) + "." + fileType);
                    System.IO.File.WriteAllBytes(path, datas);
                    imagesData.TranslatedImagesUrl = path;
                }
            }
            return imagesDatas;

        }
        /// <summary>
        /// 尝试将原图片转换为JPG 目标图片
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        private static byte[] ConverterImage(byte[] datas, out FileType fileType)
        {
            // GIF and JPG bytes pass through unchanged; any other detected type is converted and
            // reported as JPG, so the result is always one of those two.
            fileType = FileUtility.GetFileType(datas);

            if (fileType != FileType.GIF && fileType != FileType.JPG)
            {
                datas = ImageUtility.ConvertImageFormatTo(datas, FileType.JPG);
                fileType = FileType.JPG;
            }
            return datas;
        }
    }
}
