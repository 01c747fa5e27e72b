/*
 * Callback raised when an update loop ends, carrying the detected update type.
 */
namespace JSON.GTA.Update.Core
{
    public delegate void LoopFinishedOperation(object sender, UpdateType UpdateRequired);
}
