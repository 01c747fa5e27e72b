/*
 * Event data with an IsUsable flag that starts true and that handlers may change.
 */
using System;

namespace JSON.GTA.Controls.Print
{
    public class AuthenticationEventArgs : EventArgs
    {
        public bool IsUsable { get; set; }

        public AuthenticationEventArgs()
        {
            IsUsable = true;
        }
    }
}
