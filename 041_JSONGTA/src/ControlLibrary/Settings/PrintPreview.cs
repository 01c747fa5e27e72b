/*
 * User-scoped settings that remember the label print preview's choices between runs, reached
 * through the single Default instance. Each property reads and writes the settings store by its
 * own name, so the string key must match the property name.
 */
using System.Configuration;
using System.Printing;

namespace JSON.GTA.ControlLibrary.Settings
{
    /// <summary>
    /// The label print preview's choices kept for the user (user-scoped application settings):
    /// printer, paper size, margins, orientation, colour and page numbers.
    /// </summary>
    internal sealed class PrintPreview : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is locked.
        /// </summary>
        private static readonly PrintPreview _default = (PrintPreview)Synchronized(new PrintPreview());

        public static PrintPreview Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Starts as an empty string until a printer name is stored.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PrintQueueFullName
        {
            get { return (string)this["PrintQueueFullName"]; }
            set { this["PrintQueueFullName"] = value; }
        }

        /// <summary>
        /// PaperSize.ToString(); empty: the first size offered
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PaperSize
        {
            get { return (string)this["PaperSize"]; }
            set { this["PaperSize"] = value; }
        }

        /// <summary>
        /// PagePadding.ToString(); empty: the default margins
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PagePadding
        {
            get { return (string)this["PagePadding"]; }
            set { this["PagePadding"] = value; }
        }

        /// <summary>
        /// Portrait is the default; the stored text False parses back to a bool.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsLandscape
        {
            get { return (bool)this["IsLandscape"]; }
            set { this["IsLandscape"] = value; }
        }

        /// <summary>
        /// OutputColor is the System.Printing enum, so the default text must parse as one of its
        /// member names.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Monochrome")]
        public OutputColor OutputColor
        {
            get { return (OutputColor)this["OutputColor"]; }
            set { this["OutputColor"] = value; }
        }

        /// <summary>
        /// Defaults to true, so a new user gets page numbers until the setting is changed.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool HasPageNumber
        {
            get { return (bool)this["HasPageNumber"]; }
            set { this["HasPageNumber"] = value; }
        }
    }
}
