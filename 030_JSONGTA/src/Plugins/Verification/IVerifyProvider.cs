/*
 * Contract for checking an arbitrary object, returning true when it passes.
 */
using JSON.GTA.Plugins;

namespace JSON.GTA.Plugins.Verification
{
    public interface IVerifyProvider
    {
        bool Verify(object verifyObj);
    }
}
