/*
 * Three-state enum whose default 0 is CustomCode, which has no display label, while Disabled and
 * Enabled carry Display names.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum CustomCode_Disabled_Enabled
    {

        CustomCode = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "禁用")]
        Disabled = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "启用")]
        Enabled = 2,

    }

}

#pragma warning restore 1591
