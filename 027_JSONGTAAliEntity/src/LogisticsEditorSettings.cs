/*
 * Holds the user's choices for logistics handling: whether to print a label, with which report and
 * printer, which kind of orders to scan, and whether a default logistics service is used. Each
 * property raises PropertyChanged only when its value changes. IDataErrorInfo ties two pairs of
 * settings together. A report name is required only while printing is on, and a positive service
 * id is required only while the default service is enabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流设置对象
    /// </summary>
    [Serializable]
    public class LogisticsEditorSettings : INotifyPropertyChanged, IDataErrorInfo
    {
        #region private bool _isPrint

        private bool _isPrint;
        /// <summary>
        /// 是否打印
        /// </summary>
        public bool IsPrint
        {
            get { return _isPrint; }

            set
            {
                if (this._isPrint != value)
                {
                    _isPrint = value;

                    this.OnPropertyChanged("IsPrint");
                    // ReportName is announced again because its validation depends on IsPrint.
                    // This lets views query the ReportName error again when printing is toggled.
                    this.OnPropertyChanged("ReportName");
                }
            }
        }

        #endregion



        #region private string _reportName

        private string _reportName;

        /// <summary>
        /// 要打印的报表名
        /// </summary>
        public string ReportName
        {
            get { return _reportName; }

            set
            {
                if (this._reportName != value)
                {
                    _reportName = value;

                    this.OnPropertyChanged("ReportName");
                }
            }
        }

        #endregion



        #region private ScanningOrder _scanningOrderType

        private ScanningOrder _scanningOrderType;

        /// <summary>
        /// 扫描何种订单
        /// </summary>
        public ScanningOrder ScanningOrderType
        {
            get { return _scanningOrderType; }

            set
            {
                if (this._scanningOrderType != value)
                {
                    _scanningOrderType = value;

                    this.OnPropertyChanged("ScanningOrderType");
                }
            }
        }

        #endregion



        #region private bool _isEnableDefaultLogistics

        private bool _isEnableDefaultLogistics;

        /// <summary>
        /// 启用默认物流
        /// </summary>
        public bool IsEnableDefaultLogistics
        {
            get { return _isEnableDefaultLogistics; }

            set
            {
                if (this._isEnableDefaultLogistics != value)
                {
                    _isEnableDefaultLogistics = value;

                    this.OnPropertyChanged("IsEnableDefaultLogistics");
                    // The LogisticsServiceId rule depends on this flag, so its error is announced
                    // again whenever the flag changes.
                    this.OnPropertyChanged("LogisticsServiceId");
                }
            }
        }

        #endregion


        #region private int _logisticsServiceId

        private int _logisticsServiceId;

        /// <summary>
        /// 默认使用的物流Id
        /// </summary>
        public int LogisticsServiceId
        {
            get { return _logisticsServiceId; }

            set
            {
                if (this._logisticsServiceId != value)
                {
                    _logisticsServiceId = value;

                    this.OnPropertyChanged("LogisticsServiceId");
                }
            }
        }

        #endregion


        #region private string _printerName

        private string _printerName;

        /// <summary>
        /// 打印机名称
        /// </summary>
        public string PrinterName
        {
            get { return _printerName; }

            set
            {
                if (this._printerName != value)
                {
                    _printerName = value;

                    this.OnPropertyChanged("PrinterName");
                }
            }
        }

        #endregion


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyChangedName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyChangedName));
            }
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                string[] ret = new[]
                                       {
                                           this["LogisticsServiceId"],
                                           this["ReportName"]
                                       };

                // Empty messages are dropped before joining. Error is therefore an empty string
                // when both rules pass and two lines when both fail.
                return string.Join(Environment.NewLine, ret.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "LogisticsServiceId":
                        // A zero or negative id counts as no selection, but only while
                        // IsEnableDefaultLogistics is true. For example, id 0 with the flag off is
                        // valid.
                        if (this.LogisticsServiceId <= 0
                            && this.IsEnableDefaultLogistics)
                        {
                            return "请选择一个默认的物流";
                        }

                        break;

                    case "ReportName":
                        // A whitespace-only name counts as missing. For example, IsPrint true with
                        // a null ReportName returns the message.
                        if (string.IsNullOrWhiteSpace(this.ReportName) && this.IsPrint)
                        {
                            return "请选择一个要打印的标签模版";
                        }
                        break;
                }

                // Any column other than the two checked ones, and any checked column that passes,
                // reports an empty string, meaning no error.
                return string.Empty;
            }
        }

        #endregion
    }
}
