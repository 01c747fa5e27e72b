/*
 * Handles this carrier only for account checking and submit-parameter creation. Channel listing,
 * submitting, querying, printing and print-parameter creation all throw NotSupportedException. The
 * account form asks for a secret key and a big-customer number, and VeyifyAccount checks the
 * format of both before the account is accepted.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    class ChinaPostLogisticsBLL:LogisticsBLL
    {
        public override PrintParameterBase CreatePrintParameters()
        {
            throw new NotSupportedException();
        }

       
        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new ChinaPostSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<ChinaPostSubmitParameter>(jsonStr);
        }

        public override LogisticsChannel[] GetChannels()
        {
            throw new NotSupportedException();
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get { return LogisticsClientAccountFields.SecretKey|LogisticsClientAccountFields.BigCustomer; }
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException();
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            throw new NotSupportedException();
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Never returns false: a null account or a badly formatted field throws, and only a fully
        /// valid account reaches the final return.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account==null)
            {
                throw new ArgumentNullException("account");
            }
            // AccountName must be two runs of digits joined by a single '|'. For example,
            // "0123|456" passes, while "0123" or "01a|2" throw. A null name makes Regex.IsMatch
            // throw ArgumentNullException.
            if(!Regex.IsMatch(account.AccountName,@"^\d+\|\d+$"))
            {
                throw new Exception("大客户编号格式有误。例：01234567890123|0123456789");
            }
            // The secret key must be one or more ASCII letters or digits, so an empty key fails.
            if (!Regex.IsMatch(account.AccountSecretKey, @"^[0-9A-Za-z]+$"))
            {
                throw new Exception("授权密钥格式有误。例;AbCd1234EfGh5678IjKl");
            }
            return true;
        }

    }
}
