/*
 * Maintains the per-shop Ali product-image database through the shop-scoped base, built from
 * AliProductImg.Sql. At version 1, after the base step, it adds an SmtImgKey varchar(256) column
 * to ProductImgRecords.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System.Data.SQLite;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 商品图片
    /// </summary>
    internal class AliProductImg:ShopDBMaintain
    {
        /// <summary>
        /// The 1 here matches the only version step Upgrade handles.
        /// </summary>
        public AliProductImg()
            : base(1, @"AliProductImg.Sql", ShopType.Ali, DatabaseType.ProductImg)
        {
        }

        protected override void Upgrade(SQLiteTransaction transaction, int version)
        {
            base.Upgrade(transaction, version);

            // Any other version number gets only the base step.
            if (version == 1)
            {
                Upgrade1(transaction);
            }
        }

        private void Upgrade1(SQLiteTransaction transaction)
        {
            string strSQL = "alter table [ProductImgRecords] add column  SmtImgKey varchar(256);";
            using (SQLiteCommand cmd = new SQLiteCommand(strSQL, transaction.Connection, transaction))
            {
                cmd.ExecuteNonQuery();
            }
        }
    }
}
