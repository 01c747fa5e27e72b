/*
 * Holds label-printing settings and turns them into the three text lines that
 * Helper.SavePrintLabelConfig writes: label size, then 1 or 0 for the declared flag and for the
 * invoice flag.
 */
namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// 打印面单配置
    /// </summary>
    class PrintLabelConfig
    {
        public string LabelSize
        {
            get;
            private set;
        }

        public bool IsDeclared
        {
            get;
            private set;
        }

        public bool IsInvoice
        {
            get;
            private set;
        }

        public PrintLabelConfig(bool isInvoice)
        {
            this.IsInvoice = isInvoice;

        }

        public string[] ToArray()
        {
            return new string[] { this.LabelSize, this.IsDeclared ? "1" : "0", this.IsInvoice ? "1" : "0" };
        }
    }
}
