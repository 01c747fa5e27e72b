/*
 * One installed plugin: its extent id and the MD5 value compared in update checks.
 */
using System;
using JSON.GTA.Utilities;

namespace JSON.GTA.Plugins.Verification
{
    [Serializable]
    public class PluginInfo
    {
        public string ExtentId { get; set; }
        public string MD5 { get; set; }

    }
}
