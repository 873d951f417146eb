// Stand-in for Xamarin.Android.Net.AndroidMessageHandler, the HTTP handler over Android's HttpsURLConnection.
// Requests go through .NET's HttpClientHandler. For https the device's trust store (here .NET's) judges the
// chain as Android's TrustManager does, and the host name is judged by the verifier GetSSLHostnameVerifier
// gives (default: the name must match the certificate), which sees the server's certificate chain. A refused
// chain fails the request with TrustFailure, a refused host with SSLPeerUnverifiedException.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Javax.Net.Ssl;

namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : HttpMessageHandler
    {
        static readonly HttpRequestOptionsKey<Exception> FailureKey = new HttpRequestOptionsKey<Exception>("StandIn.TlsFailure");

        bool _allowAutoRedirect = true;
        CookieContainer _cookieContainer = new CookieContainer();
        HttpMessageInvoker _invoker;

        public bool AllowAutoRedirect
        {
            get => _allowAutoRedirect;
            set { _allowAutoRedirect = value; _invoker = null; }
        }

        public CookieContainer CookieContainer
        {
            get => _cookieContainer;
            set { _cookieContainer = value; _invoker = null; }
        }

        /// <summary>
        /// The verifier that decides on the host name of an https connection; null keeps the default check.
        /// </summary>
        protected virtual IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection) => null;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Settings changed since the last request take effect on a fresh inner handler.
            var invoker = _invoker ?? (_invoker = new HttpMessageInvoker(new HttpClientHandler
            {
                AllowAutoRedirect = _allowAutoRedirect,
                CookieContainer = _cookieContainer,
                ServerCertificateCustomValidationCallback = ValidateServerCertificate,
            }));
            try
            {
                // The phone is busy while a request is out.
                using (StandIn.Device.Loop.Busy())
                {
                    return await invoker.SendAsync(request, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException) when (request.Options.TryGetValue(FailureKey, out var failure))
            {
                throw failure;
            }
        }

        bool ValidateServerCertificate(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if ((errors & ~SslPolicyErrors.RemoteCertificateNameMismatch) != SslPolicyErrors.None)
            {
                request.Options.Set(FailureKey, new HttpRequestException("The SSL connection could not be established.",
                    new WebException($"Error: TrustFailure ({errors})", WebExceptionStatus.TrustFailure)));
                return false;
            }

            var verifier = GetSSLHostnameVerifier(new HttpsURLConnection());
            var host = request.RequestUri.IdnHost;
            var verified = verifier?.Verify(host, new Session(chain, certificate)) ?? errors == SslPolicyErrors.None;
            if (!verified)
            {
                request.Options.Set(FailureKey, new SSLPeerUnverifiedException($"Hostname {host} not verified"));
            }
            return verified;
        }

        class Session : ISSLSession
        {
            readonly Javax.Security.Cert.X509Certificate[] _chain;

            internal Session(X509Chain chain, X509Certificate2 certificate)
            {
                var certificates = chain?.ChainElements.Count > 0
                    ? chain.ChainElements.Select(element => element.Certificate.RawData)
                    : new[] { certificate.RawData };
                _chain = certificates.Select(Javax.Security.Cert.X509Certificate.GetInstance).ToArray();
            }

            public Javax.Security.Cert.X509Certificate[] GetPeerCertificateChain() => _chain;
        }
    }
}
