using System.Threading.Tasks;
using JSON.GTA;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// AppContext's static AsyncOperation registers itself with the synchronization context of the
    /// thread that first touches the class; under xunit's context that operation never completes and
    /// the test never ends. So the class is first touched on a pool thread, which has none.
    /// </summary>
    internal static class ContextInit
    {
        public static void Ensure()
        {
            Task.Run(() => AppContext.ExecPath).Wait();
        }
    }
}
