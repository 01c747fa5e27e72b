/*
 * Static holder for one integer constant; const values are copied into each caller when it is
 * compiled.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public static class DataBaseType
    {
        public const int OrderDB = 1;
    }
}

#pragma warning restore 1591
