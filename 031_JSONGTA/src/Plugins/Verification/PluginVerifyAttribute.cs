/*
 * Marks a method whose calls must pass a license check in PluginSink. The constructor creates the
 * given provider type once through its public parameterless constructor, so each attribute
 * instance owns its own provider and that provider's cached license. The type must implement
 * IVerifyProvider or the cast throws.
 */
using System;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 使用插件需要验证
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class PluginVerifyAttribute : Attribute
    {
        /// <summary>
        /// Defaults to true; setting it false lets PluginSink skip the provider check.
        /// </summary>
        private bool _checkPluginPermission = true;

        /// <summary>
        /// 使用插件需要验证
        /// </summary>
        /// <param name="verifyProviderType">需要验证的类型。这个类型必须要实现IVerifyProvider接口。系统默认使用DefaultVerifyProvider</param>
        public PluginVerifyAttribute(Type verifyProviderType)
        {
            this.VerifyProviderType = verifyProviderType;
            VerifyProvider = (IVerifyProvider)Activator.CreateInstance(VerifyProviderType);
        }

        /// <summary>
        /// 是否检查插件使用权限，默认为true
        /// </summary>
        public bool CheckPluginPermission
        {
            get
            {
                return _checkPluginPermission;
            }
            set
            {
                _checkPluginPermission = value;
            }
        }

        /// <summary>
        /// 授权的验证类型
        /// </summary>
        public Type VerifyProviderType { get; private set; }

        /// <summary>
        /// 验证器，用于验证插件是否可用
        /// </summary>
        public IVerifyProvider VerifyProvider { get; private set; }
    }
}
