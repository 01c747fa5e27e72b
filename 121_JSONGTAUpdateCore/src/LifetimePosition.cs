/*
 * Ordered stages a download passes through, from task creation to processing, stored in one byte.
 */
namespace JSON.GTA.Update.Core
{
    public enum LifetimePosition : byte
    {
        TaskCreated = 0,
        DownloadCreated,
        LocalFileCreated,
        Downloading,
        DownloadFinished,
        ExtensionChange,
        UnCompressing,
        DownloadProcessed
    }

}
