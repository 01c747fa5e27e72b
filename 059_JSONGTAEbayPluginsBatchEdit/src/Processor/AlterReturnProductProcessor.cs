/*
 * Batch-edit step that applies one return policy to the items listed on a chosen site. Info holds
 * the policy fields bound from the editor. Picking a site refreshes the base eBay details through
 * EbayBaseDetailsBLL and publishes them as EBayDetails, which Error and ToString read to decide
 * whether a refund option applies. Process then copies the five policy fields onto each item's
 * ReturnProduct when the item's site matches the selected one. Because of this, SelectedSiteId
 * must be set before anything reads EBayDetails.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class AlterReturnProductProcessor : ProcessorBase<ReturnProductInfo, AlterReturnProductProcessor.Info>
    {
        /// <summary>
        /// Shop handed to each Info so that its base-detail lookup targets this shop.
        /// </summary>
        private JSON.GTA.Entity.ONLINE_SHOP _currentShop;
        public AlterReturnProductProcessor(JSON.GTA.Entity.ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }
        public override string Title
        {
            get { return lang.AlterReturnProductProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterReturnProductProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {

            return new Info(_currentShop);
        }

        /// <summary>
        /// Mutates and returns the same object. An item whose SiteId equals SelectedSiteId and that
        /// has a ReturnProduct gets all five fields overwritten, blank ones included. An item from
        /// another site, or one with no ReturnProduct, comes back unchanged.
        /// </summary>
        protected override ReturnProductInfo Process(ReturnProductInfo value, Info argument)
        {
            if (value.SiteId == argument.SelectedSiteId && value.ReturnProduct!=null)
            {
                value.ReturnProduct.Description = argument.Description;
                value.ReturnProduct.RefundOption = argument.RefundOption;
                value.ReturnProduct.ReturnsAcceptedOption = argument.ReturnsAcceptedOption;
                value.ReturnProduct.ReturnsWithinOption = argument.ReturnsWithinOption;
                value.ReturnProduct.ShippingCostPaidByOption = argument.ShippingCostPaidByOption;
            }
            return value;
        }

        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            private EbayBaseDetailsBLL _eBayBaseDetailsBLL;
            public Info(JSON.GTA.Entity.ONLINE_SHOP currentShop)
            {
                // Gets the EbayBaseDetailsBLL for the constructor's shop; each later refresh goes
                // through this instance.
                _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances((JSON.GTA.Entity.OnlineShop)currentShop);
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
                // Runs the refresh on every assignment, even an unchanged one, and then copies the
                // BLL's Data into EBayDetails; the int cast needs a non-null site ID.
                set
                {
                    if (_selectedSiteId != value)
                        _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                    //refresh base details of the site
                    _eBayBaseDetailsBLL.Refresh(JSON.GTA.AppContext.CurrentShop, (int)SelectedSiteId, false);
                    EBayDetails = _eBayBaseDetailsBLL.Data;
                }
            }





            private EbayGeteBayDetails _eBayDetails;

            /// <summary>
            /// Set only from SelectedSiteId; it raises PropertyChanged only when a different object
            /// is assigned, so listeners are told only when the refreshed data is a new instance.
            /// </summary>
            public EbayGeteBayDetails EBayDetails
            {
                get { return _eBayDetails; }
                private set
                {
                    if (_eBayDetails != value)
                    {
                        _eBayDetails = value;
                        OnPropertyChanged("EBayDetails");
                    }
                }
            }


            /// <summary>
            /// Compared with the literal "ReturnsAccepted" in Error and ToString; that value makes
            /// the within, refund and shipping-cost fields take part.
            /// </summary>
            private string _returnsAcceptedOption;
            public string ReturnsAcceptedOption
            {
                get { return _returnsAcceptedOption; }
                set
                {
                    if (_returnsAcceptedOption != value)
                    {
                        _returnsAcceptedOption = value;
                        OnPropertyChanged("ReturnsAcceptedOption");
                    }
                }
            }

            private string _returnsWithinOption;
            public string ReturnsWithinOption
            {
                get { return _returnsWithinOption; }
                set
                {
                    if (_returnsWithinOption != value)
                    {
                        _returnsWithinOption = value;
                        OnPropertyChanged("ReturnsWithinOption");
                    }
                }
            }


            private string _refundOption;
            public string RefundOption
            {
                get { return _refundOption; }
                set
                {
                    if (_refundOption != value)
                    {
                        _refundOption = value;
                        OnPropertyChanged("RefundOption");
                    }
                }
            }


            private string _shippingCostPaidByOption;
            public string ShippingCostPaidByOption
            {
                get { return _shippingCostPaidByOption; }
                set
                {
                    if (_shippingCostPaidByOption != value)
                    {
                        _shippingCostPaidByOption = value;
                        OnPropertyChanged("ShippingCostPaidByOption");
                    }
                }
            }

            private string _description;
            public string Description
            {
                get { return _description; }
                set
                {
                    if (_description != value)
                    {
                        _description = value;
                        OnPropertyChanged("Description");
                    }
                }
            }


            #region IDataErrorInfo Members

            /// <summary>
            /// Always checks SelectedSiteId and ReturnsAcceptedOption. When ReturnsAcceptedOption
            /// is "ReturnsAccepted", it also checks ReturnsWithinOption and
            /// ShippingCostPaidByOption, and it checks RefundOption only if the site's refund list
            /// is non-empty. For example, a site with no refund entries and a blank RefundOption
            /// yields no refund message. Blank messages are dropped before the newline join.
            /// </summary>
            public string Error
            {
                get
                {
                    var strs = new List<string> { this["SelectedSiteId"],
                        this["ReturnsAcceptedOption"],
                    };
                    if (ReturnsAcceptedOption == "ReturnsAccepted")
                    {
                            strs.Add( this["ReturnsWithinOption"]);
                        // Reads EBayDetails, so this path needs a site to have been selected
                        // first.
                        if(EBayDetails.ReturnPolicyDetails.Refund.Length>0)
                        strs.Add( this["RefundOption"]);
                            strs.Add(this["ShippingCostPaidByOption"]);
                    }

                    return string.Join(Environment.NewLine,
                        from l in strs
                        where !string.IsNullOrWhiteSpace(l)
                        select l);
                }
            }

            /// <summary>
            /// Any unlisted column, Description included, returns an empty string, so a description
            /// is never required.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SelectedSiteId":
                            if (SelectedSiteId == null)
                                return lang.EmptyValueMessage;
                            break;
                        case "ReturnsAcceptedOption":
                            if (string.IsNullOrWhiteSpace(ReturnsAcceptedOption))
                                return lang.EmptyValueMessage;
                            break;
                        case "ReturnsWithinOption":
                            if (string.IsNullOrWhiteSpace(ReturnsWithinOption))
                                return lang.EmptyValueMessage;
                            break;
                        case "RefundOption":
                            if (string.IsNullOrWhiteSpace(RefundOption))
                                return lang.EmptyValueMessage;
                            break;
                        case "ShippingCostPaidByOption":
                            if (string.IsNullOrWhiteSpace(ShippingCostPaidByOption))
                                return lang.EmptyValueMessage;
                            break;
                    }
                    return string.Empty;
                }
            }

            #endregion
            /// <summary>
            /// Builds the same conditional set of fields as Error, but from the values themselves,
            /// one per line with blank ones left out; for example, any option other than
            /// "ReturnsAccepted" prints just that option.
            /// </summary>
            public override string ToString()
            {
                var strs = new List<string> {
                        ReturnsAcceptedOption
                    };
                if (ReturnsAcceptedOption == "ReturnsAccepted")
                {
                    strs.Add(ReturnsWithinOption);
                    if (EBayDetails.ReturnPolicyDetails.Refund.Length>0)
                        strs.Add(RefundOption);
                    strs.Add(ShippingCostPaidByOption);
                }

                return string.Join(Environment.NewLine,
                    from l in strs
                    where !string.IsNullOrWhiteSpace(l)
                    select l);
            }
        }
    }
}
