/*
 * Creates the AliForecasRecordDB database when its file is missing and upgrades it otherwise,
 * giving the base version 0 and the AliForecasRecord.Sql script.
 */
using JSON.GTA.Entity;
using System.Data.SQLite;
using System.IO;
namespace JSON.GTA.DAL.DB
{
	internal class AliForecasRecord : DBMaintain
	{
		public AliForecasRecord() : base(0, "AliForecasRecord.Sql")
		{
		}
		public void CreateOrUpgrade()
		{
			if (File.Exists(JSON.GTA.Entity.DatabaseInfo.AliForecasRecordDB.FullFilePath))
			{
				base.Upgrade(JSON.GTA.Entity.DatabaseInfo.AliForecasRecordDB);
				return;
			}
			base.Create(JSON.GTA.Entity.DatabaseInfo.AliForecasRecordDB);
		}
	}
}
