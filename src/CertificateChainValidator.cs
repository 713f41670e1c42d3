/*
 * Checks an X.509 certificate against an expected subject, a list of allowed issuers and an
 * optional set of required usage values, and throws SecurityTokenValidationException at the first
 * check that fails. Validate first calls the PrepareCertificate hook. It then compares the subject
 * and issuer names case-sensitively, and then finds the first extension whose OID matches a stored
 * literal. ParseExtension turns that extension's multi-line Format(true) text into distinct
 * values, and Validate requires every required usage to appear among them. The constructor sets
 * the three criteria fields to null, and only Validate reads them.
 */
#region Imports

using System;
using System.Collections;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;

#endregion

public class CertificateChainValidator : X509CertificateValidator
{
    public static bool Strict;
    private static readonly string UsageErrorMessage;
    private static readonly char[] LineSeparators;
    private string[] allowedIssuers;
    private string expectedSubject;
    private string[] requiredUsages;
    protected static string SubjectErrorMessage;
    protected static string IssuerErrorMessage;
    protected static string ChainErrorMessage;
    [NonSerialized]
    internal string CachedThumbprint;

    static CertificateChainValidator()
    {
        Strict = false;
        // The messages are built once per type. Validate uses only UsageErrorMessage, and the
        // protected ones are open to derived validators.
        UsageErrorMessage = PingClient.UnscrambleLiteral("", 17);
        // ParseExtension splits on both characters with RemoveEmptyEntries, so a CRLF pair yields
        // no blank entries.
        LineSeparators = new char[] { '\r', '\n' };
        SubjectErrorMessage = PingClient.UnscrambleLiteral("", 17);
        IssuerErrorMessage = PingClient.UnscrambleLiteral("", 17);
        ChainErrorMessage = PingClient.UnscrambleLiteral("", 17);
    }

    public CertificateChainValidator()
    {
        this.allowedIssuers = null;
        this.expectedSubject = null;
        this.requiredUsages = null;
    }

    public override void Validate(X509Certificate2 certificate)
    {
        PrepareCertificate(certificate);

        if (certificate == null)
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));
        if (certificate.IssuerName == null)
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));
        if (string.IsNullOrEmpty(certificate.IssuerName.Name))
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));
        if (certificate.SubjectName == null)
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));
        if (string.IsNullOrEmpty(certificate.SubjectName.Name))
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));
        // string.Compare with ignoreCase false is case-sensitive and culture-aware, so a subject
        // that differs only in letter case is rejected.
        if (string.Compare(certificate.SubjectName.Name, this.expectedSubject, false) != 0)
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));

        // The issuer must equal at least one entry in allowedIssuers, and the scan stops at the
        // first match.
        bool issuerFound = false;
        foreach (string issuer in this.allowedIssuers)
        {
            if (string.Compare(certificate.IssuerName.Name, issuer, false) == 0)
            {
                issuerFound = true;
                break;
            }
        }
        if (!issuerFound)
            throw new SecurityTokenValidationException(PingClient.UnscrambleLiteral("", 18));

        // When there are no required usages, passing the subject and issuer checks is enough. A
        // certificate with no extensions also returns here.
        int requiredCount = ArrayUtil.GetLength(this.requiredUsages);
        if (requiredCount <= 0)
            return;
        if (certificate.Extensions == null || certificate.Extensions.Count <= 0)
            return;

        // Only the first extension whose OID matches decides the outcome, because the return below
        // ends the scan. If no extension matches, Validate returns normally.
        foreach (X509Extension extension in certificate.Extensions)
        {
            try
            {
                if (extension == null || extension.Oid == null || string.IsNullOrEmpty(extension.Oid.Value))
                    continue;
                if (string.Compare(extension.Oid.Value, PingClient.UnscrambleLiteral("", 18), true) != 0)
                    continue;

                ArrayList usages = ParseExtension(extension);
                if (usages == null || usages.Count == 0)
                    throw new SecurityTokenValidationException(UsageErrorMessage);

                // Empty required entries are skipped, and duplicates are counted each time they
                // appear. For example, if requiredCount is 2 and requiredUsages is {"x","y"},
                // parsed values {"y","x","z"} give matched 2 and pass, while {"x"} gives 1 and
                // throws.
                int matched = 0;
                foreach (string usage in this.requiredUsages)
                {
                    if (!string.IsNullOrEmpty(usage) && usages.Contains(usage))
                        matched++;
                }
                if (matched < requiredCount)
                    throw new SecurityTokenValidationException(UsageErrorMessage);
                return;
            }
            catch (SecurityTokenValidationException)
            {
                throw;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Collects the trimmed text that follows the first occurrence of a separator literal in each
    /// line. Lines without the separator and repeated values are skipped, and an exception returns
    /// whatever was gathered so far.
    /// </summary>
    private static ArrayList ParseExtension(X509Extension extension)
    {
        ArrayList values = new ArrayList(20);
        try
        {
            if (extension == null)
                return values;
            string text = extension.Format(true);
            if (string.IsNullOrEmpty(text))
                return values;
            string[] lines = text.Split(LineSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (ArrayUtil.IsEmpty(lines))
                return values;
            foreach (string line in lines)
            {
                if (string.IsNullOrEmpty(line))
                    continue;
                int index = line.IndexOf(PingClient.UnscrambleLiteral("", 16));
                if (index < 0)
                    continue;
                // Skips only the single character at index before taking the rest of the line.
                string value = line.Substring(index + 1).Trim();
                if (string.IsNullOrEmpty(value) || values.Contains(value))
                    continue;
                values.Add(value);
            }
        }
        catch
        {
        }
        return values;
    }

    public static void PrepareCertificate(X509Certificate2 certificate)
    {
    }
}
