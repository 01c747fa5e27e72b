// Stand-in for the eBay .NET SDK: UploadSiteHostedPictures (eBay.Service.Core.Soap) and the picture service
// that sends a local picture with it (eBay.Service.EPS).
using System;
using System.IO;
using System.Xml.Serialization;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;

namespace eBay.Service.Core.Soap
{
    public enum PictureSetCodeType { Standard, Supersize, Large, CustomCode }

    public enum PictureFormatCodeType { JPG, GIF, PNG, BMP, TIF, CustomCode }

    public class UploadSiteHostedPicturesRequestType : AbstractRequestType
    {
        public string PictureName { get; set; }

        public PictureSetCodeType PictureSet { get; set; }

        public string ExternalPictureURL { get; set; }

        /// <summary>
        /// The picture file's bytes (base64), when a local picture is sent
        /// </summary>
        public byte[] PictureData { get; set; }
    }

    public class UploadSiteHostedPicturesResponseType : AbstractResponseType
    {
        public SiteHostedPictureDetailsType SiteHostedPictureDetails { get; set; }
    }

    public class SiteHostedPictureDetailsType
    {
        public string PictureName { get; set; }
        public PictureSetCodeType PictureSet { get; set; }
        public PictureFormatCodeType PictureFormat { get; set; }
        public string FullURL { get; set; }
        public string BaseURL { get; set; }
        public DateTime UseByDate { get; set; }
    }
}

namespace eBay.Service.EPS
{
    /// <summary>
    /// Sends a local picture to the picture service (ApiContext.EPSServerUrl).
    /// </summary>
    public class eBayPictureService
    {
        private readonly ApiContext _context;

        public eBayPictureService(ApiContext context)
        {
            _context = context;
        }

        public UploadSiteHostedPicturesResponseType UpLoadSiteHostedPicture(UploadSiteHostedPicturesRequestType request, string fileName)
        {
            request.PictureData = File.ReadAllBytes(fileName);
            if (string.IsNullOrEmpty(request.PictureName))
                request.PictureName = Path.GetFileNameWithoutExtension(fileName);
            request.Version = _context.Version;
            return XmlCall.Post<UploadSiteHostedPicturesResponseType>(_context.EPSServerUrl, "UploadSiteHostedPictures", request, _context.ApiCredential.eBayToken, _context.Timeout);
        }
    }
}
