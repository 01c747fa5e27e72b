/*
 * Creates, lists, restores and deletes database backups kept as .bak packages in a Backup folder
 * under the executable path. Backup copies the database files into a staging folder named by the
 * current time, packs that folder into a .bak file of the same name and removes the staging
 * folder. Restore unpacks a package over the executable folder and restarts the app; GetBackups
 * returns the names that Restore and DeleteBackup expect.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace JSON.GTA.BLL
{
  public class DBBackups
  {
    public static bool Backup()
    {

      // The folder and package name follow the yyyyMMddHHmmss pattern, so backups taken within the
      // same second share a name.
      string dtPath = DateTime.Now.ToString(@"yyyyMMddHHmmss");
      string dirp = Path.Combine(BackupPath, dtPath);
      Directory.CreateDirectory(dirp);

      string source_User_db = DatabaseInfo.UserDB.FullFilePath;
      string dest_User_db = Path.Combine(dirp, DatabaseInfo.UserDB.FilePath);
      Directory.CreateDirectory(Path.GetDirectoryName(dest_User_db));
      // The user database is copied in every case, overwriting if needed.
      File.Copy(source_User_db, dest_User_db, true);
      // Without associated shops nothing beyond the user database is copied and no .bak is
      // produced, yet the staging folder is still deleted and true is returned.
      if (AppContext.AssociatedShops != null && AppContext.AssociatedShops.Count > 0)
      {
        foreach (var shop in AppContext.AssociatedShops)
        {
          if (shop.Databases.Count > 0)
          {
            foreach (var dbItem in shop.Databases)
            {
              // Shop databases are skipped when they have no path or the file does not exist.
              if (!string.IsNullOrEmpty(dbItem.Value.FilePath) && File.Exists(dbItem.Value.FullFilePath))
              {
                string dbPath = Path.Combine(dirp, dbItem.Value.FilePath);
                Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
                // These copies do not overwrite, so two databases with the same relative path
                // would throw an IOException.
                File.Copy(dbItem.Value.FullFilePath, dbPath);
              }
            }
          }
        }
        #region 速卖通
        // Unlike the shop loop, the fixed databases below are copied without an existence check,
        // so a missing source file throws and ends the backup before packing.
        var mappingDB = DatabaseInfo.AliMappingDB.FilePath;
        var mappingDB_dir = Path.Combine(dirp, mappingDB);
        Directory.CreateDirectory(Path.GetDirectoryName(mappingDB_dir));
        File.Copy(DatabaseInfo.AliMappingDB.FullFilePath, mappingDB_dir);

        var issueDB = DatabaseInfo.IssueDB.FilePath;
        var issueDB_dir = Path.Combine(dirp, issueDB);
        Directory.CreateDirectory(Path.GetDirectoryName(issueDB_dir));
        File.Copy(DatabaseInfo.IssueDB.FullFilePath, issueDB_dir);
        #endregion

        #region 沃尔玛
        var walmartDB = DatabaseInfo.WSShopDB.FilePath;
        var walmartDB_dir = Path.Combine(dirp, walmartDB);
        Directory.CreateDirectory(Path.GetDirectoryName(walmartDB_dir));
        File.Copy(DatabaseInfo.WSShopDB.FullFilePath, walmartDB_dir);

        var wsDeclareDB = DatabaseInfo.WSDeclareDB.FilePath;
        var wsDeclareDB_dir = Path.Combine(dirp, wsDeclareDB);
        Directory.CreateDirectory(Path.GetDirectoryName(wsDeclareDB_dir));
        File.Copy(DatabaseInfo.WSDeclareDB.FullFilePath, wsDeclareDB_dir);
        #endregion

        #region 设置
        var settingDB = DatabaseInfo.SettingDB.FilePath;
        var settingDB_dir = Path.Combine(dirp, settingDB);
        Directory.CreateDirectory(Path.GetDirectoryName(settingDB_dir));
        File.Copy(DatabaseInfo.SettingDB.FullFilePath, settingDB_dir);
        #endregion

        #region 菜鸟电子面单
        var caiNiaoDB = DatabaseInfo.CaiNiaoDB.FilePath;
        var caiNiaoDB_dir = Path.Combine(dirp, caiNiaoDB);
        Directory.CreateDirectory(Path.GetDirectoryName(caiNiaoDB_dir));
        File.Copy(DatabaseInfo.CaiNiaoDB.FullFilePath, caiNiaoDB_dir);

        var receiptRecordDB = DatabaseInfo.ReceiptRecordDB.FilePath;
        var receiptRecordDB_dir = Path.Combine(dirp, receiptRecordDB);
        Directory.CreateDirectory(Path.GetDirectoryName(receiptRecordDB_dir));
        File.Copy(DatabaseInfo.ReceiptRecordDB.FullFilePath, receiptRecordDB_dir);
        #endregion
        #region Shopee
        var ChoiceOrderDB = DatabaseInfo.ChoiceOrderDB.FilePath;
        var ChoiceOrderDB_dir = Path.Combine(dirp, ChoiceOrderDB);
        Directory.CreateDirectory(Path.GetDirectoryName(ChoiceOrderDB_dir));
        File.Copy(DatabaseInfo.ChoiceOrderDB.FullFilePath, ChoiceOrderDB_dir);
        #endregion

        //压缩备份
        FileUtility.PackFiles(Path.Combine(BackupPath, dtPath + ".bak"), dirp);
      }
      //删除备份中的提取文件
      Directory.Delete(dirp, true);

      return true;
    }
    /// <summary>
    /// Each read creates the Backup folder if it does not exist.
    /// </summary>
    public static string BackupPath { get => EnsureBackPath(); }

    public static bool Restore(string backupName)
    {
      string bakPath = Path.Combine(BackupPath, backupName + ".bak");
      if (File.Exists(bakPath))
      {
        // Files are unpacked straight into the executable folder, replacing current databases, and
        // the app restarts at once.
        FileUtility.UnpackFiles(bakPath, AppUtility.ExecPath);
        AppUtility.Restart();
        return true;
      }
      else
      {
        return false;
      }
    }

    public static IList<string> GetBackups()
    {
      // Names are returned without the .bak extension; Restore and DeleteBackup add it back.
      string[] backups = Directory.GetFiles(BackupPath, @"*.bak");
      IList<string> reslu = new List<string>();
      foreach (var bak in backups)
      {
        string backupName = Path.GetFileNameWithoutExtension(bak);
        reslu.Add(backupName);
      }
      return reslu;
    }

    public static bool DeleteBackup(string backupName)
    {
      string bakPath = Path.Combine(BackupPath, backupName + ".bak");
      if (File.Exists(bakPath))
      {
        File.Delete(bakPath);
        return true;
      }
      else
      {
        return false;
      }
    }

    private static string EnsureBackPath()
    {
      string path = Path.Combine(AppUtility.ExecPath, "Backup");
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }
  }
}
