using System;

namespace Pelvevan.Services;

/// <summary>
/// An XSLT template that cannot be used; the message says why, for the user.
/// </summary>
public class XsltExportException : Exception
{
    public XsltExportException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
}
