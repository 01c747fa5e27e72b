/*
 * Backs the marketing-watermark editor. The constructor builds a Watermarker over the example
 * image and works on a JSON copy of the watermark being changed or copied. If that watermark
 * already has a style, it opens straight on the edit page and renders a preview. Choosing a style
 * or calling LogImageCreate redraws the preview through ImageCreate, which draws Data onto the
 * reset example image and hands WPF a frozen PNG bitmap. Save stamps the update time and sends
 * Data to the shared WatermarkTemplateDatasBLL as an update or an insert.
 */
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// 新增或修改营销水印：先选样式（SelectIndex 0），再编辑名称、折扣、标志与自定义文字（SelectIndex 1），
    /// 示例图片上预览，保存到服务端
    /// </summary>
    public class AddMarketingWatermarkViewModel : INotifyPropertyChanged
    {
        private readonly WatermarkTemplateDatasBLL _bll;
        private readonly Watermarker _water;
        private readonly bool _isUpdate;

        /// <summary>
        /// exampleImage：预览用的示例图片；updateData：要修改的水印；copyData：以它为底新建
        /// </summary>
        public AddMarketingWatermarkViewModel(string exampleImage, WatermarkPromotion updateData, WatermarkPromotion copyData)
        {
            _bll = WatermarkTemplateDatasBLL.EnsureInstance();
            _water = new Watermarker(exampleImage, null, null);
            // Update versus insert is fixed here: when both updateData and copyData are given,
            // updateData wins and copyData is ignored.
            _isUpdate = updateData != null;
            // A null style list from the BLL becomes empty, so the style picker and the
            // FirstOrDefault lookup below never see null.
            Styles = _bll.StyleDatas ?? new List<MarketingWatermarkStyle>();
            WatermarkPromotion source = updateData ?? copyData;
            // 编辑的是副本：取消时缓存里的水印不变
            Data = source == null ? new WatermarkPromotion() : JsonConvert.DeserializeObject<WatermarkPromotion>(JsonConvert.SerializeObject(source));
            // Guarantees Customs is non-null after construction, whether Data is a new object or
            // the JSON copy.
            if (Data.Customs == null)
                Data.Customs = new Dictionary<int, string>();
            // A copy gets Id 0 and a suffixed name, e.g. copying "Sale" yields "Sale-复制"; Save
            // then inserts because _isUpdate is false.
            if (!_isUpdate && copyData != null)
            {
                Data.Id = 0;
                Data.TempName = copyData.TempName + "-复制";
            }
            // Data reads the chosen style's file path through this delegate on demand, so a later
            // SelectStyle change is seen without touching Data; it yields null while no style is
            // chosen.
            Data.GetStyle = () => SelectStyle == null ? null : SelectStyle.StyleFilePath;
            if (Data.StyleId > 0)
            {
                // 已有样式：直接进入编辑页
                _selectStyle = Styles.FirstOrDefault(o => o.Id == Data.StyleId);
                // Backing fields are set directly, so no change notifications fire during
                // construction; if StyleId matches no entry in Styles, _selectStyle stays null and
                // ImageCreate draws nothing.
                _selectIndex = 1;
                // A non-empty LogoImg selects the image-logo tab (1); otherwise the text-logo tab
                // (0) is selected.
                _logoIndex = string.IsNullOrEmpty(Data.LogoImg) ? 0 : 1;
                ImageCreate(Data);
            }
        }

        #region 绑定的属性
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local before the null check keeps the call valid if the last handler
            // unsubscribes in between.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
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
                    // Ending the wait also clears the message, so stale text does not reappear the
                    // next time IsWaiting turns on.
                    if (!_isWaiting)
                        WaitMessage = null;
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

        public List<MarketingWatermarkStyle> Styles { get; private set; }

        public WatermarkPromotion Data { get; private set; }

        private int _selectIndex;
        /// <summary>
        /// 0：选择样式；1：编辑
        /// </summary>
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                if (_selectIndex != value)
                {
                    _selectIndex = value;
                    OnPropertyChanged("SelectIndex");
                }
            }
        }

        private MarketingWatermarkStyle _selectStyle;
        public MarketingWatermarkStyle SelectStyle
        {
            get { return _selectStyle; }
            set
            {
                if (_selectStyle != value)
                {
                    _selectStyle = value;
                    OnPropertyChanged("SelectStyle");
                    // Each style change redraws the preview; assigning the same style again does
                    // nothing because of the equality check.
                    ImageCreate(Data);
                }
            }
        }

        private int _logoIndex;
        /// <summary>
        /// 0：文字标志；1：图片标志
        /// </summary>
        public int LOGOIndex
        {
            get { return _logoIndex; }
            set
            {
                if (_logoIndex != value)
                {
                    _logoIndex = value;
                    OnPropertyChanged("LOGOIndex");
                }
            }
        }

        private ImageSource _previewImage;
        public ImageSource PreviewImage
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
        #endregion

        /// <summary>
        /// 标志改变后重画预览（LogoImg 在画面上另有绑定，Data 不发通知）
        /// </summary>
        public void LogImageCreate()
        {
            OnPropertyChanged("Data");
            ImageCreate(Data);
        }

        /// <summary>
        /// 在示例图片上画出水印作预览
        /// </summary>
        public void ImageCreate(WatermarkPromotion data)
        {
            // No preview is drawn before a style is chosen, and PreviewImage keeps its previous
            // value.
            if (data == null || SelectStyle == null)
                return;
            // The same Watermarker serves every preview, so it is reset before each draw.
            _water.ResetImage();
            System.Drawing.Image image = _water.DrawWatermark(data, null);
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream at its end; without rewinding, BitmapImage would read
                // nothing.
                stream.Position = 0;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = stream;
                // OnLoad decodes the whole stream during EndInit, which lets the using block
                // dispose the stream right afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                // Freezing makes the bitmap immutable and usable across threads.
                bitmap.Freeze();
                PreviewImage = bitmap;
            }
        }

        /// <summary>
        /// 样式使用次数加一
        /// </summary>
        public bool AddStyleCount(int id)
        {
            return _bll.AddStyleCount(id);
        }

        /// <summary>
        /// 新增或修改，失败时抛出异常
        /// </summary>
        public bool Save()
        {
            Data.Updatetime = DateTime.Now;
            // _isUpdate, fixed in the constructor, chooses Update or Save. A false result becomes
            // an exception, so callers get either true or a throw.
            bool saved = _isUpdate ? _bll.Update(Data) : _bll.Save(Data);
            if (!saved)
                throw new Exception("营销水印模板保存失败");
            return true;
        }
    }
}
