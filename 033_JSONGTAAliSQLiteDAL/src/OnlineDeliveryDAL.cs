/*
 * Stores and fetches one delivery record per packer id for an online shop, using the shop's order
 * database. Save writes every field of an AliOnlineDelivery as one row, packing its declared
 * products into a single text column. Read loads that row back and rebuilds the products from the
 * same text. Each method opens its own connection from CurrentShop.OrderConnectionString, so calls
 * share no state beyond the shop given at construction.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Warehouse;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Entity;
using System.Data.SQLite;

namespace JSON.GTA.Ali.SQLiteDAL
{
    public class OnlineDeliveryDAL : IOnlineDeliveryDAL
    {
        /// <summary>
        /// Rejecting a null shop here lets Save and Read use CurrentShop.OrderConnectionString
        /// without their own null check.
        /// </summary>
        public OnlineDeliveryDAL(ONLINE_SHOP currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");

            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// The private setter means the shop cannot be swapped after construction; each call reads
        /// the connection string this shop holds at call time.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        public bool Save(AliOnlineDelivery value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            // Parameters bind by name, so their order here need not match the column list below.
            // DeclareDetails holds the declared products serialized into one string, which Read
            // passes to DeclareProduct.Deserialize. CreateTime is always the local time of this
            // call, not a value from the entity.
            var parms = new SQLiteParameter[] { 
                new SQLiteParameter("@PackerId", DbType.Int64) {Value = value.PackerId},
                new SQLiteParameter("@Seller", DbType.String,50) {Value = value.Seller},
                new SQLiteParameter("@SellerPhone", DbType.String,100){Value = value.SellerPhone},
                new SQLiteParameter("@WarehouseOrderId", DbType.Int64){Value = value.WarehouseOrderId },
                new SQLiteParameter("@IntlTrackingNumber", DbType.String,50) {Value = value.IntlTrackingNumber},
                new SQLiteParameter("@IntlShippingWayId", DbType.String,100){Value = value.IntlShippingWayId},
                new SQLiteParameter("@IntlShippingWayName", DbType.String,100){Value = value.IntlShippingWayName},
                new SQLiteParameter("@IntlWarehouse", DbType.String,200) {Value = value.IntlWarehouse},
                new SQLiteParameter("@InlandTrackingNumber", DbType.String,50){Value = value.InlandTrackingNumber},
                new SQLiteParameter("@InlandShippingWay", DbType.String,100) {Value = value.InlandShippingWay},
                new SQLiteParameter("@HasBattery", DbType.Boolean){Value = value.HasBattery},
                new SQLiteParameter("@DeclareDetails", DbType.String){Value = SqlParamterHelper.ToSqlParamterValue( DeclareProduct.Serialize(value.DeclareProducts))},
                new SQLiteParameter("@CreateTime",DbType.DateTime){Value = DateTime.Now},
                new SQLiteParameter("@ChannelCode", DbType.String,63) { Value = SqlParamterHelper.ToSqlParamterValue(value.ChannelCode) },
                new SQLiteParameter("@LPNumber", DbType.String,63) { Value = SqlParamterHelper.ToSqlParamterValue(value.LPNumber) }
            };
            StringBuilder sbf = new StringBuilder();
            // REPLACE inserts a new row. If the table has a unique key the row conflicts with,
            // SQLite deletes the old row first, so saving the same packer twice keeps only the
            // latest values and a fresh CreateTime.
            sbf.AppendLine("REPLACE INTO [AliOnlineDelivery2] (");
            sbf.AppendLine("    [PackerId], [Seller], [SellerPhone], [WarehouseOrderId], [IntlTrackingNumber], [IntlShippingWayId], [IntlShippingWayName], [IntlWarehouse], [InlandTrackingNumber], [InlandShippingWay], [HasBattery], [ChannelCode], [LPNumber], [DeclareDetails], [CreateTime]");
            sbf.AppendLine(") Values ");
            sbf.AppendLine("   (@PackerId , @Seller , @SellerPhone , @WarehouseOrderId , @IntlTrackingNumber , @IntlShippingWayId , @IntlShippingWayName , @IntlWarehouse , @InlandTrackingNumber , @InlandShippingWay , @HasBattery , @ChannelCode , @LPNumber , @DeclareDetails , @CreateTime);");
            // True when the statement affected at least one row.
            return SqliteHelper.ExecuteNonQuery(CurrentShop.OrderConnectionString, CommandType.Text, sbf.ToString(), parms) > 0;
        }

        /// <summary>
        /// The parameter is named packageId but is compared to the PackerId column.
        /// </summary>
        public AliOnlineDelivery Read(long packageId)
        {
            // packageId is a long, so it is formatted into the text as plain digits. CreateTime is
            // not selected and is not part of the rebuilt entity.
            string sql = string.Format("select [PackerId], [Seller], [SellerPhone], [WarehouseOrderId], [IntlTrackingNumber], [IntlShippingWayId], [IntlShippingWayName], [IntlWarehouse], [InlandTrackingNumber], [InlandShippingWay], [HasBattery], [ChannelCode], [LPNumber], [DeclareDetails] from AliOnlineDelivery2 where PackerId = {0};", packageId);
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.OrderConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is used; any further rows are ignored.
                        if (reader.Read())
                        {
                            return new AliOnlineDelivery(reader.GetInt64("PackerId"), reader.GetInt64("WarehouseOrderId"), reader.GetString("IntlTrackingNumber"),
                                reader.GetString("IntlShippingWayId"), reader.GetString("IntlShippingWayName"), reader.GetString("IntlWarehouse"), reader.GetString("InlandTrackingNumber"),
                                reader.GetString("InlandShippingWay"), reader.GetString("Seller"), reader.GetString("SellerPhone"), reader.GetBoolean("HasBattery"), reader.GetString("ChannelCode"), 
                                reader.GetString("LPNumber"), DeclareProduct.Deserialize(reader.GetString("DeclareDetails")));
                        }
                        // Returns null rather than throwing when no row has that packer id.
                        return null;
                    }
                }
            }
        }
    }
}
