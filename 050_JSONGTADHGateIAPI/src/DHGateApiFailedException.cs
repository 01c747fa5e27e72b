/*
 * Exception for failed API calls that carries an error code along with its message.
 */
using System;

namespace JSON.GTA.DHGate.IAPI
{
    public class DHGateApiFailedException : Exception
    {
        public DHGateApiFailedException(string code, string message)
            : base(message){
            Code = code;
        }

        /// <summary>
        /// Only the constructor sets this, while the message goes to the base Exception.
        /// </summary>
        public string Code
        {
            get;
            private set;
        }
        
    }
}
