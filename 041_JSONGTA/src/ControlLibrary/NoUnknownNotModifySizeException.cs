/*
 * Exception that takes no arguments and uses lang.NoUnknownNotModifySizeExceptionMessage as its
 * message.
 */
using System;

namespace JSON.GTA.ControlLibrary
{
    class NoUnknownNotModifySizeException : Exception
    {
        public NoUnknownNotModifySizeException() : base(lang.NoUnknownNotModifySizeExceptionMessage)
        {

        }
    }
}
