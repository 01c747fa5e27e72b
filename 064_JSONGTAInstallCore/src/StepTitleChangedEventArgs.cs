/*
 * Event data for a step title change; the constructor stores the title, and handlers can still
 * reassign it.
 */
using System;

namespace JSON.GTA.Install.Core
{
    public class StepTitleChangedEventArgs : EventArgs
    {
        public StepTitleChangedEventArgs(string title)
        {
            StepTitle = title;
        }
        
        public string StepTitle { get; set; }
    }
}
