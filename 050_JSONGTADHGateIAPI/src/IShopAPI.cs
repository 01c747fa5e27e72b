/*
 * Authorization contract: get an authorize URL, trade a code or refresh token for a login result,
 * and look up an identity by access token.
 */
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IAPI
{
    public interface IShopAPI

    {
        DHLoginResult Authorization(string code);

        DHLoginResult RefreshToken(string refreshToken);

        string GetAuthorizeUrl();

        string GetIdentity(string accessToken);
        
    }
}
