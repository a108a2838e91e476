/*
 * Holds the state for one HTTPS client: request, URL, certificate and RSA key. closeConn only
 * drops the key reference and always reports success.
 */
using System.Net;
using System.Net.Cache;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;


internal class CDotNetHttps_DotNet
{
    private HttpWebRequest _httpReq;
    private string _URL;
    private X509Certificate2 _x509 = null;
    private RSACryptoServiceProvider _rsaWithPin = null;
    private static Encoding s_enc = new ASCIIEncoding();
    private static UTF8Encoding s_UTF8enc = new UTF8Encoding();
    private static HttpRequestCachePolicy s_cachePol = null; 

    public CDotNetHttps_DotNet()
    {
    }
    /// <summary>
    /// Returns a one-byte bool to native callers. The request and certificate fields are left as
    /// they are.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool closeConn()
    {
        _rsaWithPin = null;
        return true;
    }
}
