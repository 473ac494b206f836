using System;

namespace CyveTor.Client.Storage.SslCertificates
{
    /// <summary>
    /// A certificate the user trusted although it failed validation.
    /// </summary>
    public class SslCertificateException
    {
        public string Thumbprint { get; set; }

        public DateTime TrustedUtc { get; set; }
    }
}
