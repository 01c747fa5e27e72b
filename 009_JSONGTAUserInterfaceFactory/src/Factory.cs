/*
 * Loads the ICommon and IMessage implementations by type name from a user-interface DLL in the
 * executable's directory, and exposes them as static properties created once per process.
 */
using System;
using System.IO;
using JSON.GTA.Utilities;
using JSON.GTA.IUserInterface;

namespace JSON.GTA.UserInterfaceFactory
{
    public class Factory
    {
        public static ICommon Common { get; private set; }
        public static IMessage Message { get; private set; }

        /// <summary>
        /// Runs before the first access to either property; an exception here makes every later use
        /// of Factory throw TypeInitializationException.
        /// </summary>
        static Factory()
        {
            Common = AssemblyUtility.CreateInstance<ICommon>(Path.Combine(AppContext.ExecPath,
                "JSON.GTA.UserInterface.dll"), "JSON.GTA.UserInterface.Common");

            Message = AssemblyUtility.CreateInstance<IMessage>(Path.Combine(AppContext.ExecPath,
                "JSON.GTA.UserInterface.dll"), "JSON.GTA.UserInterface.Message");
        }
    }
}
