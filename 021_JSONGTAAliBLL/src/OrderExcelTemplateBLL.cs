/*
 * Keeps two bindable lists of Excel template records: one loaded for the current shop through
 * ExcelTemplate.RefreshByShop, the other through ExcelTemplate.GetByShop. A single lazily created
 * instance loads both when it is built. Each list gets an empty ExcelTemplateInfo placed first,
 * and replacing a list raises PropertyChanged so bound views refresh. Calling Init or InitMs again
 * rebuilds the matching list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    public class OrderExcelTemplateBLL : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// The backing delegate is marked non-serialized so subscribers are not carried along if
        /// this object is serialized.
        /// </summary>
        [field: System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                var handler = _propertyChanged;
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private static OrderExcelTemplateBLL _current;

        //商品编辑模板
        private ObservableCollection<ExcelTemplateInfo> _msExcelTemplates;

        //商品发布模板
        private ObservableCollection<ExcelTemplateInfo> _excelTemplates;


        public static OrderExcelTemplateBLL Current
        {
            // Created on first access, which also loads both lists; later reads return the same
            // instance.
            get { return _current ?? (_current = new OrderExcelTemplateBLL()); }
        }

        private OrderExcelTemplateBLL()
        {
            Init();
            InitMs();
        }

        public void Init()
        {
            IList<ExcelTemplateInfo> list = ExcelTemplate.RefreshByShop(CurrentShop);
            // An empty ExcelTemplateInfo goes in at index 0, so the loaded templates start at
            // index 1.
            list.Insert(0, new ExcelTemplateInfo());
            ExcelTemplates = new ObservableCollection<ExcelTemplateInfo>(list);
        }

        public void InitMs()
        {
            // ToList gives a list the blank entry can be inserted into, as Init does.
            var templates = ExcelTemplate.GetByShop().ToList();
            templates.Insert(0, new ExcelTemplateInfo());
            MSExcelTemplates = new ObservableCollection<ExcelTemplateInfo>(templates);
        }

        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop
        {
            get
            {
                // Read on every access, so Init uses whichever shop is current at the moment it is
                // called.
                return AppContext.CurrentShop;
            }
        }

        /// <summary>
        /// 商品编辑模板
        /// </summary>
        public ObservableCollection<ExcelTemplateInfo> MSExcelTemplates
        {
            get { return _msExcelTemplates; }
            set
            {
                // Compares references: assigning the same collection raises nothing, while Init
                // and InitMs always build a new one and so always notify.
                if (_msExcelTemplates != value)
                {
                    _msExcelTemplates = value;
                    OnPropertyChanged("MSExcelTemplates");
                }
            }
        }

        /// <summary>
        /// 商品发布模板
        /// </summary>
        public ObservableCollection<ExcelTemplateInfo> ExcelTemplates
        {
            get { return _excelTemplates; }
            set
            {
                if (_excelTemplates != value)
                {
                    _excelTemplates = value;
                    OnPropertyChanged("ExcelTemplates");
                }
            }
        }




    }
}
