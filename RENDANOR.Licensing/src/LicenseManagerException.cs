/*
 * Exception type for licensing errors that wraps a message together with the exception that caused
 * it.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using QRCoder;
using NLog;

namespace RENDANOR.Licensing
{
    public class LicenseManagerException : ApplicationException
    {
        /// <summary>
        /// As the only constructor, it requires callers to supply both a message and an inner
        /// exception.
        /// </summary>
        public LicenseManagerException(string message, Exception innerEx) : base(message, innerEx)
        {
        }

    }
}
