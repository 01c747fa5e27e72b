/*
 * Reads the loginConfiguration section from the program's configuration file and exposes its
 * oauthLogins elements. GetSection returns an empty section instead of null when the section is
 * missing or of another type.
 */
using System.Configuration;

namespace JSON.GTA.LoginCore.Config
{
    /// <summary>
    /// 程序配置文件中的登录配置节：
    /// &lt;loginConfiguration&gt;&lt;oauthLogins&gt;&lt;oauth name="..." type="..." appKey="..." appSecret="..." callBackUrl="..." /&gt;&lt;/oauthLogins&gt;&lt;/loginConfiguration&gt;
    /// </summary>
    public class LoginConfiguration : ConfigurationSection
    {
        public const string SectionName = "loginConfiguration";

        /// <summary>
        /// 配置文件中的登录配置节；没有这一节时为空的配置
        /// </summary>
        public static LoginConfiguration GetSection()
        {
            return ConfigurationManager.GetSection(SectionName) as LoginConfiguration ?? new LoginConfiguration();
        }

        [ConfigurationProperty("oauthLogins")]
        public OAuthLoginsElementCollection OAuthLogins
        {
            // Reads the child collection registered by the attribute above under the same
            // oauthLogins name.
            get { return (OAuthLoginsElementCollection)this["oauthLogins"]; }
        }
    }
}
