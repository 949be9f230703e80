/*
 * Exception type whose only constructor takes a message and hands it to Exception.
 */
using System;

namespace Exceptions
{
    public class NumericTypeExpectedException : Exception
    {
        public NumericTypeExpectedException(string message) : base(message)
        {
        }
    }
}
