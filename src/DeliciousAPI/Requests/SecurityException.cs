/*
 * An exception type with an optional message and no extra state.
 */
using System;

namespace DeliciousAPI
{
    public class SecurityException : Exception
    {
        public SecurityException() : base() { }

        public SecurityException(string message) : base(message) { }
    }
}
