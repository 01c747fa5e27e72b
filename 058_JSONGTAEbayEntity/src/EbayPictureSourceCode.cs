/*
 * Global-namespace enum; its default 0 is EPS, not CustomCode (2).
 */
#pragma warning disable 1591

public enum EbayPictureSourceCode
{

    EPS = 0,

    Vendor = 1,

    CustomCode = 2,

}

#pragma warning restore 1591
