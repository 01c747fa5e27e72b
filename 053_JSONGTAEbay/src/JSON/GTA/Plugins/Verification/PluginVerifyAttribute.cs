/*
 * Marks a method whose calls PluginSink checks with the given IVerifyProvider type;
 * CheckPluginPermission, true by default, can switch the check off.
 */
using System;


namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Method,AllowMultiple=false,Inherited=true)]
    public class PluginVerifyAttribute : Attribute
    {
        bool _checkPluginPermission = true;

        /// <summary>
        /// 构造函数：设置认证提供程序的类型
        /// </summary>
        /// <param name="verifyProviderType">认证提供程序的类型</param>
        public PluginVerifyAttribute(Type verifyProviderType)
        {
            this.VerifyProviderType = verifyProviderType;
            // The provider is created whenever reflection builds the attribute, so the type needs
            // a public parameterless constructor and must implement IVerifyProvider, or the cast
            // throws.
            this.VerifyProvider = (IVerifyProvider)Activator.CreateInstance(this.VerifyProviderType);
        }
        /// <summary>
        /// 是否检查插件权限（默认True）
        /// </summary>
        public bool CheckPluginPermission
        {
            get { return _checkPluginPermission; }
            set { _checkPluginPermission = value; }
        }

        public Type VerifyProviderType { get; private set; }

        public IVerifyProvider VerifyProvider { get; private set; }
    }
}
