/*
 * Xunit tests that make short-lived self-signed RSA certificates, put each into the default
 * current-user store while a check runs, and confirm that the lookups find it by subject or UID. A
 * value with one extra character appended must find nothing. The tests also check that UID and CN
 * are read from a subject, and that closeConn returns true.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

public class CertificateTests
{
    private static X509Certificate2 makeCert(string subject)
    {
        CertificateRequest req = new CertificateRequest(subject, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return req.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
    }

    private static void inStore(X509Certificate2 x509, Action check)
    {
        // The parameterless store is the current user's personal store.
        X509Store store = new X509Store();
        store.Open(OpenFlags.ReadWrite);
        store.Add(x509);
        try
        {
            check();
        }
        finally
        {
            // Runs in finally, so the certificate is removed even when an assertion throws.
            store.Remove(x509);
            store.Close();
        }
    }

    [Fact]
    public unsafe void findsBySubject()
    {
        // A fresh GUID keeps the subject unique, so no other stored certificate can match it.
        X509Certificate2 x509 = makeCert("CN=" + Guid.NewGuid());
        inStore(x509, () =>
        {
            fixed (char* subject = x509.Subject, other = x509.Subject + "x")
            {
                Assert.Equal(x509.Thumbprint, CCertificateLister_DotNet.findCertificateBySubject(subject)?.Thumbprint);
                Assert.Null(CCertificateLister_DotNet.findCertificateBySubject(other));
            }
        });
    }

    [Fact]
    public unsafe void findsByUID()
    {
        string uid = Guid.NewGuid().ToString();
        X509Certificate2 x509 = makeCert("CN=Alice, UID=" + uid);
        inStore(x509, () =>
        {
            fixed (char* wUID = uid, other = uid + "x")
            {
                Assert.Equal(x509.Thumbprint, CCertificateLister_DotNet.findCertificateByUID(wUID)?.Thumbprint);
                Assert.Null(CCertificateLister_DotNet.findCertificateByUID(other));
            }
        });
    }

    [Fact]
    public void readsUIDAndCN()
    {
        string uid = null, cn = null;
        Assert.True(CCertificateLister_DotNet.getUIDAndCN(makeCert("CN=Alice, UID=a123"), ref uid, ref cn));
        Assert.Equal(("a123", "Alice"), (uid, cn));
        // A subject with only a CN must make the call return false.
        Assert.False(CCertificateLister_DotNet.getUIDAndCN(makeCert("CN=Bob"), ref uid, ref cn));
    }

    [Fact]
    public void closesConn()
    {
        Assert.True(new CDotNetHttps_DotNet().closeConn());
    }
}
