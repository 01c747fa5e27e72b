namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 线上物流面单的下载地址（一个运单号一条）：Url 或 OssUrl，取不到时 ErrorMsg 说明原因
    /// </summary>
    public class AliOrderPrintData
    {
        public string TrackingNo { get; set; }

        public string Url { get; set; }

        public string OssUrl { get; set; }

        public string ErrorMsg { get; set; }
    }
}
