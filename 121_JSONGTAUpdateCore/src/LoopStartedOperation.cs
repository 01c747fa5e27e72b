/*
 * Callback raised when an update loop starts, passing only its sender.
 */
namespace JSON.GTA.Update.Core
{
    public delegate void LoopStartedOperation(object sender);
}
