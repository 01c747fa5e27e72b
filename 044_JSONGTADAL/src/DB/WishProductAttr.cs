/*
 * Maintains the attribute-template SQLite database. CreateOrUpgrade upgrades an existing file or
 * creates a missing one, and the single version step adds the ProductAttrTemplate table.
 */
namespace JSON.GTA.DAL.DB
{
  using System.IO;
  using System.Text;
  using System.Data;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  class WishProductAttr: DBMaintain
  {
    #region 构造
    public WishProductAttr()
      : base(1, "WishProductAttr.Sql")
    {
    }

    public void CreateOrUpgrade()
    {
      if ( File.Exists(DatabaseInfo.WsAttributeDB.FullFilePath) )
      {
        Upgrade(DatabaseInfo.WsAttributeDB);
      }
      else
      {
        Create(DatabaseInfo.WsAttributeDB);
      }
    }
    #endregion

    #region 升級

    #region 升级
    protected override void Upgrade(SQLiteTransaction transaction, int version)
    {
      // Base handling runs before the step; any version other than 1 adds nothing here.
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
    /// <summary>
    /// Each template row stores a name and its attribute content as free text. SeqID
    /// autoincrements, so ids of deleted templates are not reused.
    /// </summary>
    private void Upgrade1(SQLiteTransaction transaction)
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("create table ProductAttrTemplate(");
      sb.AppendLine("[SeqID] integer not null primary key autoincrement,");
      sb.AppendLine("[TemplateName] varchar(128),");
      sb.AppendLine("[AttrContext] text");//json
      sb.AppendLine(");");
      using ( SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction) )
      {
        // Sets the command to plain SQL text explicitly.
        command.CommandType = CommandType.Text;
        command.ExecuteNonQuery();
      }
    }
    #endregion

    #endregion
  }
}
