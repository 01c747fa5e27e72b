// Stand-in for the MelroDex (translation / image service) account authorization: the service's
// sign-in is not rebuilt. No member has an authorization state there, and authorizing this machine
// is refused, so the main window's authorization check (IsAuthorization) answers "not authorized".
namespace JSON.GTA.BasicLibrary.MelroDex
{
    public class MelroDexAuthState
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class MelroDexLoginApi
    {
        public MelroDexAuthState[] GetAuthState(int memberId)
        {
            return new MelroDexAuthState[0];
        }

        public bool AuthMachineapi(int memberId)
        {
            return false;
        }
    }
}

namespace JSON.GTA.BasicLibrary
{
    public static class HwApiHelper
    {
        /// <summary>
        /// 翻译服务的地址（设置 MelroDexUri）；没有设置时为 null
        /// </summary>
        public static string loginApi
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["MelroDexUri"]; }
        }

        /// <summary>
        /// 授权后的令牌；没有授权时为 null
        /// </summary>
        public static string GetHwToken()
        {
            return null;
        }
    }
}
