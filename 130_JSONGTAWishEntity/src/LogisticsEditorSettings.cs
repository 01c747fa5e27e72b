/*
 * Holds the scan-entry logistics options as a serializable object that raises PropertyChanged
 * whenever a property gets a different value, so a settings view can bind to it directly. Every
 * setter compares before assigning, so setting a property to the value it already has raises no
 * event.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 扫描录入物流（126 InputLogistics / ScanningSubmit）的设置：扫描方式、是否打印标签及其模板、
    /// 默认物流方式、打印机。ScanningSubmit 以 JSON 保存、读取。
    /// </summary>
    [Serializable]
    public class LogisticsEditorSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The event's backing field is left out of binary serialization, so the listeners attached
        /// to it are not serialized with the settings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // With no listeners attached, raising the event does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private ScanningOrder _scanningOrderType;
        /// <summary>
        /// 扫描方式
        /// </summary>
        public ScanningOrder ScanningOrderType
        {
            get { return _scanningOrderType; }
            set { if (_scanningOrderType != value) { _scanningOrderType = value; OnPropertyChanged("ScanningOrderType"); } }
        }

        private bool _isPrint;
        /// <summary>
        /// 保存后打印标签
        /// </summary>
        public bool IsPrint
        {
            get { return _isPrint; }
            set { if (_isPrint != value) { _isPrint = value; OnPropertyChanged("IsPrint"); } }
        }

        private string _reportName;
        /// <summary>
        /// 标签模板名称
        /// </summary>
        public string ReportName
        {
            get { return _reportName; }
            set { if (_reportName != value) { _reportName = value; OnPropertyChanged("ReportName"); } }
        }

        private bool _isEnableDefaultLogistics;
        /// <summary>
        /// 使用默认物流方式
        /// </summary>
        public bool IsEnableDefaultLogistics
        {
            get { return _isEnableDefaultLogistics; }
            set { if (_isEnableDefaultLogistics != value) { _isEnableDefaultLogistics = value; OnPropertyChanged("IsEnableDefaultLogistics"); } }
        }

        private string _logisticsService;
        /// <summary>
        /// 默认的物流方式（Wish 物流服务名）
        /// </summary>
        public string LogisticsService
        {
            get { return _logisticsService; }
            set { if (_logisticsService != value) { _logisticsService = value; OnPropertyChanged("LogisticsService"); } }
        }

        private string _printerName;
        /// <summary>
        /// 打印机名称
        /// </summary>
        public string PrinterName
        {
            get { return _printerName; }
            set { if (_printerName != value) { _printerName = value; OnPropertyChanged("PrinterName"); } }
        }
    }
}
