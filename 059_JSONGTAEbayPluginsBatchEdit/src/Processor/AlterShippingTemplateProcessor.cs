/*
 * Assigns one chosen shipping template to each product in a batch. The nested Info is a bindable
 * form used as the argument. Setting a site id filters the ProductBLL shipping templates for the
 * current shop into SupportTemplate, and the user then picks SelectedTemplate. IDataErrorInfo
 * reports an empty site or template. GetArgumentDefault builds a fresh Info for CurrentShop.
 * Process writes the template's sequence id onto the product's shipping details and passes the
 * template to ProductViewModel.ShippingAssignment.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Service.Contract;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class AlterShippingTemplateProcessor : ProcessorBase<EbayItemBusinessProduct, AlterShippingTemplateProcessor.Info>
    {
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            public Info(ONLINE_SHOP currentShop)
            {
                // The BLL is created once per Info from the shop cast to OnlineShop, and each
                // later site change filters its ShippingTemplateData.
                _productBLL = ProductBLL.CreateInstance((JSON.GTA.Entity.OnlineShop)currentShop);
            }

            #region INotifyPropertyChanged接口实现

            private ProductBLL _productBLL;
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            private int? _selectedSiteId;
            public int? SelectedSiteId
            {
                get { return _selectedSiteId; }
                set
                {
                    if (_selectedSiteId != value)
                    {
                        _selectedSiteId = value;
                        OnPropertyChanged("SelectedSiteId");

                        // Filtering runs only when the id actually changes, and assigning the new
                        // array raises SupportTemplate's own change notification too.
                        SupportTemplate = _productBLL.ShippingTemplateData.Where(s => s.Site.SiteID == value).ToArray();
                    }
                }
            }

            private ShipPingTemplate[] _supportTemplate;
            public ShipPingTemplate[] SupportTemplate
            {
                get { return _supportTemplate; }
                set
                {
                    if (_supportTemplate != value)
                    {
                        _supportTemplate = value;
                        OnPropertyChanged("SupportTemplate");
                    }
                }
            }

            private ShipPingTemplate _selectedTemplate;
            public ShipPingTemplate SelectedTemplate
            {
                get { return _selectedTemplate; }
                set
                {
                    if (_selectedTemplate != value)
                    {
                        _selectedTemplate = value;
                        OnPropertyChanged("SelectedTemplate");
                    }
                }
            }

            #region IDataErrorInfo接口实现

            public string Error
            {
                get
                {
                    // Both field checks run, and only the non-blank messages are joined by new
                    // lines, so with a site and a template set the result is an empty string.
                    string[] error = new string[] { this["SelectedSiteId"], this["SelectedTemplate"] };
                    return string.Join(Environment.NewLine, error.Where(str => !string.IsNullOrWhiteSpace(str)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SelectedSiteId":
                            if (!SelectedSiteId.HasValue)
                            {
                                return lang.EmptyValueMessage;
                            }
                            break;
                        case "SelectedTemplate":
                            if (SelectedTemplate == null)
                            {
                                return lang.EmptyValueMessage;
                            }
                            break;
                    }
                    // Valid fields and unknown column names both fall through to an empty string,
                    // which means no error.
                    return string.Empty;
                }
            }

            #endregion
        }

        private ONLINE_SHOP _currentShop;
        public ONLINE_SHOP CurrentShop
        {
            get { return _currentShop; }
            private set { _currentShop = value; }
        }

        public AlterShippingTemplateProcessor(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public override string Title
        {
            get { return lang.UseTemplate; }
        }

        public override string DataTemplateKey
        {
            get { return "ShippingTemplateProcessor"; }
        }

        /// <summary>
        /// Each default argument gets its own Info, and so its own ProductBLL for the current shop.
        /// </summary>
        protected override Info GetArgumentDefault()
        {
            return new Info(CurrentShop);
        }

        protected override EbayItemBusinessProduct Process(EbayItemBusinessProduct value, Info argument)
        {
            // The template id is stored first, then ShippingAssignment gets the template and the
            // same product with two null arguments. The product is changed in place and the same
            // instance is returned.
            value.ShippingDetails.TemplateID = argument.SelectedTemplate.TemplateSeqID;
            ProductViewModel.ShippingAssignment(argument.SelectedTemplate, value, null, null);

            return value;
        }
    }
}
