/*
 * Record of a certificate trust failure: whether the certificate is new, its thumbprint, and the
 * SslPolicyErrors flags from validation. The values are set only by the constructor, because the
 * setters are private.
 */
using System.Net.Security;

namespace CyveTor.Client.Android.SslCertificates
{
    public class SslCertificateTrustFailure
    {
        public bool IsNew { get; private set; }

        public string Thumbprint { get; private set; }

        public SslPolicyErrors SslPolicyErrors { get; private set; }

        public SslCertificateTrustFailure(
            bool isNew,
            string thumbprint, 
            SslPolicyErrors sslPolicyErrors)
        {
            IsNew = isNew;
            Thumbprint = thumbprint;
            SslPolicyErrors = sslPolicyErrors;
        }
    }
}
