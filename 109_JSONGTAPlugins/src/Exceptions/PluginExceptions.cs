/*
 * Exception types for the plugin layer, both built on NORSALIOException and marked Serializable.
 */
using System;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Plugins.Exceptions
{
    /// <summary>
    /// 插件运行出错（没有插件、插件返回的结果不对）
    /// </summary>
    [Serializable]
    public class PluginError : NORSALIOException
    {
        public PluginError(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// 商品已保存，但保存时出了错（如图片没有保存下来）
    /// </summary>
    [Serializable]
    public class SavedButHasException : NORSALIOException
    {
        /// <summary>
        /// The message comes from innerException, or is empty when it is null. The saved product
        /// stays reachable through SavedObject.
        /// </summary>
        public SavedButHasException(ICrossPlatform savedObject, Exception innerException)
            : base(innerException == null ? string.Empty : innerException.Message, innerException)
        {
            SavedObject = savedObject;
        }

        public ICrossPlatform SavedObject { get; private set; }
    }
}
