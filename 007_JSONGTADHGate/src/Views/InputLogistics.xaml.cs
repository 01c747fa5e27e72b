/*
 * Lets the user enter or edit a package's logistics data: tracking number, shipping type, remarks
 * and gross weight. When the window is opened with a package it edits that package and the package
 * id is fixed. Otherwise the user types a package id, which is looked up through
 * OrderBLL.FindPackageForMemory, and the package's current values are copied into the editable
 * fields. Save passes the edited fields, together with the package's own logistics company and
 * post account details, to OrderBLL.SetPackage. Save-and-continue then clears the id so the next
 * package can be entered without closing the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate.Views
{
    /// <summary>
    /// InputLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class InputLogistics : BaseWindow
    {
        /// <summary>
        /// The nested view model holds all the form state and serves as the window's DataContext.
        /// </summary>
        private readonly InputLogisticsViewModel _viewModel;

        /// <summary>
        /// Without a package the dialog opens in entry mode, where a package id is typed in.
        /// </summary>
        public InputLogistics() : this(null)
        {
            
        }

        public InputLogistics(DHPackage package)
        {
            InitializeComponent();
            this.DataContext = this._viewModel = new InputLogisticsViewModel(package);
            // When editing, focus goes to the tracking number, because the package id cannot be
            // changed; in entry mode it goes to the package id box.
            if (this._viewModel.IsEdit)
            {
                trackingNumber.Focus();
            }
            else
            {
                packageId.Focus();
            }
        }

        private class InputLogisticsViewModel : INotifyPropertyChanged
        {
            private readonly OrderBLL _orderBLL;

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    this._propertyChanged += value;
                }
                remove
                {
                    this._propertyChanged -= value;
                }
            }

            protected void OnPropertyChanged(String propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public InputLogisticsViewModel(DHPackage package)
            {
                this._orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);
                
                if (package != null)
                {
                    // Sets the backing field rather than going through the PackageId setter, which
                    // would look the package up again through FindPackageForMemory and raise a
                    // notification.
                    this._packageId = package.PackageId;
                    // The Package setter copies the package's current logistics values into the
                    // editable properties.
                    this.Package = package;

                    this.IsEdit = true;
                }
                else
                {
                    this.IsEdit = false;
                }
            }

            private Nullable<long> _packageId;
            /// <summary>
            /// Assignable only in entry mode; in edit mode any assignment, including one from a
            /// binding, throws ArgumentOutOfRangeException. A new non-null id replaces Package with
            /// the lookup result, and null clears Package and every copied field.
            /// </summary>
            public Nullable<long> PackageId
            {
                get
                {
                    return this._packageId;
                }
                set
                {
                    if (!this.IsEdit)
                    {
                        if (this._packageId != value)
                        {
                            this._packageId = value;
                            this.OnPropertyChanged("PackageId");

                            if (this._packageId != null)
                            {
                                this.Package = this._orderBLL.FindPackageForMemory(this._packageId.Value);
                            }
                            else
                            {
                                this.Package = null;
                            }
                        }
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("PackageId");
                    }
                }
            }

            private String _trackingNumber;
            public String TrackingNumber
            {
                get
                {
                    return this._trackingNumber;
                }
                set
                {
                    if (this._trackingNumber != value)
                    {
                        this._trackingNumber = value;
                        this.OnPropertyChanged("TrackingNumber");
                    }
                }
            }

            private String _shippingType;
            public String ShippingType
            {
                get
                {
                    return this._shippingType;
                }
                set
                {
                    if (this._shippingType != value)
                    {
                        this._shippingType = value;
                        this.OnPropertyChanged("ShippingType");
                    }
                }
            }

            private String _shippingRemark;
            public String ShippingRemark
            {
                get
                {
                    return this._shippingRemark;
                }
                set
                {
                    if (this._shippingRemark != value)
                    {
                        this._shippingRemark = value;
                        this.OnPropertyChanged("ShippingRemark");
                    }
                }
            }

            private Nullable<Double> _grossWeight;
            public Nullable<Double> GrossWeight
            {
                get
                {
                    return this._grossWeight;
                }
                set
                {
                    if (this._grossWeight != value)
                    {
                        this._grossWeight = value;
                        this.OnPropertyChanged("GrossWeight");
                    }
                }
            }

            private Nullable<Double> _freight;
            public Nullable<Double> Freight
            {
                get
                {
                    return this._freight;
                }
                set
                {
                    if (this._freight != value)
                    {
                        this._freight = value;
                        this.OnPropertyChanged("Freight");
                    }
                }
            }

            private String _localRemark;
            public String LocalRemark
            {
                get
                {
                    return this._localRemark;
                }
                set
                {
                    if (this._localRemark != value)
                    {
                        this._localRemark = value;
                        this.OnPropertyChanged("LocalRemark");
                    }
                }
            }

            private DHPackage _package;
            /// <summary>
            /// The private setter copies the tracking number, shipping type, shipping remark, gross
            /// weight and local remark from the new package, or sets them all to null when there is
            /// no package.
            /// </summary>
            public DHPackage Package
            {
                get
                {
                    return this._package;
                }
                private set
                {
                    // Reference comparison: assigning the same package instance again does not
                    // overwrite values the user has already edited.
                    if (this._package != value)
                    {
                        this._package = value;
                        this.OnPropertyChanged("Package");

                        if (this.Package != null)
                        {
                            this.TrackingNumber = this.Package.TrackingNumber;
                            this.ShippingType = this.Package.ShippingType;
                            this.ShippingRemark = this.Package.ShippingRemark;
                            this.GrossWeight = this.Package.GrossWeight;
                            this.LocalRemark = this.Package.LocalRemark;
                        }
                        else
                        {
                            this.TrackingNumber = null;
                            this.ShippingType = null;
                            this.ShippingRemark = null;
                            this.GrossWeight = null;
                            this.LocalRemark = null;
                        }
                    }
                }
            }

            public Boolean IsEdit
            {
                get;
                private set;
            }

            /// <summary>
            /// Exposed for binding: continuing to the next package is offered only when entering
            /// new packages, not when editing one.
            /// </summary>
            public Boolean CanContinue
            {
                get
                {
                    return !this.IsEdit;
                }
            }

            /// <summary>
            /// Runs the shipping type refresh for the current shop through ThreadProxy and shows
            /// the error message if the callback's result reports an error.
            /// </summary>
            internal void RefreshShippingTypeList()
            {
                ThreadProxy.Execute(ShippingTypeBLL.Instance.Refresh, this._orderBLL.CurrentShop, result =>
                    {
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                    });
            }

            /// <summary>
            /// Returns true only when SetPackage completes without throwing. If no package is found
            /// it shows InvalidPackageCode, and an exception's message is shown instead of being
            /// rethrown. The logistics company and post account values are passed on unchanged from
            /// the package itself.
            /// </summary>
            internal Boolean SaveSingle()
            {
                if (this.Package != null)
                {
                    try
                    {
                        this._orderBLL.SetPackage(this.Package,
                              this.TrackingNumber,
                              this.ShippingType,
                              this.Package.LogisticsCompany,
                              this.ShippingRemark,
                              this.GrossWeight,
                              this.LocalRemark,
                              this.Package.PostAccountId,
                              this.Package.PostAccountName,
                              this.Package.PostAccountAddress,
                              this.Package.ReturnPostOffice);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.InvalidPackageCode);
                }
                return false;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only after a successful save, so a failed save keeps the user's
            // input for correction.
            if (this._viewModel.SaveSingle())
            {
                this.DialogResult = true;
            }
        }

        private void SaveAndContinue_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.SaveSingle())
            {
                // Clearing the id resets Package and every copied field through the setters, ready
                // for the next package; the PackageId setter accepts this only while IsEdit is
                // false.
                this._viewModel.PackageId = null;
                this.packageId.Focus();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RefreshShippingTypeList_Click(object sender, RoutedEventArgs e)
        {
            this._viewModel.RefreshShippingTypeList();
        }

        internal void RefreshCallback(ThreadProxyCallbackResult result)
        {
            
        }

        /// <summary>
        /// Enter in the package id box is marked handled and moves focus to the next control
        /// instead of being processed by the box itself.
        /// </summary>
        private void packageId_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                this.packageId.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Selects the whole text on focus so that typing replaces the old value instead of adding
        /// to it.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
