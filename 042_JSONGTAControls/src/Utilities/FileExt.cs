/*
 * Deletes a file if it exists, retrying after a half-second pause when deletion throws, up to
 * retryCnt attempts in all (3 gives three); the last failure is swallowed.
 */
using System.IO;
using System.Threading;

namespace JSON.GTA.Controls.Utilities
{
    public static class FileExt
    {
        public static void Delete(string fileName, int retryCnt = 3)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    if (retryCnt > 1)
                    {
                        Thread.Sleep(500);
                        Delete(fileName, retryCnt - 1);
                    }
                }
            }
        }
    }
}
