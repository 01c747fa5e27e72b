/*
 * Keeps one lazily created instance that loads the Excel templates for the shop taken from
 * AppContext and exposes them as an observable collection, with an extra entry built from null
 * placed first. Init rebuilds the list and assigns it through the ExcelTemplates setter, which
 * raises PropertyChanged so bound views receive the new collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.BLL
{
    public class OrderExcelTemplate : INotifyPropertyChanged
    {
        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }

        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private static OrderExcelTemplate _current;
        public static OrderExcelTemplate Current
        {
            // Created on first read; the private constructor runs Init, so the template list is
            // already loaded when any caller gets the instance.
            get { return _current ?? (_current = new OrderExcelTemplate()); }
        }
        private OrderExcelTemplate()
        {
            Init();
        }
        public void Init()
        {
            var list = ExcelTemplate.RefreshByShop(CurrentShop);
            // Index 0 gets an entry built from null, so the list starts with this extra item ahead
            // of the shop's own templates.
            list.Insert(0, new ExcelTemplateInfo(null));
            ExcelTemplates = new ObservableCollection<ExcelTemplateInfo>(list);
        }
        public OnlineShop CurrentShop
        {
            get
            {
                return AppContext.CurrentShop;
            }
        }
        private ObservableCollection<ExcelTemplateInfo> _excelTemplates;
        public ObservableCollection<ExcelTemplateInfo> ExcelTemplates
        {
            get { return _excelTemplates; }
            set
            {
                // Init always builds a new collection, so each call to it passes this check and
                // raises the notification.
                if (_excelTemplates != value)
                {
                    _excelTemplates = value;
                    OnPropertyChanged("ExcelTemplates");
                }
            }
        }
    }
}
