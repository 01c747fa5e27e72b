/*
 * Shares its first three names and values with CustomCode_Disabled_Enabled and adds Required at 3,
 * but the two enums are separate types, so moving a value between them needs a cast.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum CustomCode_Disabled_Enabled_Required
    {

        CustomCode = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "禁用")]
        Disabled = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "启用")]
        Enabled = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "必需的")]
        Required = 3,

    }

}

#pragma warning restore 1591
