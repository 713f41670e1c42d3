/*
 * Checks rules that need no network or server: TagFilter matching, exception text chosen by type,
 * a client given a malformed address, certificate refusal, address selection by family, cipher
 * suite lookups, page registry case rules, argument validation and pinging an empty host. Most
 * tests call a static helper or a fresh object and assert on what it returns; the connect test
 * collects StatusChanged entries the way the job tests do. PageRegistry is static, so its test
 * clears it first.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Xunit;

public class RuleTests
{
    [Fact]
    public void TagFilterCountsFiltersWhoseTermsAllOccurAndNoExcludeDoes()
    {
        // The second argument acts as an exclude term: server excluding timeout fails on Server
        // Timeout, so only the first filter counts, giving 1.
        Assert.Equal(1, TagFilter.CountMatches("Server Timeout", new[] { new TagFilter("timeout"), new TagFilter("server", "timeout") }));
        // Case is ignored on both sides: TimeOut finds Timeout, Server finds SERVER and refused is
        // absent, so both filters count, giving 2.
        Assert.Equal(2, TagFilter.CountMatches("SERVER Timeout", new[] { new TagFilter("TimeOut"), new TagFilter("Server", "refused") }));
        // An empty text, a null filter array and an empty one each give 0 rather than throwing.
        Assert.Equal(0, TagFilter.CountMatches("", new[] { new TagFilter("timeout") }));
        Assert.Equal(0, TagFilter.CountMatches("Server Timeout", null));
        Assert.Equal(0, TagFilter.CountMatches("Server Timeout", new TagFilter[0]));
    }

    [Fact]
    public void ExceptionTextIsChosenByTheExceptionType()
    {
        // An ArgumentNullException's text must carry the parameter name, and a WebException's must
        // carry its Status name, here ConnectFailure.
        Assert.Contains("hostName", ExceptionFormatter.FormatException(new ArgumentNullException("hostName")));
        Assert.Contains(WebExceptionStatus.ConnectFailure.ToString(), ExceptionFormatter.FormatException(new WebException("down", WebExceptionStatus.ConnectFailure)));
        Assert.Contains("late failure", ExceptionFormatter.FormatUnhandled(new UnhandledExceptionEventArgs(new Exception("late failure"), false)));
    }

    [Fact]
    public void ConnectWithAnAddressThatIsNotAUriPublishesItsErrorAndFails()
    {
        List<LogEntry> entries = new List<LogEntry>();
        ServiceClientBase.StatusChangedCallback onStatus = (sender, entry) => entries.Add(entry);
        ServiceClientBase.StatusChanged += onStatus;
        ErrorCode2 result;
        try
        {
            // The address cannot be parsed as a URI, so Connect must publish an error naming
            // UriFormatException and return a failure code instead of throwing.
            result = new LenientServiceClient(Option.Http, new ClientOptions(), "not a uri").Connect();
        }
        finally
        {
            ServiceClientBase.StatusChanged -= onStatus;
        }

        Assert.NotEqual(ErrorCode2.Success, result);
        Assert.Contains(entries, entry => entry.Level == Level.Error && entry.Message.Contains(typeof(UriFormatException).FullName));
    }

    [Fact]
    public void CertificateValidatorRefusesNoCertificateAndAnUnexpectedSubject()
    {
        CertificateChainValidator validator = new CertificateChainValidator();
        X509Certificate2 certificate = new X509Certificate2(Convert.FromBase64String(SelfSignedCertificate));

        // A null certificate and this self-signed one must both throw
        // SecurityTokenValidationException; the test expects this subject to be refused.
        Assert.Throws<SecurityTokenValidationException>(() => validator.Validate(null));
        Assert.Throws<SecurityTokenValidationException>(() => validator.Validate(certificate));
    }

    // A self-signed certificate for CN=licensing.example, made with openssl for this test.
    private const string SelfSignedCertificate =
        "MIICFjCCAX+gAwIBAgIUNshILzOGo/H8Kdb4BB2nMDjLGQwwDQYJKoZIhvcNAQELBQAwHDEaMBgGA1UEAwwRbGljZW5zaW5nLmV4" +
        "YW1wbGUwIBcNMjYxMjEzMTYzODMzWhgPMjEyNjExMTkxNjM4MzNaMBwxGjAYBgNVBAMMEWxpY2Vuc2luZy5leGFtcGxlMIGfMA0G" +
        "CSqGSIb3DQEBAQUAA4GNADCBiQKBgQDiyXIuo/Zph5oxycaLzshChI5pgBEUrVcoSaBoKJfP2+ItJulnsb0jwQ3WbOLkeF2gZwKA" +
        "jD9yiDGoUMv64FCeXdylOnjW6npplq8YCnaAM88PFh03prH0ylo51Vg1ORU31BOmwax/N+hD1YufX76dOjs3EQAHhzoiYoIPOXrS" +
        "sQIDAQABo1MwUTAdBgNVHQ4EFgQUyAZzUEk6wASPauwECQxHqM91wlIwHwYDVR0jBBgwFoAUyAZzUEk6wASPauwECQxHqM91wlIw" +
        "DwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQBGDjppO+BDf0C8d+r785CypdKHmWftJLf+yzKg9raWJdwUNZ9wa7mB" +
        "R8V3M/R8Gqcy5bUjY/11PX9sBLtDDXmW7bj3I02Cpq6GAiz+EArlAgehghVf6SYeuo7ml5ulRupEZFIlIFsJW9rXZbRoSLw/F0rk" +
        "BfHat03XfOoFydbzDA==";

    [Fact]
    public void SelectAddressPicksTheFirstAddressOfTheFamily()
    {
        IPHostEntry entry = new IPHostEntry { AddressList = new[] { IPAddress.IPv6Loopback, IPAddress.Parse("192.0.2.1"), IPAddress.Parse("192.0.2.2") } };

        Assert.Equal(IPAddress.Parse("192.0.2.1"), HostResolver2.SelectAddress(entry, System.Net.Sockets.AddressFamily.InterNetwork));
        // An empty address list and a null entry both give null.
        Assert.Null(HostResolver2.SelectAddress(new IPHostEntry { AddressList = new IPAddress[0] }, System.Net.Sockets.AddressFamily.InterNetwork));
        Assert.Null(HostResolver2.SelectAddress(null, System.Net.Sockets.AddressFamily.InterNetwork));
    }

    [Fact]
    public void CipherSuiteLookUpsOfUnknownOrEmptyNamesFindNothing()
    {
        // Empty, null and unknown names must each give -1 from the id lookup and false from every
        // category check.
        foreach (string name in new[] { "", null, "TLS_NOT_A_SUITE" })
        {
            Assert.Equal(-1, CipherSuiteTable.FindCipherSuiteId(name));
            Assert.False(CipherSuiteTable.IsWeakSuiteName(name));
            Assert.False(CipherSuiteTable.IsFallbackSuiteName(name));
            Assert.False(CipherSuiteTable.IsLegacySuiteName(name));
        }
    }

    [Fact]
    public void PageRegistryRefusesALabelItHoldsWhateverItsCase()
    {
        // Clearing keeps pages added elsewhere out of the single-name count below.
        PageRegistry.ClearPages();

        Assert.True(PageRegistry.AddPage(new PageEntry("Status", 1)));
        // STATUS is refused as a duplicate of Status, so the first entry with priority 1 stays,
        // and lookups ignore case too.
        Assert.False(PageRegistry.AddPage(new PageEntry("STATUS", 2)));
        Assert.Equal(1, PageRegistry.FindPage("status").Priority);
        Assert.Single(PageRegistry.GetPageNames());
    }

    [Fact]
    public void ArgumentsWithNoFileNamesAreValid()
    {
        // Null and empty argument arrays both count as valid.
        Assert.True(DiagnosticReporter.ValidateArguments(null));
        Assert.True(DiagnosticReporter.ValidateArguments(new string[0]));
    }

    [Fact]
    public void PingOfAnEmptyHostIsRefusedWithoutPinging()
    {
        HostPinger pinger = new HostPinger();
        // An empty host is rejected before any ping: nothing is reachable, IsPinging stays false
        // and Details stays null, unlike an unknown name, where Details holds the error.
        pinger.Ping("");

        Assert.False(pinger.IsReachable);
        Assert.False(pinger.IsPinging);
        Assert.Null(pinger.Details);
    }
}
