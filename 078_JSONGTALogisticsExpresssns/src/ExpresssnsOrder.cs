/*
 * Defines the editable data of an Expresssns waybill. ExpresssnsOrder copies the number, weight,
 * receiver and products of a source order in Reset, and exposes each field with change
 * notification. It validates freight way, weight and products through IDataErrorInfo.
 * ExpresssnsProduct turns one source product into a declared item, and MyTypes is the name and
 * value pair used for freight ways. The constructor calls Reset, and calling it again discards
 * edits but leaves FreightWay, ErrorMessage and IsSubmitted as they are.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.Expresssns
{
    /// <summary>
    /// 名称与值
    /// </summary>
    public class MyTypes
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 运单中的一个报关品
    /// </summary>
    public class ExpresssnsProduct
    {
        public ExpresssnsProduct(LogisticsProduct2 product)
        {
            // The English trade name is preferred, and the title is used when it is null or
            // whitespace.
            Name = string.IsNullOrWhiteSpace(product.TradeNameEn) ? product.Title : product.TradeNameEn;
            // Quantities below 1, such as 0 or -2, become 1.
            Quantity = Math.Max(1, product.Quantity);
            // A declared value, when present, wins over the unit price. For example, DeclareValue
            // null and UnitPrice 3.5 give 3.5.
            UnitPrice = product.DeclareValue ?? product.UnitPrice;
            Sku = product.SkuCode;
        }

        public string Name { get; set; }

        public int Quantity { get; set; }

        public double UnitPrice { get; set; }

        public string Sku { get; set; }
    }

    /// <summary>
    /// 创建订单窗口中可编辑的一个运单
    /// </summary>
    public class ExpresssnsOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        public ExpresssnsOrder(LogisticsOrder2 source)
        {
            // Null is rejected here because Reset dereferences Source and Source.Receiver straight
            // away.
            if (source == null)
                throw new ArgumentNullException("source");
            Source = source;
            Reset();
        }

        public LogisticsOrder2 Source { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // PropertyChanged is raised only when the value differs by the default comparer. For
            // MyTypes and the product collection, which do not override Equals here, that is
            // reference equality.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Reset()
        {
            WaybillNumber = Source.Number;
            Weight = Source.DeclareWeight;
            // Package type, status, insurance and reject flag return to fixed defaults, replacing
            // any edits.
            PackageType = PackageTypeEnum.P;
            SystemStatus = SystemStatusEnum.Submit;
            IsInsure = IsInsureEnum.No;
            IsReject = false;
            BuyerFullName = Source.Receiver.Name;
            // A missing country gives a null country id.
            BuyerCountryId = Source.Receiver.Country == null ? null : Source.Receiver.Country.Code;
            BuyerState = Source.Receiver.Province;
            BuyerCity = Source.Receiver.City;
            BuyerZip = Source.Receiver.Postcode;
            BuyerAddress = Source.Receiver.Street;
            // The landline is preferred, and the mobile number is used only when the landline is
            // null or whitespace.
            BuyerPhone = string.IsNullOrWhiteSpace(Source.Receiver.Tel) ? Source.Receiver.Mobile : Source.Receiver.Tel;
            // A null product list becomes an empty collection, which then fails the ContainProduct
            // check.
            ContainProduct = new ObservableCollection<ExpresssnsProduct>((Source.Products ?? Enumerable.Empty<LogisticsProduct2>()).Select(p => new ExpresssnsProduct(p)));
        }

        private string _waybillNumber, _buyerFullName, _buyerCountryId, _buyerState, _buyerCity, _buyerZip, _buyerAddress, _buyerPhone, _errorMessage;
        private double _weight;
        private MyTypes _freightWay;
        private PackageTypeEnum _packageType;
        private SystemStatusEnum _systemStatus;
        private IsInsureEnum _isInsure;
        private bool _isReject, _isSubmitted;
        private ObservableCollection<ExpresssnsProduct> _containProduct;

        public string WaybillNumber { get { return _waybillNumber; } set { Set(ref _waybillNumber, value, "WaybillNumber"); } }
        public double Weight { get { return _weight; } set { Set(ref _weight, value, "Weight"); } }
        public MyTypes FreightWay { get { return _freightWay; } set { Set(ref _freightWay, value, "FreightWay"); } }
        public PackageTypeEnum PackageType { get { return _packageType; } set { Set(ref _packageType, value, "PackageType"); } }
        public SystemStatusEnum SystemStatus { get { return _systemStatus; } set { Set(ref _systemStatus, value, "SystemStatus"); } }
        public IsInsureEnum IsInsure { get { return _isInsure; } set { Set(ref _isInsure, value, "IsInsure"); } }
        public bool IsReject { get { return _isReject; } set { Set(ref _isReject, value, "IsReject"); } }
        public string BuyerFullName { get { return _buyerFullName; } set { Set(ref _buyerFullName, value, "BuyerFullName"); } }
        public string BuyerCountryId { get { return _buyerCountryId; } set { Set(ref _buyerCountryId, value, "BuyerCountryId"); } }
        public string BuyerState { get { return _buyerState; } set { Set(ref _buyerState, value, "BuyerState"); } }
        public string BuyerCity { get { return _buyerCity; } set { Set(ref _buyerCity, value, "BuyerCity"); } }
        public string BuyerZip { get { return _buyerZip; } set { Set(ref _buyerZip, value, "BuyerZip"); } }
        public string BuyerAddress { get { return _buyerAddress; } set { Set(ref _buyerAddress, value, "BuyerAddress"); } }
        public string BuyerPhone { get { return _buyerPhone; } set { Set(ref _buyerPhone, value, "BuyerPhone"); } }
        public ObservableCollection<ExpresssnsProduct> ContainProduct { get { return _containProduct; } set { Set(ref _containProduct, value, "ContainProduct"); } }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                Set(ref _errorMessage, value, "ErrorMessage");
                // HasErrorMessage is derived from ErrorMessage, so it is notified after every set,
                // even when Set found the value unchanged.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("HasErrorMessage"));
            }
        }

        public bool HasErrorMessage
        {
            // Null, empty and whitespace-only messages all count as no error.
            get { return !string.IsNullOrWhiteSpace(ErrorMessage); }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "FreightWay":
                        return FreightWay == null ? Properties.Resources.SelectedFreightWay : null;
                    case "Weight":
                        // Zero and negative weights are rejected.
                        return Weight <= 0 ? Properties.Resources.WeightNotValid : null;
                    case "ContainProduct":
                        return ContainProduct == null || ContainProduct.Count == 0 ? Properties.Resources.ProductContainsAtLeastOneCustoms : null;
                }
                return null;
            }
        }

        public string Error
        {
            // The messages of failing checks are joined with newlines and no property-name prefix.
            // The result is an empty string when all three checks pass.
            get { return string.Join(Environment.NewLine, new[] { "FreightWay", "Weight", "ContainProduct" }.Select(n => this[n]).Where(e => e != null)); }
        }
    }
}
