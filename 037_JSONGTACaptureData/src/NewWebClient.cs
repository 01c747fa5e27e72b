/*
 * WebClient whose every request gets the Timeout given to the constructor, in milliseconds,
 * instead of the request's default timeout.
 */
using System;


using System.Net;
namespace JSON.GTA.CaptureData
{
    public class NewWebClient : WebClient
    {
        public NewWebClient(int timeout)
        {
            this.Timeout = timeout;

        }
        public int Timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {

            var request = base.GetWebRequest(address);
            request.Timeout = this.Timeout;
            return request;
        }
    }
}
