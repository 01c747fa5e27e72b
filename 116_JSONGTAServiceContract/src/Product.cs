/*
 * Settable product record for a shop. It holds English and CN trade names, an optional declared
 * price and weight, an optional cost price, a local remark, an optional update time and a list of
 * sources. The type performs no checks.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class Product
    {
        public Product()
        {
        }

        private long _productId;
        [DataMember]
        public long ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        private int _shopId;
        [DataMember]
        public int ShopId
        {
            get { return _shopId; }
            set { _shopId = value; }
        }

        private string _tradeName;
        [DataMember]
        public string TradeName
        {
            get { return _tradeName; }
            set { _tradeName = value; }
        }

        private string _tradeNameCN;
        [DataMember]
        public string TradeNameCN
        {
            get { return _tradeNameCN; }
            set { _tradeNameCN = value; }
        }

        /// <summary>
        /// Nullable, so an unset price can be told apart from zero. The same holds for weight, cost
        /// price and update time.
        /// </summary>
        private double? _declarePrice;
        [DataMember]
        public double? DeclarePrice
        {
            get { return _declarePrice; }
            set { _declarePrice = value; }
        }

        private double? _declareWeight;
        [DataMember]
        public double? DeclareWeight
        {
            get { return _declareWeight; }
            set { _declareWeight = value; }
        }

        /// <summary>
        /// Cost price uses decimal while declared price and weight use double, so mixing them in
        /// arithmetic needs an explicit conversion.
        /// </summary>
        private decimal? _costPrice;
        [DataMember]
        public decimal? CostPrice
        {
            get { return _costPrice; }
            set { _costPrice = value; }
        }

        private string _localRemark;
        [DataMember]
        public string LocalRemark
        {
            get { return _localRemark; }
            set { _localRemark = value; }
        }

        private DateTime? _updateTime;
        [DataMember]
        public DateTime? UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }

        /// <summary>
        /// May be null. Each ProductSource is serialized as a separate data-contract record.
        /// </summary>
        private ProductSource[] _sources;
        [DataMember]
        public ProductSource[] Sources
        {
            get { return _sources; }
            set { _sources = value; }
        }
    }
}
