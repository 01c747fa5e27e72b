/*
 * Creates or upgrades the video SQLite database depending on whether its file exists, and adds no
 * version steps beyond what DBMaintain itself does.
 */
namespace JSON.GTA.DAL.DB
{
  using System.IO;
  using System.Data.SQLite;
  using JSON.GTA.API.Contract;
  using JSON.GTA.Entity;

  public class Video:DBMaintain
  {
    public Video()
      : base( 0, "Video.Sql")
    {
      Title = lang.UserDBMaintainTitle;
    }

    public void CreateOrUpgrade()
    {
      if (File.Exists(JSON.GTA.Entity.DatabaseInfo.VideoDB.FullFilePath))
      {
        Upgrade(JSON.GTA.Entity.DatabaseInfo.VideoDB);
      }
      else
      {
        Create(JSON.GTA.Entity.DatabaseInfo.VideoDB);
      }
    }
  }
}
