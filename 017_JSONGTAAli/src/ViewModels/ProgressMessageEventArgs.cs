/*
 * Event arguments carrying a progress message, passed to the base class.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    public class ProgressMessageEventArgs:ProgressMessageEventArgsBase
    {
        public ProgressMessageEventArgs(string message) : base(message) { }
    }
}
