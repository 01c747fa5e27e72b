/*
 * Backs an editable freight template. The constructor copies the name, member id, sequence id and
 * item rows from an optional LogisticsFreight. The bindable properties raise PropertyChanged when
 * their values change. Save packs the current name, rows and sequence id into a new
 * LogisticsFreight and hands it to the template business layer. Name is validated through
 * IDataErrorInfo, so a binding can show its messages before Save is called.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Logistics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.ViewModels
{
    public class CustomFreightViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
         /// <summary>
         /// The attribute applies to the handler field, so subscribers are not carried along if the
         /// object is serialized.
         /// </summary>
         [NonSerialized]
          
        private PropertyChangedEventHandler _propertyChanged;
        QuickTemplateBLL templateBLL;
        /// <summary>
        /// Subscriptions are kept by hand in _propertyChanged; Combine and Remove return new
        /// delegates, so the field is reassigned on every add and remove.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged = Delegate.Combine(this._propertyChanged, value) as PropertyChangedEventHandler;
            }
            remove
            {
                this._propertyChanged = Delegate.Remove(this._propertyChanged, value) as PropertyChangedEventHandler;
            }
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and the raise is skipped.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A null argument leaves an empty row collection, a null Name and zero ids; otherwise the
        /// rows are copied into a fresh ObservableCollection, so adding or removing rows here
        /// leaves the source array unchanged.
        /// </summary>
        public CustomFreightViewModel(LogisticsFreight freights) {
            this.templateBLL = QuickTemplateBLL.CreateInstances();
            this.FreightDatas = new ObservableCollection<LogisticsFreightItem>();
            if (freights != null)
            {
                this.Name = freights.Name;
                this.MemberId = freights.MemberId;
                this.SeqId = freights.SeqId;
                this.FreightDatas = new ObservableCollection<LogisticsFreightItem>(freights.LogisticsFreightItems);
            }
        }

        public int SeqId { get; private set; }
        private int _memberId;
        public int MemberId
        {
            get { return this._memberId; }
            set
            {
                // Each setter in this class raises PropertyChanged only when the new value
                // differs, so assigning the same value twice notifies once.
                if (this._memberId != value)
                {
                    this._memberId = value;
                    this.OnPropertyChanged("MemberId");
                }
            }
        }


        private string _name;
        public string Name
        {
            get
            { return this._name; }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }


        private ObservableCollection<LogisticsFreightItem> _freightDatas;
        public ObservableCollection<LogisticsFreightItem> FreightDatas
        {
            get { return _freightDatas; }
            set
            {
                if (_freightDatas != value)
                {
                    _freightDatas = value;
                    this.OnPropertyChanged("FreightDatas");
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return this._isWaiting; }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return this._waitMessage; }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// 保存模版
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            // A new LogisticsFreight is built from the current state on every call; SeqId is the
            // one given to the constructor, since its setter is private, and the result is
            // whatever SaveFreightData reports.
            return templateBLL.SaveFreightData(new LogisticsFreight() { LogisticsFreightItems = FreightDatas.ToArray(), Name = this.Name, SeqId = SeqId });
        }

        public string Error
        {
            get { return this.GetError(); }
        }

        /// <summary>
        /// Only Name has rules; an empty string means the column is valid. Example: a 100-character
        /// name passes, 101 characters returns the length message, and "   " returns the prompt to
        /// enter a name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Name")
                {
                    if (string.IsNullOrWhiteSpace(Name))
                        return "请输入名称";
                    if (Name.Length > 100)
                        return "名称长度不能超过100";
                }

                return string.Empty;
            }
        }
    }
}
