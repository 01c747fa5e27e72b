/*
 * Builds a DHGate shop from a fresh Data folder: the folder under the program's base directory is
 * deleted, the user database is created before the shop's own databases, and the shop becomes the
 * signed-in account's only shop, with the access token the DHGate server was given.
 */
using System;
using System.IO;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;

namespace DHGate.Tests
{
    public static class TestShop
    {
        /// <summary>
        /// A signed-in DHGate shop with its order database created, as the program opens it.
        /// </summary>
        public static OnlineShop Create()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(9, ShopType.DhGate, "dhseller") { Nickname = "dhseller", AccessToken = "token-1" };
            new Maintainer().CreateOrUpgrade(shop);
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller", "password", new System.Collections.Generic.List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop });
            return shop;
        }
    }
}
