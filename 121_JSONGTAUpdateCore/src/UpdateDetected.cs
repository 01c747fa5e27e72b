/*
 * Callback that reports a detected update through UpdateDetectedEventArgs.
 */
namespace JSON.GTA.Update.Core
{
    public delegate void UpdateDetected(object sender, UpdateDetectedEventArgs e);
}
