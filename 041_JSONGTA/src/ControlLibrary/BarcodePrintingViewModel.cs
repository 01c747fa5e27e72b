/*
 * View model behind the barcode template window. It holds the product's display fields, the saved
 * template list (Datas), the template being edited (DisplayData), the wait indicator and the
 * preview sizes. A BarcodePrintingClient obtained in the constructor serves the template list.
 * Load fetches that list in the background, and the window runs Add, Update, Delete and Print
 * through ThreadProxy. Print renders the current template with ItextsharpPdf and copies the result
 * into the chosen file. Notifying setters raise PropertyChanged only when the new value differs,
 * by reference for lists and templates.
 */
using iTextSharp.text.pdf;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    public partial class BarcodePrintingViewModel : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// Excluded from serialization, so subscribed handlers are not carried with a serialized
        /// object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private BarcodePrintingData _data;
        private string _skuCode;
        private string _productName;
        private string _shelves;
        private List<BarcodePrintingData> _datas;
        private BarcodePrintingData _displayData;
        private bool _isWaiting;
        private string _waitMessage;
        private double _actualWidth;
        private double _barcodeHeight;

        //操作
        private BarcodePrintingClient _client;
        //产品
        private Product _pro;
        //可选纸张大小
        public int[] PaperWidths { get; set; } = new[] { 100, 80, 70, 60, 50, 40, 30 };
        /// <summary>
        /// Fixed option lists. Their auto-property setters raise no change notification.
        /// </summary>
        public int[] PaperHeights { get; set; } = new[] { 100, 70, 60, 50, 40, 30, 20 };
        public int[] BarcodeHeights { get; set; } = new int[] { 70, 60, 45, 35, 20 };
        public int[] FontSizes { get; set; } = new[] { 20, 17, 13, 11, 10, 8, 6, 5 };
        public int[] Count { get; set; } = new[] { 1, 2, 3, 4, 5 };

        /// <summary>
        /// The setter compares references, so only a new list notifies the view. The window
        /// therefore assigns a fresh list rather than changing this one.
        /// </summary>
        public List<String> ColumnCounts
        {
            get { return _columnCounts; }
            set
            {
                if (this._columnCounts != value)
                {
                    this._columnCounts = value;
                    this.OnPropertyChanged("ColumnCounts");
                }
            }
        }
        public List<String> RowCounts
        {
            get { return _rowCounts; }
            set
            {
                if (this._rowCounts != value)
                {
                    this._rowCounts = value;
                    this.OnPropertyChanged("RowCounts");
                }
            }
        }
        public BarcodePrintingData Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (this._data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged("Data");
                }
            }
        }

        public string SkuCode
        {
            get
            {
                return _skuCode;
            }
            set
            {
                if (this._skuCode != value)
                {
                    this._skuCode = value;
                    this.OnPropertyChanged("SkuCode");
                }
            }
        }

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                if (this._productName != value)
                {
                    this._productName = value;
                    this.OnPropertyChanged("ProductName");
                }
            }
        }

        public string Shelves
        {
            get
            {
                return _shelves;
            }
            set
            {
                if (this._shelves != value)
                {
                    this._shelves = value;
                    this.OnPropertyChanged("Shelves");
                }
            }
        }

        public List<BarcodePrintingData> Datas
        {
            get
            {
                return _datas;
            }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }

        /// <summary>
        /// A reference check is used, so assigning a clone from the window always notifies even
        /// when its contents match.
        /// </summary>
        public BarcodePrintingData DisplayData
        {
            get
            {
                return _displayData;
            }
            set
            {
                if (this._displayData != value)
                {
                    this._displayData = value;
                    this.OnPropertyChanged("DisplayData");
                }
            }
        }

        /// <summary>
        /// Turning the flag off also nulls WaitMessage. Callers that then set WaitMessage to ""
        /// change it again and raise a second notification.
        /// </summary>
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
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                    if (!_isWaiting)
                    {
                        this.WaitMessage = null;
                    }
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
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// Captured once when the view model is created; the plain setter raises no notification.
        /// </summary>
        public DateTime CurrentTime { get; set; } = DateTime.Now;

        public double ActualWidth
        {
            get
            {
                return _actualWidth;
            }
            set
            {
                if (_actualWidth != value)
                {
                    _actualWidth = value;
                    this.OnPropertyChanged("ActualWidth");
                }
            }
        }

        public double BarcodeHeight
        {
            get
            {
                return _barcodeHeight;
            }
            set
            {
                if (_barcodeHeight != value)
                {
                    _barcodeHeight = value;
                    this.OnPropertyChanged("BarcodeHeight");
                }
            }
        }

        #endregion
        /// <summary>
        /// Initialized empty so bindings never see null before the first row or column count is
        /// entered.
        /// </summary>
        private List<String> _columnCounts = new List<string>();
        private List<String> _rowCounts = new List<string>();

        /// <summary>
        /// Explicit accessors route subscriptions to _propertyChanged, which OnPropertyChanged
        /// raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Reads Sku, Name and Positions directly, so pro must not be null. DisplayData starts
        /// empty so bindings have a target. Load starts fetching the list before the constructor
        /// returns.
        /// </summary>
        public BarcodePrintingViewModel(Product pro)
        {
            _pro = pro;
            _client = ApiClient.GetBarcodePrintingClient();
            this.SkuCode = pro.Sku;
            this.ProductName = pro.Name;
            this.Shelves = pro.Positions;
            DisplayData = new BarcodePrintingData();
            this.Load();
        }

        /// <summary>
        /// Runs on whatever thread ThreadProxy uses. FileMode.Create overwrites an existing file.
        /// CreatePrint renders from the product and DisplayData, and PdfReader reads its result.
        /// The reader's pages are appended to the new document through PdfCopy, and the nested
        /// using blocks dispose the reader, copy, stream and document in that order.
        /// </summary>
        public void Print(string fileName)
        {
            ItextsharpPdf itextsharp = new ItextsharpPdf();
            using (var document = new iTextSharp.text.Document())
            {
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (PdfCopy copy = new PdfCopy(document, fileStream))
                    {
                        document.Open();
                        using (PdfReader reader = new PdfReader(itextsharp.CreatePrint(_pro, DisplayData)))
                        {
                            copy.AddDocument(reader);
                        }
                    }
                }
            }
            // This question is asked only after the file streams have been disposed.
            if (MessageBoxHelper.ConfirmYesNo("是否打开打印文档？"))
            {
                ProcessHelper.OpenFile(fileName);
            }
        }


        /// <summary>
        /// 加载条码模版
        /// </summary>
        public void Load()
        {
            IsWaiting = true;
            WaitMessage = "正在加载....";
            // GetList runs through ThreadProxy; its result or error is delivered to
            // LoadCallbackMethod.
            ThreadProxy.Execute(_client.GetList, LoadCallbackMethod);
        }

        private void LoadCallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            this.WaitMessage = "";
            if (obj.HasError)
            {
                // The full message is shown here, unlike the window's callback, which keeps only
                // the first line.
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // The as-cast yields null if Result is not a List<BarcodePrintingData>.
                Datas = obj.Result as List<BarcodePrintingData>;
            }
        }

        public void Add(string templateName)
        {
            // Example: a 20-character name shows the notice and keeps the first 15 characters. The
            // name is written to DisplayData first, so the object sent to Add carries it.
            if (templateName.Length > 15)
            {
                MessageBoxHelper.ShowMessage("模版名超过15个字符,已自动截取前15位");
                DisplayData.TemplateName = templateName.Substring(0, 15);
            }
            else
            {
                DisplayData.TemplateName = templateName;
            }
            _client.Add(this.DisplayData);
        }

        public void Delete(BarcodePrintingData barcodePrinting)
        {
            // Only the Id is sent; the rest of the object is not used.
            _client.Delete(barcodePrinting.Id);
        }

        internal void Update()
        {
            // Sends the current DisplayData, whose Id identifies the template being replaced.
            _client.Update(this.DisplayData);
        }
    }
}
