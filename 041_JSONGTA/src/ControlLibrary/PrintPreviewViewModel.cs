/*
 * Builds a paged preview of label records and writes them to an XPS file, either a caller-chosen
 * export path or a temporary file. The constructor validates its input, and Initialize picks a
 * print queue, a paper size and layout from saved settings. The constructor then creates a preview
 * FlowDocument whose page size, padding and column width are bound to this view model.
 * BeginBuildXps opens an XPS collator and runs the build as a chain of SystemIdle dispatcher
 * callbacks. Each lot of ALotCount records gets its own FlowDocument, filled one record per
 * callback, and finished pages are streamed out before the lot is freed. The lot, record and page
 * counters are shared across these callbacks, and IsCancelBuilding is checked between them so a
 * build can stop early.
 */
using System;
using System.Linq;
using System.Printing;
using System.IO.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows;
using System.IO;
using System.Windows.Documents.Serialization;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Threading;
using JSON.GTA.Controls;
using JSON.GTA.Exceptions;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 标签打印预览 ViewModel
    /// </summary>
    internal class PrintPreviewViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private const double CNTOPX_RATIO = 37.79527559055118;
        private const double TopAndBottom = 1.27;
        private const double LeftAndRight = 0.5;
        /// <summary>
        /// Records per lot. LotCount is derived from this, and each lot's FlowDocument is cleared
        /// after its pages are written, so at most this many record blocks are laid out at once.
        /// </summary>
        public const int ALotCount = 50;

        private bool _hasPageNumber = true;
        /// <summary>
        /// The custom-size entry of PaperSizeCollection, kept in a field so its PageSizeChanged
        /// event can be subscribed and saved custom dimensions can be copied into it.
        /// </summary>
        private PaperSize _unknownPaperSize;
        /// <summary>
        /// Stays false until Initialize finishes, so the IsLandscape and PaperSize setters called
        /// during Initialize neither rotate the saved padding nor compute a page size early.
        /// </summary>
        private bool _isInitialized;
        private bool _isLandscape;
        private double _pageWidth;
        private double _pageHeight;
        private PrintQueue _printQueue;
        private PaperSize _paperSize;
        private OutputColor _outputColor;
        private double _columnWidth;
        private bool _isBuilding;
        private bool _isCancelBuilding;
        /// <summary>
        /// Build counters: the lot index, the record index into Datas, the page number across the
        /// whole file, and the page index inside the current lot's paginator.
        /// </summary>
        private int _currentLotIndex;
        private int _currentIndex;
        private int _currentLotBeginIndex;
        private int _currentLotEndIndex;
        private int _currentPageIndex;
        private int _currentLotPageIndex;
        /// <summary>
        /// XPS writing objects, opened by BeginWriteXps and released by EndWriteXps.
        /// </summary>
        private XpsDocument _xpsDocument;
        private XpsDocumentWriter _xpsDocumentWriter;
        private SerializerWriterCollator _serializerWriterCollator;
        /// <summary>
        /// Layout objects for the lot being built, created in BeginBuildXpsByLot and dropped in
        /// EndBuildXpsByLot.
        /// </summary>
        private FlowDocument _flowDocument;
        private DocumentPaginator _paginator;
        private string _xpsFile;
        /// <summary>
        /// True when the caller passed a non-blank path, which then becomes _xpsFile; otherwise
        /// _xpsFile is set to a generated temporary path.
        /// </summary>
        private bool _isExportXpsDocument;

        #endregion

        #region Properties

        /// <summary>
        /// Live preview document whose page size, padding and column width follow this view model
        /// through one-way bindings; it is cleared in Dispose.
        /// </summary>
        public FlowDocument PreviewDocument
        {
            get;
            private set;
        }

        public PrintTemplate PrintTemplate
        {
            get;
            private set;
        }

        /// <summary>
        /// Order matters here: the print queues, paper sizes and saved settings are applied while
        /// _isInitialized is false, so no setter reacts yet, and the flag is set only at the end.
        /// If the saved paper string names a size missing from the collection, PaperSize stays null
        /// until set later.
        /// </summary>
        private void Initialize(DataInfo[] datas, int width)
        {
            ColumnRuleWidth = 3;
            ColumnRuleBrush = Brushes.Black;
            IsColumnWidthFlexible = false;
            ColumnGap = 0;

            OutputColorCollection = new OutputColor[]
            {
                OutputColor.Color,
                OutputColor.Grayscale,
                OutputColor.Monochrome,
            };
            // Any failure while querying the print server shows a message and leaves PrintQueue
            // null instead of aborting construction.
            try
            {
                PrintQueue pq;
                using (LocalPrintServer printServer = new LocalPrintServer())
                {
                    //获取当前服务器的打印队列  
                    PrintQueueCollection = printServer.GetPrintQueues(new EnumeratedPrintQueueTypes[]
                        { EnumeratedPrintQueueTypes.Connections, EnumeratedPrintQueueTypes.Local });
                    // A saved queue name is tried first, by exact match of FullName against the
                    // local and connected queues.
                    if (PrintQueueCollection != null && !string.IsNullOrWhiteSpace(Settings.PrintPreview.Default.PrintQueueFullName))
                    {
                        pq = PrintQueueCollection
                             .FirstOrDefault(item => item.FullName ==
                                Settings.PrintPreview.Default.PrintQueueFullName);
                        if (pq != null)
                        {
                            PrintQueue = pq;
                        }
                    }

                    // Falls back to the server's default queue when there is no saved name or it
                    // no longer matches any queue.
                    if (PrintQueue == null && printServer != null && PrintQueueCollection != null)
                    {
                        PrintQueue = PrintQueueCollection
                            .FirstOrDefault(item => item.FullName ==
                                printServer.DefaultPrintQueue.FullName);
                    }
                }
            }
            catch
            {
                MessageBoxHelper.ShowMessage(lang.NoFindPrinterMessage);
            }

            // The custom entry starts with the same width and height as the A4 entry until saved
            // values overwrite them.
            _unknownPaperSize = new PaperSize(PageMediaSizeName.Unknown, 
                793.7007874015748, 1122.51968503937); // 自定义
            // Editing the custom size while it is selected re-runs CalcPageSize, so the bound
            // preview pages resize.
            _unknownPaperSize.PageSizeChanged += UnknownPaperSize_PageSizeChanged;

            PaperSizeCollection = new PaperSize[]
            {
                new PaperSize( 
                     PageMediaSizeName.ISOA4, 793.7007874015748, 1122.51968503937), // A4 X:210 Y:297 以毫米为单位  X:8.26in，Y:11.69 以英寸为单位
                new PaperSize(
                     PageMediaSizeName.ISOA5, 559.3700787401575, 793.7007874015748), // A5 X:148 Y:210 以毫米为单位
                _unknownPaperSize,
            };

            // Parses the string SaveSettings stored through PaperSize.ToString.
            var paperSize = PaperSize.CreateInstance(Settings.PrintPreview.Default.PaperSize);
            if (paperSize != null)
            {
                // find paper size
                foreach (var ps in PaperSizeCollection)
                {
                    if (ps.PageMediaSizeName == paperSize.PageMediaSizeName)
                    {
                        PaperSize = ps;
                        // The custom entry is shared, so the saved custom width and height are
                        // copied into it instead of replacing it.
                        if (PaperSize.PageMediaSizeName == PageMediaSizeName.Unknown)
                        {
                            // 更新自定义大小
                            PaperSize.Width = paperSize.Width;
                            PaperSize.Height = paperSize.Height;
                        }
                        break;
                    }
                }
            }
            else
            {
                // With nothing parsable saved, the first entry, A4, is chosen.
                PaperSize = PaperSizeCollection.First();
            }
            HasPageNumber = Settings.PrintPreview.Default.HasPageNumber;
            PagePadding = PagePadding.CreateInstance(Settings.PrintPreview.Default.PagePadding);
            // Because _isInitialized is still false, this does not rotate the saved padding, which
            // was stored already oriented for this setting.
            IsLandscape = Settings.PrintPreview.Default.IsLandscape;
            OutputColor = Settings.PrintPreview.Default.OutputColor;

            Datas = datas;
            // CreateBlock later parses PrintTemplate.TemplateStr with XamlReader for every record.
            PrintTemplate.CreateTemplateStr();
            ColumnWidth = width;
            // Ceiling division, for example 120 records give (120 + 49) / 50 = 3 lots, and 0
            // records give 0 lots.
            LotCount = (Datas.Length + ALotCount - 1) / ALotCount;

            _isInitialized = true;
        }

        /// <summary>
        /// Persists the current printer, orientation, colour, padding, paper size and page-number
        /// choice for the next Initialize; any exception is swallowed so a failed save never stops
        /// a build.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                if (PrintQueue != null)
                {
                    Settings.PrintPreview.Default.PrintQueueFullName = PrintQueue.FullName;
                }

                Settings.PrintPreview.Default.IsLandscape = IsLandscape;
                Settings.PrintPreview.Default.OutputColor = OutputColor;

                Settings.PrintPreview.Default.PagePadding = PagePadding.ToString();

                Settings.PrintPreview.Default.PaperSize = PaperSize.ToString();
                Settings.PrintPreview.Default.HasPageNumber = HasPageNumber;
                Settings.PrintPreview.Default.Save();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rotates the four margins a quarter turn when orientation flips, so they stay on the same
        /// paper edges. With Top 1, Right 2, Bottom 3, Left 4, the landscape branch gives Top 2,
        /// Right 3, Bottom 4, Left 1, and the portrait branch turns that back into the original
        /// values.
        /// </summary>
        private void CalcPagePadding()
        {
            if (_isInitialized)
            {
                double temp;
                if (IsLandscape)
                {
                    temp = PagePadding.Right;
                    PagePadding.Right = PagePadding.Bottom;
                    PagePadding.Bottom = PagePadding.Left;
                    PagePadding.Left = PagePadding.Top;
                    PagePadding.Top = temp;
                }
                else
                {
                    temp = PagePadding.Left;
                    PagePadding.Left = PagePadding.Bottom;
                    PagePadding.Bottom = PagePadding.Right;
                    PagePadding.Right = PagePadding.Top;
                    PagePadding.Top = temp;
                }
            }
        }

        /// <summary>
        /// In landscape, width takes PaperSize.MaxValue and height takes MinValue, and in portrait
        /// the other way round. PageSizeChanged is raised after both values are set.
        /// </summary>
        protected void CalcPageSize()
        {
            if (_isInitialized && PaperSize != null)
            {
                if (IsLandscape)
                {
                    PageWidth = PaperSize.MaxValue;
                    PageHeight = PaperSize.MinValue;
                }
                else
                {
                    PageWidth = PaperSize.MinValue;
                    PageHeight = PaperSize.MaxValue;
                }

                if (PageSizeChanged != null)
                {
                    PageSizeChanged(this, EventArgs.Empty);
                }
            }
        }

        private void UnknownPaperSize_PageSizeChanged(object sender, EventArgs e)
        {
            CalcPageSize();
        }

        public PrintTemplateParameter WidthParameter
        {
            get;
            private set;
        }
        public PrintTemplateParameter[] Parameters
        {
            get;
            private set;
        }

        public PaperSize[] PaperSizeCollection
        {
            get;
            private set;
        }

        public PrintQueueCollection PrintQueueCollection
        {
            get;
            private set;
        }

        public OutputColor[] OutputColorCollection
        {
            get;
            private set;
        }

        public PagePadding PagePadding
        {
            get;
            private set;
        }

        /// <summary>
        /// Only a real change proceeds, and it notifies, rotates the padding, then recomputes the
        /// page size. Because rotations happen only on changes, landscape and portrait rotations
        /// always alternate and cancel out.
        /// </summary>
        public bool IsLandscape
        {
            get
            {
                return _isLandscape;
            }
            set
            {
                if (_isLandscape != value)
                {
                    _isLandscape = value;
                    OnPropertyChanged("IsLandscape");
                    CalcPagePadding();
                    CalcPageSize();
                }
            }
        }

        /// <summary>
        /// Derived from IsLandscape with no change notification of its own; SetPrintTicket reads
        /// it.
        /// </summary>
        public PageOrientation PageOrientation
        {
            get
            {
                return IsLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            }
        }

        public double PageWidth
        {
            get
            {
                return _pageWidth;
            }
            private set
            {
                if (_pageWidth != value)
                {
                    _pageWidth = value;
                    OnPropertyChanged("PageWidth");
                }
            }
        }

        public double PageHeight
        {
            get
            {
                return _pageHeight;
            }
            private set
            {
                if (_pageHeight != value)
                {
                    _pageHeight = value;
                    OnPropertyChanged("PageHeight");
                }
            }
        }

        public PrintQueue PrintQueue
        {
            get
            {
                return _printQueue;
            }
            set
            {
                if (_printQueue != value)
                {
                    _printQueue = value;
                    OnPropertyChanged("PrintQueue");
                }
            }
        }

        /// <summary>
        /// Selecting another paper size recomputes PageWidth and PageHeight, which the preview is
        /// bound to.
        /// </summary>
        public PaperSize PaperSize
        {
            get
            {
                return _paperSize;
            }
            set
            {
                if (_paperSize != value)
                {
                    _paperSize = value;
                    OnPropertyChanged("PaperSize");
                    CalcPageSize();
                }
            }
        }

        public OutputColor OutputColor
        {
            get
            {
                return _outputColor;
            }
            set
            {
                if (_outputColor != value)
                {
                    _outputColor = value;
                    OnPropertyChanged("OutputColor");
                }
            }
        }

        public bool HasPageNumber
        {
            get
            {
                return _hasPageNumber;
            }
            set
            {
                if (_hasPageNumber != value)
                {
                    _hasPageNumber = value;
                    OnPropertyChanged("HasPageNumber");
                }
            }
        }

        #endregion

        #region Public Event

        public event EventHandler PageSizeChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Method

        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 文档层面属性

        /// <summary>
        /// These document-level column settings are fixed in Initialize and copied, not bound, into
        /// every FlowDocument that CreateFlowDocument makes.
        /// </summary>
        public double ColumnRuleWidth
        {
            get;
            private set;
        }

        public bool IsColumnWidthFlexible
        {
            get;
            private set;
        }

        public Brush ColumnRuleBrush
        {
            get;
            private set;
        }

        public double ColumnGap
        {
            get;
            private set;
        }

        /// <summary>
        /// Raises change notification because the preview document binds to it, and saving or
        /// resetting the template updates it.
        /// </summary>
        public double ColumnWidth
        {
            get
            {
                return _columnWidth;
            }
            set
            {
                if (_columnWidth != value)
                {
                    _columnWidth = value;
                    OnPropertyChanged("ColumnWidth");
                }
            }
        }

        #endregion

        /// <summary>
        /// Throws ArgumentNullException for a blank title or null data or template, and
        /// ErrorReportTemplateException when the template has no width parameter. Int32.Parse
        /// throws when that parameter's value is not an integer.
        /// </summary>
        public PrintPreviewViewModel(string printTitle, DataInfo[] datas, PrintTemplate printTemplate)
        {
            if (string.IsNullOrWhiteSpace(printTitle))
            {
                throw new ArgumentNullException("printTitle");
            }
            PrintTitle = printTitle;

            if (datas == null)
            {
                throw new ArgumentNullException("datas");
            }

            if (printTemplate == null)
            {
                throw new ArgumentNullException("printTemplate");
            }
            
            PrintTemplate = printTemplate;

            if ( PrintTemplate.WidthParameter == null)
            {
                throw new ErrorReportTemplateException();
            }

            Initialize(datas, Int32.Parse(PrintTemplate.WidthParameter.Value));
            PreviewDocument = CreateFlowDocument(true);
            // This is the first page-size computation that takes effect, since the setters run by
            // Initialize skipped it while _isInitialized was false.
            CalcPageSize();
        }

        ~PrintPreviewViewModel()
        {
            Dispose();
        }

        /// <summary>
        /// Requests cancellation of a running build, which stops at its next dispatcher callback.
        /// It then disposes each queue from PrintQueueCollection with errors ignored, empties the
        /// preview and forces a full collection.
        /// </summary>
        public void Dispose()
        {
            CancelBuildXps();
            if (PrintQueueCollection != null)
            {
                try
                {
                    foreach (var printQueue in PrintQueueCollection)
                    {
                        if (printQueue != null)
                        {
                            printQueue.Dispose();
                        }
                    }
                }
                catch
                {
                }
            }

            if (PreviewDocument != null)
            {
                PreviewDocument.Blocks.Clear();
                PreviewDocument = null;
            }
            Collect();
        }

        #region Data Properties

        /// <summary>
        /// 打印标题
        /// </summary>
        public string PrintTitle
        {
            get;
            private set;
        }

        /// <summary>
        /// 批次数
        /// </summary>
        public int LotCount
        {
            get;
            private set;
        }

        /// <summary>
        /// 打印的数据
        /// </summary>
        /// <remarks>
        /// 应该是数据本身的 ToString() 作为显示。
        /// </remarks>
        public DataInfo[] Datas
        {
            get;
            private set;
        }

        public bool IsBuilding
        {
            get
            {
                return _isBuilding;
            }
            private set
            {
                if (_isBuilding != value)
                {
                    _isBuilding = value;
                    OnPropertyChanged("IsBuilding");
                }
            }
        }

        /// <summary>
        /// Public so the view can stop a build; each build callback checks it before doing more
        /// work.
        /// </summary>
        public bool IsCancelBuilding
        {
            get
            {
                return _isCancelBuilding;
            }
            set
            {
                if (_isCancelBuilding != value)
                {
                    _isCancelBuilding = value;
                    OnPropertyChanged("IsCancelBuilding");
                }
            }
        }

        /// <summary>
        /// 当前打印的批次序号，从第 0 批开始
        /// </summary>
        public int CurrentLotIndex
        {
            get
            {
                return _currentLotIndex;
            }
            // Sets the lot's half-open record range and resets the in-lot page index, and notifies
            // even when the value is unchanged. For 120 records and lot 2, begin is 100 and end is
            // min(120, 150) = 120.
            set
            {
                _currentLotIndex = value;
                OnPropertyChanged("CurrentLotIndex");
                OnPropertyChanged("PrintedCount");
                CurrentLotBeginIndex = CurrentLotIndex * ALotCount;
                CurrentLotEndIndex = Math.Min(Datas.Length, ALotCount * (CurrentLotIndex + 1)); // 左闭右开
                CurrentLotPageIndex = 0;
            }
        }

        /// <summary>
        /// 当前打印序号
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return _currentIndex;
            }
            set
            {
                if (_currentIndex != value)
                {
                    _currentIndex = value;
                    OnPropertyChanged("CurrentIndex");
                }
            }
        }

        public int CurrentLotBeginIndex
        {
            get
            {
                return _currentLotBeginIndex;
            }
            private set
            {
                if (_currentLotBeginIndex != value)
                {
                    _currentLotBeginIndex = value;
                    OnPropertyChanged("CurrentLotBeginIndex");
                }
            }
        }

        public int CurrentLotEndIndex
        {
            get
            {
                return _currentLotEndIndex;
            }
            private set
            {
                if (_currentLotEndIndex != value)
                {
                    _currentLotEndIndex = value;
                    OnPropertyChanged("CurrentLotEndIndex");
                }
            }
        }
        /// <summary>
        /// 当前打印的页码
        /// </summary>
        public int CurrentPageIndex
        {
            get
            {
                return _currentPageIndex;
            }
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    OnPropertyChanged("CurrentPageIndex");
                }
            }
        }

        /// <summary>
        /// 当前批次打印的页码
        /// </summary>
        public int CurrentLotPageIndex
        {
            get
            {
                return _currentLotPageIndex;
            }
            set
            {
                if (_currentLotPageIndex != value)
                {
                    _currentLotPageIndex = value;
                    OnPropertyChanged("CurrentLotPageIndex");
                }
            }
        }

        /// <summary>
        /// Count of records to print; it is read straight from Datas and raises no notifications.
        /// </summary>
        public int Total
        {
            get
            {
                return Datas.Length;
            }
        }
        #endregion

        /// <summary>
        /// A null ticket is ignored. Paper, orientation and colour come from the current choices,
        /// while borderless output and high quality are always set.
        /// </summary>
        public void SetPrintTicket(PrintTicket ticket)
        {
            if (ticket != null)
            {
                ticket.PageMediaSize = PaperSize.PageMediaSize;
                ticket.PageOrientation = PageOrientation;
                ticket.PageBorderless = PageBorderless.Borderless;
                ticket.OutputQuality = OutputQuality.High;
                ticket.OutputColor = OutputColor;
            }
        }

        /// <summary>
        /// Settings are saved on every call, but nothing else happens while a build is already
        /// running. The XPS target is opened before the counters reset. The first lot is queued at
        /// SystemIdle so the UI stays responsive.
        /// </summary>
        public void BeginBuildXps(string xpsFile = null)
        {
            SaveSettings();

            if (!this.IsBuilding)
            {
                _isExportXpsDocument = !String.IsNullOrWhiteSpace(xpsFile);
                if (_isExportXpsDocument)
                {
                    _xpsFile = xpsFile;
                }
                else
                {
                    _xpsFile = null;
                }
                this.BeginWriteXps();

                IsCancelBuilding = false;
                this.IsBuilding = true;
                this.CurrentLotIndex = 0;
                // BuildXpsBySingle reads records from CurrentIndex, and the CurrentLotIndex setter
                // does not reset it, so a value left from an earlier run would skip records.
                this.CurrentIndex = 0; // Important
                this.CurrentPageIndex = 0;
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(this.BeginBuildXpsByLot));
            }
        }

        /// <summary>
        /// Only raises the flag; the running callback chain notices it later, and EndWriteXps then
        /// deletes the partial file.
        /// </summary>
        public void CancelBuildXps()
        {
            if (IsBuilding)
            {
                IsCancelBuilding = true;
            }
        }

        /// <summary>
        /// Closes the file first, then clears the building flag. BuildXpsComplete is raised only
        /// for a run that was not cancelled, and a cancelled run just resets the cancel flag.
        /// </summary>
        private void EndBuildXps()
        {
            this.EndWriteXps();
            Collect();
            
            this.IsBuilding = false;
            if (IsCancelBuilding)
            {
                IsCancelBuilding = false;
            }
            else
            {
                if (BuildXpsComplete != null)
                {
                    BuildXpsComplete(this, new BuildXpsCompleteEventArgs(_xpsFile, _isExportXpsDocument));
                }
            }
        }

        /// <summary>
        /// Each lot uses an unbound document whose page size and padding are fixed from the values
        /// at the start of the lot. The paginator is kept so the per-record step can lay out pages
        /// as blocks are added.
        /// </summary>
        private void BeginBuildXpsByLot()
        {
            this._flowDocument = this.CreateFlowDocument(false);
            this._paginator = ((IDocumentPaginatorSource)this._flowDocument).DocumentPaginator;
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(this.BuildXpsBySingle));
        }

        /// <summary>
        /// The second collection reclaims objects whose finalizers ran during
        /// WaitForPendingFinalizers.
        /// </summary>
        private static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// With isBinding true, the page height, padding, width and column width follow this view
        /// model one-way for the live preview. With false, they are copied once for a build lot.
        /// The column gap, rule and flexibility settings are copied in both cases.
        /// </summary>
        public FlowDocument CreateFlowDocument(bool isBinding)
        {
            var flowDocument = new FlowDocument();
            if (isBinding)
            {
                Binding binding;
                binding = new Binding("PageHeight");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                flowDocument.SetBinding(FlowDocument.PageHeightProperty, binding);

                binding = new Binding("PagePadding.Value");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                flowDocument.SetBinding(FlowDocument.PagePaddingProperty, binding);

                binding = new Binding("PageWidth");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                flowDocument.SetBinding(FlowDocument.PageWidthProperty, binding);

                binding = new Binding("ColumnWidth");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                flowDocument.SetBinding(FlowDocument.ColumnWidthProperty, binding);
            }
            else
            {
                flowDocument.PageHeight = PageHeight;
                flowDocument.PageWidth = PageWidth;
                flowDocument.PagePadding = PagePadding.Value;
                flowDocument.ColumnWidth = ColumnWidth;
            }

            flowDocument.ColumnGap = ColumnGap;
            flowDocument.ColumnRuleBrush = ColumnRuleBrush;
            flowDocument.ColumnRuleWidth = ColumnRuleWidth;
            flowDocument.IsColumnWidthFlexible = IsColumnWidthFlexible;
            return flowDocument;
        }

        /// <summary>
        /// Frees the finished lot's blocks before moving on, then advances the lot, whose setter
        /// recomputes the record range. The next lot is queued only if the build was not cancelled
        /// and lots remain. With zero records, the one lot started by BeginBuildXps adds no blocks
        /// and the build ends here.
        /// </summary>
        private void EndBuildXpsByLot()
        {
            this._flowDocument.Blocks.Clear();
            this._flowDocument = null;
            this._paginator = null;
            Collect();

            this.CurrentLotIndex += 1;
            if (!this.IsCancelBuilding && this.CurrentLotIndex < this.LotCount)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(this.BeginBuildXpsByLot));
            }
            else
            {
                EndBuildXps();
            }
        }

        /// <summary>
        /// Adds at most one record per callback and reschedules itself, so the first while acts as
        /// an if; this keeps the dispatcher free between records. When the lot's records run out or
        /// a cancel is seen, the second loop flushes the pages not yet written.
        /// </summary>
        private void BuildXpsBySingle()
        {
            while (!this.IsCancelBuilding && this.CurrentIndex < CurrentLotEndIndex) // 左闭右开
            {
                this.CreateBlock(this._flowDocument, this.Datas[this.CurrentIndex]);

                // Forces pagination now, so PageCount reflects the block just appended.
                this._paginator.ComputePageCount();
                // A page is written only once the page after the next one exists, so later blocks
                // cannot reflow it. For example, with CurrentLotPageIndex 0, page 0 is written
                // when PageCount reaches 3, and at most one page is written per record.
                if (this._paginator.PageCount > CurrentLotPageIndex + 2)
                {
                    // CurrentLotPageIndex + 1 是下一页，用于判断是否有文档未读，当前文档页数是不准确的
                    WriteXpsPage();
                }
                CurrentIndex += 1;

                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(BuildXpsBySingle));
                return;
            }

            // 打印最后一页
            while (this.CurrentLotPageIndex < this._paginator.PageCount)
            {
                WriteXpsPage();
            }
            this.EndBuildXpsByLot();
        }

        /// <summary>
        /// Writes the paginator page at CurrentLotPageIndex, optionally stamped with
        /// CurrentPageIndex + 1 in Arial 14. The number continues across lots because
        /// CurrentPageIndex is reset only in BeginBuildXps. Each page gets its own ticket carrying
        /// its size, and both page counters then advance.
        /// </summary>
        private void WriteXpsPage()
        {
            using (DocumentPage page = this._paginator.GetPage(CurrentLotPageIndex))
            {
                ContainerVisual documentPageVisual = new ContainerVisual();
                documentPageVisual.Children.Add(page.Visual);
                if (HasPageNumber)
                {
                    DrawingVisual pageNumberVisual = new DrawingVisual();
                    using (DrawingContext dc = pageNumberVisual.RenderOpen())
                    {
                        Typeface t = new Typeface("Arial");
                        FormattedText ft = new FormattedText(
                            (CurrentPageIndex + 1).ToString(),
                            CultureInfo.CurrentCulture, // 无效 
                            FlowDirection.LeftToRight,
                            t, 14, Brushes.Black);
                        dc.DrawText(ft, new Point(0, 0));
                    }

                    // A page wider than it is tall is treated as landscape. The number is rotated
                    // 90 degrees about its origin and shifted right by 16 plus the bottom of its
                    // bounds, so it reads along the turned edge; portrait pages place it at (20,
                    // 16).
                    if (page.Size.Width > page.Size.Height) // 横向打印
                    {
                        pageNumberVisual.Transform = new RotateTransform(90, 0, 0);
                        pageNumberVisual.Offset = new Vector(16 + pageNumberVisual.DescendantBounds.Bottom, 20);
                    }
                    else
                    {
                        pageNumberVisual.Offset = new Vector(20, 16);
                    }

                    documentPageVisual.Children.Add(pageNumberVisual);
                }
                this._serializerWriterCollator.Write(documentPageVisual, new PrintTicket()
                {
                    PageMediaSize = new PageMediaSize(page.Size.Width, page.Size.Height)
                });
            }

            this.CurrentPageIndex += 1;
            this.CurrentLotPageIndex += 1;
        }

        /// <summary>
        /// Without an export path, the file goes to a GUID-named .xps in the temp folder. The
        /// collator uses the same ticket as both document and page defaults, and BeginBatchWrite
        /// pairs with EndBatchWrite in EndWriteXps.
        /// </summary>
        private void BeginWriteXps()
        {
            if (!_isExportXpsDocument)
            {
                _xpsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");
            }

            this._xpsDocument = new XpsDocument(_xpsFile, FileAccess.Write, CompressionOption.Maximum);
            this._xpsDocumentWriter = XpsDocument.CreateXpsDocumentWriter(this._xpsDocument);
            PrintTicket ticket = new PrintTicket();
            this.SetPrintTicket(ticket);
            this._serializerWriterCollator = this._xpsDocumentWriter.CreateVisualsCollator(ticket, ticket);
            this._serializerWriterCollator.BeginBatchWrite();
        }

        /// <summary>
        /// Ends the batch and closes the package before dropping the references. For a cancelled
        /// run, the file is deleted even when it was a caller-chosen export path.
        /// </summary>
        private void EndWriteXps()
        {
            this._serializerWriterCollator.EndBatchWrite();
            this._xpsDocument.Close();
            this._serializerWriterCollator = null;
            this._xpsDocumentWriter = null;
            this._xpsDocument = null;
            Collect();
            if (IsCancelBuilding)
            {
                File.Delete(_xpsFile);
            }
        }

        /// <summary>
        /// Parses the template again for each record so every record gets its own element tree,
        /// then fills its named controls. If the parsed root is not a Block, null is returned. Any
        /// exception from parsing or binding is rethrown as ErrorReportTemplateException.
        /// </summary>
        private Block CreateBlock(DataInfo data)
        {
            try
            {
                Block block = XamlReader.Parse(this.PrintTemplate.TemplateStr) as Block;
                if (block != null)
                {
                    BindingContentControl(block, data);
                    BindingSectionItemsControl(block, data);
                }
                return block;
            }
            catch
            {
                throw new ErrorReportTemplateException();
            }
        }

        /// <summary>
        /// Validates both arguments before appending the record's block to the given document.
        /// </summary>
        public void CreateBlock(FlowDocument flowDocument, DataInfo dataInfo)
        {
            if (dataInfo == null)
            {
                throw new ArgumentNullException("dataInfo");
            }
            if (flowDocument == null)
            {
                throw new ArgumentNullException("flowDocument");
            }
            flowDocument.Blocks.Add(this.CreateBlock(dataInfo));
        }

        /// <summary>
        /// Binds items0, items1 and onward, stopping at the first name that is missing or not a
        /// SectionItemsControl, with at most 100. Each ItemsSource is bound once to the path the
        /// control declares, resolved against the record.
        /// </summary>
        private static void BindingSectionItemsControl(Block block, DataInfo data)
        {
            for (int i = 0; i < 100; i++)
            {
                SectionItemsControl control  = block.FindName("items" + i) as SectionItemsControl;
                if (control == null)
                {
                    break;
                }

                Binding binding = new Binding(control.ItemsSourcePath) { Source = data, Mode = BindingMode.OneTime };
                control.SetBinding(SectionItemsControl.ItemsSourceProperty, binding);
            }
        }

        /// <summary>
        /// Sets the whole record as Content of content0, content1 and onward. A gap ends the scan,
        /// so with content0 and content2 but no content1, only content0 is filled.
        /// </summary>
        private static void BindingContentControl(Block block, DataInfo data)
        {
            for (int i = 0; i < 100; i++)
            {
                ContentControl control = block.FindName("content" + i) as ContentControl;
                if (control == null)
                {
                    break;
                }
                control.Content = data;
            }
        }

        #region  批次打印

        public event EventHandler<BuildXpsCompleteEventArgs> BuildXpsComplete;

        /// <summary>
        /// Carries the written file path and whether it was an explicit export, as opposed to a
        /// temporary file.
        /// </summary>
        public class BuildXpsCompleteEventArgs : EventArgs
        {
            public BuildXpsCompleteEventArgs(string xpsFile, bool isExport)
            {
                XpsFile = xpsFile;
                IsExport = isExport;
            }

            public string XpsFile { get; private set; }

            public bool IsExport { get; private set; }
        }
        #endregion

        #region 打印预览
        private int _previewCount;
        public int PreviewCount
        {
            get
            {
                return this._previewCount;
            }
            set
            {
                if (this._previewCount != value)
                {
                    this._previewCount = value;
                    OnPropertyChanged("PreviewCount");
                }
            }
        }
        #endregion


        #region 保存模板

        /// <summary>
        /// After a successful save, the template's width parameter is parsed again into ColumnWidth
        /// so the bound preview reflows; a failed save leaves the width unchanged.
        /// </summary>
        internal bool SavePrintTemplate()
        {
            if (PrintTemplate.Save())
            {

                ColumnWidth = Int32.Parse(PrintTemplate.WidthParameter.Value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors SavePrintTemplate: after a successful reset, the restored width parameter is
        /// applied to ColumnWidth, and Int32.Parse throws if it is not an integer.
        /// </summary>
        internal bool ResetPrintTemplate()
        {
            if (PrintTemplate.Reset())
            {
                ColumnWidth = Int32.Parse(PrintTemplate.WidthParameter.Value);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
