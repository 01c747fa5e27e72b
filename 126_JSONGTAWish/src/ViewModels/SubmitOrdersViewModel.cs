/*
 * Runs a scan-and-submit screen for Wish packages. Each scanned code becomes a DataInfo that looks
 * up its invoice through ThreadProxy, and the collected list can then be weighed, marked and
 * submitted. ScanAndAddCode is the input path. In weighing mode it alternates between reading
 * input as a package code and reading it as the weight of the package scanned last, tracked by
 * AlreadyWeighing. IsWeighing and SelectScanningType are saved to a two-line text file in the Wish
 * settings folder, read back in the constructor and rewritten whenever either value changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    public class SubmitOrdersViewModel : INotifyPropertyChanged
    {
        private OrderBLL _bll;

        /// <summary>
        /// Scanning starts enabled. Datas is always non-null after construction.
        /// </summary>
        public SubmitOrdersViewModel()
        {
            IsScanning = true;
            _bll = OrderBLL.CreateInstance(AppContext.CurrentShop);
            if (Datas == null)
            {
                Datas = new System.Collections.ObjectModel.ObservableCollection<DataInfo>();
            }
            // Any read or parse failure is swallowed and leaves the defaults. An empty file, for
            // example, fails on lines[0].
            if (File.Exists(FilePath()))
            {
                try
                {
                    var lines = File.ReadAllLines(FilePath(), Encoding.UTF8);
                    IsWeighing = Convert.ToBoolean(lines[0]);
                    if (lines.Length > 1)
                    {
                        SelectScanningType = (ScanningType)Enum.Parse(typeof(ScanningType), lines[1]);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// True right after a weight has been taken. The next input is then treated as a package
        /// code rather than another weight.
        /// </summary>
        public bool AlreadyWeighing { get; set; }

        #region property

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

        private bool _isScanning;

        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (_isScanning != value)
                {
                    _isScanning = value;
                    OnPropertyChanged("IsScanning");
                }
            }
        }

        private bool _isWeighing;

        public bool IsWeighing
        {
            get { return _isWeighing; }
            set
            {
                if (_isWeighing != value)
                {
                    _isWeighing = value;
                    OnPropertyChanged("IsWeighing");
                    // The new value is saved immediately, so the choice survives a restart.
                    SaveConfig();
                }
            }
        }

        private IEnumerable<ScanningType> _scanningTypes;

        public IEnumerable<ScanningType> ScanningTypes
        {
            get
            {
                if (_scanningTypes == null)
                {
                    // Built once from every ScanningType value and cached for the list the user
                    // picks from.
                    _scanningTypes = Enum.GetValues(typeof(ScanningType)).Cast<ScanningType>().ToArray();
                }
                return _scanningTypes;
            }
        }

        private ScanningType _selectScanningType;

        public ScanningType SelectScanningType
        {
            get { return _selectScanningType; }
            set
            {
                if (_selectScanningType != value)
                {
                    _selectScanningType = value;
                    OnPropertyChanged("SelectScanningType");
                    SaveConfig();
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<DataInfo> _datas;

        public System.Collections.ObjectModel.ObservableCollection<DataInfo> Datas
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

        private DataInfo _currentData;

        public DataInfo CurrentData
        {
            get { return _currentData; }
            set
            {
                if (_currentData != value)
                {
                    _currentData = value;
                    OnPropertyChanged("CurrentData");
                }
            }
        }

        private string _currentInput;

        public string CurrentInput
        {
            get { return _currentInput; }
            set
            {
                if (_currentInput != value)
                {
                    _currentInput = value;
                    OnPropertyChanged("CurrentInput");
                }
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// NonSerialized keeps the handler list out of binary serialization of the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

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
        #endregion

        /// <summary>
        /// Only entries that finished loading, have an invoice and carry no error message are sent.
        /// If none qualify, nothing is called and IsWaiting stays unchanged.
        /// </summary>
        public void SubmitPackages(DataInfo[] submitData)
        {
            var invoices = new List<WishInvoice>();
            foreach (var invoice in submitData)
            {
                if (String.IsNullOrWhiteSpace(invoice.Message) && !invoice.IsLoading && invoice.Invoice != null)
                {
                    invoices.Add(invoice.Invoice);
                }
            }
            if (invoices.Count != 0)
            {
                IsWaiting = true;
                WaitMessage = "提交....";
                // The BLL call runs through ThreadProxy, and DefaultCallback clears the waiting
                // state when it reports back.
                ThreadProxy.Execute<WishInvoice[]>(_bll.SubmitPackages, invoices.ToArray(), DefaultCallback);
            }
        }

        /// <summary>
        /// Always resets the waiting display first. Only then is any error from the submit shown.
        /// </summary>
        public void DefaultCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            WaitMessage = string.Empty;
            if (result.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// Invoices are copied by position, so entries without an invoice leave a null in their
        /// slot. The array length equals markDatas' length, so AddMark is skipped only when
        /// markDatas is empty.
        /// </summary>
        public void AddMarks(DataInfo[] markDatas, JSON.GTA.API.Contract.MemberMark[] marks)
        {
            var wishInvoices = new WishInvoice[markDatas.Count()];
            for (int i = 0; i < markDatas.Count(); i++)
            {
                if (markDatas[i].Invoice != null)
                {
                    wishInvoices[i] = markDatas[i].Invoice;
                }
            }
            if (wishInvoices.Count() != 0)
            {
                _bll.AddMark(wishInvoices, marks);
            }
        }

        public bool ScanAndAddCode(string input)
        {
            // In package-number mode a leading "W" is removed, so "W123" is looked up as "123".
            if (SelectScanningType == ScanningType.包裹号 && input.IndexOf("W") == 0)
            {
                input = input.Substring(1);
            }
            if (IsWeighing)
            {
                double weight;
                // Input counts as a weight only when the current entry has a loaded invoice, the
                // input parses as a number below 10000, and no weight has been taken since the
                // last scan. For example, "1.25" after a scan sets the weight, while "123456" is
                // too large and is treated as a new code.
                if (CurrentData != null && CurrentData.Invoice != null && double.TryParse(input, out weight) && !AlreadyWeighing && weight < 10000)
                {
                    CurrentData.Invoice.Weight = weight;
                    _bll.UpdatePackageWeight(CurrentData.Invoice.InvoiceSeqID, weight);
                    // Marks the weight as taken. The next input goes to GetPackage, which resets
                    // this flag.
                    AlreadyWeighing = true;
                    return true;
                }
                else
                {
                    // A failed weight attempt clears the flag and treats the input as a new scan.
                    // This also covers a numeric code arriving while the current invoice is still
                    // loading.
                    AlreadyWeighing = false;
                    return GetPackage(input);
                }
            }
            else
            {
                return GetPackage(input);
            }
        }

        public bool GetPackage(string input)
        {
            if (!String.IsNullOrWhiteSpace(input))
            {
                var temps = new List<DataInfo>();
                if (Datas != null)
                {
                    // Only entries whose invoice has loaded with both a package ID and a tracking
                    // number take part in the duplicate check. Entries still loading or not found
                    // are not compared.
                    temps = Datas.Where(p => p.Invoice != null && p.Invoice.PackageID != null && p.Invoice.TrackingNumber != null).ToList();
                }
                // The input is compared with both the package ID and the tracking number, whatever
                // scanning type is selected.
                if (temps != null && temps.Contains(d => d.Invoice.PackageID == input || d.Invoice.TrackingNumber == input))
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(Lang.RepeatTrackingNumber);
                    return false;
                }
                else
                {
                    // The new entry starts its own lookup in its constructor. It becomes
                    // CurrentData, which is the target of the next weight.
                    var dataInfo = new DataInfo(input, SelectScanningType);
                    Datas.Add(dataInfo);
                    CurrentData = dataInfo;
                    return true;
                }
            }
            return false;
        }

        private void SaveConfig()
        {
            // Writes two lines, such as "True" and the enum name, which the constructor reads back
            // by line index.
            var value = IsWeighing + Environment.NewLine + SelectScanningType;
            File.WriteAllText(FilePath(), value);
        }

        private string FilePath()
        {
            // Creates the settings folder on demand. Every call checks for it again.
            string dir = OnlineShop.GetPlatformSettingPath(JSON.GTA.API.Contract.ShopType.Wish);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return Path.Combine(dir, "SubmitOrderIsWeighing.txt");
        }
    }

    /// <summary>
    /// One scanned code and the result of looking up its invoice. IsLoading and Message tell the
    /// view model whether the entry is ready or failed.
    /// </summary>
    public class DataInfo : INotifyPropertyChanged
    {
        public DataInfo(string scanNumber, ScanningType type)
        {
            ScanNumber = scanNumber;
            ScanType = type;
            // The lookup is handed to ThreadProxy, so Invoice is set after construction returns.
            ThreadProxy.Execute(LoadData);
        }


        public void LoadData()
        {
            try
            {
                IsLoading = true;
                WishInvoice invoice;
                // Tracking-number mode searches by tracking number, and package-number mode by
                // package ID. Any other ScanningType leaves Invoice null without a message.
                if (ScanType == ScanningType.运单号)
                {
                    invoice = OrderBLL.CreateInstance(AppContext.CurrentShop).FindForMemoryInvoiceByTracking(ScanNumber);
                    if (invoice != null)
                    {
                        Invoice = invoice;
                        IsLoading = false;
                    }
                    else
                    {
                        IsLoading = false;
                        // "Not found" is thrown so that it goes through the same catch as a lookup
                        // error and ends up in Message.
                        throw new Exception(Lang.NotFoundPackage);
                    }
                }
                if (ScanType == ScanningType.包裹号)
                {
                    invoice = OrderBLL.CreateInstance(AppContext.CurrentShop).FindForMemoryInvoice(ScanNumber);
                    if (invoice != null)
                    {
                        Invoice = invoice;
                        IsLoading = false;
                    }
                    else
                    {
                        IsLoading = false;
                        throw new Exception(Lang.NotFoundPackage);
                    }
                }
            }
            catch (Exception ex)
            {
                // A non-empty Message excludes this entry from SubmitPackages.
                IsLoading = false;
                Message = ex.Message;
                return;
            }
        }

        private string _scanNumber;

        public string ScanNumber
        {
            get { return _scanNumber; }
            set
            {
                if (_scanNumber != value)
                {
                    _scanNumber = value;
                    OnPropertyChanged("ScanNumber");
                }
            }
        }

        public ScanningType ScanType { get; set; }

        private WishInvoice _invoice;

        public WishInvoice Invoice
        {
            get { return _invoice; }
            set
            {
                if (_invoice != value)
                {
                    _invoice = value;
                    OnPropertyChanged("Invoice");
                }
            }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        #region Event

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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
        #endregion
    }
}
