/*
 * Implements IUser over ContractHelper.ExecMethod the same way LogisticsClient does. Login and
 * Register check their input locally before any call is made.
 */
using System;

namespace JSON.Veltarix.API.Contract
{
    public class UserClient : IUser
    {
        readonly string _serviceUri;

        public UserClient(string serviceUri)
        {
            _serviceUri = serviceUri;
        }

        public UserInfo Login(string account, string password)
        {
            // Blank or whitespace-only values also throw ArgumentNullException, not only null.
            if (string.IsNullOrWhiteSpace(account))
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentNullException("password");
            }
            // Login has no user yet, so null is sent, and the credentials travel as a two-element
            // array with the account first.
            return ContractHelper.Deserialize<UserInfo>(ContractHelper.ExecMethod(_serviceUri, "Login", null, ContractHelper.Serialize(new string[] { account, password })));
        }

        public UserInfo Register(UserRegisterInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Error is empty only when every field of UserRegisterInfo passes its check. Otherwise
            // the joined messages become the exception message and nothing is sent.
            string error = info.Error;
            if (!string.IsNullOrWhiteSpace(error))
            {
                throw new ArgumentOutOfRangeException("info", error);
            }
            return ContractHelper.Deserialize<UserInfo>(ContractHelper.ExecMethod(_serviceUri, "Register", null, ContractHelper.Serialize(info)));
        }

        public UserDetails Query(UserInfo user)
        {
            return ContractHelper.Deserialize<UserDetails>(ContractHelper.ExecMethod(_serviceUri, "Query", user, string.Empty));
        }

        public PaymentRecord Payment(UserInfo user, decimal amount)
        {
            return ContractHelper.Deserialize<PaymentRecord>(ContractHelper.ExecMethod(_serviceUri, "Payment", user, ContractHelper.Serialize(amount)));
        }
    }
}
