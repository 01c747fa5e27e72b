/*
 * Enum numbered from 1, so its default 0 matches no member and Enum.IsDefined returns false for an
 * unset value; CustomCode carries an empty display label.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum EbayCompleteStatusCodeType
    {

        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        CustomCode = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "完成")]
        Complete = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "未完成")]
        Incomplete = 3,

        [System.ComponentModel.DataAnnotations.Display(Name = "等待中")]
        Pending = 4,

    }

}

#pragma warning restore 1591
