/*
 * Android HTTP handler whose hostname verifier accepts a TLS session only when PinHelper validates
 * the hostname and the peer certificate chain against BraroNix.ActivePins.
 */
using System;
using System.Net.Http;
using Java.Security.Cert;
using Javax.Net.Ssl;
using Xamarin.Android.Net;

namespace BraroNix.Network.Shared.Android
{
    public class ObritecAndroidMessageHandler : AndroidMessageHandler
    {
        protected override IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
        {
            return new CertificatePinningHostnameVerifier();
        }    
    }

    internal class CertificatePinningHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        public bool Verify(string hostname, ISSLSession session)
        {
            var certs = ExtractCertificates(session);
            return PinHelper.ValidateCertificate(BraroNix.ActivePins, hostname, certs);
        }

        private static System.Collections.Generic.List<System.Security.Cryptography.X509Certificates.X509Certificate> ExtractCertificates(global::Javax.Net.Ssl.ISSLSession session)
        {
            var certs = new System.Collections.Generic.List<System.Security.Cryptography.X509Certificates.X509Certificate>();

            var sessionCertificateChain = session.GetPeerCertificateChain();
            // A session with no peer chain yields an empty list, and PinHelper then decides on
            // that empty list.
            if (sessionCertificateChain == null)
            {
                return certs;
            }

            foreach (var certificate in sessionCertificateChain)
            {
                // Each Java certificate is rebuilt from its encoded bytes as a .NET
                // X509Certificate, the type PinHelper takes.
                certs.Add(new System.Security.Cryptography.X509Certificates.X509Certificate(certificate.GetEncoded()));
            }
            return certs;
        }
    }
}
