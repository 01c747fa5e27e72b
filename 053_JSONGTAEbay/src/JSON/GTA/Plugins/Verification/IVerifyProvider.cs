/*
 * Contract for a check that decides whether a plugin object may use a guarded method.
 */
namespace JSON.GTA.Plugins.Verification
{
    public interface IVerifyProvider
    {
        bool Verify(object verifyObj);
    }

}
