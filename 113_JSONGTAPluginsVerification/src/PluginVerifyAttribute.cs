/*
 * Marks a method whose calls PluginSink checks. The parameterless form turns on both the install
 * and permission checks. The provider form creates the given type through its public parameterless
 * constructor and lets its Verify decide, leaving the permission flag off.
 */
using System;

namespace JSON.GTA.Plugins.Verification
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class PluginVerifyAttribute : Attribute
    {
        public PluginVerifyAttribute()
        {
            CheckPluginInstall = true;
            CheckPluginPermission = true;

        }

        public PluginVerifyAttribute(Type verifyProviderType)
        {

            CheckPluginInstall = true;
            VerifyProviderType = verifyProviderType;
            // VerifyProvider is null when the type does not implement IVerifyProvider.
            VerifyProvider = Activator.CreateInstance(VerifyProviderType) as IVerifyProvider;
        }

        /// <summary>
        /// 是否检查插件安装
        /// </summary>
        public bool CheckPluginInstall { get; set; }
        /// <summary>
        /// 是否检查插件权限
        /// </summary>
        public bool CheckPluginPermission { get; set; }

        public Type VerifyProviderType { get; private set; }

        
        public IVerifyProvider VerifyProvider { get; private set; }
    }

    public interface IVerifyProvider
    {
        bool Verify(object verifyObj);
    }
}
