/*
 * Contract for items with a settable selection flag and a change event.
 */
using System;

namespace JSON.GTA.ComponentModel
{
    public interface ISelectable
    {
        Boolean IsSelected { get; set; }
        event EventHandler IsSelectedChanged;
    }
}
