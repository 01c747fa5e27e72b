/*
 * Reports a login string through a native library: Report sets the region, fills a session-ID
 * buffer, then passes that buffer, an app ID and the login as UTF-8 bytes to SyncReportActionV2,
 * calling SetupAlidcp when that returns 3.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace JSON.GTA.View.ViewModels
{
    public static class LazadaSid
    {
        [DllImport("HchSafex64.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int SetRegion([MarshalAs(UnmanagedType.LPArray)] byte[] strRegion);

        [DllImport("HchSafex64.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetSessionId([MarshalAs(UnmanagedType.LPArray)] byte[] strSessionId, ref int strAction);

        [DllImport("HchSafex64.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int SyncReportActionV2(
            [MarshalAs(UnmanagedType.LPArray)] byte[] strSessionId,
            [MarshalAs(UnmanagedType.LPArray)] byte[] strAppId,
            [MarshalAs(UnmanagedType.LPArray)] byte[] strAction);


        public static void Report(string login)
        {
            SetRegion(System.Text.Encoding.UTF8.GetBytes("CN"));

            // count gives the buffer size and is passed by reference, so the native call may
            // change it.
            int count = 256;

            byte[] sessionId = new byte[count];

            // you need to getSessionId first
            if (GetSessionId(sessionId, ref count) == 0)
            {
                string str1 = Encoding.ASCII.GetString(sessionId);
            }

            byte[] appId = Encoding.UTF8.GetBytes("YOUR_APP_ID");
            // The login is sent as UTF-8 bytes with no terminating zero added.
            byte[] action = Encoding.UTF8.GetBytes(login);

            // The full 256-byte buffer is passed whatever GetSessionId returned.
            int nRet = SyncReportActionV2(sessionId, appId, action);

            if (nRet == 3)
            {
                SetupAlidcp();
            }

        }


        private static void SetupAlidcp()
        {
        }
    }
}
