/*
 * Stores one delivery record per package in the AliOnlineDelivery2 table of a shop's order
 * database and reads it back. Save and Saves write records, and Update changes only the
 * international tracking number. All three do their writing inside the lock object that Db.GetLock
 * returns for the shop's order connection string. Read and SetPackageDeclareValue open a
 * connection without taking that lock. ToRow and FromRow map between the entity and the columns,
 * with the declared products kept as serialized text in DeclareDetails. SetPackageDeclareValue
 * turns that text into a declared value on each matching package of the orders passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 线上发货信息：一包裹一行（PackerId 为主键），再次保存整行替换，CreateTime 为最后保存的时间。
    /// </summary>
    internal class OnlineDeliveryDAL : IOnlineDeliveryDAL
    {
        /// <summary>
        /// Only ToRow's insert uses this constant; the queries in Read, Update and
        /// SetPackageDeclareValue repeat the table name as literals, so a rename has to change all
        /// of them.
        /// </summary>
        private const string Table = "AliOnlineDelivery2";

        public bool Save(OnlineShop shop, AliOnlineDelivery value)
        {
            // A null record is an error here, whereas Saves silently skips null entries. A valid
            // record goes through Saves so that it gets the same lock and transaction.
            if (value == null)
                throw new ArgumentNullException("value");
            return Saves(shop, new List<AliOnlineDelivery> { value });
        }

        public bool Saves(OnlineShop shop, List<AliOnlineDelivery> values)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            // A null or empty list returns false without opening the database. Otherwise the
            // method returns true after the commit, even if every entry was null and no row was
            // written.
            if (values == null || values.Count == 0)
                return false;
            lock (Db.GetLock(shop.OrderConnectionString))
            {
                // If any InsertRow call throws, the transaction is disposed without Commit, so no
                // record of the batch is kept.
                using (var connection = Db.Open(shop.OrderConnectionString, Db.OrderScript))
                using (var transaction = connection.BeginTransaction())
                {
                    // Null entries are dropped rather than rejected, so a list that mixes null and
                    // non-null records still saves the non-null ones.
                    foreach (var value in values.Where(v => v != null))
                        Db.InsertRow(connection, Table, ToRow(value), transaction, true);
                    transaction.Commit();
                }
            }
            return true;
        }

        public AliOnlineDelivery Read(OnlineShop shop, long packageId)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            using (var connection = Db.Open(shop.OrderConnectionString, Db.OrderScript))
            {
                DataTable table = Db.Query(connection, "SELECT * FROM [AliOnlineDelivery2] WHERE [PackerId] = @PackerId", new { PackerId = packageId });
                // Only the first matching row is mapped. When no row exists for the package id,
                // the result is null.
                return table.Rows.Count == 0 ? null : FromRow(table.Rows[0]);
            }
        }

        public bool Update(OnlineShop shop, OrderPacketInfo package)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            if (package == null)
                throw new ArgumentNullException("package");
            lock (Db.GetLock(shop.OrderConnectionString))
            {
                // The result is true when Db.Execute reports a count above zero. A package that
                // has no saved record has no row to update, and this method does not create one.
                using (var connection = Db.Open(shop.OrderConnectionString, Db.OrderScript))
                    return Db.Execute(connection, "UPDATE [AliOnlineDelivery2] SET [IntlTrackingNumber] = @Number WHERE [PackerId] = @PackerId",
                        new { Number = package.TrackingNumber, PackerId = package.PackageID }) > 0;
            }
        }

        /// <summary>
        /// Works in two passes. First it loads every non-null DeclareDetails of the whole table
        /// into a dictionary keyed by PackerId. Then it sets DeclareValue on each matching package
        /// as the sum of amount times quantity. For example, products 3.5×2 and 1×4 give 11.
        /// Packages with no stored record, or with an empty list, keep their current DeclareValue.
        /// The orders are changed in place, and the same list is returned.
        /// </summary>
        public List<AliOrder> SetPackageDeclareValue(OnlineShop shop, List<AliOrder> orders)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            // A null or empty list is returned as it is, without opening the database.
            if (orders == null || orders.Count == 0)
                return orders;
            var declares = new Dictionary<long, DeclareProduct[]>();
            using (var connection = Db.Open(shop.OrderConnectionString, Db.OrderScript))
            {
                DataTable table = Db.Query(connection, "SELECT [PackerId], [DeclareDetails] FROM [AliOnlineDelivery2] WHERE [DeclareDetails] IS NOT NULL", null);
                foreach (DataRow row in table.Rows)
                    declares[Convert.ToInt64(row["PackerId"])] = DeclareProduct.Deserialize(Convert.ToString(row["DeclareDetails"]));
            }
            // Top-level orders are visited, plus one level of ChildOrders. Children of child
            // orders are not visited.
            foreach (var order in orders.Concat(orders.Where(o => o.ChildOrders != null).SelectMany(o => o.ChildOrders)))
            {
                // A null package list is treated as empty.
                foreach (var package in order.OrderPacketInfoList ?? new OrderPacketInfo[0])
                {
                    DeclareProduct[] products;
                    if (declares.TryGetValue(package.PackageID, out products) && products != null && products.Length > 0)
                        package.DeclareValue = products.Sum(p => p.ProductDeclareAmount * p.ProductNum);
                }
            }
            return orders;
        }

        /// <summary>
        /// The keys are column names, and some differ from the entity's property names
        /// (LogisticsFeeCurrency goes to FreightCurrency, IsPickUp to IsPickup). CreateTime is
        /// always the current time, not a value taken from the entity.
        /// </summary>
        private static Dictionary<string, object> ToRow(AliOnlineDelivery value)
        {
            return new Dictionary<string, object>
            {
                { "PackerId", value.PackerId },
                { "WarehouseOrderId", value.WarehouseOrderId },
                { "Seller", value.Seller },
                { "SellerPhone", value.SellerPhone },
                { "IntlTrackingNumber", value.IntlTrackingNumber },
                { "IntlShippingWayId", value.IntlShippingWayId },
                { "IntlShippingWayName", value.IntlShippingWayName },
                { "IntlWarehouse", value.IntlWarehouse },
                { "InlandTrackingNumber", value.InlandTrackingNumber },
                { "InlandShippingWay", value.InlandShippingWay },
                { "HasBattery", value.HasBattery },
                { "HasAneroidMarkup", value.HasAneroidMarkup },
                { "ChannelCode", value.ChannelCode },
                { "LPNumber", value.LPNumber },
                { "DeclareDetails", value.DeclareProducts == null ? null : DeclareProduct.Serialize(value.DeclareProducts) },
                { "LogisticsFee", value.LogisticsFee },
                { "FreightCurrency", value.LogisticsFeeCurrency },
                { "TradeOrderId", value.TradeOrderId },
                { "PrintPresorting", value.PrintPresorting },
                { "PresortingCode", value.PresortingCode },
                { "ZoningCode", value.ZoningCode },
                { "IsPickup", value.IsPickUp },
                { "IsRefund", value.IsRefund },
                { "PickupType", value.PickupType },
                { "SendAddressId", value.SendAddressId },
                { "PickAddressId", value.PickAddressId },
                { "RefundAddressId", value.RefundAddressId },
                { "CreateTime", DateTime.Now },
            };
        }

        /// <summary>
        /// The values go to the AliOnlineDelivery constructor by position, so their order must
        /// match that constructor's parameters. An empty DeclareDetails gives null products, and a
        /// null FreightCurrency becomes "CNY".
        /// </summary>
        private static AliOnlineDelivery FromRow(DataRow row)
        {
            string declare = Db.Str(row, "DeclareDetails");
            return new AliOnlineDelivery(Db.Long(row, "PackerId"), Db.Long(row, "WarehouseOrderId"), Db.Str(row, "IntlTrackingNumber"),
                Db.Str(row, "IntlShippingWayId"), Db.Str(row, "IntlShippingWayName"), Db.Str(row, "IntlWarehouse"), Db.Str(row, "InlandTrackingNumber"),
                Db.Str(row, "InlandShippingWay"), Db.Str(row, "Seller"), Db.Str(row, "SellerPhone"), Db.Bool(row, "HasBattery"), Db.Bool(row, "HasAneroidMarkup"),
                Db.Str(row, "ChannelCode"), Db.Str(row, "LPNumber"), string.IsNullOrEmpty(declare) ? null : DeclareProduct.Deserialize(declare),
                Db.DblN(row, "LogisticsFee"), Db.LongN(row, "TradeOrderId"), Db.Bool(row, "PrintPresorting"), Db.Str(row, "PresortingCode"), Db.Str(row, "ZoningCode"),
                Db.Long(row, "SendAddressId"), Db.Long(row, "PickAddressId"), Db.Long(row, "RefundAddressId"), Db.Bool(row, "IsPickup"),
                Db.Enum(row, "IsRefund", UndeliverableDecision.Return), Db.Enum(row, "PickupType", PickupType.PickupByThirdPartyLogistics),
                Db.Str(row, "FreightCurrency") ?? "CNY");
        }
    }
}
