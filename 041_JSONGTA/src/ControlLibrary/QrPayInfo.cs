/*
 * Payment details for a QR-code payment. The constructor calls the base Pay right away. The OnPay
 * override asks the module service for a QR image for the package, the item quantity and the
 * payment method, and decodes the reply into bytes for binding.
 */
using JSON.GTA.API.Contract;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    internal class QrPayInfo : PayInfo
    {
        private byte[] _qrCode;

        public QrPayInfo(int memberId, ModulePackage package, PaymentMethod method,ModulePackageItem item)
            : base(memberId, package, method,item)
        {
            Pay();
        }

        public override string WaitMessage => "正在生成支付二维码……";

        public byte[] QrCode
        {
            get
            {
                return _qrCode;
            }
            set
            {
                if (_qrCode != value)
                {
                    _qrCode = value;

                    OnPropertyChanged(nameof(QrCode));
                }
            }
        }

        protected override void OnPay()
        {
            // The service returns the image as Base64 text; the decoded bytes are assigned through
            // the QrCode setter, which notifies bindings.
            QrCode = System.Convert.FromBase64String(ApiClient.GetModuleClient().CreateQrCode(Package.Id, Item.Quantity, Method));
        }
    }
}
