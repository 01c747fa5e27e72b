/*
 * Progress-bar visibility event arguments; the show flag passes unchanged to the shared base.
 */
namespace JSON.GTA.Ali.ViewModels
{
    using JSON.GTA.Entity;

    public class IsShowProgressBarEventArgs : IsShowProgressBarEventArgsBase
    {
        public IsShowProgressBarEventArgs(bool isShow)
            : base(isShow)
        {
        }
    }
}
