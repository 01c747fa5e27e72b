/*
 * Uploads pictures to eBay's picture hosting through the UploadSiteHostedPictures call on behalf
 * of one online shop, and returns EbayPictures records holding the hosted URLs or the error text.
 * UploadPictures posts a hand-built XML request and deserializes the reply itself, while the two
 * UploadLocalPictures overloads go through the SDK's eBayPictureService. Each public method
 * handles an invalid or expired token (error codes 931/932 or exceptions with matching messages)
 * the same way: it raises the shop's login event once and restarts its whole body, and any later
 * token failure is not retried.
 */
using eBay.Service.Core.Soap;
using eBay.Service.Core.Sdk;
using eBay.Service.EPS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Security.AutoLogin;
using System.Net;
using JSON.GTA.Utilities;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JSON.GTA.Ebay.API
{
    [Authorize]
    public class UploadPicturesAPI:ContextBoundObject
    {
        /// <summary>
        /// Builds the ApiContext kept in the context field from Helper settings and the shop's
        /// access token as it is at construction time; of the upload methods, only the
        /// single-picture UploadLocalPictures overload uses this field.
        /// </summary>
        public UploadPicturesAPI(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
            context = new ApiContext();
            context.Version = Helper.Version;
            context.EPSServerUrl = Helper.ServerUrl;
            context.RuName = Helper.RuName;
            context.SignInUrl = Helper.Signin;
            context.Timeout = 6000;
            context.SoapApiServerUrl = Helper.ApiUrl;
            ApiCredential cradential = new ApiCredential();
            cradential.eBayToken = currentShop.AccessToken;
            context.ApiCredential = cradential;
        }
        /// <summary>
        /// Read on every attempt for its access token, and the target of RaiseLoginEvent when a
        /// retry is made; the AutoLogin attributes also refer to it by this name.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }
        ApiContext context;
        [AutoLogin("CurrentShop")]
        public EbayPictures UploadPictures(EbayPictures pictures)
        {
            // Retry counter: it is 0 on the first pass and 1 after one login event, so the a <= 0
            // checks allow exactly one restart.
            int a = 0;
        // goto Start re-runs the whole try body, so CurrentShop.AccessToken is read again on the
        // retry.
        Start:
            try
            {
                // A null or blank FullURL sends nothing and makes the method return null.
                if (!string.IsNullOrWhiteSpace(pictures.FullURL))
                {
                    // Escaped so the address cannot break the request markup, e.g. "a&b" is sent
                    // as "a&amp;b".
                    string token = CurrentShop.AccessToken,
                    geturl = Helper.ServerUrl,
                    filePath = System.Security.SecurityElement.Escape(pictures.FullURL),
                    developer = Helper.DeveloperID,
                    application = Helper.ApplicationID,
                    certificate = Helper.CertificateID;

                    // This request asks for the Supersize picture set, whereas both SDK-based
                    // overloads ask for Standard.
                    string xmlContent = "<?xml version=\"1.0\" encoding=\"utf-8\"?> " +
                "<UploadSiteHostedPicturesRequest xmlns=\"urn:ebay:apis:eBLBaseComponents\">" +
                "<ExternalPictureURL>" + filePath + "</ExternalPictureURL>" +
                "<PictureSet>Supersize</PictureSet>" +
                "<RequesterCredentials><eBayAuthToken>" + token + "</eBayAuthToken></RequesterCredentials>" +
                "</UploadSiteHostedPicturesRequest>";

                    RequestHelper.CreateSecurityProtocol();

                    // The request goes to Helper.ServerUrl, the same address the SDK contexts use
                    // as EPSServerUrl, not to the SOAP ApiUrl.
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(geturl);

                    // The call name, compatibility level, site 0 and application keys travel in
                    // these headers, while the user token travels inside the XML body.
                    req.Headers.Add("X-EBAY-API-COMPATIBILITY-LEVEL", Helper.Version);
                    req.Headers.Add("X-EBAY-API-SITEID", "0");
                    req.Headers.Add("X-EBAY-API-CALL-NAME", "UploadSiteHostedPictures");
                    req.Headers.Add("X-EBAY-API-DEV-NAME", developer);
                    req.Headers.Add("X-EBAY-API-APP-NAME", application);
                    req.Headers.Add("X-EBAY-API-CERT-NAME", certificate);

                    req.Method = "POST";
                    req.ProtocolVersion = HttpVersion.Version10;
                    req.Credentials = CredentialCache.DefaultCredentials;
                    // ASCII encoding turns any non-ASCII character into '?', and it yields one
                    // byte per character, so ContentLength equals the string length.
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes((string)xmlContent);
                    int length = bytes.Length;
                    req.ContentLength = (long)length;

                    Stream stream = req.GetRequestStream();
                    stream.Write(bytes, 0, length);
                    stream.Close();

                    HttpWebResponse response = (HttpWebResponse)req.GetResponse();

                    string result = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                    response.Close();

                     XmlDocument doc = new XmlDocument();
                     // Without a resolver, LoadXml does not fetch any external DTD or entity named
                     // in the reply.
                     doc.XmlResolver = null;
                
                doc.LoadXml(result);
                // Renames the reply's root so that it matches the type name, which XmlSerializer
                // expects as the root element for UploadSiteHostedPicturesResponseType.
                updateElementName(doc, "UploadSiteHostedPicturesResponse", "UploadSiteHostedPicturesResponseType");
                    // Serializing to OuterXml and parsing again puts the renamed root in the eBay
                    // namespace, because the copied xmlns attribute is written into the text.
                    UploadSiteHostedPicturesResponseType xmlRs = (UploadSiteHostedPicturesResponseType)this.deserializeFromXml(doc.OuterXml, typeof(UploadSiteHostedPicturesResponseType));
                    EbayPictures picture = new EbayPictures();
                    // A Warning ack counts as success even when AckSpecified is false. Any ack
                    // other than Success, Warning or Failure reaches the final return null.
                    if ((xmlRs.AckSpecified && xmlRs.Ack == AckCodeType.Success) || xmlRs.Ack == AckCodeType.Warning)
                    {
                        picture.FullURL = xmlRs.SiteHostedPictureDetails.FullURL;
                        picture.ExternalPictureURL = pictures.FullURL;
                        picture.PictureFormat = xmlRs.SiteHostedPictureDetails.PictureFormat.ToString();
                        picture.UseByDate = xmlRs.SiteHostedPictureDetails.UseByDate;
                        picture.PictureName = pictures.PictureName;
                        picture.BaseURL = xmlRs.SiteHostedPictureDetails.BaseURL;
                        picture.IsUpload = true;
                        return picture;
                    }
                    else if (xmlRs.AckSpecified && xmlRs.Ack == AckCodeType.Failure)
                    {
                        // The loop returns on the first error that is not a token error. Token
                        // errors either trigger the single restart or are skipped once the restart
                        // has been used. If every error is 931/932 after the restart, the loop
                        // ends and the method returns null.
                        foreach (var item in xmlRs.Errors)
                        {
                            if (item.ErrorCode == "931" || item.ErrorCode == "932")
                            {
                                if (a <= 0)
                                {
                                    a++;
                                    CurrentShop.RaiseLoginEvent();
                                    goto Start;
                                }
                                continue;
                            }
                            picture.FullURL = pictures.FullURL;
                            picture.PictureName = pictures.PictureName;
                            picture.LongMessage += item.LongMessage;
                            picture.IsUpload = false;
                            return picture;
                        }

                    }
                }
                return null;
            }
            catch (ApiException aex)
            {
                // An ApiException is wrapped with the localized prefix and is never retried. The
                // new exception is not caught by the catch below, because both catches belong to
                // the same try.
                string exp = Lang.ApiUnknownExceptionMessage + aex;
                throw new Exception(exp);
            }
            catch (Exception ex)
            {
                // The comparison is on the exact message text. Any other exception, or a token
                // failure after the one restart, is rethrown.
                if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                {
                    if (a <= 0)
                    {
                        a++;
                        CurrentShop.RaiseLoginEvent();
                        goto Start;
                    }
                }
                throw ex;
            }
        }

        /// <summary>
        /// Builds a copy of the element under a new tag name by deep-cloning each attribute and
        /// child node into the same owner document. The new element itself has no namespace until
        /// the document text is parsed again.
        /// </summary>
        private XmlElement copyElementToName(XmlElement element, string tagName)
        {
            XmlElement rootNew = element.OwnerDocument.CreateElement(tagName);

            for (int i = 0; i < element.Attributes.Count; i++)
            {
                rootNew.SetAttributeNode((XmlAttribute)element.Attributes[i].CloneNode(true));
            }

            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                rootNew.AppendChild(element.ChildNodes[i].CloneNode(true));
            }

            return rootNew;
        }
        /// <summary>
        /// Renames the first element named oldName. ReplaceChild on the document works only when
        /// that element is a direct child of the document, which holds for the response root.
        /// </summary>
        private void updateElementName(XmlDocument doc, string oldName, string newName)
        {
            XmlElement eleResponse = (XmlElement)doc.GetElementsByTagName(oldName)[0];
            XmlElement newEleResponse = copyElementToName(eleResponse, newName);
            doc.ReplaceChild(newEleResponse, eleResponse);
        }
        /// <summary>
        /// Builds a new XmlSerializer on every call, with the eBay namespace as its default, so
        /// that unqualified element names are read in that namespace.
        /// </summary>
        private object deserializeFromXml(string pXmlizedString, Type type)
        {
            XmlSerializer xs = new XmlSerializer(type, "urn:ebay:apis:eBLBaseComponents");
            return xs.Deserialize(new StringReader(pXmlizedString));
        }

        /// <summary>
        /// Returns one entry per item that has a non-blank FullURL and a Success, Warning or
        /// Failure ack, in input order, so the result can be shorter than the input. A token error
        /// restarts the whole batch: the result list is rebuilt and pictures already uploaded are
        /// sent again.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public EbayPictures[] UploadLocalPictures(EbayPictures[] Url)
        {
            int a = 0;
        Start:
            try
            {
                // One request object and one context, carrying the token as read on this pass, are
                // shared by every item in the batch.
                UploadSiteHostedPicturesRequestType api = new UploadSiteHostedPicturesRequestType();
                api.Version = Helper.Version;
                api.PictureSet = PictureSetCodeType.Standard;
                var apiContext = new ApiContext()
                {
                    EPSServerUrl = Helper.ServerUrl,
                    Version = Helper.Version,
                    SoapApiServerUrl = Helper.ApiUrl,
                    ApiCredential = new ApiCredential()
                    {
                        eBayToken = CurrentShop.AccessToken
                    },
                    Timeout = Helper.TimeOut
                };
                var ps = new eBayPictureService(apiContext);
                var picture = new List<EbayPictures>();
                foreach (var item in Url)
                {
                    if (!string.IsNullOrWhiteSpace(item.FullURL))
                    {
                        // The item's FullURL is passed as the picture argument of the SDK upload.
                        var response = ps.UpLoadSiteHostedPicture(api, item.FullURL);
                        if ((response.AckSpecified && response.Ack == AckCodeType.Success) || response.Ack == AckCodeType.Warning)
                        {
                            var detail = response.SiteHostedPictureDetails;
                            picture.Add(new EbayPictures
                            {
                                FullURL = detail.FullURL,
                                PictureFormat = detail.PictureFormat.ToString(),
                                PictureName = item.PictureName,
                                BaseURL = detail.BaseURL,
                                ExternalPictureURL = item.FullURL,
                                IsUpload = true
                            });
                        }
                        else if (response.AckSpecified && response.Ack == AckCodeType.Failure)
                        {
                            // A failed item keeps its original FullURL and name and has IsUpload
                            // set to false, so callers can tell it from a hosted picture.
                            var detail = response.SiteHostedPictureDetails;
                            var pic = new EbayPictures();
                            pic.FullURL = item.FullURL;
                            pic.PictureName = item.PictureName;
                            pic.IsUpload = false;
                            foreach (var item2 in response.Errors)
                            {
                                if (item2.ErrorCode == "931" || item2.ErrorCode == "932")
                                {
                                    if (a <= 0)
                                    {
                                        a++;
                                        CurrentShop.RaiseLoginEvent();
                                        goto Start;
                                    }
                                }
                                pic.LongMessage += item2.LongMessage;
                                pic.LongMessage = item2.LongMessage;
                            }
                            picture.Add(pic);
                        }
                    }
                }
                return picture.ToArray();
            }
            catch (ApiException ex)
            {
                string exp = Lang.ApiUnknownExceptionMessage + ex;
                throw new Exception(exp);
            }
            catch (Exception ex)
            {
                if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                {
                    if (a <= 0)
                    {
                        a++;
                        CurrentShop.RaiseLoginEvent();
                        goto Start;
                    }
                }
                throw ex;
            }
        }
        /// <summary>
        /// Uploads one picture. Unlike UploadPictures, for any ack other than Success, Warning or
        /// Failure it returns an EbayPictures that has only default values, and it returns null
        /// only when the URL is blank.
        /// </summary>
        [AutoLogin("CurrentShop")]
        public EbayPictures UploadLocalPictures(EbayPictures url)
        {
            int a = 0;
        Start:
            try
            {
                RequestHelper.CreateSecurityProtocol();
                UploadSiteHostedPicturesRequestType api = new UploadSiteHostedPicturesRequestType();
                ApiContext apiContext = new ApiContext()
                {
                    EPSServerUrl = Helper.ServerUrl,
                    Version = Helper.Version,
                    SoapApiServerUrl = Helper.ApiUrl,
                    ApiCredential = new ApiCredential()
                    {
                        eBayToken = CurrentShop.AccessToken
                    },
                    Timeout = Helper.TimeOut
                };
                // The service is built on the context made by the constructor, so it uses the
                // token captured when this object was created.
                var ps = new eBayPictureService(this.context);
                if (!string.IsNullOrWhiteSpace(url.FullURL))
                {
                    EbayPictures picture = new EbayPictures();
                    api.PictureSet = PictureSetCodeType.Standard;
                    var response = ps.UpLoadSiteHostedPicture(api, url.FullURL);
                    if ((response.AckSpecified && response.Ack == AckCodeType.Success) || response.Ack == AckCodeType.Warning)
                    {
                        var detail = response.SiteHostedPictureDetails;
                        picture.FullURL = detail.FullURL;
                        picture.ExternalPictureURL = url.FullURL;
                        picture.PictureFormat = detail.PictureFormat.ToString();
                        picture.PictureName = url.PictureName;
                        picture.BaseURL = detail.BaseURL;
                        picture.IsUpload = true;
                    }
                    else if (response.AckSpecified && response.Ack == AckCodeType.Failure)
                    {
                        var detail = response.SiteHostedPictureDetails;
                        picture.FullURL = url.FullURL;
                        picture.PictureName = url.PictureName;
                        picture.IsUpload = false;
                        foreach (var item in response.Errors)
                        {
                            if (item.ErrorCode == "931" || item.ErrorCode == "932")
                            {
                                if (a <= 0)
                                {
                                    // Here the login event is raised before the counter is
                                    // incremented. The effect is the same as elsewhere: one
                                    // restart at most.
                                    CurrentShop.RaiseLoginEvent();
                                    a++;
                                    goto Start;
                                }
                            }
                            picture.LongMessage += item.LongMessage;
                            picture.LongMessage = item.LongMessage;
                        }
                    }
                    // Reached after a success, after a failure whose errors are all recorded, and
                    // after any other ack value.
                    return picture;
                }
                return null;
            }
            catch (ApiException ex)
            {
                string exp = Lang.ApiUnknownExceptionMessage + ex;
                throw new Exception(exp);
            }
            catch (Exception ex)
            {
                if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                {
                    if (a <= 0)
                    {
                        a++;
                        CurrentShop.RaiseLoginEvent();
                        goto Start;
                    }
                }
                throw ex;
            }
        }
    }
}
