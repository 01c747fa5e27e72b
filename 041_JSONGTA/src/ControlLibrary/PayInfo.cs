using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 购买模块套餐的一次付款：Pay 在后台执行 OnPay，期间 IsWaiting 为真并显示 WaitMessage，失败时 Error 为错误消息
    /// </summary>
    internal abstract class PayInfo : PropertyChangedObject
    {
        private bool _isWaiting;
        private string _error;

        protected PayInfo(int memberId, ModulePackage package, PaymentMethod method, ModulePackageItem item)
        {
            MemberId = memberId;
            Package = package;
            Method = method;
            Item = item;
        }

        public int MemberId { get; private set; }

        public ModulePackage Package { get; private set; }

        public PaymentMethod Method { get; private set; }

        public ModulePackageItem Item { get; private set; }

        /// <summary>
        /// 付款进行中的提示
        /// </summary>
        public abstract string WaitMessage { get; }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            private set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged(nameof(IsWaiting));
                }
            }
        }

        public string Error
        {
            get { return _error; }
            private set
            {
                if (_error != value)
                {
                    _error = value;
                    OnPropertyChanged(nameof(Error));
                }
            }
        }

        /// <summary>
        /// 开始付款
        /// </summary>
        public void Pay()
        {
            IsWaiting = true;
            Error = null;
            ThreadProxy.Execute(OnPay, result =>
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    Error = result.Error.Message;
                }
            });
        }

        /// <summary>
        /// 付款（在后台线程执行）
        /// </summary>
        protected abstract void OnPay();
    }
}
