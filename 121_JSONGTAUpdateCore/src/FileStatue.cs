/*
 * Flags marking whether a file is completed or still incomplete.
 */
using System;
namespace JSON.GTA.Update.Core
{
    [Flags]
    public enum FileStatue
    {
        InCompleted = 0x1,
        Completed = 0x2,
    }
}
