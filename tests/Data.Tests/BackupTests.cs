/*
 * Backs the data folder up with DBBackups for a member with one shop, checks which database files
 * the zip holds, restores it by unpacking over the program folder and deletes it; a second test
 * backs up with no shops. The Data folder collection keeps these tests from running in parallel
 * with others in that collection.
 */
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.DAL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Backup and restore of the data folder (DBBackups), run as the program runs: the backups sit
    /// in Backup\ under the program folder.
    /// </summary>
    [Collection("Data folder")]
    public class BackupTests : DataFolderTest
    {
        public BackupTests()
        {
            // Removes Backup under the base directory so each test starts with no backups listed.
            var backup = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Backup");
            if (Directory.Exists(backup))
                Directory.Delete(backup, true);
        }

        private static void SignInWithOneShop()
        {
            // The user database comes first; the member is saved with one Ali shop, and only then
            // are the shop's databases created.
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new ShopInfo { Id = 101, Identity = "shop-101", ShopType = ShopType.Ali, Nickname = "shop 101" };
            var member = new MemberInfo { Id = 7, Account = "seller01", Password = "secret", Shops = new ReadOnlyCollection<ShopInfo>(new[] { shop }) };
            new AccountBLL().Update(member, null, true);
            new Maintainer().CreateOrUpgrade();
        }

        [Fact]
        public void TheDataFolderIsBackedUpAndRestoredFromTheBackup()
        {
            ProgramHost.Run(BackUpAndRestore);
        }

        private static void BackUpAndRestore()
        {
            SignInWithOneShop();
            var configuration = new LocalConfigurationDAL();
            // The Marker value shows later whether the restore brought back the backed-up
            // settings.
            configuration.Save("Marker", "before");

            Assert.True(DBBackups.Backup());
            var name = DBBackups.GetBackups().Single();
            var bak = Path.Combine(DBBackups.BackupPath, name + ".bak");
            // the pack holds User.db, the shop's stores and the shared ones, the folder it was made from is gone
            using (var zip = System.IO.Compression.ZipFile.OpenRead(bak))
            {
                var entries = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToArray();
                Assert.Contains("Data/User.db", entries);
                Assert.Contains("Data/Setting.db", entries);
                Assert.Contains("Data/AliChoiceOrder.db", entries);
                var shop = AppContext.FindShop(101);
                Assert.Contains(shop.Databases[DatabaseType.Order].FilePath.Replace('\\', '/'), entries);
            }
            // Backup packs into the .bak zip and removes the folder, named after the backup, that
            // it packed from.
            Assert.False(Directory.Exists(Path.Combine(DBBackups.BackupPath, name)));

            configuration.Save("Marker", "after");
            // Closes pooled SQLite connections so the unpack can overwrite the database files.
            SQLiteConnection.ClearAllPools();
            // Restore's own step before it restarts the program
            FileUtility.UnpackFiles(bak, AppUtility.ExecPath);
            // The unpack replaces the database files, so a fresh read of Marker gives before, not
            // after.
            Assert.Equal("before", new LocalConfigurationDAL().Read("Marker"));

            Assert.True(DBBackups.DeleteBackup(name));
            Assert.Empty(DBBackups.GetBackups());
        }

        [Fact]
        public void WithNoShopNothingIsKeptAndUnknownBackupsAreRefused()
        {
            ProgramHost.Run(BackUpWithoutShops);
        }

        private static void BackUpWithoutShops()
        {
            Maintainer.UserDBCreateOrUpgrade();

            // With no shop, Backup still reports success but keeps no backup and leaves no folder
            // behind; restoring or deleting a name that has no backup returns false.
            Assert.True(DBBackups.Backup());

            Assert.Empty(DBBackups.GetBackups());
            Assert.Empty(Directory.GetDirectories(DBBackups.BackupPath));
            Assert.False(DBBackups.Restore("20000101000000"));
            Assert.False(DBBackups.DeleteBackup("20000101000000"));
        }
    }
}
