/*
 * Represents one order product placed in a packet with a quantity, and raises change notifications
 * for the fields a view edits. ProductID, SKU and store code are read from the wrapped
 * AliOrderProduct, while quantity, submit status and out-of-stock count are held here. Changing
 * the out-of-stock count notifies the owning packet. IsNotSumbit decides, for packets shipped to
 * EU country codes, which products are left out of submission.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using JSON.GTA.Ali.Entity;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    [DataContract]
    public class PacketOrderProduct : INotifyPropertyChanged
    {
        private OnlineShop ownShop;
        bool _isSubmitSuccess = false;
        int quantity;
        private string _sku;
        private string _storeCode;
        private int _outOfStockNum;

        /// <summary>
        /// OrderID is copied from the product once, so product must not be null; within this class
        /// the shop is used only by Clone.
        /// </summary>
        public PacketOrderProduct(OnlineShop shop, OrderPacketInfo pkinfo
                                , AliOrderProduct product, int quantity)
        {
            ownShop = shop;
            OwnPacket = pkinfo;
            Product = product;
            Quantity = quantity;
            OrderID = product.OrderID;
        }

        /// <summary>
        /// id.
        /// </summary>
        [DataMember]
        public long ID { get; set; }

        /// <summary>
        /// 订单编号.
        /// </summary>
        [DataMember]
        public long OrderID
        {
            get;
            private set;
        }

        /// <summary>
        /// 订单商品.
        /// </summary>
        public AliOrderProduct Product { get; set; }

        /// <summary>
        /// 此产品是否已经提交远程成功（预占库存成功）
        /// </summary>
        [DataMember]
        public bool IsSubmitSuccess
        {
            get { return _isSubmitSuccess; }
            set
            {
                if (_isSubmitSuccess != value)
                {
                    _isSubmitSuccess = value;
                    OnPropertyChanged("IsSubmitSuccess");
                }
            }
        }

        /// <summary>
        /// 此跨境订单不需要提交
        /// </summary>
        public bool IsNotSumbit
        {
            get
            {
                // Requires OwnPacket, its ShipOrder and Product to be set. Outside the EU codes
                // nothing is skipped. Inside them, custom-order products are always skipped, and
                // others are submitted only when the packet's SubmitOrderId equals this OrderID.
                // Example: with SubmitOrderId 100, a product from order 100 is submitted and one
                // from order 200 is skipped.
                if (JSON.GTA.AppContext.EUCountryCode.Contains(OwnPacket.ShipOrder.CountryCode))
                {
                    if (Product.IsCustomOrderPro)
                    {
                        return true;
                    }
                    else
                    {
                        if (OwnPacket.SubmitOrderId == OrderID)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 产品ID
        /// </summary>
        [DataMember]
        public long ProductID
        {
            get
            {
                return Product.ProductID;
            }
            // The empty private setter gives the data contract a settable member; the value always
            // comes from Product.
            private set
            {
            }
        }

        /// <summary>
        /// 数量.
        /// </summary>
        [DataMember]
        public int Quantity
        {
            get { return quantity; }
            set
            {
                if (quantity != value)
                {
                    quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        /// <summary>
        /// SKU.
        /// </summary>
        [DataMember]
        public string SKU
        {
            // Reads always come from Product.SKU; the setter only records _sku and raises a
            // notification, so the getter keeps returning the product's value.
            get { return Product.SKU; }
            set
            {
                if (_sku != value)
                {
                    _sku = value;
                    OnPropertyChanged("SKU");
                }
            }
        }

        /// <summary>
        /// StoreCode.
        /// </summary>
        [DataMember]
        public string StoreCode
        {
            // As with SKU, reads come from Product.StoreCode and the setter only records
            // _storeCode and notifies.
            get { return Product.StoreCode; }
            set
            {
                if (_storeCode != value)
                {
                    _storeCode = value;
                    OnPropertyChanged("StoreCode");
                }
            }
        }

        /// <summary>
        /// 是否出库存
        /// </summary>
        public bool OutOfStock
        {
            get { return OutOfStockNum > 0; }
        }

        /// <summary>
        /// 出库存数
        /// </summary>
        public int OutOfStockNum
        {
            get { return _outOfStockNum; }
            set
            {
                if (_outOfStockNum != value)
                {
                    _outOfStockNum = value;
                    OnPropertyChanged("OutOfStockNum");
                    // Both the count and the derived OutOfStock flag are announced, then the
                    // packet is told through HandOutOfStockNum.
                    OnPropertyChanged("OutOfStock");

                    // 通知包裹
                    if (OwnPacket != null)
                        OwnPacket.HandOutOfStockNum();
                }
            }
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
        /// Matches on product id, order id, and SKU and store code compared case-insensitively.
        /// These are overloads, not overrides of object.Equals or GetHashCode, so default comparers
        /// in dictionaries or Contains do not use them.
        /// </summary>
        public bool Equals(PacketOrderProduct val)
        {
            return val != null && (val.ProductID == this.ProductID
                                && val.OrderID == this.OrderID
                                && string.Compare(val.SKU, this.SKU, true) == 0
                                && string.Compare(val.StoreCode, this.StoreCode, true) == 0);
        }

        /// <summary>
        /// Same rule, compared against an AliOrderProduct directly.
        /// </summary>
        public bool Equals(AliOrderProduct val)
        {
            return val != null && (val.ProductID == this.ProductID
                                 && val.OrderID == this.OrderID
                                 && string.Compare(val.SKU, this.SKU, true) == 0
                                 && string.Compare(val.StoreCode, this.StoreCode, true) == 0);
        }


        /// <summary>
        /// 克隆.
        /// </summary>
        /// <returns></returns>
        public PacketOrderProduct Clone()
        {
            // Shares the shop, packet and product references and copies ID and OrderID;
            // IsSubmitSuccess and OutOfStockNum start again at their defaults.
            return new PacketOrderProduct(ownShop, OwnPacket, Product, Quantity) { ID = this.ID, OrderID = this.OrderID, Product = this.Product };
        }

        /// <summary>
        /// 拥有的包裹.
        /// </summary>
        public OrderPacketInfo OwnPacket { get; set; }
    }
}
