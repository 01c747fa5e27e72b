/*
 * View model for the batch marketing-image dialog. The constructor makes sure a cache folder under
 * the program path exists. It then builds one selected GenerateMarketingModel per product on a
 * worker thread, deriving a square image (GetImage11) and a 3:4 image (GetImage34) from each
 * product's main Image. Both helpers download the image and pad it onto a white canvas with
 * fillImage when it is under the minimum size. They then return the URL unchanged if the ratio
 * already fits, or else a cropped copy in the cache folder. IsWaiting and WaitMessage drive the
 * busy display, and Save sends each row's two processed images to the product business layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Entity;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JSON.GTA.Ali.Views
{
    public class BatchGenerateMarketingViewmodel : INotifyPropertyChanged
    {
        /// <summary>
        /// The handler field is marked NonSerialized, and the custom event accessors below add and
        /// remove handlers on it.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string directoryName;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Product业务逻辑
        /// </summary>
        public Product ProductBLL { get; private set; }

        public BatchGenerateMarketingViewmodel(Ali.Entity.AliProductItem[] products, Product productBLL)
        {
            this.ProductBLL = productBLL;
            // Every padded or cropped JPG goes here under a new GUID name, so generated files
            // never overwrite one another.
            directoryName = Path.Combine(AppUtility.ExecPath, "_cache", "EditImage");
            if (Directory.Exists(this.directoryName) == false)
            {
                Directory.CreateDirectory(this.directoryName);
            }
            // Set before the worker starts; the completion callback clears both whatever the
            // result.
            this.IsWaiting = true;
            this.WaitMessage = "正在加载数据，请稍后...";

            ThreadProxy.Execute(() =>
            {
                this.init(products);
            }, (retult) =>
            {
                this.IsWaiting = false;
                this.WaitMessage = String.Empty;
            });
        }

        private void init(Ali.Entity.AliProductItem[] items)
        {
            // A fresh collection replaces Datas, which raises the change; rows are added with
            // AddForThread because this loop runs on the worker.
            this.Datas = new ObservableCollection<GenerateMarketingModel>();
            int count = 0;

            foreach (var item in items)
            {
                count++;
                // Shows progress such as "3/10"; count advances even for products that fail below.
                this.WaitMessage = string.Format("正在加载数据，请稍后...{0}/{1}", count, items.Length);
                // An exception for one product (download or processing) drops just that row, and
                // the loop goes on, so Datas can hold fewer rows than items.
                try
                {
                    GenerateMarketingModel model = new Ali.Entity.GenerateMarketingModel(item.ID, item.Subject,
                      item.Images.Select(s => s.ImageUri).ToArray());
                    // Both slots start from the product's main Image; the Images list only goes to
                    // the model constructor.
                    model.MarketSourceImage1 = model.MarketSourceimage2 = item.Image;
                    model.MarketImage1 = this.GetImage11(item.Image);
                    model.IsSelect = true;
                    model.MarketImage2 = this.GetImage34(item.Image);
                    this.Datas.AddForThread(model);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the original URL or a local file path. Example: a 600x900 image is padded to
        /// 800x900 and then cropped to 800x800 in a new file. A 1000x1000 image returns the input
        /// URL unchanged.
        /// </summary>
        public string GetImage11(string imageUrl)
        {
            //先下载原始图片
            var bytes = ImageUtility.DownloadImage(imageUrl);
            var size = ImageUtility.GetImageSize(bytes);
            //判断图片尺寸是否小于800*800
            if (size.Width < 800 || size.Height < 800)
            {
                var filePath = Path.Combine(this.directoryName, Guid.NewGuid().ToString() + ".jpg");
                // Each side is raised to at least 800 and larger sides are kept, so padding never
                // shrinks the image.
                this.fillImage(bytes, size.Width < 800 ? 800 : size.Width, size.Height < 800 ? 800 : size.Height, size.Width,
                    size.Height, filePath);
                // The padded file is read back so the later check and crop use its pixels;
                // imageUrl now points at the local file.
                bytes = ImageUtility.DownloadImage(filePath);
                imageUrl = filePath;
                size = ImageUtility.GetImageSize(bytes);
            }

            if (size.Width >= 800 && size.Height >= 800)
            {
                //判断转换后的图片格式是否比率是1:1
                if (size.Width == size.Height)
                {
                    return imageUrl;
                }
                else
                {
                    //然后切割图片
                    int width = new List<int> { size.Width, size.Height }.Min();
                    var filePath = Path.Combine(this.directoryName, Guid.NewGuid().ToString() + ".jpg");
                    ImageUtility.CutForCustom(bytes, filePath, width, width);
                    return filePath;
                }
            }
            // Reached only if the measured size still falls short after padding.
            return null;
        }

        /// <summary>
        /// Example: a 500x500 image is padded to 750x1000, which already passes the ratio check
        /// (1000*3/4 = 750), so the padded file is returned. A 1200x1200 image is cropped to
        /// 900x1200, and a 750x1500 image to 750x1000.
        /// </summary>
        public string GetImage34(string imageUrl)
        {
            //先下载原始图片
            var bytes = ImageUtility.DownloadImage(imageUrl);
            var size = ImageUtility.GetImageSize(bytes);
            //判断图片尺寸是否小于750*1000
            if (size.Width < 750 || size.Height < 1000)
            {
                var filePath = Path.Combine(this.directoryName, Guid.NewGuid().ToString() + ".jpg");
                // The minimum canvas is 750 wide by 1000 high; larger sides are kept.
                this.fillImage(bytes, size.Width < 750 ? 750 : size.Width, size.Height < 1000 ? 1000 : size.Height,
                    size.Width, size.Height, filePath);
                bytes = ImageUtility.DownloadImage(filePath);
                imageUrl = filePath;
                size = ImageUtility.GetImageSize(bytes);
            }

            if (size.Width >= 750 && size.Height >= 1000)
            {
                //判断转换后的图片格式是否比率是3:4
                if (size.Width == (size.Height * 3 / 4))
                {
                    return imageUrl;
                }
                else
                {
                    //然后切割图片
                    var filePath = Path.Combine(this.directoryName, Guid.NewGuid().ToString() + ".jpg");
                    //重新计算宽高
                    int w = 0, h = 0;
                    // When the image is square or wide, the full height is kept and the width is
                    // derived; integer arithmetic gives w = 750 for h = 1001.
                    if (size.Width > size.Height || size.Height == size.Width)
                    {
                        h = size.Height;
                        w = (int)(h * 3 / 4);
                    }
                    else if (size.Height > size.Width)
                    {
                        w = size.Width;
                        h = (int)(w * 4 / 3);
                    }
                    ImageUtility.CutForCustom(bytes, filePath, w, h);
                    return filePath;
                }
            }
            // Reached only if the measured size still falls short after padding.
            return null;
        }

        /// <summary>
        /// 将图片填充物处理
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="sourceWidth"></param>
        /// <param name="sourceHeight"></param>
        /// <param name="path"></param>
        private void fillImage(byte[] datas, int width, int height, int sourceWidth, int sourceHeight, string path)
        {
            //原图填充x
            var padding = (width - sourceWidth);
            //原图填充y
            var paddingy = (height - sourceHeight);
            // The source is centred on a white width x height canvas at its own size. For 600x900
            // into 800x900, padding is 200, so it is drawn at x=100, y=0. With an odd padding,
            // integer halving leaves the extra pixel on the right or bottom.
            using (var memoryStream = new MemoryStream(datas))
            using (var image = System.Drawing.Image.FromStream(memoryStream))
            {
                var size = new System.Drawing.Size(width, height);
                var bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    // The white fill comes first so that the margins not covered by the image end
                    // up white in the JPG.
                    g.FillRectangle(System.Drawing.Brushes.White, 0, 0, size.Width, size.Height);
                    // Drawn at the source size with no scaling; only the canvas grows.
                    g.DrawImage(image, padding / 2, paddingy / 2, sourceWidth, sourceHeight);

                    using (MemoryStream mst = new MemoryStream())
                    {
                        // Encoded as JPG in memory and then copied to path; FileMode.Create
                        // replaces any existing file.
                        bitmap.Save(mst, ImageUtility.GetFormate(FileType.JPG));

                        using (MemoryStream mss = new MemoryStream(mst.ToArray()))
                        using (FileStream fstream = new FileStream(path, FileMode.Create))
                        {
                            mss.WriteTo(fstream);
                        }
                    }
                }

            }



        }




        #region View绑定

        /// <summary>
        /// The setters of IsWaiting, WaitMessage and Datas raise PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        private bool _isWaiting;
        public bool IsWaiting
        {
            get => this._isWaiting;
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
            get => this._waitMessage;
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        private ObservableCollection<GenerateMarketingModel> _datas;
        public ObservableCollection<GenerateMarketingModel> Datas
        {
            get => this._datas;
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        #endregion

        /// <summary>
        /// Called from the worker thread. The 3:4 image goes under "1" and the square image under
        /// "2"; nothing is caught here, so a failing row stops the rows after it.
        /// </summary>
        public void Save(GenerateMarketingModel[] generates)
        {
            int count = 0;
            foreach (var item in generates)
            {
                count++;
                this.WaitMessage = $"正在保存，请稍后...{count}/{generates.Length}";
                this.ProductBLL.UpdateBatchMarktering(item.ProSeqId, new CommonModel("1", item.MarketImage2),
                    new CommonModel("2", item.MarketImage1));
            }
        }
    }
}
