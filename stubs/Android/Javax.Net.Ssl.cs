// Stand-in for Javax.Net.Ssl and Javax.Security.Cert: the host name verifier a connection consults, the TLS
// session it sees (the server's certificate chain) and the exception of a host that fails verification.
namespace Javax.Net.Ssl
{
    public interface IHostnameVerifier
    {
        bool Verify(string hostname, ISSLSession session);
    }

    public interface ISSLSession
    {
        /// <summary>
        /// The chain the server presented, its own certificate first.
        /// </summary>
        Javax.Security.Cert.X509Certificate[] GetPeerCertificateChain();
    }

    public class HttpsURLConnection : Java.Lang.Object
    {
        internal HttpsURLConnection()
        {
        }
    }

    public class SSLPeerUnverifiedException : Java.Lang.Exception
    {
        public SSLPeerUnverifiedException(string message) : base(message)
        {
        }
    }
}

namespace Javax.Security.Cert
{
    public class X509Certificate : Java.Lang.Object
    {
        readonly byte[] _encoded;

        X509Certificate(byte[] encoded)
        {
            _encoded = encoded;
        }

        /// <summary>
        /// Reads a DER-encoded certificate.
        /// </summary>
        public static X509Certificate GetInstance(byte[] inData) =>
            new X509Certificate(new System.Security.Cryptography.X509Certificates.X509Certificate2(inData).RawData);

        public byte[] GetEncoded() => (byte[])_encoded.Clone();
    }
}
