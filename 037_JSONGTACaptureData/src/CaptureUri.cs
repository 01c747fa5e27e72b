/*
 * Pairs a collection entry URL with a PlatFormType capture mode, as a plain data holder whose
 * properties read and write their backing fields directly.
 */
using System;

using GTA.Collect.Model;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 采集来源Url类
    /// </summary>
    public class CaptureUri
    {
        private string _uri;
        /// <summary>
        /// 采集入口Url
        /// </summary>
        public string Uri
        {
            get { return _uri; }
            // No check is made, so null or empty strings are kept as given.
            set { _uri = value; }
        }

        /// <summary>
        /// Until set, holds the enum's zero value.
        /// </summary>
        private PlatFormType _captureType;
        /// <summary>
        /// 采集方式
        /// </summary>
        public PlatFormType CaptureUriType
        {
            get { return _captureType; }
            set { _captureType = value; }
        }
    }
}
