/*
 * Tests Maintainer, which creates or upgrades each SQLite store step by step according to its
 * user_version. UserDBCreateOrUpgrade handles User.db; CreateOrUpgrade() handles the common
 * stores; CreateOrUpgrade(shop) handles a shop's order and product stores and records them in
 * LocalShopDBs. The tests rewind a store by editing the file with Execute. When a step fails, a
 * maintain entry raises IsSelecting and waits until a handler calls Select with Retry, Rebuild or
 * Ignore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using Xunit;

namespace Data.Tests
{
    [Collection("Data folder")]
    public class MaintainerTests : DataFolderTest
    {
        private static string UserDb
        {
            get { return DatabaseInfo.UserDB.FullFilePath; }
        }

        [Fact]
        public void UserDbIsCreatedFromNothingAtTheLatestVersion()
        {
            Maintainer.UserDBCreateOrUpgrade();

            // 37 is the version a newly created user store ends at.
            Assert.Equal(37L, Scalar(UserDb, "PRAGMA user_version"));
            // the tables the DAL reads and writes, with the columns the last steps added
            Assert.True(HasColumn(UserDb, "LocalShops", "WishLocalId"));
            Assert.True(HasColumn(UserDb, "ADDRESSER", "COMPANY"));
            // Creation also seeds the Countries table; US must appear exactly once.
            Assert.True(Convert.ToInt32(Scalar(UserDb, "select count(*) from Countries where SmtCode = 'US'")) == 1);
            new LocalConfigurationDAL().Save("Key1", "Value1");
            Assert.Equal("Value1", new LocalConfigurationDAL().Read("Key1"));
        }

        [Fact]
        public void AnOlderUserDbIsUpgradedStepByStep()
        {
            Maintainer.UserDBCreateOrUpgrade();
            // the file as version 35 left it
            Execute(UserDb, "alter table LocalShops drop column WishLocalId; alter table ADDRESSER drop column COMPANY; PRAGMA user_version = 35;");

            // Only the steps above 35 run. They add the two dropped columns back and end at 37.
            Maintainer.UserDBCreateOrUpgrade();

            Assert.Equal(37L, Scalar(UserDb, "PRAGMA user_version"));
            Assert.True(HasColumn(UserDb, "LocalShops", "WishLocalId"));
            Assert.True(HasColumn(UserDb, "ADDRESSER", "COMPANY"));
        }

        [Fact]
        public void AZeroByteUserDbIsRebuilt()
        {
            Directory.CreateDirectory(DataPath);
            // A zero-byte file holds no schema and no version, yet the maintainer rebuilds it to
            // the latest version.
            File.WriteAllBytes(UserDb, new byte[0]);

            Maintainer.UserDBCreateOrUpgrade();

            Assert.Equal(37L, Scalar(UserDb, "PRAGMA user_version"));
        }

        [Fact]
        public void AShopsDatabasesAreCreatedAndRecordedInUserDb()
        {
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(5, ShopType.Wish, "5") { Nickname = "wish shop" };
            // AddShop links the shop to an account, so an account row with LocalId 1 is inserted
            // directly first.
            Execute(UserDb, "insert into LocalAccounts (LocalId, AccountName) values (1, 'seller');");
            new AccountDAL().AddShop(1, shop);

            new Maintainer().CreateOrUpgrade(shop);

            // CreateOrUpgrade(shop) fills shop.Databases with the paths and versions of the stores
            // it made.
            var order = shop.Databases[DatabaseType.Order];
            var product = shop.Databases[DatabaseType.Product];
            Assert.True(File.Exists(order.FullFilePath));
            Assert.Equal(18L, Scalar(order.FullFilePath, "PRAGMA user_version"));
            Assert.Equal(10L, Scalar(product.FullFilePath, "PRAGMA user_version"));
            // One row per store, order and product. The row with DBType 1 carries 18, the order
            // store's version.
            Assert.Equal(2L, Scalar(UserDb, "select count(*) from LocalShopDBs where ShopId = 5"));
            Assert.Equal(18L, Scalar(UserDb, "select DBVersion from LocalShopDBs where ShopId = 5 and DBType = 1"));
            // the order store is the one the cleanup window counts
            var shopDB = new ShopDAL().Query().Single(s => s.ShopId == 5);
            Assert.Equal(0, OrderDAL.QueryWishQtd(shopDB, null));
        }

        [Fact]
        public void AFailedShopUpgradeWaitsForTheChoiceAndRebuildsUnderAFreeName()
        {
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(6, ShopType.Wish, "6") { Nickname = "wish shop" };
            var maintainer = new Maintainer();
            maintainer.CreateOrUpgrade(shop);
            var order = shop.Databases[DatabaseType.Order];
            // step 18 adds OrderType, which is already there: the step fails
            Execute(order.FullFilePath, "PRAGMA user_version = 17;");
            shop.Databases[DatabaseType.Order] = new DatabaseInfo(order.FilePath, order.Password, false, 17);
            var wishOrder = maintainer.ShopDBMaintains.Single(m => m.ShopType == ShopType.Wish && m.DatabaseType == DatabaseType.Order);
            string message = null;
            // The handler answers inside the PropertyChanged event, so Rebuild is chosen while
            // CreateOrUpgrade waits, and the failure text is captured first.
            wishOrder.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsSelecting" && wishOrder.IsSelecting)
                {
                    message = wishOrder.Message;
                    wishOrder.Select(SelectKinds.Rebuild);
                }
            };

            maintainer.CreateOrUpgrade(shop);

            Assert.Contains("duplicate column", message);
            var rebuilt = shop.Databases[DatabaseType.Order];
            // The rebuilt store gets a new file path, and LocalShopDBs is updated to point at it.
            Assert.NotEqual(order.FilePath, rebuilt.FilePath);
            Assert.Equal(18L, Scalar(rebuilt.FullFilePath, "PRAGMA user_version"));
            Assert.Equal(rebuilt.FilePath, Scalar(UserDb, "select DBPath from LocalShopDBs where ShopId = 6 and DBType = 1"));
        }

        [Fact]
        public void IgnoringAFailedStepOfACommonStoreRecordsItAsDone()
        {
            Maintainer.UserDBCreateOrUpgrade();
            JSON.GTA.AppContext.SetAccount(null, null, null);
            new Maintainer().CreateOrUpgrade();
            var setting = DatabaseInfo.SettingDB.FullFilePath;
            // step 6 adds the declaration columns, which are already there: the step fails
            Execute(setting, "PRAGMA user_version = 5;");
            var maintainer = new Maintainer();
            var offered = new List<SelectKinds[]>();
            // Each change on the maintainer hooks whichever maintain entry is current, so the
            // failing common store is caught without knowing in advance which one it is.
            maintainer.PropertyChanged += (s, e) =>
            {
                var maintain = maintainer.CurrentMaintain;
                maintain.PropertyChanged += (ms, me) =>
                {
                    if (me.PropertyName == "IsSelecting" && maintain.IsSelecting)
                    {
                        offered.Add(maintain.CanSelectKinds);
                        maintain.Select(SelectKinds.Ignore);
                    }
                };
            };

            maintainer.CreateOrUpgrade();

            // Exactly one failure was offered, with all three choices.
            Assert.Equal(new[] { SelectKinds.Retry, SelectKinds.Rebuild, SelectKinds.Ignore }, offered.Single());
            // Ignore marks step 6 as done without running it, so the version moves from 5 to 6.
            Assert.Equal(6L, Scalar(setting, "PRAGMA user_version"));
        }

        [Fact]
        public void AShopWhoseStoresAreAtTheLatestVersionIsLeftAlone()
        {
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(8, ShopType.Wish, "8") { Nickname = "wish shop" };
            new Maintainer().CreateOrUpgrade(shop);
            var order = shop.Databases[DatabaseType.Order];
            // A marker table shows whether the file is left untouched by the second run.
            Execute(order.FullFilePath, "create table Kept (Id integer);");

            new Maintainer().CreateOrUpgrade(shop);

            // A store already at the latest version keeps its DatabaseInfo object and its
            // contents; nothing is rebuilt.
            Assert.Same(order, shop.Databases[DatabaseType.Order]);
            Assert.Equal(1L, Scalar(order.FullFilePath, "select count(*) from sqlite_master where name = 'Kept'"));
        }
    }
}
