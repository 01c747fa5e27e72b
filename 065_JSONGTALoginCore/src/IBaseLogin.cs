/*
 * Extends ILogin with a login that takes a user name and password and returns UserInfo.
 */
namespace JSON.GTA.LoginCore
{
    public interface IBaseLogin : ILogin
    {
        UserInfo Login(string userName, string passWord);
    }
}
