/*
 * Supplies the IMessage and ICommon implementations, each created by type name from the UI
 * assembly in the program directory. Each is created on its first read and cached in a static
 * field.
 */
using System.IO;
using JSON.GTA.IUserInterface;
using JSON.GTA.Utilities;

namespace JSON.GTA.BasicLibrary
{
    /// <summary>
    /// 让界面以外的代码弹出消息与对话框：实现按名字从程序目录的 JSON.GTA.UserInterface.dll 加载，
    /// 首次使用时加载一次。
    /// </summary>
    public static partial class UserInterfaceFactory
    {
        internal const string AssemblyFile = "JSON.GTA.UserInterface.dll";

        private static IMessage _message;
        private static ICommon _common;

        public static IMessage Message
        {
            get
            {
                // The instance is created only while the field is null, so later reads reuse it.
                if (_message == null)
                    _message = AssemblyUtility.CreateInstance<IMessage>(Path.Combine(AppContext.ExecPath, AssemblyFile), "JSON.GTA.UserInterface.Message");
                return _message;
            }
        }

        public static ICommon Common
        {
            get
            {
                if (_common == null)
                    _common = AssemblyUtility.CreateInstance<ICommon>(Path.Combine(AppContext.ExecPath, AssemblyFile), "JSON.GTA.UserInterface.Common");
                return _common;
            }
        }
    }
}
