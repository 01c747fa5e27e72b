/*
 * Maintains the shop SQLite database. CreateOrUpgrade chooses Upgrade or Create by whether the
 * file exists, and two version steps each add one column to the WishShop table.
 */
namespace JSON.GTA.DAL.DB
{
  using System.IO;
  using System.Text;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  class WishShop : DBMaintain
  {
    #region 构造
    /// <summary>
    /// The 2 passed here equals the highest case handled in Upgrade's switch.
    /// </summary>
    public WishShop()
      : base(2, "WishShop.Sql")
    {
    }

    public void CreateOrUpgrade()
    {
      if ( File.Exists(DatabaseInfo.WSShopDB.FullFilePath) )
      {
        Upgrade(DatabaseInfo.WSShopDB);
      }
      else
      {
        Create(DatabaseInfo.WSShopDB);
      }
    }
    #endregion

    #region 升级

    #region 升级
    protected override void Upgrade(SQLiteTransaction transaction, int version)
    {
      // Base handling comes first, then the step for this version; versions other than 1 and 2 add
      // nothing here.
      base.Upgrade(transaction, version);
      // 当升级数据库的时候，从小到大，每次数据库升一級
      switch ( version )
      {
        case 1:
          Upgrade1(transaction);
          break;
        case 2:
          Upgrade2(transaction);
          break;
      }
    }
    #endregion

    #region 升级2
    /// <summary>
    /// Adds Currency as text; existing shops read NULL.
    /// </summary>
    private void Upgrade2(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishShop] add column [Currency] varchar(20);");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #region 升级1
    /// <summary>
    /// Adds LoginMemberId with no default, so shops stored before this step hold NULL.
    /// </summary>
    private void Upgrade1(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("alter table [WishShop] add column [LoginMemberId] INTEGER;");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #endregion
  }
}
