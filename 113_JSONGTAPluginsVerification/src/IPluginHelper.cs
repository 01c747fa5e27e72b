/*
 * Contract that a plugin class implements so the verification code can compose its parts, run
 * checks and request package downloads.
 */
namespace JSON.GTA.Plugins.Verification
{
    public interface IPluginHelper
    {
        void ComposeParts();

        bool CheckPlugin(bool checkPermission, bool checkInstall, bool onlyCheck = false);
        bool CheckPlugin(bool onlyCheck = false);
        bool ShouldComposeParts{get;set;}

        void OnDownload(PluginDownloadEventArgs e);
    }
}
