/*
 * Keeps the function-record SQLite database present and current: CreateOrUpgrade upgrades the file
 * when it already exists on disk, otherwise creates it through DBMaintain.
 */
namespace JSON.GTA.DAL.DB
{
  using System.IO;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  public class FunctionRecord: DBMaintain
  {
    public FunctionRecord()
      : base(0, "FunctionRecord.Sql")
    {
    }

    public void CreateOrUpgrade()
    {
      if ( File.Exists(JSON.GTA.Entity.DatabaseInfo.FunctionRecordDB.FullFilePath) )
      {
        Upgrade(JSON.GTA.Entity.DatabaseInfo.FunctionRecordDB);
      }
      else
      {
        Create(JSON.GTA.Entity.DatabaseInfo.FunctionRecordDB);
      }
    }
  }
}
