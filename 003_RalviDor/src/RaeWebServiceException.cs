using System;

namespace RalviDor
{
    /// <summary>
    /// An answer of the FENBETEC web service that reports an error (FEHLER_CODE other than 0) or
    /// that cannot be read.
    /// </summary>
    public class RaeWebServiceException : Exception
    {
        public RaeWebServiceException(string message) : base(message)
        {
        }

        public RaeWebServiceException(int code, string text, string xmlAnswer)
            : base("FENBETEC web service error " + code + ": " + text + Environment.NewLine + xmlAnswer)
        {
        }
    }
}
