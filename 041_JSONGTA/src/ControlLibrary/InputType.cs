/*
 * Value kinds an input takes: String = 0, then Int32, Int64 and Double.
 */
using System;

namespace JSON.GTA.ControlLibrary
{
    public enum InputType
    {
        String = 0,
        Int32 = 1,
        Int64 = 2,
        Double = 3
    }
}
