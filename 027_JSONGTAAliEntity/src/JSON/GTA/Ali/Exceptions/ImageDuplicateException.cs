/*
 * Carries the already existing image alongside the ImageDUPLICATE resource message, so a handler
 * can read which image collided.
 */
namespace JSON.GTA.Ali.Exceptions
{
    using System;
    using JSON.GTA.Ali.Entity;
    /// <summary>
    /// ImageDuplicateException
    /// </summary>
    public class ImageDuplicateException : System.Exception
    {
        public ImageDuplicateException(AliImage duplicateImg)
            : base(Entity.RSEntity.ImageDUPLICATE)
        {
            this.DuplicateImage = duplicateImg;
        }
        /// <summary>
        /// DuplicateImage
        /// </summary>
        public AliImage DuplicateImage { get; set; }
    }
}
