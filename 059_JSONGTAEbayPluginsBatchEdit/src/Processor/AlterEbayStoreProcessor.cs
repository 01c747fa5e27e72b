/*
 * Batch-edit step that overwrites a long value, a store category ID, with the one the user chose
 * for the shop given at construction. The processor gives the base class an Info argument built
 * from that shop. Info loads store details through StoreBLL whenever a site is picked, holds the
 * chosen category, and reports an empty-value error until one is set. Process then copies that
 * category onto each value and leaves values untouched when none was chosen.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.BatchEditBase;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class AlterEbayStoreProcessor : ProcessorBase<long, AlterEbayStoreProcessor.Info>
    {
        /// <summary>
        /// Shop passed to every Info this processor creates, so each of them reads store data for
        /// the same shop.
        /// </summary>
        private JSON.GTA.Entity.ONLINE_SHOP _currentShop;
        public AlterEbayStoreProcessor(JSON.GTA.Entity.ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }
        public override string Title
        {
            get { return lang.AlterEbayStoreProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterEbayStoreProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {

            return new Info(_currentShop);
        }

        /// <summary>
        /// Replaces the value only when a category was chosen: value 5 with StoreCategoryID 12
        /// returns 12, while value 5 with StoreCategoryID null returns 5 unchanged.
        /// </summary>
        protected override long Process(long value, Info argument)
        {
            if (argument.StoreCategoryID != null)
                value = (long)argument.StoreCategoryID;
            return value;
        }

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private JSON.GTA.Entity.ONLINE_SHOP _currentShop;
            private StoreBLL _storeBLL;
            public Info(JSON.GTA.Entity.ONLINE_SHOP currentShop)
            {
                _currentShop = currentShop;
                // The shop is converted to OnlineShop to get its StoreBLL, which SelectedSiteId
                // reuses for each refresh.
                _storeBLL = StoreBLL.EnsureInstances((JSON.GTA.Entity.OnlineShop)currentShop);
            }
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private int? _selectedSiteId;
            public int? SelectedSiteId
            {
                get { return _selectedSiteId; }
                // Raises PropertyChanged and refreshes store details on every assignment, even
                // when the value is unchanged; the int cast needs a non-null site ID.
                set
                {
                    if (_selectedSiteId != value)
                        _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                    _storeBLL.RefreshStoreDetails((int)_selectedSiteId);
                }
            }




            private long? _storeCategoryID;

            public long? StoreCategoryID
            {
                get { return _storeCategoryID; }
                set
                {
                    if (_storeCategoryID != value)
                        _storeCategoryID = value;
                    OnPropertyChanged("StoreCategoryID");
                }
            }

            #region IDataErrorInfo Members

            /// <summary>
            /// Joins the non-blank messages of the checked columns with newlines, so it becomes
            /// empty once StoreCategoryID has a value.
            /// </summary>
            public string Error
            {
                get
                {
                    var errors = new[]{
                    this["StoreCategoryID"],
                };

                    return string.Join(Environment.NewLine,
                        from e in errors
                        where !string.IsNullOrWhiteSpace(e)
                        select e);
                }
            }

            /// <summary>
            /// Only StoreCategoryID is validated; any other column name returns an empty string,
            /// which means no error.
            /// </summary>
            public string this[string columnName]
            {
                get {
                    switch (columnName)
                    {
                        case "StoreCategoryID":
                            if (StoreCategoryID == null)
                                return lang.EmptyValueMessage;
                            break;
                    }
                    return string.Empty; 
                }
            }

            #endregion
        }

    }
}
