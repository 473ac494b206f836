using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Storage.SslCertificates
{
    public class SslCertificateExceptionDatabase : ISslCertificateExceptionDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public SslCertificateExceptionDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            _documentDatabase.Configure(DocumentConfiguration.Create<SslCertificateException>().SetDocumentType("ssl_certificate_exception"));
        }

        public async Task<SslCertificateException> GetAsync(string thumbprint, CancellationToken cancellationToken)
        {
            return (await _documentDatabase.GetAsync<SslCertificateException>(DocumentQuery.All, cancellationToken).ConfigureAwait(false))
                .FirstOrDefault(e => string.Equals(e.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
        }

        public Task SaveAsync(string thumbprint, CancellationToken cancellationToken)
        {
            return _documentDatabase.CreateAsync(new SslCertificateException { Thumbprint = thumbprint, TrustedUtc = DateTime.UtcNow }, cancellationToken);
        }
    }
}
