/*
 * Holds one row of the Product table for collected product reports, built from an AliOrderProduct
 * with its unit price converted according to the order's currency. CompareTo decides whether two
 * rows describe the same product line. AddQuantity merges a matching row into this one by summing
 * quantity and appending some text fields. Picture and IsDownloaded come from IImageItem and are
 * filled outside the constructor.
 */
using System.Linq;
using System;
using JSON.DataTableConverter;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Print.Models
{
    [DataTable("Product")]
    class CollectProductItem : IComparable<CollectProductItem>, IImageItem
    {
        /// <summary>
        /// Like Properties but with property and value ids; it is used only in the matching checks
        /// and has no column.
        /// </summary>
        string _propertyIds;
        [DataColumn("ProductId", false)]
        public long ProductId { get; private set; }
        [DataColumn("Name", false)]
        public string Name { get; private set; }
        [DataColumn("Picture", false)]
        public byte[] Picture { get; set; }
        public bool IsDownloaded { get; set; }
        [DataColumn("Price", false)]
        public double Price { get; private set; }
        [DataColumn("Quantity", false)]
        public int Quantity { get; private set; }
        [DataColumn("Unit", false)]
        public string Unit { get; private set; }
        [DataColumn("StoreCode", false)]
        public string StoreCode { get; private set; }
        [DataColumn("Properties", false)]
        public string Properties { get; private set; }
        [DataColumn("Remark", false)]
        public string Remark { get; private set; }
        [DataColumn("LocalRemark", false)]
        public string LocalRemark { get; private set; }
        [DataColumn("InventoryRemark", false)]
        public string InventoryRemark { get; private set; }
        [DataColumn("InventoryPositions", false)]
        public string InventoryPositions { get; private set; }
        [DataColumn("InventoryName", false)]
        public string InventoryName { get; private set; }
        [DataColumn("TradeNameCN", false)]
        public string TradeNameCN { get; private set; }
        [DataColumn("TradeName", false)]
        public string TradeName { get; private set; }
        [DataColumn("ShopName", false)]
        public string ShopName { get; private set; }
        [DataColumn("OrderMemo", false)]
        public string OrderMemo { get; set; }
        [DataColumn("ActualLogistics", false)]
        public string ActualLogistics { get; set; }
        [DataColumn("PackTotal", false)]
        public int PackTotal { get; set; }
        [DataColumn("SkuTotal", false)]
        public int SkuTotal { get; set; }
        [DataColumn("SkuRepeaTotal", false)]
        public int SkuRepeaTotal { get; set; }

        public CollectProductItem(AliOrderProduct source)
        {
            ProductId = source.ProductID;
            Name = source.ProductName;
            // GetRateConverPrice receives the unit price and the order's currency code, and the
            // converted value is what gets printed.
            Price = RateHelper.Current.GetRateConverPrice(source.ProductUnitPrice, source.Order.CurrencyCode);
            Quantity = source.Quantity;
            Unit = source.ShowProductUnit;
            StoreCode = source.StoreCode;
            LocalRemark = source.Order.LocalRemark;
            InventoryRemark = source.InventoryRemark;
            InventoryName = source.InventoryName;
            InventoryPositions = source.InventoryPositions;
            TradeNameCN = source.CHDeclareName;
            TradeName = source.ENDeclareName;
            ShopName = source.OwnShop.Nickname;
            OrderMemo = source.Order.Memo;
            ActualLogistics = source.Order.SellerLogisticsWays;

            // With no SKU data, Properties and _propertyIds stay null, and two such items still
            // match on those fields because null equals null.
            if (source.AnalyzeSku != null && source.AnalyzeSku.Length != 0)
            {
                // Each SKU becomes one line of the form "PName:value", with SelfDefineValue used
                // unless it is blank; PName Color with PValue Red and no custom value gives
                // "Color:Red".
                Properties = string.Join(Environment.NewLine,
                    source.AnalyzeSku.Select(item => string.Format("{0}:{1}", item.PName, string.IsNullOrWhiteSpace(item.SelfDefineValue) ? item.PValue : item.SelfDefineValue)));
                // Same lines with ids, in the form Pid(PName):PValueId(value), e.g.
                // "14(Color):29(Red)".
                _propertyIds = string.Join(Environment.NewLine,
                    source.AnalyzeSku.Select(item => string.Format("{0}({1}):{2}({3})", item.Pid, item.PName, item.PValueId, string.IsNullOrWhiteSpace(item.SelfDefineValue) ? item.PValue : item.SelfDefineValue)));
            }
            Remark = source.Remark;
        }

        /// <summary>
        /// Returns 0 when product id, store code, both property strings, remark and unit all match,
        /// otherwise -1; it never returns 1, so it works as a match test rather than an ordering.
        /// </summary>
        public int CompareTo(CollectProductItem other)
        {
            if (other.ProductId == ProductId
                && other.StoreCode == StoreCode
                && other.Properties == Properties
                && other._propertyIds == this._propertyIds
                && other.Remark == Remark
                && other.Unit == Unit)
                return 0;
            return -1;
        }

        /// <summary>
        /// ProductWithOrderIds uses the same six-field match as above; ProductSku matches on
        /// StoreCode alone, so different products sharing a store code merge; any other type
        /// returns -1.
        /// </summary>
        public int CompareTo(CollectProductItem other, OrderPrintDataType type)
        {
            if (type == OrderPrintDataType.ProductWithOrderIds)
            {
                if (other.ProductId == ProductId
                   && other.StoreCode == StoreCode
                   && other.Properties == Properties
                   && other._propertyIds == this._propertyIds
                   && other.Remark == Remark
                   && other.Unit == Unit)
                    return 0;

            }
            else if (type == OrderPrintDataType.ProductSku)
            {
                if (other.StoreCode == StoreCode)
                    return 0;
            }
            return -1;
        }

        public void AddQuantity(CollectProductItem info)
        {
            // Each merged text value is appended followed by a CRLF: LocalRemark "A" merged with
            // "B" becomes "AB\r\n", and a further merge of "C" gives "AB\r\nC\r\n"; Remark and
            // Properties are not merged.
            Quantity += info.Quantity;
            LocalRemark = LocalRemark + info.LocalRemark + "\r\n";
            TradeNameCN = TradeNameCN + info.TradeNameCN + "\r\n";
            TradeName = TradeName + info.TradeName + "\r\n";
            OrderMemo = OrderMemo + info.OrderMemo + "\r\n";
        }
    }
}
