/*
 * Exception type offering only parameterless and message-only constructors.
 */
using System;

public sealed class AppException : Exception
{
    public AppException()
    {
    }

    public AppException(string message) : base(message)
    {
    }
}
