/*
 * Declares the offline-product schedule as an ITaskSchedule and ITask with a fixed ScheduleId. It
 * reports that it has configuration and gives the location of its own assembly as the file to
 * execute.
 */
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.Libraries.TaskService.Core;
using JSON.Libraries.TaskService.Extension;
using System;
using System.Windows;

namespace JSON.GTA.Ali.Schedules
{
    public partial class OfflineProductSchedule : ITaskSchedule,ITask
    {
        /// <summary>
        /// Picker window shared between Config and listform_Closing.
        /// </summary>
        private Window listform;
        public OfflineProductSchedule()
        {
            this.ScheduleId = new Guid("01801B7F-13EA-40D2-A7A5-C775408589E6");
        }

        #region ITaskSchedule 成员

        public Guid ScheduleId
        {
            get;
            private set;
        }

        public bool HasConfig
        {
            get { return true; }
        }

        public string ExeFile
        {
            get {
                return this.GetType().Assembly.Location;
            }
        }
        #endregion
    }

}
