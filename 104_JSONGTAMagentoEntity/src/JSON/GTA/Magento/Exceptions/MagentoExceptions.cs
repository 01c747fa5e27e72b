using System;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.Exceptions
{
    /// <summary>
    /// can not access Magento site
    /// </summary>
    public class InvalidMagentoSiteException : Exception
    {
        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        public InvalidMagentoSiteException()
        { }
        #endregion

        #region public properties

        /// <summary>
        /// message
        /// </summary>
        public override string Message
        {
            // The message is read from the lang resources each time Message is accessed, so it
            // follows the current resource culture. Any text passed to a base constructor is
            // ignored, because the parameterless constructor supplies none and this override
            // replaces it.
            get { return lang.InvalidMagentoSite; }
        }

        #endregion

    }

    /// <summary>
    /// Product Image Exception
    /// </summary>
    public class InvalidProductImageException : NORSALIOException
    {
        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index"></param>
        /// <param name="innerException"></param>
        public InvalidProductImageException(int index, Exception innerException)
            : base(string.Format(lang.InvalidProductImageMessageFormat, index), innerException)
        { }
        #endregion
    }
}
