/*
 * Assembly-internal zoom options Width, Height and Custom, numbered 0 to 2.
 */
using JSON.GTA.Entity;
using System.ComponentModel;
using JSON.GTA.ControlLibrary.Editor.Model;

namespace JSON.GTA.ControlLibrary.Editor.ViewModel
{
    internal enum ZoomMode
    {
        Width,
        Height,
        Custom,
    }
}
