namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The crop proportions EditImage offers (its caller passes the ones it allows; the first is
    /// chosen at start). EditImage checks the crop's least size by them: SKU pictures 750×1000,
    /// square pictures 800×800.
    /// </summary>
    public enum ImageProportionType
    {
        /// <summary>
        /// 1:1
        /// </summary>
        Square = 0,

        /// <summary>
        /// 3:4 (portrait, as SKU pictures)
        /// </summary>
        SKU = 1
    }
}
