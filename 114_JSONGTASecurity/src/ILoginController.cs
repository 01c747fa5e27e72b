/*
 * Declares a contract for getting a shop title, building add-shop and login data templates,
 * authorizing, a boolean login, and adding a shop.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Security
{
    public interface ILoginController
    {
        string GetTitle(ONLINE_SHOP shop);
        object CreateAddShopDataTemplate();
        object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs);
        void Authorize();
        bool Login(RequireLoginEventArgs loginEventArgs);
        ONLINE_SHOP Add();
    }
}
