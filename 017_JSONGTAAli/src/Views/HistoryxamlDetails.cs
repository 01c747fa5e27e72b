/*
 * Builds the data behind the history window and writes records to an Excel workbook.
 * HistoryxamlViewModels groups the incoming records first by LanShouPeople and then by
 * LogisticsManager, giving one HistoryxamlData per person with its LogisticsData sub-groups and
 * its flat record list. The public ExportRecord asks for a target file, then hands the private
 * two-argument overload to ThreadProxy.Execute, and CallbackMethod reports the outcome. The
 * private overload builds one column per LanShouPeopleExcelColumn value, and FunPLanShouPeople
 * supplies the Record value each column reads. All three classes raise PropertyChanged only when a
 * property receives a different reference.
 */
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Excel;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.Ali.Views
{
    class HistoryxamlViewModels : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so subscribed handlers are left out if the object is serialized;
        /// the event accessors below add and remove through this field.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private List<HistoryxamlData> _data = new List<HistoryxamlData>();
        public List<HistoryxamlData> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                // Compares references, so replacing the list notifies bindings but adding to the
                // same list does not; the constructor's Add calls therefore raise no notification.
                if (this._data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged("Data");
                }
            }
        }
        /// <summary>
        /// Keeps the full, ungrouped input so the export-all button can write every record.
        /// </summary>
        public List<Record> Records;
        public HistoryxamlViewModels(List<Record> records)
        {
            this.Records = records;
            // Example: records A(p1,m1), B(p1,m2), C(p1,m1) and D(no person,m1) give a p1 row with
            // LogisticsData m1=[A,C] and m2=[B] and Records [A,B,C], plus a fallback-named row
            // holding m1=[D]. GroupBy keeps groups in the order their first record appears and
            // accepts a null key.
            foreach (var peopleGroup in records.GroupBy(o => o.LanShouPeople))
            {
                HistoryxamlData item = new HistoryxamlData(peopleGroup.Key);
                var LgisticsDatas = new List<LogisticsData>();
                foreach (var managerGroup in peopleGroup.GroupBy(o => o.LogisticsManager))
                {
                    LgisticsDatas.Add(new LogisticsData(managerGroup.Key, managerGroup.ToList()));
                }
                item.LogisticsData = LgisticsDatas;
                item.Records = peopleGroup.ToList();
                this.Data.Add(item);


            }

        }

        public void ExportRecord(List<Record> records)
        {
            // The save dialog is shown only when this check passes; otherwise the user just gets a
            // message that there is nothing to export.
            if (records.IsEmptyAndGreaterThanZero())
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                sfd.FilterIndex = 0;
                // Suggests a name of the form Ali_yyyyMMdd_HHmmss built from the current local
                // time.
                sfd.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
                if (sfd.ShowDialog() == true)
                {
                    // The write runs through ThreadProxy rather than inline; CallbackMethod then
                    // receives the outcome and shows either its error message or a success
                    // message.
                    ThreadProxy.Execute(ExportRecord, records, sfd.FileName, CallbackMethod);

                }
            }
            else
                MessageBoxHelper.ShowMessage("导出数据为空");
        }
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            else
                MessageBoxHelper.ShowMessage("导出成功");
        }
        /// <summary>
        /// Creates or overwrites fileName (FileMode.Create), fills a new workbook with the records,
        /// writes it to the stream and closes it; the using block disposes the stream even if
        /// writing throws.
        /// </summary>
        private void ExportRecord(List<Record> records, string fileName)
        {
            // One ExportColumn per value of the LanShouPeopleExcelColumn enum, in enum order, so
            // every enum value becomes a column passed to FunPLanShouPeople.
            var columns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(LanShouPeopleExcelColumn)).Cast<LanShouPeopleExcelColumn>().ToArray()));
            ExportSheet exportsheet = new ExportSheet(ExportDataSource.LanShouPeopleExcelColumn, columns.ToArray());
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {

                // Receives only the extension of the chosen path, such as .xls or .xlsx from the
                // dialog filter.
                IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(fileName));
                Dictionary<string, int> columnDictionary = new Dictionary<string, int>();
                // FunPLanShouPeople is passed as the factory that maps each ExportColumn to a
                // selector over Record rows.
                exportsheet.Export<Record>(workbook, records.ToArray(), ref columnDictionary, FunPLanShouPeople);
                //保存excel  
                workbook.Write(stream);
                workbook.Close();
            }
        }

        /// <summary>
        /// Casts the column's Id to LanShouPeopleExcelColumn and returns a lambda that reads the
        /// matching Record value; a null column throws ArgumentNullException, and an Id with no
        /// case yields null.
        /// </summary>
        private ExcelColumn<Record> FunPLanShouPeople(ExportColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            switch ((LanShouPeopleExcelColumn)column.Id)
            {
                case (LanShouPeopleExcelColumn.快递员运单号):
                    // The first three selectors read through OrderPacketInfo (and ShipOrder for
                    // the order ID), so a record without those objects throws when the selector
                    // runs.
                    return new ExcelColumn<Record>(column, o => o.OrderPacketInfo.TrackingNumber);
                case (LanShouPeopleExcelColumn.订单号):
                    return new ExcelColumn<Record>(column, o => o.OrderPacketInfo.ShipOrder.OrderID);
                case (LanShouPeopleExcelColumn.运单号):
                    return new ExcelColumn<Record>(column, o => o.OrderPacketInfo.PackageCode);

                case (LanShouPeopleExcelColumn.揽收时间):
                    return new ExcelColumn<Record>(column, o => o.ScanningTime);
                case (LanShouPeopleExcelColumn.物流渠道名称):
                    return new ExcelColumn<Record>(column, o => o.LogisticsManagerName);
                case (LanShouPeopleExcelColumn.揽收人名称):
                    return new ExcelColumn<Record>(column, o => o.LanShouPeopleName);

                default:
                    return null;
            }

        }

    }


    public class HistoryxamlData : System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// A null person, which arises for records grouped under a null key, gets the fixed
        /// fallback name instead of causing an exception.
        /// </summary>
        public HistoryxamlData(LanShouPeople lanShouPeople)
        {
            if (lanShouPeople != null)
            {
                Name = lanShouPeople.Name;
            }
            else
                Name = "无揽收人";
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private string _name;
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private List<LogisticsData> _logisticsData;
        public List<LogisticsData> LogisticsData
        {
            get
            {
                return this._logisticsData;
            }
            set
            {
                if (this._logisticsData != value)
                {
                    this._logisticsData = value;
                    this.OnPropertyChanged("LogisticsData");
                }
            }
        }
        private List<Record> _records;
        public List<Record> Records
        {
            get
            {
                return this._records;
            }
            set
            {
                if (this._records != value)
                {
                    this._records = value;
                    this.OnPropertyChanged("Records");
                }
            }
        }
    }
    public class LogisticsData : System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// A null manager likewise gets a fixed fallback name; records is stored as given, not
        /// copied.
        /// </summary>
        public LogisticsData(LogisticsManager LogisticsManager, List<Record> records)
        {
            if (LogisticsManager == null)
                Name = "无物流渠道";
            else
                Name = LogisticsManager.Name;
            this.Records = records;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private string _name;
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }


        private List<Record> _records;
        public List<Record> Records
        {
            get
            {
                return this._records;
            }
            set
            {
                if (this._records != value)
                {
                    this._records = value;
                    this.OnPropertyChanged("Records");
                }
            }
        }
    }


}
