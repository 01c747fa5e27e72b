/*
 * Applies a chosen return policy to the listings of one eBay site in a batch edit. The Info
 * argument holds the site and the policy options the user picks. Choosing a site loads that site's
 * eBay details through EbayBaseDetailsBLL, and the return-policy refund list in those details
 * decides whether a refund option is required. Process copies the five policy fields onto each
 * ReturnProductInfo of the same site that has a ReturnProduct. Validation and the summary text
 * both depend on whether returns are accepted.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class AlterReturnProductProcessor : ProcessorBase<ReturnProductInfo, AlterReturnProductProcessor.Info>
    {
        private OnlineShop _currentShop;

        public AlterReturnProductProcessor(OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title => lang.AlterReturnProductProcessorTitle;

        public override string DataTemplateKey => "AlterReturnProductProcessor";

        /// <summary>
        /// Each argument gets its own Info, which fetches the shop's EbayBaseDetailsBLL instance
        /// when it is constructed.
        /// </summary>
        protected override Info GetArgumentDefault()
        {
            return new Info(_currentShop);
        }

        /// <summary>
        /// Returns the same object; listings on another site, or without a ReturnProduct, pass
        /// through unchanged. All five fields are overwritten together, so options left blank in
        /// Info are copied as blank too.
        /// </summary>
        protected override ReturnProductInfo Process(ReturnProductInfo value, Info argument)
        {
            if (value.SiteId == argument.SelectedSiteId && value.ReturnProduct != null)
            {
                value.ReturnProduct.Description = argument.Description;
                value.ReturnProduct.RefundOption = argument.RefundOption;
                value.ReturnProduct.ReturnsAcceptedOption = argument.ReturnsAcceptedOption;
                value.ReturnProduct.ReturnsWithinOption = argument.ReturnsWithinOption;
                value.ReturnProduct.ShippingCostPaidByOption = argument.ShippingCostPaidByOption;
            }
            return value;
        }

        /// <summary>
        /// 退货政策
        /// </summary>
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Details source for the shop; its Data is read after each refresh.
            /// </summary>
            private EbayBaseDetailsBLL _eBayBaseDetailsBLL;

            public Info(OnlineShop currentShop)
            {
                _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(currentShop);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Nullable so that validation can tell an unchosen site from any real site id.
            /// </summary>
            private int? _selectedSiteId;

            /// <summary>
            /// 选定站点
            /// </summary>
            public int? SelectedSiteId
            {
                get { return _selectedSiteId; }
                // Every assignment, even of the same value, raises the notification, then
                // refreshes the site details for AppContext.CurrentShop and this site, then copies
                // the BLL's Data into EBayDetails. The new value must not be null at this point.
                set
                {
                    if (this._selectedSiteId != value)
                        this._selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                    _eBayBaseDetailsBLL.Refresh(AppContext.CurrentShop, this.SelectedSiteId.Value, false);
                    // EBayDetails is only set here, so it stays null until a site has been chosen.
                    this.EBayDetails = _eBayBaseDetailsBLL.Data;
                }
            }

            private EbayGeteBayDetails _eBayDetails;
            /// <summary>
            /// 站点Item数据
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
            /// Compared with the literal "ReturnsAccepted" in Error and ToString to decide which
            /// other options matter.
            /// </summary>
            private string _returnsAcceptedOption;

            /// <summary>
            /// 买家是否可以退货
            /// </summary>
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

            /// <summary>
            /// 是否退货期限
            /// </summary>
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

            /// <summary>
            /// 退款方式
            /// </summary>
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

            /// <summary>
            /// 退货邮费承担方
            /// </summary>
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
            /// <summary>
            /// 退货设置描述
            /// </summary>
            public string Description
            {
                get
                {
                    return _description;
                }
                set
                {
                    if (_description != value)
                    {
                        _description = value;
                        OnPropertyChanged("Description");
                    }
                }
            }


            /// <summary>
            /// Always checks the site and whether returns are accepted. Only when
            /// ReturnsAcceptedOption is "ReturnsAccepted" does it also require the return period,
            /// who pays return shipping, and the refund method when the site lists at least one
            /// refund option. Example: with ReturnsAccepted on a site with no refund options, four
            /// fields are required, not five. Non-blank messages are joined by line breaks, and an
            /// empty result means valid.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> errors = new List<string>();
                    errors.Add(this["SelectedSiteId"]);
                    errors.Add(this["ReturnsAcceptedOption"]);
                    if (ReturnsAcceptedOption == "ReturnsAccepted")
                    {
                        errors.Add(this["ReturnsWithinOption"]);
                        // Reads EBayDetails, so this branch expects a site to have been chosen
                        // first.
                        if (this.EBayDetails.ReturnPolicyDetails.Refund.Length >= 1)
                        {
                            errors.Add(this["RefundOption"]);
                        }
                        errors.Add(this["ShippingCostPaidByOption"]);
                    }
                    return string.Join(Environment.NewLine, errors.Where(l => !string.IsNullOrWhiteSpace(l)));
                }
            }
            /// <summary>
            /// Gives the empty-value message when the site is unset or the named option is blank;
            /// any other name gives an empty string.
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
                        case "ReturnsAcceptedOption":
                            if (string.IsNullOrWhiteSpace(this.ReturnsAcceptedOption))
                            {
                                return JSON.GTA.Ebay.lang.EmptyValueMessage;
                            }
                            break;
                        case "ReturnsWithinOption":
                            if (string.IsNullOrWhiteSpace(this.ReturnsWithinOption))
                            {
                                return JSON.GTA.Ebay.lang.EmptyValueMessage;
                            }
                            break;
                        case "RefundOption":
                            if (string.IsNullOrWhiteSpace(this.RefundOption))
                            {
                                return JSON.GTA.Ebay.lang.EmptyValueMessage;
                            }
                            break;
                        case "ShippingCostPaidByOption":
                            if (string.IsNullOrWhiteSpace(this.ShippingCostPaidByOption))
                            {
                                return JSON.GTA.Ebay.lang.EmptyValueMessage;
                            }
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Builds a one-line-per-option summary in the same order and under the same conditions
            /// as Error, skipping blank options. The local list holds option values, not errors.
            /// </summary>
            public override string ToString()
            {
                List<string> errors = new List<string>();
                errors.Add(ReturnsAcceptedOption);
                if (ReturnsAcceptedOption == "ReturnsAccepted")
                {
                    errors.Add(this.ReturnsWithinOption);
                    if (this.EBayDetails.ReturnPolicyDetails.Refund.Length >= 1)
                    {
                        errors.Add(this.RefundOption);
                    }
                    errors.Add(this.ShippingCostPaidByOption);
                }
                return string.Join(Environment.NewLine, errors.Where(l => !string.IsNullOrWhiteSpace(l)));
            }
        }
    }
}
