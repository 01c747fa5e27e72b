/*
 * Pairs a file's lifetime position with its running status.
 */
namespace JSON.GTA.Update.Core
{
    public class FileDataStatueWrapper
    {
        public LifetimePosition position;
        public RunningStatue runstatue;
    }
}
