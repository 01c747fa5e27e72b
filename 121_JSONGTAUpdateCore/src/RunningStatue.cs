/*
 * Byte-sized states of a running task, from creation through stop, error or finish.
 */
namespace JSON.GTA.Update.Core
{
    public enum RunningStatue : byte
    {
        Created = 0,
        RunRequest,
        RunQueued,
        Running,
        StopRequest,
        Stopped,
        Error,
        Finished
    }
}
