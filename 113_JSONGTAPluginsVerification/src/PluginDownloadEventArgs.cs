/*
 * Names the plugin package to fetch; Restart is true when an installed package has an update and
 * false for a first install.
 */
using System;

namespace JSON.GTA.Plugins.Verification
{
    public class PluginDownloadEventArgs:EventArgs
    {
        public PluginDownloadEventArgs(string extentId,bool restart)
        {
            ExtentId = extentId;
            Restart = restart;
        }

        public string ExtentId { get; set; }
        public bool Restart { get; set; }
    }
}
