/*
 * Exercises ShopBLL against the eBay server. Bind exchanges a session for a shop that carries the
 * seller's token and an identity built from it, and Login accepts that shop. Authorization for a
 * shop whose identity belongs to another seller fails and keeps its token. Login with an expired
 * token fails and empties the token. These tests start only the server; no shop store is created.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Entity;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// Binding an eBay shop (EbayShopContrller.Add and Login hand on to ShopBLL): the session the
    /// seller signed in with is exchanged for the seller's token.
    /// </summary>
    public class ShopJobTests
    {
        [Fact]
        public void AShopIsBoundWithTheTokenOfTheSellerWhoSignedIn()
        {
            ProgramHost.Run(Bind);
        }

        static void Bind()
        {
            using (ProgramHost.StartServer())
            {
                OnlineShop shop = ShopBLL.Bind("session-1");

                Assert.Equal(ShopType.Ebay, shop.ShopType);
                Assert.Equal(ProgramHost.Token, shop.AccessToken);
                // The identity is "eias-" followed by the returned token. A shop is matched to its
                // seller by this string.
                Assert.Equal("eias-" + ProgramHost.Token, shop.ShopIdentity);
                Assert.True(ShopBLL.Login(shop));
            }
        }

        [Fact]
        public void AnotherSellersTokenOrAStaleTokenDoesNotSignTheShopIn()
        {
            ProgramHost.Run(Refuse);
        }

        static void Refuse()
        {
            using (ProgramHost.StartServer())
            {
                var other = new OnlineShop(8, ShopType.Ebay, "eias-someone-else") { AccessToken = "old" };
                Assert.False(ShopBLL.Authorization(other, "session-2"));
                // A refused authorization leaves the shop's old token in place.
                Assert.Equal("old", other.AccessToken);

                var stale = new OnlineShop(9, ShopType.Ebay, "eias-" + ProgramHost.Token) { AccessToken = "expired-token" };
                Assert.False(ShopBLL.Login(stale));
                // A failed Login empties the token instead of keeping the stale one.
                Assert.Equal(string.Empty, stale.AccessToken);
            }
        }
    }
}
