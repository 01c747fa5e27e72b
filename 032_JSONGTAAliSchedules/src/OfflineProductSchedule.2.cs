/*
 * Adds the parameterless Validate method to the OfflineProductSchedule partial class.
 */
using JSON.Libraries.TaskService.Extension;

namespace JSON.GTA.Ali.Schedules
{
    public partial class OfflineProductSchedule
    {
        public void Validate()
        {
            
        }
    }
}
