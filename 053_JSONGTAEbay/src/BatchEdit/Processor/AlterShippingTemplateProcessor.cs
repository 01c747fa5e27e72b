/*
 * Applies a chosen shipping template to products in a batch edit. The Info argument filters the
 * shop's shipping templates by the selected site into SupportTemplate, and the user picks
 * SelectedTemplate from that list. Process then writes the template's sequence id onto the
 * product's shipping details and passes the template and product to
 * ProductViewModel.ShippingAssignment. Info is valid only when both a site and a template are set.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class AlterShippingTemplateProcessor : ProcessorBase<EbayItemBusinessProduct, AlterShippingTemplateProcessor.Info>
    {
        public AlterShippingTemplateProcessor(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop
        {
            get; private set;
        }

        public override string Title => lang.UseTemplate;

        public override string DataTemplateKey => "ShippingTemplateProcessor";

        protected override Info GetArgumentDefault()
        {
            return new Info(this.CurrentShop);
        }

        /// <summary>
        /// Writes TemplateID before calling ShippingAssignment, passing null for its last two
        /// parameters. It expects SelectedTemplate and value.ShippingDetails to be set, and returns
        /// the same product.
        /// </summary>
        protected override EbayItemBusinessProduct Process(EbayItemBusinessProduct value, Info argument)
        {
            value.ShippingDetails.TemplateID = argument.SelectedTemplate.TemplateSeqID;
            ViewModel.ProductViewModel.ShippingAssignment(argument.SelectedTemplate, value, null, null);
            return value;
        }

        /// <summary>
        /// 运输设置
        /// </summary>
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private ProductBLL _productBLL;

            /// <summary>
            /// Each Info creates its own ProductBLL for the shop, and that object's
            /// ShippingTemplateData supplies the templates.
            /// </summary>
            public Info(OnlineShop currentShop)
            {
                this._productBLL = ProductBLL.CreateInstance(currentShop);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #region 站点

            private int? _selectedSiteId;

            /// <summary>
            /// 选定站点
            /// </summary>
            public int? SelectedSiteId
            {
                get { return _selectedSiteId; }
                set
                {
                    if (_selectedSiteId != value)
                    {
                        _selectedSiteId = value;
                        OnPropertyChanged("SelectedSiteId");

                        // On a real change, SupportTemplate becomes the templates whose site id
                        // equals the new value, so a null site gives an empty array.
                        // SelectedTemplate is not reset here.
                        this.SupportTemplate = _productBLL.ShippingTemplateData.Where(s => s.Site.SiteID == value).ToArray();
                    }
                }
            }

            #endregion

            #region 运输模板

            private ShipPingTemplate[] _supportTemplate;
            /// <summary>
            /// 支持的运输模板
            /// </summary>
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

            /// <summary>
            /// 选定的运输模板
            /// </summary>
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
            #endregion

            /// <summary>
            /// Joins the non-blank messages for site and template with line breaks; an empty string
            /// means both are set.
            /// </summary>
            public string Error
            {
                get
                {
                    string[] errors = new string[]
                    {
                        this["SelectedSiteId"],
                        this["SelectedTemplate"],
                    };

                    return string.Join(Environment.NewLine, errors.Where(str => !string.IsNullOrWhiteSpace(str)));
                }
            }

            /// <summary>
            /// Returns the empty-value message for an unset site or template, and an empty string
            /// when they are set or for any other name.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SelectedSiteId":
                            if (!this.SelectedSiteId.HasValue)
                            {
                                return JSON.GTA.Ebay.lang.EmptyValueMessage;
                            }
                            break;
                        case "SelectedTemplate":
                            if (this.SelectedTemplate == null)
                            {
                                return JSON.GTA.Ebay.lang.EmptyValueMessage;
                            }
                            break;
                    }
                    return string.Empty;
                }
            }
        }
    }
}
