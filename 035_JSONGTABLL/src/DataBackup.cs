/*
 * Copies the user database and each shop database found on disk into a timestamped folder, packs
 * that folder into a .bak file in the Backup directory and then deletes the folder. GetBackups
 * lists those archives by bare name, and Restore and DeleteBackup take such a name back, add the
 * .bak extension and act only when that file exists. Restore unpacks over the application folder
 * and starts the executable again with a restart argument.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.IO;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 数据备份工具
    /// </summary>
    public class DataBackup
    {
        /// <summary>
        /// 备份目录
        /// </summary>
        public string BackupPath
        {
            get
            {
                // Because the getter creates the folder when it is absent, every method reading
                // BackupPath can assume the directory exists.
                String path = Path.Combine(AppContext.ExecPath, "Backup");
                if(!Directory.Exists(path)) { Directory.CreateDirectory(path); }
                return path;
            }
        }
        /// <summary>
        /// 备份数据库
        /// </summary>
        public void Backup()
        {
            // The stamp runs from year to second with no separators, so names sort by time and
            // also become the archive's base name.
            String date = DateTime.Now.ToString("yyyyMMddHHmmss"),
                tmpPath = Path.Combine(BackupPath, date);
            Directory.CreateDirectory(tmpPath);
            String sourcePath, destPath, path;
            //备份用户数据库
            sourcePath = Path.Combine(AppContext.ExecPath, @"Data\User.db");
            // Destinations mirror each source's path relative to ExecPath, so unpacking the
            // archive into ExecPath on restore puts files back where they came from.
            destPath = Path.Combine(tmpPath, @"Data\User.db");
            path = Path.GetDirectoryName(destPath);
            Directory.CreateDirectory(path);
            File.Copy(sourcePath, destPath, true);
            //备份店铺数据库
            if(AppContext.AssociatedShops != null && AppContext.AssociatedShops.Count > 0)
            {
                foreach (ONLINE_SHOP s in AppContext.AssociatedShops)
                {
                    // Shops without databases, entries with an empty DB_PATH and paths with no
                    // file on disk are skipped without error.
                    if(s.DBS != null && s.DBS.Count>0)
                    {
                        foreach(KeyValuePair<Int64, SHOP_DBS> item in s.DBS)
                        {
                            if(!string.IsNullOrEmpty(item.Value.DB_PATH))
                            {
                                sourcePath = Path.Combine(AppContext.ExecPath, item.Value.DB_PATH);
                                if(File.Exists(sourcePath))
                                {
                                    destPath = Path.Combine(tmpPath, item.Value.DB_PATH);
                                    path = Path.GetDirectoryName(destPath);
                                    Directory.CreateDirectory(path);
                                    File.Copy(sourcePath, destPath);
                                }
                            }
                        }
                    }
                }
            }
            //压缩备份
            sourcePath = Path.Combine(BackupPath, date + ".bak");
            // The .bak file is written beside the temporary folder, not inside it, so deleting the
            // folder afterwards keeps the archive.
            FileUtility.PackFiles(sourcePath, tmpPath);
            //删除临时目录
            Directory.Delete(tmpPath, true);
        }

        /// <summary>
        /// 获取备份列表
        /// </summary>
        /// <returns></returns>
        public IList<String> GetBackups()
        {
            String[] baks = Directory.GetFiles(BackupPath, "*.bak");
            IList<String> list = new List<String>();
            foreach(String file in baks)
            {
                // Only the base name is kept; Restore and DeleteBackup expect this form and add
                // the extension back.
                String name = Path.GetFileNameWithoutExtension(file);
                list.Add(name);
            }
            return list;
        }

        /// <summary>
        /// 还原指定备份
        /// </summary>
        /// <param name="backupName"></param>
        public void Restore(String backupName)
        {
            String sourcePath = Path.Combine(BackupPath, backupName + ".bak");
            if (File.Exists(sourcePath))
            {
                FileUtility.UnpackFiles(sourcePath, AppContext.ExecPath);
                System.Diagnostics.Process.Start(AppContext.ExecFile, "-RestartSoftNoConfirm "+rsBll.RestoreRestart);
            }
        }

        /// <summary>
        /// 删除指定备份
        /// </summary>
        /// <param name="backupName"></param>
        public void DeleteBackup(String backupName)
        {
            String sourcePath = Path.Combine(BackupPath, backupName + ".bak");
            if (File.Exists(sourcePath))
            {
                File.Delete(sourcePath);
            }
        }
    }
}
