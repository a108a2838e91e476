/*
 * Command-line example that finds a certificate by subject or UID through the lister, passing the
 * argument as a pinned wide-string pointer. It prints the certificate's subject, thumbprint, UID
 * and CN, then the result of closeConn. It exits with 2 on bad usage, 1 when nothing is found,
 * otherwise 0.
 */
using System;
using System.Security.Cryptography.X509Certificates;

// Plays the native caller's part: pins the argument as the wide string (char*) it hands over.
if (args.Length != 2 || (args[0] != "subject" && args[0] != "uid"))
{
    Console.WriteLine("usage: ProcJalberexNet.Example subject <subject> | uid <uid>");
    return 2;
}
X509Certificate2 x509;
unsafe
{
    fixed (char* wstr = args[1])
    {
        // The pointer is only valid inside the fixed block, so the lookup must finish here.
        x509 = args[0] == "subject" ? CCertificateLister_DotNet.findCertificateBySubject(wstr) : CCertificateLister_DotNet.findCertificateByUID(wstr);
    }
}
if (x509 == null)
{
    Console.WriteLine("not found");
    return 1;
}
Console.WriteLine("Subject: " + x509.Subject);
Console.WriteLine("Thumbprint: " + x509.Thumbprint);
string uid = null, cn = null;
if (CCertificateLister_DotNet.getUIDAndCN(x509, ref uid, ref cn))
{
    Console.WriteLine("UID: " + uid + ", CN: " + cn);
}
else
{
    Console.WriteLine("UID and CN: not both in the subject");
}
Console.WriteLine("closeConn: " + new CDotNetHttps_DotNet().closeConn());
return 0;
