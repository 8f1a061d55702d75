/*
 * Exception carrying only an optional message, which defaults to null.
 */
using System;

namespace ZallaTix.Sdk.Exceptions
{
    public class CancellationOperationException : Exception
    {
        public CancellationOperationException(string message = null) : base(message)
        {

        }
    }
}
