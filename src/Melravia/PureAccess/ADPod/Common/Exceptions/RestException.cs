/*
 * Exception subclass that adds no members; both constructors pass the message, and optionally the
 * inner exception, to Exception.
 */
using System;

namespace Melravia.PureAccess.ADPod.Common.Exceptions
{
    public class RestException : Exception
    {
        public RestException(string message) : base(message)
        {
        }

        public RestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
