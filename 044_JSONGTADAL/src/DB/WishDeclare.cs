/*
 * Maintains the declaration SQLite database. CreateOrUpgrade calls Create for a missing file and
 * Upgrade for an existing one. The version-1 step rebuilds the WishSDeclare table so that SKU
 * becomes its primary key.
 */
namespace JSON.GTA.DAL.DB
{
  using System.IO;
  using System.Text;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  class WishDeclare:DBMaintain
  {
    #region 构造
    public WishDeclare()
      : base(1, "WishDeclare.Sql")
    {
    }
    public void CreateOrUpgrade()
    {
      if (File.Exists(DatabaseInfo.WSDeclareDB.FullFilePath))
      {
        Upgrade(DatabaseInfo.WSDeclareDB);
      }
      else
      {
        Create(DatabaseInfo.WSDeclareDB);
      }
    }
    #endregion

    #region 升级

    #region 升级
    protected override void Upgrade(SQLiteTransaction transaction, int version)
    {
      // Base handling runs before the step-specific SQL here, the reverse of the shop-database
      // classes; versions other than 1 add nothing.
      base.Upgrade(transaction, version);
      // 当升级数据库的时候，从小到大，每次数据库升一級
      switch ( version )
      {
        case 1:
          Upgrade1(transaction);
          break;
      }
    }
    #endregion

    #region 升级1
    private void Upgrade1(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("CREATE TABLE [WishSDeclare1](");
      sb.AppendLine("[SKU] varchar(225) not null PRIMARY KEY,");
      sb.AppendLine("[DECLAREPRICE] double,");
      sb.AppendLine("[DECLAREWEIGHT] double,");
      sb.AppendLine("[DECLARECOST] double,");
      sb.AppendLine("[DECLARETRADENAME] varchar(225),");
      sb.AppendLine("[DECLARETRADENAMECN] varchar(225),");
      sb.AppendLine("[DECLAREREMARK] varchar(500) );");
      // Rows are copied column by column into the new table. A duplicate or null SKU in the old
      // data would break the primary-key or not-null rule and make the step fail.
      sb.AppendLine("insert into wishsdeclare1 select SKU,DECLAREPRICE,DECLAREWEIGHT,DECLARECOST,DECLARETRADENAME,DECLARETRADENAMECN,DECLAREREMARK from wishsdeclare;");
      sb.AppendLine("drop table wishsdeclare;");
      sb.AppendLine("alter table wishsdeclare1 rename to WishSDeclare;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #endregion
  }
}
