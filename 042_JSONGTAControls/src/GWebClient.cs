/*
 * A WebClient whose requests share one Timeout, in milliseconds and 30000 by default, applied to
 * both the response wait and each stream read or write.
 */
using System;

namespace JSON.GTA.Controls
{
    public class GWebClient : System.Net.WebClient
    {
        public GWebClient()
        {
            this.Timeout = 30000;
        }

        public int Timeout { get; set; }

        protected override System.Net.WebRequest GetWebRequest(Uri address)
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)base.GetWebRequest(address);
            //设置超时时间
            request.Timeout = this.Timeout;
            //读取、写入 超时时间
            request.ReadWriteTimeout = this.Timeout;
            return request;
        }
    }
}
