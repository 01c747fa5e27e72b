/*
 * Editable order for the Russian carriers, built from a LogisticsOrder2 by copying the receiver,
 * the weight and the declared products, with defaults for goods type and insurance. Only
 * ProductCode, IsSubmitted and ErrorMessage raise PropertyChanged, so other properties changed in
 * code do not refresh bound controls. Validation goes through IDataErrorInfo: the indexer checks
 * five named fields, and Error joins their messages. One of those checks takes the first failing
 * product's own Error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Logistics.Ralvivan.Properties;

namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// 提交到俄速通/亚欧快运的订单(收件人、产品、货物类型、保险)
    /// </summary>
    public class RusOrder : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 保险类型：NO 不投保
        /// </summary>
        public static readonly List<Map> InsureTypes = new List<Map>
        {
            new Map { Name = "不投保", Value = "NO" },
            new Map { Name = "按申报价值投保", Value = "5Y" },
            new Map { Name = "按自定义金额投保", Value = "6P" }
        };

        public RusOrder(string orderNo, LogisticsOrder2 source)
        {
            OrderNo = orderNo;
            SourceData = source;
            var receiver = source.Receiver;
            ConsigneeName = receiver.Name;
            ConsigneePostCode = receiver.Postcode;
            // The landline is preferred; the mobile number is used when Tel is null, empty or
            // whitespace.
            ConsigneeTelephone = string.IsNullOrWhiteSpace(receiver.Tel) ? receiver.Mobile : receiver.Tel;
            // A receiver with no Country object leaves Country null instead of throwing.
            Country = receiver.Country == null ? null : receiver.Country.Code;
            Province = receiver.Province;
            City = receiver.City;
            Street = receiver.Street;
            // Weight is rounded to three decimals, so 1.23456 kg becomes 1.235.
            CustomerWeight = Math.Round(source.DeclareWeight, 3);
            // Goods type starts as "1" and insurance starts as the first entry, NO (not insured).
            MctCode = "1";
            InsurType = InsureTypes[0];
            // Each source product becomes one declaration line; DeclareNote is SKU*quantity, so
            // SKU A12 with quantity 3 gives "A12*3", and a missing DeclareValue gives a unit price
            // of 0.
            ContainProducts = new ObservableCollection<RusOrderProduct>(source.Products.Select(p => new RusOrderProduct
            {
                EName = p.TradeNameEn,
                Name = p.TradeNameCn,
                DeclarePieces = p.Quantity,
                UnitPrice = p.DeclareValue ?? 0,
                DeclareNote = p.SkuCode + "*" + p.Quantity
            }));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns and notifies only when the value really changed; object.Equals is used, so
        /// setting null over null raises nothing.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _productCode, _errorMessage;
        private bool _isSubmitted;

        public LogisticsOrder2 SourceData { get; private set; }
        public string OrderNo { get; set; }
        public string ConsigneeName { get; set; }
        public string ConsigneePostCode { get; set; }
        public string ConsigneeTelephone { get; set; }
        /// <summary>目的国家代码</summary>
        public string Country { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        /// <summary>包裹重量(Kg)</summary>
        public double CustomerWeight { get; set; }
        /// <summary>货物类型</summary>
        public string MctCode { get; set; }
        public Map InsurType { get; set; }
        /// <summary>保险金额</summary>
        public double InsurValue { get; set; }
        /// <summary>产品(运输方式)代码</summary>
        public string ProductCode { get { return _productCode; } set { Set(ref _productCode, value, "ProductCode"); } }
        public ObservableCollection<RusOrderProduct> ContainProducts { get; private set; }
        public bool IsSubmitted { get { return _isSubmitted; } set { Set(ref _isSubmitted, value, "IsSubmitted"); } }
        public string ErrorMessage { get { return _errorMessage; } set { Set(ref _errorMessage, value, "ErrorMessage"); } }

        /// <summary>
        /// Returns null for a valid field or for any column not in the switch. ContainProducts
        /// fails when it is empty; otherwise it reports the first product whose Error is not blank.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ConsigneeName": return string.IsNullOrWhiteSpace(ConsigneeName) ? "收件人" + Resources.NotNull : null;
                    case "Street": return string.IsNullOrWhiteSpace(Street) ? "地址" + Resources.NotNull : null;
                    case "ProductCode": return string.IsNullOrWhiteSpace(ProductCode) ? "运输方式" + Resources.NotNull : null;
                    case "CustomerWeight": return CustomerWeight <= 0 ? "重量" + Resources.GreaterThanZero : null;
                    case "ContainProducts":
                        if (ContainProducts.Count == 0) return Resources.ProductContainsAtLeastOneCustoms;
                        return ContainProducts.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                var names = new[] { "ConsigneeName", "Street", "ProductCode", "CustomerWeight", "ContainProducts" };
                // Messages follow the order of names, one per line; when everything is valid the
                // result is an empty string.
                return string.Join(Environment.NewLine, names.Select(n => this[n]).Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
    }
}
