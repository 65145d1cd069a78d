/*
 * Exception subclass that adds no members; both constructors pass the message, and optionally the
 * inner exception, to Exception.
 */
using System;

namespace Melravia.PureAccess.ADPod.Common.Exceptions
{
    public class AuthException : Exception
    {
        public AuthException(string message) : base(message)
        {
        }

        public AuthException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
