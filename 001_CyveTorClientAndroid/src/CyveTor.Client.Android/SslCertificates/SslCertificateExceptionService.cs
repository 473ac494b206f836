using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.StartupServices;
using CyveTor.Client.Android.Providers.Poi.Google;
using CyveTor.Client.Storage.SslCertificates;
using CyveTor.Shared.Android.ServiceLocator;
using AsyncTask = System.Threading.Tasks.Task;

namespace CyveTor.Client.Android.SslCertificates
{
    public class SslCertificateExceptionService : IStartupService
    {
        private readonly ISslCertificateExceptionDatabase sslCertificateExceptionDatabase;
        private readonly Subject<SslCertificateTrustFailure> sslCertificateTrustFailureSubject = new Subject<SslCertificateTrustFailure>();
        private readonly GoogleWebApi googleWebApi;
        private readonly ApiConfiguration apiConfiguration;
        private readonly LruCache<string, SslCertificateTrustFailure> ignoredSslCertificateTrustFailuresCache =
            new LruCache<string, SslCertificateTrustFailure>(null, TimeSpan.FromMinutes(2));

        public IObservable<SslCertificateTrustFailure> Observe()
        {
            return sslCertificateTrustFailureSubject;
        }

        public SslCertificateExceptionService(ISslCertificateExceptionDatabase sslCertificateExceptionDatabase, GoogleWebApi googleWebApi)
        {
            this.sslCertificateExceptionDatabase = sslCertificateExceptionDatabase;
            this.googleWebApi = googleWebApi;
            apiConfiguration = ServiceLocator.Current.GetInstance<ApiConfiguration>();
        }

        public System.Threading.Tasks.Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidationCallback;

            return AsyncTask.FromResult(StartupServiceStartResult.Success);
        }

        public AsyncTask StopAsync(CancellationToken cancellationToken)
        {
            return AsyncTask.FromResult(true);
        }

        private bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var webRequest = sender as HttpWebRequest;
            var x509Certificate2 = new X509Certificate2(certificate);

            if (webRequest != null)
            {
                if (webRequest.Host.EqualsIgnoringCase(BaseUrlProvider.GetGoogleApiHost(apiConfiguration)))
                {
                    return googleWebApi.ServerCertificateCustomValidationCallback(new HttpRequestMessage(new HttpMethod(webRequest.Method), webRequest.RequestUri), x509Certificate2, chain, sslPolicyErrors);
                }
            }

            return RemoteCertificateValidationCallback(sender, x509Certificate2, chain, sslPolicyErrors);
        }

        private bool RemoteCertificateValidationCallback(object sender, X509Certificate2? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            if (certificate == null)
            {
                return false;
            }

            if (sslCertificateExceptionDatabase.GetAsync(certificate.Thumbprint, CancellationToken.None).Result != null)
            {
                return true;
            }

            OnCertificateTrustFailure(certificate, sslPolicyErrors);
            return false;
        }

        private void OnCertificateTrustFailure(X509Certificate2 certificate, SslPolicyErrors sslPolicyErrors)
        {
            var thumbprint = certificate.Thumbprint;
            var failure = new SslCertificateTrustFailure(!ignoredSslCertificateTrustFailuresCache.ContainsKey(thumbprint), thumbprint, sslPolicyErrors);
            if (!ignoredSslCertificateTrustFailuresCache.ContainsKey(thumbprint))
            {
                ignoredSslCertificateTrustFailuresCache.Add(thumbprint, failure);
            }

            sslCertificateTrustFailureSubject.OnNext(failure);
        }
    }
}
