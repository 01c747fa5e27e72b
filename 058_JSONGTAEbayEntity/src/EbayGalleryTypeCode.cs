/*
 * Enum whose default 0 is None; CustomCode sits last at 4, after the named types.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    public enum EbayGalleryTypeCode
    {

        None = 0,

        Featured = 1,

        Gallery = 2,

        Plus = 3,

        CustomCode = 4,

    }

}

#pragma warning restore 1591
