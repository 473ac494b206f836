using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Storage.SslCertificates
{
    public interface ISslCertificateExceptionDatabase
    {
        /// <summary>The exception for the certificate, or null when the user has not trusted it.</summary>
        Task<SslCertificateException> GetAsync(string thumbprint, CancellationToken cancellationToken);

        Task SaveAsync(string thumbprint, CancellationToken cancellationToken);
    }
}
