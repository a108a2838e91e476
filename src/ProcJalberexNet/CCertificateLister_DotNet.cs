/*
 * Looks up a certificate in the default X509 store, which is the current user's personal store,
 * and returns it to native callers that pass UTF-16 strings by pointer. Both finders open the
 * store read-only, copy its certificates into a collection, walk it in order, and close the store
 * before returning. They return the first certificate that matches, or null if none does. One
 * finder matches the whole Subject string; the other compares the uid parsed by getUIDAndCN.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

internal partial class CCertificateLister_DotNet
{
    private static string s_cryptoProvider = "eToken Base Cryptographic Provider";
    private static string s_UID_OID = "OID.0.9.2342.19200300.100.1.1";
    private static string s_UID = "uid";
    private static string s_UID_USERID = "userId";
    private static string s_CN = "CN";
        
    /// <summary>
    /// certSubject must be a null-terminated UTF-16 string. The match is exact and case-sensitive,
    /// so the order and spacing of the name parts must equal the certificate's Subject.
    /// </summary>
    public static unsafe X509Certificate2 findCertificateBySubject(char* certSubject)
    {
        X509Certificate2 selCert = null;
        X509Store store = new X509Store();
        store.Open(OpenFlags.ReadOnly);

        string sCertSubject;

        X509Certificate2Collection x509Col = new X509Certificate2Collection();
        getCertificatesFromStore(store, ref x509Col);

        sCertSubject = new string(certSubject);
        foreach (X509Certificate2 x509 in x509Col)
        {
            if (x509.Subject == sCertSubject)
            {
                selCert = x509;
                break;
            }
        }
        store.Close();

        return selCert;
    }

    /// <summary>
    /// A certificate whose subject has a matching uid but no CN is skipped, because getUIDAndCN
    /// only reports success when both are present.
    /// </summary>
    public static unsafe X509Certificate2 findCertificateByUID(char* wstrUID)
    {
        X509Certificate2 selCert = null;
        X509Store store = new X509Store();
        string cn = null;
        string UID = null;
        store.Open(OpenFlags.ReadOnly);
        X509Certificate2Collection x509Col = new X509Certificate2Collection();
        getCertificatesFromStore(store, ref x509Col);

        foreach (X509Certificate2 x509 in x509Col)
        {
            string wUID = new string(wstrUID);
            if (getUIDAndCN(x509, ref UID, ref cn))
            {
                if (UID == wUID)
                {
                    selCert = x509;
                    break;
                }
            }
        }
        store.Close();

        return selCert;
    }

    /// <summary>
    /// Marshalled as a one-byte bool for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool getUIDAndCN(X509Certificate2 x509, ref string rUID, ref string rCN)
    {
        string subject = x509.Subject;
        char[] delimiterChars = { ',' };

        // For example, "CN=A, uid=b" gives rCN "A", rUID "b" and true. Keys are trimmed but values
        // are not, so a space after '=' stays in the result.
        string[] strList = subject.Split(delimiterChars);

        bool bUIDFound = false;
        bool bCNFound = false;
        for (int i = 0; i < strList.Length; i++)
        {
            char[] delimiterCharSerial = { '=' };

            string[] strSubList = strList[i].Split(delimiterCharSerial);
            if (s_UID_OID == strSubList[0].Trim())
            {
                bUIDFound = true;
                rUID = strSubList[1];
            }
            else if (s_UID == strSubList[0].Trim() || s_UID_USERID == strSubList[0].Trim())
            {
                bUIDFound = true;
                rUID = strSubList[1];
            }
            // This is a separate if rather than an else, so one piece is tested for both uid and
            // CN.
            if (s_CN == strSubList[0].Trim())
            {
                bCNFound = true;
                rCN = strSubList[1];
            }
            // Stopping here means the first uid and CN found are kept, and any later repeats are
            // ignored.
            if (bUIDFound && bCNFound)
            {
                break;
            }
        }
        if(bUIDFound && bCNFound)
        return true;

        return false;
    }

    /// <summary>
    /// The store must already be open. The caller's collection is appended to, not replaced.
    /// </summary>
    private static void getCertificatesFromStore(X509Store store, ref X509Certificate2Collection x509Col)
    {
        x509Col.AddRange(store.Certificates);
    }

}
