/*
 * Declares a carrier that has no sender, uses name and password credentials, and defaults its
 * parameters to the Gift cargo type. Channel listing, submit, query, print and print-parameter
 * creation all throw NotImplementedException. The account check is judged only from the already
 * assigned Account property, which must hold a non-blank name and password. Submit parameters are
 * created either with defaults or by deserializing JSON into the same parameter type.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace JSON.GTA.Logistics
{
    public class HYExpressLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// False marks this carrier as having no sender details.
        /// </summary>
        public override bool HasSender
        {
            get
            {
                return false;
            }
        } 
        public override LogisticsChannel[] GetChannels()
        {
            throw new NotImplementedException();
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            throw new NotImplementedException();
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        { 
            throw new NotImplementedException();
        }

       

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotImplementedException();
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password;
            }
        }

        /// <summary>
        /// Ignores the argument and returns true only when the Account property is set and both its
        /// name and password are non-blank.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (Account != null && !string.IsNullOrWhiteSpace(Account.AccountName) && !string.IsNullOrWhiteSpace(Account.AccountPassword))
            {
                return true;
            }
            return false;
        }
        public override PrintParameterBase CreatePrintParameters()
        {
            throw new NotImplementedException();
        }
        
        public override  SubmitParameterBase CreateSubmitParameters()
        {
            // New parameters start with the Gift cargo type.
            return new HYExpressSubmitParameter { SelectMail_cargo_types = HYExpressMail_cargo_types.Gift };
        }

        public override  SubmitParameterBase  CreateSubmitParameters(string jsonStr)
        {
            // Newtonsoft returns null when the JSON text is "null".
            return JsonConvert.DeserializeObject<HYExpressSubmitParameter>(jsonStr);
        }
    }
}
