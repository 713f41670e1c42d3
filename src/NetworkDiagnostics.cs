/*
 * Gathers a one-time snapshot of the machine's network, proxy, DNS, registry and TLS cipher
 * configuration, keeps every result in instance fields, and later writes them all through the
 * Logger base class. The constructor resets each result field to a "not known yet" value (null,
 * empty or -1) and stores the new object in the static instance slot. Initialize must run before
 * Release. It runs each probe in its own try, so a failure lands in that probe's error field and
 * the next probe still runs. Release only reads those fields, so the report shows whatever
 * Initialize managed to collect.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using Microsoft.Win32;

/// <summary>
/// Collecting (Initialize and its helpers) and printing (Release) are split, so any probe can fail
/// without stopping the report. Private result fields are written by the constructor, Initialize
/// and the helpers it calls, and Release only reads them.
/// </summary>
public class NetworkDiagnostics : Logger, IHandler
{
    /// <summary>
    /// Managed view of the block that BCryptEnumContextFunctions hands back: a count, then a
    /// pointer to an array of that many UTF-16 string pointers. WriteInfo reads it with
    /// Marshal.PtrToStructure using the default sequential layout, which pads NamesPointer to
    /// pointer alignment in a 64-bit process. The field order must therefore stay as it is.
    /// </summary>
    public struct FunctionNamesBlock
    {
        public uint NameCount;

        public nint NamesPointer;
    }

    /// <summary>
    /// SetInstance writes this on every construction, so it refers to the most recently constructed
    /// object.
    /// </summary>
    private static NetworkDiagnostics instance = null;

    /// <summary>
    /// The probe URLs are parsed, passed to proxy lookups and used to create web requests whose
    /// ServicePoint is inspected. The code here never sends a request to them.
    /// </summary>
    private static readonly string primaryProbeUrl = "http://www.ip2location.com/free/visitor-blocker";

    private static readonly string secondaryProbeUrl = "http://whatismyipaddress.com/";

    /// <summary>
    /// ResolveCheckHosts resolves these two names independently, and their addresses or error texts
    /// land in the primaryCheck and secondaryCheck fields.
    /// </summary>
    private static readonly string primaryCheckHost = "checkip.dyndns.com";

    private static readonly string secondaryCheckHost = "checkip.amazonaws.com";

    /// <summary>
    /// LookupDnsName uses this table: a remote DNS server address that equals an entry's Value,
    /// ignoring case, gets that entry's Key appended. The lookup loop skips the trailing null, so
    /// new entries can go before it without other changes.
    /// </summary>
    private static NamedValue[] dnsServerNames = new NamedValue[]
    {
        new NamedValue("DataCenterGroup", "Project/ALTATEC/DataCenterGroup"),
        new NamedValue("DatabaseServerLocation", "Project/ALTATEC/DatabaseServerLocation"),
        new NamedValue("DeploymentState", "Project/ALTATEC/DeploymentState"),
        new NamedValue("DiagnosticModuleLocation", "Application/Shims/DiagnosticModuleLocation"),
        new NamedValue("EpicLocalRoot", "Project/ALTATEC/EpicLocalRoot"),
        new NamedValue("ExecutableHost", "Project/ALTATEC/ExecutableHost"),
        new NamedValue("FrameworkModuleLocation", "Custom/FrameworkModuleLocation"),
        new NamedValue("HostLocation", "ALTATEC/HostLocation"),
        new NamedValue("HostLocationGroup", "Project/ALTATEC/HostLocationGroup"),
        new NamedValue("HostTypeID", "Project/ALTATEC/HostTypeID"),
        new NamedValue("InstalledCache", "Project/ALTATEC/InstalledCache"),
        new NamedValue("LastCacheBuildDate", "Project/ALTATEC/LastCacheBuildDate"),
        new NamedValue("LoadedModuleCachePath", "Project/ALTATEC/LoadedModuleCachePath"),
        new NamedValue("LoadedModuleFileOperations", "Project/ALTATEC/LoadedModuleFileOperations"),
        new NamedValue("LocalDirectory", "Project/ALTATEC/LocalDirectory"),
        new NamedValue("MappedDrive A", "Project/ALTATEC/MappedDrive A"),
        new NamedValue("MappedDrive B", "Project/ALTATEC/MappedDrive B"),
        new NamedValue("MappedDrive C", "Project/ALTATEC/MappedDrive C"),
        new NamedValue("MappedDrive D", "Project/ALTATEC/MappedDrive D"),
        new NamedValue("MappedDrive E", "Project/ALTATEC/MappedDrive E"),
        new NamedValue("MappedDrive F", "Project/ALTATEC/MappedDrive F"),
        new NamedValue("MappedDrive G", "Project/ALTATEC/MappedDrive G"),
        new NamedValue("MappedDrive H", "Project/ALTATEC/MappedDrive H"),
        new NamedValue("MappedDrive I", "Project/ALTATEC/MappedDrive I"),
        new NamedValue("MappedDrive J", "Project/ALTATEC/MappedDrive J"),
        new NamedValue("MappedDrive K", "Project/ALTATEC/MappedDrive K"),
        null
    };

    /// <summary>
    /// ReadRegistrySettings pairs each module name with each root, giving 6 × 2 = 12 candidate
    /// keys, all read in the 32-bit registry view.
    /// </summary>
    private static string[] moduleNames = new string[]
    {
        "BCL_AUR_TRIAGE",
        "ALTATEC_CLIENT",
        "ESCRIBE_CLIENT",
        "NTA_CLIENT",
        "TRIP_REDUCTION_LOADER",
        "XRDAPI_AGENT"
    };

    /// <summary>
    /// Each root is substituted as argument {1} of RegistryKeyFormat. The order here only sets the
    /// order of registryEntries and of the report.
    /// </summary>
    private static string[] moduleRoots = new string[]
    {
        "Software\\Wow6432Node\\ALTATEC\\Modules",
        "Software\\ALTATEC\\Modules",
    };

    /// <summary>
    /// The root comes first and the module name second. For module name M and root R the path
    /// becomes R\M\Project.
    /// </summary>
    public static readonly string RegistryKeyFormat = "{1}\\{0}\\Project";
    /// <summary>
    /// ReadExecutableFolder reads this value name. Release also passes it, with
    /// executableFolderFlag, to each RegistryValueWriter it registers, so the displayed folder and
    /// the registered writer refer to the same value.
    /// </summary>
    private static readonly string executableFolderValue = "ExecutableFolder";
    private static readonly int executableFolderFlag = 1;

    /// <summary>
    /// These subkeys sit under HKEY_LOCAL_MACHINE, and each is read in both the 32-bit and the
    /// 64-bit view. productCodeKey is a GUID-named subkey opened directly below the hive root.
    /// </summary>
    private static readonly string hyperspaceKey = "Epic\\Hyperspace";
    private static readonly string productCodeKey = "{FC5A6B55-39D1-4E00-BD78-80C466C6B1C7}";
    private static readonly string hyperspaceExeKey = "Hyperspace\\Epic.exe";

    /// <summary>
    /// ReadInstallPath reads these three keys, while ReadExecutableFolder reads the three keys
    /// above.
    /// </summary>
    private static readonly string citrixKey = "Epic\\Hyperspace Citrix";
    private static readonly string expertBrowserKey = "Epic\\Tools\\IcExpertBrowser";
    private static readonly string inBasketKey = "Epic\\Tools\\InBasket";

    private string domainName;
    private string domainError;
    /// <summary>
    /// Stays null until NetworkInterface.GetIsNetworkAvailable answers. Release writes a separate
    /// line for the null case.
    /// </summary>
    private bool? networkAvailable;

    private string networkError;
    private bool ipv4Supported;
    private bool ipv6Supported;
    private string referenceHostError;
    /// <summary>
    /// Holds only the IPv4 addresses from ResolveReferenceHost. Release lists them only when
    /// referenceHostError is empty and the list has items.
    /// </summary>
    private ArrayList referenceHostAddresses;
    private string secondHostName;
    private string secondResolvedName;
    /// <summary>
    /// -1 means the count was never filled in, and Release prints the number only for other values.
    /// It is copied from HostResolver2 after the ResolveAddress attempt.
    /// </summary>
    private int secondAddressCount;
    private string resolvedAddress;
    private string resolveError;
    private string resolveInnerError;
    private string hostName;
    private string resolvedHostName;
    /// <summary>
    /// Follows the same -1 convention, but is copied after the ResolveAddressText attempt, together
    /// with hostName, resolvedHostName and preferredFamily.
    /// </summary>
    private int addressCount;
    private AddressFamily preferredFamily;
    private string resolvedAddressText;
    private string resolveTextError;
    private string resolveTextInnerError;
    /// <summary>
    /// Filled from a DNS lookup of the machine's own name. CollectDnsServers also uses it as the
    /// reference set for classifying DNS servers, so it must be set before that method runs.
    /// </summary>
    private IPAddress[] localAddresses;

    /// <summary>
    /// Initialize obtains it from HostResolver.a(), and Release uses it for each local IPv4
    /// address. If it is null, the per-address catch in Release drops that address's line.
    /// </summary>
    private HostResolver hostResolver;

    /// <summary>
    /// Four proxy slots: the system proxy and the default proxy, each checked against both probe
    /// URLs. A null address with a null error means the probe URL was not proxied. Credentials are
    /// stored only when a proxy was found.
    /// </summary>
    private string defaultProxyPrimary;
    private ICredentials defaultCredentialsPrimary;
    private string defaultProxyPrimaryError;
    private string defaultProxySecondary;
    private ICredentials defaultCredentialsSecondary;
    private string defaultProxySecondaryError;
    private string systemProxyPrimary;
    private ICredentials systemCredentialsPrimary;
    private string systemProxyPrimaryError;
    private string systemProxySecondary;
    private ICredentials systemCredentialsSecondary;
    private string systemProxySecondaryError;

    /// <summary>
    /// Holds the Expect100Continue setting of the ServicePoint for each probe URL. It stays null
    /// when creating the request or reading the setting failed.
    /// </summary>
    private bool? expectContinuePrimary;
    private bool? expectContinueSecondary;

    /// <summary>
    /// CollectDnsServers always replaces both lists with new empty lists before it scans. After
    /// Initialize, the null branches for these lists in Release are therefore not taken.
    /// </summary>
    private ArrayList localDnsServers;
    private ArrayList remoteDnsServers;

    private IPAddress[] primaryCheckAddresses;
    private string primaryCheckError;
    private IPAddress[] secondaryCheckAddresses;
    private string secondaryCheckError;

    private string loopbackError;
    private string outboundError;

    /// <summary>
    /// Holds SystemDefault unless ReadRegistrySettings manages to read
    /// ServicePointManager.SecurityProtocol.
    /// </summary>
    private SecurityProtocolType securityProtocol;
    private ArrayList registryEntries;

    /// <summary>
    /// Public tri-state flags. Each stays null until ReadRegistrySettings finds a recognised text
    /// in an entry that matches its e() and b() comparisons. Unrecognised text leaves the flag as
    /// it was.
    /// </summary>
    public bool? StrongCrypto32;
    public bool? StrongCrypto64;

    /// <summary>
    /// Install-path results for the 32-bit and 64-bit registry views. Each is null when the key or
    /// value is absent or reading failed, and otherwise holds the trimmed text.
    /// </summary>
    private string citrixPath64;
    private string citrixPath32;
    private string hyperspaceFolder64;
    private string hyperspaceFolder32;
    private string expertBrowserPath64;
    private string expertBrowserPath32;
    private string productFolder64;
    private string productFolder32;
    private string inBasketPath64;
    private string inBasketPath32;
    private string hyperspaceExeFolder64;
    private string hyperspaceExeFolder32;

    /// <summary>
    /// In Release, decides whether every cipher suite is listed or only their count is printed.
    /// </summary>
    private bool showCipherDetails;

    /// <summary>
    /// knownEntries comes from RecordReader.ReadEntries and only marks suites in the listing.
    /// cipherSuites holds the names enumerated by WriteInfo, and cipherError holds its failure
    /// text.
    /// </summary>
    private ArrayList knownEntries;
    private ArrayList cipherSuites;
    private string cipherError;
    /// <summary>
    /// Null when the count could not be taken, which Release writes as an error line. Otherwise it
    /// is true when at least one name from the weak table is enabled.
    /// </summary>
    private bool? weakCiphersFound;

    /// <summary>
    /// The number of weak names found enabled, and the size of the weak-name table they were
    /// checked against. Release prints them as a pair.
    /// </summary>
    private int weakCipherCount;
    private int weakCipherTotal;

    /// <summary>
    /// The constructor sets this to null. Release prints its items only when it is non-null and
    /// non-empty, casting each item to ValueHolder.
    /// </summary>
    private ItemList extraItems;

    /// <summary>
    /// NonSerialized keeps this field out of the object's binary serialization.
    /// </summary>
    [NonSerialized]
    internal string CachedRegistryValue = null;

    public string GetDomainName()
    {
        return domainName;
    }

    private void SetDomainName(string value)
    {
        domainName = value;
    }

    private static void SetInstance(NetworkDiagnostics value)
    {
        instance = value;
    }

    /// <summary>
    /// Asks the CNG library for the functions of a crypto context. When the buffer argument is
    /// passed as zero, the API allocates the result block itself and writes its address back; that
    /// block must be released with BCryptFreeBuffer. WriteInfo treats a zero return as success and
    /// any other value as an error code.
    /// </summary>
    [DllImport("Bcrypt.dll", CharSet = CharSet.Unicode)]
    static extern uint BCryptEnumContextFunctions(uint A_0, string A_1, uint A_2, ref uint A_3, ref nint A_4);

    [DllImport("Bcrypt.dll")]
    static extern void BCryptFreeBuffer(nint A_0);

    /// <summary>
    /// Stores this object as the static instance before anything else, then resets every result
    /// field. A fresh object therefore reports "unknown" for each check until Initialize runs.
    /// </summary>
    public NetworkDiagnostics()
    {
        // This class is designed to run all checks in the
        // background and store the results in member variables.
        // The main thread can then print whatever is necessary.

        SetInstance(this);

        extraItems = null;

        SetDomainName("");
        domainError = "";
        networkAvailable = null;

        networkError = null;
        ipv4Supported = false;
        ipv6Supported = false;
        referenceHostAddresses = new ArrayList();
        referenceHostError = null;
        secondHostName = "";
        secondResolvedName = "";
        secondAddressCount = -1;
        resolvedAddress = null;
        resolveError = null;
        resolveInnerError = null;
        hostName = "";
        resolvedHostName = "";
        addressCount = -1;
        preferredFamily = AddressFamily.Unknown;
        resolvedAddressText = null;
        resolveTextError = null;
        resolveTextInnerError = null;
        localAddresses = null;

        hostResolver = null;

        defaultProxyPrimary = null;
        defaultCredentialsPrimary = null;
        defaultProxyPrimaryError = null;
        defaultProxySecondary = null;
        defaultCredentialsSecondary = null;
        defaultProxySecondaryError = null;
        systemProxyPrimary = null;
        systemCredentialsPrimary = null;
        systemProxyPrimaryError = null;
        systemProxySecondary = null;
        systemCredentialsSecondary = null;
        systemProxySecondaryError = null;

        expectContinuePrimary = null;
        expectContinueSecondary = null;

        localDnsServers = null;
        remoteDnsServers = null;

        primaryCheckAddresses = null;
        primaryCheckError = null;
        secondaryCheckAddresses = null;
        secondaryCheckError = null;

        loopbackError = null;
        outboundError = null;

        securityProtocol = SecurityProtocolType.SystemDefault;
        registryEntries = new ArrayList();

        StrongCrypto32 = null;
        StrongCrypto64 = null;

        citrixPath64 = null;
        citrixPath32 = null;
        hyperspaceFolder64 = null;
        hyperspaceFolder32 = null;
        expertBrowserPath64 = null;
        expertBrowserPath32 = null;
        productFolder64 = null;
        productFolder32 = null;
        inBasketPath64 = null;
        inBasketPath32 = null;
        hyperspaceExeFolder64 = null;
        hyperspaceExeFolder32 = null;

        showCipherDetails = false;

        // Reading the user, domain and machine names can throw. The empty catch then skips the
        // remaining assignments, leaving showCipherDetails false.
        try
        {
            string userDomain = System.Environment.UserDomainName;
            string machineName = System.Environment.MachineName;
            string userName = System.Environment.UserName;

            if (String.Compare(userDomain, "HOMENETWORK", true) == 0)
            {
                showCipherDetails = true;
            }
            else if (NameValidator.IsValidName(userName))
            {
                showCipherDetails = true;
            }
            else if (machineName.StartsWith("HN-", StringComparison.CurrentCultureIgnoreCase))
            {
                showCipherDetails = true;
            }
            else if (machineName.StartsWith("", StringComparison.CurrentCultureIgnoreCase))
            {
                showCipherDetails = true;
            }

            showCipherDetails = true;
        }
        catch { }

        knownEntries = new ArrayList();
        cipherSuites = new ArrayList();
        cipherError = null;
        weakCiphersFound = null;

        weakCipherCount = 0;
        weakCipherTotal = 0;
    }

    /// <summary>
    /// Runs every probe in a fixed order. Two dependencies must be kept when reordering: WriteInfo
    /// must fill cipherSuites before CountWeakCipherSuites reads it, and localAddresses must be set
    /// before CollectDnsServers compares DNS addresses against it.
    /// </summary>
    public override void Initialize()
    {
        /* Registry Settings */
        this.ReadRegistrySettings();

        /* Cipher Suites */
        RecordReader reader = new RecordReader();
        // false is passed straight to RecordReader.ReadEntries. The entries it returns only mark
        // known suites in the cipher listing.
        this.knownEntries = reader.ReadEntries(false);
        // Sets cipherError as a side effect on failure. Even then it returns a list, possibly
        // empty or partial.
        this.cipherSuites = this.WriteInfo();
        this.weakCipherCount = 0;
        this.weakCipherTotal = 0;
        // The counts are zeroed first and then overwritten through the out parameters. The
        // nullable result keeps "could not count" (null) apart from "none found" (false).
        this.weakCiphersFound = this.CountWeakCipherSuites(out this.weakCipherCount, out this.weakCipherTotal);

        /* User Domain */
        try
        {
            // On failure the domain field holds readable error text instead of a name, and the
            // exception message is kept separately in domainError.
            this.SetDomainName(System.Environment.UserDomainName);
        }
        catch (Exception ex)
        {
            this.SetDomainName("ERROR: Failed to determine UserDomainName, likely due to no network connectivity");
            domainError = ex.Message;
        }

        /* Network Connectivity */
        try
        {
            // If this throws, networkAvailable stays null and only the message is recorded.
            bool available = NetworkInterface.GetIsNetworkAvailable();
            networkAvailable = available;
        }
        catch (Exception ex)
        {
            networkError = ex.Message;
        }

        try
        {
            // OSSupportsIPv4 and OSSupportsIPv6 are read in separate tries, so one failing does
            // not affect the other. A failure leaves false.
            ipv4Supported = Socket.OSSupportsIPv4;
        }
        catch { }

        try
        {
            ipv6Supported = Socket.OSSupportsIPv6;
        }
        catch { }

        // Fills referenceHostAddresses and referenceHostError. The method resets both itself, so
        // calling it again replaces the earlier results.
        this.ResolveReferenceHost();

        /* Address Resolution */
        try
        {
            // HostResolver2 keeps its results in static members. It is therefore reset before each
            // resolve, and its HostName, ResolvedHostName and AddressCount are copied right after,
            // before the next Reset clears them. The copy runs even when the resolve threw,
            // keeping whatever partial state it reached.
            HostResolver2.Reset();
            resolvedAddress = HostResolver2.ResolveAddress();
        }
        catch (Exception ex)
        {
            resolveError = ex.Message;
            // Removes the "ERROR: " prefix from the message. An inner exception's message, when
            // there is one, is stored separately.
            if (resolveError != null) resolveError = resolveError.Replace("ERROR: ", "");

            if (ex.InnerException != null)
            {
                resolveInnerError = ex.InnerException.Message;
            }
        }

        secondHostName = HostResolver2.HostName;
        secondResolvedName = HostResolver2.ResolvedHostName;
        secondAddressCount = HostResolver2.AddressCount;

        try
        {
            // A second, independent resolve of the text form. The same reset-then-copy order
            // applies, and this time PreferredFamily is copied as well.
            HostResolver2.Reset();
            resolvedAddressText = HostResolver2.ResolveAddressText();
        }
        catch (Exception ex)
        {
            resolveTextError = ex.Message;
            if (resolveTextError != null) resolveTextError = resolveTextError.Replace("ERROR: ", "");

            if (ex.InnerException != null)
            {
                resolveTextInnerError = ex.InnerException.Message;
            }
        }

        hostName = HostResolver2.HostName;
        resolvedHostName = HostResolver2.ResolvedHostName;
        addressCount = HostResolver2.AddressCount;
        preferredFamily = HostResolver2.PreferredFamily;

        try
        {
            // Any failure leaves localAddresses null. CollectDnsServers then classes every DNS
            // server as remote, and Release skips the local address section.
            localAddresses = Dns.GetHostAddresses(Dns.GetHostName());
        }
        catch { }

        // Fetched once here so Release can use it for every IPv4 local address.
        hostResolver = HostResolver.a();

        /* Proxies - System */
        try
        {
            // GetProxy returns the target Uri itself when a request would go direct. Uri's ==
            // compares values, so equality with probeUri means no proxy, and the field is left
            // null. Otherwise the proxy's absolute URI and the proxy object's credentials are
            // stored.
            IWebProxy tempProxy = WebRequest.GetSystemWebProxy();
            Uri probeUri = new Uri(primaryProbeUrl);
            Uri proxyUri = tempProxy.GetProxy(probeUri);

            if (proxyUri == probeUri)
            {
                systemProxyPrimary = null;
            }
            else
            {
                systemProxyPrimary = proxyUri.AbsoluteUri;
                systemCredentialsPrimary = tempProxy.Credentials;
            }
        }
        catch (Exception ex)
        {
            // The failure text gets an "ERROR: " prefix and a closing period. The address field
            // stays null in this case.
            systemProxyPrimaryError = "ERROR: " + ex.Message + ".";
        }

        // Same lookup for the secondary probe URL, using a fresh system proxy object.
        try
        {
            IWebProxy tempProxy = WebRequest.GetSystemWebProxy();
            Uri probeUri = new Uri(secondaryProbeUrl);
            Uri proxyUri = tempProxy.GetProxy(probeUri);

            if (proxyUri == probeUri)
            {
                systemProxySecondary = null;
            }
            else
            {
                systemProxySecondary = proxyUri.AbsoluteUri;
                systemCredentialsSecondary = tempProxy.Credentials;
            }
        }
        catch (Exception ex)
        {
            systemProxySecondaryError = "ERROR: " + ex.Message + ".";
        }

        /* Proxies - Default */
        try
        {
            // WebRequest.DefaultWebProxy is the proxy this process uses for WebRequest calls. It
            // can differ from the system proxy when application configuration overrides it. The
            // same equality test decides whether a proxy applies.
            IWebProxy tempProxy = WebRequest.DefaultWebProxy;
            Uri probeUri = new Uri(primaryProbeUrl);
            Uri proxyUri = tempProxy.GetProxy(probeUri);

            if (proxyUri == probeUri)
            {
                defaultProxyPrimary = null;
            }
            else
            {
                defaultProxyPrimary = proxyUri.AbsoluteUri;
                defaultCredentialsPrimary = tempProxy.Credentials;
            }
        }
        catch (Exception ex)
        {
            defaultProxyPrimaryError = "ERROR: " + ex.Message + ".";
        }

        try
        {
            IWebProxy tempProxy = WebRequest.DefaultWebProxy;
            Uri probeUri = new Uri(secondaryProbeUrl);
            Uri proxyUri = tempProxy.GetProxy(probeUri);

            if (proxyUri == probeUri)
            {
                defaultProxySecondary = null;
            }
            else
            {
                defaultProxySecondary = proxyUri.AbsoluteUri;
                defaultCredentialsSecondary = tempProxy.Credentials;
            }
        }
        catch (Exception ex)
        {
            defaultProxySecondaryError = "ERROR: " + ex.Message + ".";
        }

        /* Expect: 100-Continue */
        try
        {
            // Creating the request does not send it. It only gives access to the ServicePoint for
            // that URL, whose Expect100Continue setting is recorded. The cast to HttpWebRequest
            // holds because both probe URLs use the http scheme.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(primaryProbeUrl));
            expectContinuePrimary = request.ServicePoint.Expect100Continue;
        }
        catch { }

        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(secondaryProbeUrl));
            expectContinueSecondary = request.ServicePoint.Expect100Continue;
        }
        catch { }

        /* DNS, Check Hosts, Sockets */
        this.CollectDnsServers();
        // ResolveCheckHosts, TestLoopback and TestOutbound each clear their own result fields
        // first and depend on no earlier step, so they can be reordered or rerun.
        this.ResolveCheckHosts();
        this.TestLoopback();
        this.TestOutbound();
    }

    /// <summary>
    /// Writes the report from the fields that Initialize filled, section by section in a fixed
    /// order, with Logger.WriteInfo calls between sections. The whole body sits in one try with an
    /// empty catch, so an exception in any section silently ends the report at that point.
    /// </summary>
    public override void Release()
    {
        /* Start-up Banner */
        Logger.WriteInfo();
        Logger.WriteFlagged("<B><C><b>ConnectionTester.exe / Outbound Communications / Network Connectivity", true);

        try
        {
            /* General Settings */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "REQUEST_ID" + this.GetDomainName() + "");

            /* Windows Settings */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "WIN_SET");

            /* Network Connectivity */
            if (!this.networkAvailable.HasValue)
            {
                // null means the availability query never answered. A value prints through
                // bool.ToString as True or False.
                Logger.WriteMessage(Logger.TraceTag + "");
            }
            else
            {
                Logger.WriteMessage(Logger.TraceTag + "" + this.networkAvailable.ToString());
            }

            if (!String.IsNullOrEmpty(this.networkError))
            {
                Logger.WriteErrorTagged(null, Logger.TraceTag + "" + this.networkError);
            }

            /* Security Protocols */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            // SecurityProtocolType is a flags enum, so its text can name several protocols
            // separated by commas, for example Tls11, Tls12.
            Logger.WriteMessage(String.Format("", Logger.TraceTag, this.securityProtocol));

            /* Module Registry Entries */
            if (this.registryEntries == null || this.registryEntries.Count == 0)
            {
                // registryEntries holds only entries that passed the a() check in
                // ReadRegistrySettings. A null or empty list gets a single line.
                Logger.WriteMessage(Logger.TraceTag + "");
            }
            else
            {
                Logger.WriteInfo();
                Logger.WriteMessage(Logger.TraceTag + "");

                // matches counts entries whose e() text contains the tested text. Logger.WriteInfo
                // runs before every entry processed while the count is exactly one. That covers
                // the first matching entry and any non-matching entries after it, up to but not
                // including the second match.
                int matches = 0;
                foreach (RegistryEntry entry in this.registryEntries)
                {
                    if (entry.e().Contains(""))
                    {
                        matches++;
                    }

                    if (matches == 1)
                    {
                        Logger.WriteInfo();
                    }

                    Logger.WriteMessage(String.Format("", Logger.ErrorTag, entry.e(), entry.b()));
                    Logger.WriteMessage(String.Format("", Logger.FatalTag, entry.d));

                    // An entry whose e(), b() and c all equal the fixed comparisons, ignoring
                    // case, has its c value written with WriteError instead of WriteMessage.
                    bool highlight = false;
                    if (String.Compare(entry.e(), "", true) == 0
                        && String.Compare(entry.b(), "", true) == 0
                        && String.Compare(entry.c, "", true) == 0)
                    {
                        highlight = true;
                    }

                    if (highlight)
                    {
                        Logger.WriteError(String.Format("", Logger.FatalTag, entry.c));
                    }
                    else
                    {
                        Logger.WriteMessage(String.Format("", Logger.FatalTag, entry.c));
                    }
                } // LOOP
            }

            /* Install Paths */
            string label = "";
            // label and value are passed unchanged into each RegistryValueWriter below.
            string value = null;

            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.TraceTag + "");
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.citrixPath32));
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.hyperspaceFolder32));
            Logger.WriteMessage(Logger.TraceTag + "");
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.citrixPath64));
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.hyperspaceFolder64));
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.TraceTag + "");
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.expertBrowserPath32));

            // When productFolder32 differs from the compared text, a RegistryValueWriter is
            // registered with SessionStore for the same 32-bit HKLM key and value that
            // ReadExecutableFolder read. Its result goes with the line to WriteTagged; otherwise
            // the line is written plainly. The 64-bit block below mirrors this with
            // RegistryView.Registry64.
            if (String.Compare(this.productFolder32, "") != 0)
            {
                Logger.WriteTagged(SessionStore.Register(new RegistryValueWriter(label, value, RegistryHive.LocalMachine, RegistryView.Registry32, productCodeKey, executableFolderValue, executableFolderFlag)), String.Format("", Logger.ErrorTag, this.productFolder32));
            }
            else
            {
                Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.productFolder32));
            }

            Logger.WriteMessage(Logger.TraceTag + "");
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.expertBrowserPath64));

            if (String.Compare(this.productFolder64, "") != 0)
            {
                Logger.WriteTagged(SessionStore.Register(new RegistryValueWriter(label, value, RegistryHive.LocalMachine, RegistryView.Registry64, productCodeKey, executableFolderValue, executableFolderFlag)), String.Format("", Logger.ErrorTag, this.productFolder64));
            }
            else
            {
                Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.productFolder64));
            }

            Logger.WriteInfo();
            Logger.WriteMessage(Logger.TraceTag + "");
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.inBasketPath32));
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.hyperspaceExeFolder32));
            Logger.WriteMessage(Logger.TraceTag + "");
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.inBasketPath64));
            Logger.WriteMessage(String.Format("", Logger.ErrorTag, this.hyperspaceExeFolder64));

            /* Cipher Suites */
            string summary = "";
            // summary stays empty unless suites were enumerated, in which case the suite count is
            // its format argument.
            if (this.cipherSuites != null && this.cipherSuites.Count > 0)
            {
                summary = String.Format("", this.cipherSuites.Count);
            }

            Logger.WriteInfo();
            Logger.WriteMessage(String.Format("WIN_SET_DCP_LIST_ONLY_COUNT", Logger.DebugTag, summary));

            // Four outcomes, in priority order: an enumeration error, an empty list, details
            // hidden with only the count shown, or one line per suite.
            if (!String.IsNullOrEmpty(this.cipherError))
            {
                Logger.WriteError(Logger.TraceTag + "" + this.cipherError);
            }
            else if (this.cipherSuites == null || this.cipherSuites.Count == 0)
            {
                Logger.WriteWarning(Logger.TraceTag + "WIN_SET_DCP_LIST_ONLY_ERROR");
            }
            else if (!this.showCipherDetails)
            {
                Logger.WriteMessage(String.Format("", Logger.TraceTag, this.cipherSuites.Count));
            }
            else
            {
                foreach (string suite in this.cipherSuites)
                {
                    // A negative id means CipherSuiteTable did not find the suite. The line then
                    // uses the format variant whose argument array leaves out the id.
                    int suiteId = CipherSuiteTable.FindCipherSuiteId(suite);

                    string weakness = "";
                    // The fallback test runs first, so a suite that is both a fallback and weak
                    // gets only the fallback marker.
                    if (CipherSuiteTable.IsFallbackSuiteName(suite))
                    {
                        weakness = "DNS_A";
                    }
                    else if (CipherSuiteTable.IsWeakSuiteName(suite))
                    {
                        weakness = "PING";
                    }

                    string legacy = CipherSuiteTable.IsLegacySuiteName(suite) ? "DNS_AAAA" : "";
                    string ecdsa = CipherSuiteTable.IsEcdsaSuite(suiteId) ? "" : "";
                    // A suite is marked when its name is in knownEntries. ArrayList.Contains uses
                    // string equality here, which is ordinal and case-sensitive.
                    string known = this.knownEntries.Contains(suite) ? "True" : "";

                    if (suiteId >= 0)
                    {
                        Logger.WriteMessage(String.Format("WIN_SET_DCP_LIST_ONLY_VALUE_WITH_TTL", new object[] { Logger.TraceTag, suite, suiteId, weakness, legacy, ecdsa, known }));
                    }
                    else
                    {
                        Logger.WriteMessage(String.Format("WIN_SET_DCP_LIST_ONLY_VALUE_NO_TTL", new object[] { Logger.TraceTag, suite, weakness, legacy, ecdsa, known }));
                    }
                } // LOOP
            }

            /* Weak Cipher Suites */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            // null, meaning the count failed, is written as an error. false and true both print
            // the weak count against the table size, in different formats.
            if (!this.weakCiphersFound.HasValue)
            {
                Logger.WriteError(Logger.TraceTag + "WIN_SET_DCP_TEST");
            }
            else if (this.weakCiphersFound == false)
            {
                Logger.WriteMessage(String.Format("", Logger.TraceTag, this.weakCipherCount, this.weakCipherTotal));
            }
            else
            {
                Logger.WriteMessage(String.Format("WIN_SET_DCP_TEST_RESULT", Logger.TraceTag, this.weakCipherCount, this.weakCipherTotal));
            }

            /* IPv4 / IPv6 */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "WIN_SET_IPV4_SUPPORT" + this.ipv4Supported.ToString());
            Logger.WriteMessage(Logger.DebugTag + "WIN_SET_IPV6_SUPPORT" + this.ipv6Supported.ToString());

            /* Reference Host */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            // The error line is written when an error was recorded or no IPv4 address was found.
            // In the second case referenceHostError may be null, and only the tag is written.
            if (!String.IsNullOrEmpty(this.referenceHostError)
                || this.referenceHostAddresses == null
                || this.referenceHostAddresses.Count == 0)
            {
                Logger.WriteError(Logger.TraceTag + this.referenceHostError);
            }
            else
            {
                foreach (IPAddress address in this.referenceHostAddresses)
                {
                    if (address != null)
                    {
                        Logger.WriteMessage(String.Format("", Logger.TraceTag, address));
                    }
                } // LOOP
            }

            /* Address Resolution */
            Logger.WriteInfo();
            // Each resolution result is followed by the host name, resolved name and count copied
            // right after that attempt. A count of -1 gets its own line, because the resolver
            // never set it.
            if (!String.IsNullOrEmpty(this.resolvedAddress))
            {
                Logger.WriteMessage(Logger.DebugTag + "GEOIP_VALUE_PORTS" + this.resolvedAddress);
            }
            else
            {
                Logger.WriteMessage(Logger.DebugTag + "");
            }

            Logger.WriteMessage(Logger.TraceTag + this.secondHostName);
            Logger.WriteMessage(Logger.TraceTag + this.secondResolvedName);

            if (this.secondAddressCount != -1)
            {
                Logger.WriteMessage(Logger.TraceTag + "" + this.secondAddressCount.ToString());
            }
            else
            {
                Logger.WriteMessage(Logger.TraceTag + "");
            }

            if (!String.IsNullOrEmpty(this.resolvedAddressText))
            {
                Logger.WriteMessage(Logger.DebugTag + "GEOIP_SYS_HOSTS" + this.resolvedAddressText);
            }
            else
            {
                Logger.WriteMessage(Logger.DebugTag + "");
            }

            Logger.WriteMessage(Logger.TraceTag + this.hostName);
            Logger.WriteMessage(Logger.TraceTag + this.resolvedHostName);
            // preferredFamily is Unknown when it was never copied, and it is shown through
            // AddressFamilyExtensions.ToDisplayName.
            Logger.WriteMessage(Logger.TraceTag + AddressFamilyExtensions.ToDisplayName(this.preferredFamily));

            if (this.addressCount != -1)
            {
                Logger.WriteMessage(Logger.TraceTag + "GEOIP_VALUE_GEOLOCATION_LANDMARK" + this.addressCount.ToString());
            }
            else
            {
                Logger.WriteMessage(Logger.TraceTag + "");
            }

            /* Local Addresses */
            if (this.localAddresses != null)
            {
                // The section is skipped when the local lookup failed. Each address is written
                // inside its own try, so a failing lookup or format drops only that address.
                Logger.WriteInfo();
                Logger.WriteMessage(Logger.DebugTag + "");

                foreach (IPAddress address in this.localAddresses)
                {
                    try
                    {
                        string line = null;
                        // Only IPv4 addresses go through hostResolver.a. For other families, or
                        // when it returns null or empty text, the line omits that extra field.
                        if (address.AddressFamily != AddressFamily.InterNetwork)
                        {
                            line = String.Format("", address, AddressFamilyExtensions.ToDisplayName(address.AddressFamily));
                        }
                        else
                        {
                            string hostText = this.hostResolver.a(address);
                            if (!String.IsNullOrEmpty(hostText))
                            {
                                line = String.Format("", address, AddressFamilyExtensions.ToDisplayName(address.AddressFamily), hostText);
                            }
                            else
                            {
                                line = String.Format("", address, AddressFamilyExtensions.ToDisplayName(address.AddressFamily));
                            }
                        }

                        Logger.WriteMessage(Logger.TraceTag + line);
                    }
                    catch
                    {
                    }
                } // LOOP
            }

            /* Proxies */
            Logger.WriteInfo();
            // The four proxy slots are described in this order: system proxy for the primary and
            // secondary probe URLs, then the default proxy for both.
            Logger.WriteMessage(Logger.DebugTag + "");
            this.DescribeProxy(this.systemProxyPrimary, this.systemCredentialsPrimary);
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            this.DescribeProxy(this.systemProxySecondary, this.systemCredentialsSecondary);
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            this.DescribeProxy(this.defaultProxyPrimary, this.defaultCredentialsPrimary);
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "WIN_SET_HTTP");
            this.DescribeProxy(this.defaultProxySecondary, this.defaultCredentialsSecondary);
            Logger.WriteInfo();

            /* Expect: 100-Continue */
            if (this.expectContinuePrimary.HasValue)
            {
                // HasValue is false when creating the request or reading its ServicePoint failed
                // in Initialize.
                Logger.WriteMessage(Logger.DebugTag + "GEOIP_RESOURCE" + this.expectContinuePrimary.Value.ToString());
            }
            else
            {
                Logger.WriteMessage(Logger.DebugTag + "");
            }

            if (this.expectContinueSecondary.HasValue)
            {
                Logger.WriteMessage(Logger.DebugTag + "GEOIP_RESOURCE_EXTENDED" + this.expectContinueSecondary.Value.ToString());
            }
            else
            {
                Logger.WriteMessage(Logger.DebugTag + "");
            }

            /* DNS Servers */
            if (this.localDnsServers != null)
            {
                // Local servers are those whose address shares its first octet and dot with a
                // local IPv4 address; see isIPv4Available.
                Logger.WriteInfo();
                Logger.WriteMessage(Logger.DebugTag + "WIN_SET_DNS_SERVERS");

                if (this.localDnsServers.Count != 0)
                {
                    foreach (string server in this.localDnsServers)
                    {
                        Logger.WriteMessage(Logger.TraceTag + server);
                    } // LOOP
                }
                else
                {
                    Logger.WriteMessage(Logger.TraceTag + "");
                }
            }

            if (this.remoteDnsServers != null)
            {
                Logger.WriteInfo();

                if (this.remoteDnsServers.Count != 0)
                {
                    Logger.WriteMessage(Logger.DebugTag + "");
                    foreach (string server in this.remoteDnsServers)
                    {
                        // Each remote server is shown through LookupDnsName, which appends a name
                        // from dnsServerNames when the address matches an entry.
                        Logger.WriteMessage(Logger.TraceTag + LookupDnsName(server));
                    } // LOOP
                }
                else
                {
                    Logger.WriteMessage(Logger.DebugTag + "");
                    Logger.WriteMessage(Logger.TraceTag + "");
                }
            }

            /* Check Hosts */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "WIN_SET_CLUSTER_NAMES");
            Logger.WriteMessage(Logger.TraceTag + "");

            // Addresses and error are printed independently of each other. A failed lookup leaves
            // the addresses null, so only the error line appears.
            if (this.primaryCheckAddresses != null && this.primaryCheckAddresses.Length != 0)
            {
                foreach (IPAddress address in this.primaryCheckAddresses)
                {
                    Logger.WriteMessage(Logger.ErrorTag + address.ToString());
                }
            }

            if (!String.IsNullOrEmpty(this.primaryCheckError))
            {
                Logger.WriteErrorTagged(null, Logger.ErrorTag + this.primaryCheckError);
            }

            Logger.WriteMessage(Logger.TraceTag + "WIN_SET_CLUSTER_TRIP");

            if (this.secondaryCheckAddresses != null && this.secondaryCheckAddresses.Length != 0)
            {
                foreach (IPAddress address in this.secondaryCheckAddresses)
                {
                    Logger.WriteMessage(Logger.ErrorTag + address.ToString());
                }
            }

            if (!String.IsNullOrEmpty(this.secondaryCheckError))
            {
                Logger.WriteErrorTagged(null, Logger.ErrorTag + this.secondaryCheckError);
            }

            /* Socket Tests */
            Logger.WriteInfo();
            Logger.WriteMessage(Logger.DebugTag + "");
            // A recorded error text is written as an error. Otherwise the passing line is written.
            if (!String.IsNullOrEmpty(this.loopbackError))
            {
                Logger.WriteError(Logger.TraceTag + "" + this.loopbackError);
            }
            else
            {
                Logger.WriteMessage(Logger.TraceTag + "");
            }

            Logger.WriteMessage(Logger.DebugTag + "");
            if (!String.IsNullOrEmpty(this.outboundError))
            {
                Logger.WriteError(Logger.TraceTag + "" + this.outboundError);
            }
            else
            {
                Logger.WriteMessage(Logger.TraceTag + "");
            }

            /* Additional Items */
            if (this.extraItems != null && this.extraItems.Count > 0)
            {
                // Each item's Payload is passed as the tag, and its Label as the text, to
                // WriteErrorTagged.
                Logger.WriteInfo();
                Logger.WriteErrorTagged(null, Logger.EmptyValue + "");

                for (int index = 0; index < this.extraItems.Count; index++)
                {
                    ValueHolder item = (ValueHolder)this.extraItems.Items[index];
                    Logger.WriteErrorTagged(item.Payload, item.Label);
                } // LOOP
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Writes one line for the proxy address and one for the kind of credentials. A null address
    /// writes a single line and returns, which is how unproxied slots appear. The credential tests
    /// use ==, which for ICredentials is reference equality, so only the exact CredentialCache
    /// instances match. The first matching branch wins, and any other credential object reaches the
    /// final branch.
    /// </summary>
    private void DescribeProxy(String proxyAddress, ICredentials credentials)
    {
        if (proxyAddress == null)
        {
            Logger.WriteMessage(Logger.TraceTag + "WIN_SET_PROXY_HTTP");
            return;
        }

        Logger.WriteMessage(Logger.TraceTag + "" + proxyAddress);

        if (credentials == null)
        {
            Logger.WriteMessage(Logger.TraceTag + "");
        }
        else if (credentials == CredentialCache.DefaultCredentials)
        {
            Logger.WriteMessage(Logger.TraceTag + "WIN_SET_PROXY_AUTO");
        }
        else if (credentials == CredentialCache.DefaultNetworkCredentials)
        {
            Logger.WriteMessage(Logger.TraceTag + "WIN_SET_PROXY_AUTH");
        }
        else
        {
            Logger.WriteMessage(Logger.TraceTag + "WIN_SET_PROXY_USER");
        }
    }

    /// <summary>
    /// Splits the IPv4 DNS servers of all operational interfaces into a local and a remote list,
    /// kept as text and without duplicates. Both lists are recreated first, so a failure part-way
    /// keeps the servers gathered so far. Interfaces that are not Up, interfaces whose properties
    /// are null, and IPv6 server addresses are skipped.
    /// </summary>
    private void CollectDnsServers()
    {
        localDnsServers = new ArrayList();
        remoteDnsServers = new ArrayList();

        try
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            for (int index = 0; index < interfaces.Length; index++)
            {
                NetworkInterface adapter = interfaces[index];

                if (adapter.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }

                IPInterfaceProperties properties = adapter.GetIPProperties();
                if (properties == null)
                {
                    continue;
                }

                foreach (IPAddress dnsAddress in properties.DnsAddresses)
                {
                    if (dnsAddress.AddressFamily != AddressFamily.InterNetwork)
                    {
                        continue;
                    }

                    string addressText = dnsAddress.ToString();

                    // The split depends on localAddresses from Initialize; when that is null or
                    // empty, every server lands in remoteDnsServers. Example: with a local address
                    // whose first octet is 10, a server starting 10. is local, while one starting
                    // 100. is remote.
                    if (isIPv4Available(this.localAddresses, dnsAddress))
                    {
                        // The string Contains check keeps a server from being listed twice when
                        // several interfaces report it.
                        if (!localDnsServers.Contains(addressText))
                        {
                            localDnsServers.Add(addressText);
                        }
                    }
                    else
                    {
                        if (!remoteDnsServers.Contains(addressText))
                        {
                            remoteDnsServers.Add(addressText);
                        }
                    }
                } // LOOP
            }
        }
        catch { }
    }

    /// <summary>
    /// Returns the address unchanged unless it equals, ignoring case, the Value of an entry in
    /// dnsServerNames. In that case the entry's Key is appended after Logger.DebugTag. The first
    /// match wins. Null or empty input, and any exception, also return the input as is.
    /// </summary>
    private static string LookupDnsName(String address)
    {
        string result = address;

        try
        {
            if (!String.IsNullOrEmpty(address))
            {
                foreach (NamedValue entry in dnsServerNames)
                {
                    if (entry == null)
                    {
                        continue;
                    }

                    if (String.Compare(address, entry.Value, true) == 0)
                    {
                        result = address + Logger.DebugTag + entry.Key;
                        break;
                    }
                } // LOOP
            }
        }
        catch { }

        return result;
    }

    /// <summary>
    /// Returns true when the candidate IPv4 address begins with the first octet and dot of any IPv4
    /// address in the array. The result variable keeps false, so true comes only from the return
    /// inside the loop. Null or empty input, a non-IPv4 candidate, or no prefix match all give
    /// false.
    /// </summary>
    private static bool isIPv4Available(IPAddress[] addresses, IPAddress candidate)
    {
        bool found = false;
        try
        {
            if (addresses == null || candidate == null)
            {
            }
            else if (addresses.Length == 0)
            {
            }
            else if (candidate.AddressFamily != AddressFamily.InterNetwork)
            {
            }
            else
            {
                string candidateText = candidate.ToString();

                foreach (IPAddress address in addresses)
                {
                    // Each address is tested in its own try, so one failing entry does not stop
                    // the scan.
                    try
                    {
                        if (address.AddressFamily != AddressFamily.InterNetwork)
                        {
                            continue;
                        }

                        string addressText = address.ToString();
                        // The prefix includes the dot. A local address with first octet 10 gives
                        // "10.", which matches a candidate starting 10. but not one starting 100.
                        int separator = addressText.IndexOf(".");
                        if (separator < 0)
                        {
                            continue;
                        }

                        string prefix = addressText.Substring(0, separator + 1);
                        if (String.IsNullOrEmpty(prefix))
                        {
                            continue;
                        }

                        if (candidateText.StartsWith(prefix))
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }
                } // LOOP
            }
        }
        catch
        {
        }

        return found;
    }

    /// <summary>
    /// Resets both result fields, then keeps only the IPv4 addresses of the lookup. An exception
    /// records its message and leaves the list as filled up to that point.
    /// </summary>
    private void ResolveReferenceHost()
    {
        referenceHostAddresses = new ArrayList();
        referenceHostError = null;

        try
        {
            IPHostEntry entry = Dns.GetHostEntry("");
            if (entry != null)
            {
                foreach (IPAddress address in entry.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        referenceHostAddresses.Add(address);
                    }
                } // LOOP
            }
        }
        catch (Exception ex)
        {
            referenceHostError = ex.Message;
        }
    }

    /// <summary>
    /// Resolves the two check host names independently. Each side keeps either the full address
    /// list, IPv4 and IPv6 alike, or the exception message, so one failing lookup does not affect
    /// the other.
    /// </summary>
    private void ResolveCheckHosts()
    {
        primaryCheckAddresses = null;
        primaryCheckError = null;
        try
        {
            IPHostEntry entry = Dns.GetHostEntry(primaryCheckHost);
            if (entry != null)
            {
                primaryCheckAddresses = entry.AddressList;
            }
        }
        catch (Exception ex)
        {
            primaryCheckError = ex.Message;
        }

        secondaryCheckAddresses = null;
        secondaryCheckError = null;
        try
        {
            IPHostEntry entry = Dns.GetHostEntry(secondaryCheckHost);
            if (entry != null)
            {
                secondaryCheckAddresses = entry.AddressList;
            }
        }
        catch (Exception ex)
        {
            secondaryCheckError = ex.Message;
        }
    }

    /// <summary>
    /// For each local IPv4 address in turn, opens a TCP listener on port 1200 of that address and
    /// connects a second socket to it. A TCP connect to a listening socket completes without
    /// Accept, because the handshake finishes into the listen backlog. The first successful connect
    /// ends the loop with loopbackError cleared. Each failure at bind, listen or connect overwrites
    /// loopbackError, so after a full loop it holds the last address's error. The return value is 0
    /// or 1.
    /// </summary>
    private int TestLoopback()
    {
        int attempts = 0;
        int successes = 0;
        this.loopbackError = "";

        try
        {
            // Looks up the host's addresses itself, so this test does not depend on
            // localAddresses.
            IPAddress[] addresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;

            for (int index = 0; index < addresses.Length; index++)
            {
                IPAddress address = addresses[index];
                if (address.AddressFamily != AddressFamily.InterNetwork)
                {
                    continue;
                }

                Socket tempSocket = null;
                try
                {
                    try
                    {
                        IPEndPoint localIp = new IPEndPoint(address, 1200);
                        tempSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                        tempSocket.Bind(localIp);
                        tempSocket.Listen(10); // '10' is the maximum length of the pending connections queue.

                        Socket localSocket = null;
                        try
                        {
                            attempts = attempts + 1;

                            localSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                            localSocket.Connect(localIp);

                            successes = successes + 1;

                            this.loopbackError = "";
                            // break leaves the for loop, but the enclosing finally blocks still
                            // close both sockets first.
                            break;
                        }
                        catch (SocketException ex)
                        {
                            // A SocketException supplies the SocketError code, the native error
                            // number and the message as format arguments.
                            this.loopbackError = String.Format("ERROR: ", ex.SocketErrorCode, ex.ErrorCode, ex.Message);
                        }
                        catch (Exception ex)
                        {
                            this.loopbackError = String.Format("ERROR_GENERIC", ex.Message);
                        }
                        finally
                        {
                            // Shutdown is called only on a connected socket, because Shutdown on
                            // an unconnected socket throws. Close runs either way.
                            if (localSocket != null)
                            {
                                if (localSocket.Connected)
                                    localSocket.Shutdown(SocketShutdown.Both);
                                localSocket.Close();
                            }
                        }
                    }
                    catch (SocketException ex)
                    {
                        this.loopbackError = String.Format("ERROR: ", ex.SocketErrorCode, ex.ErrorCode, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        this.loopbackError = String.Format("ERROR_GENERIC", ex.Message);
                    }
                }
                finally
                {
                    // Closing the listener here frees port 1200 before the next address is tried.
                    if (tempSocket != null)
                    {
                        tempSocket.Close();
                    }
                }
            }
        }
        catch (SocketException ex)
        {
            this.loopbackError = String.Format("ERROR: ", ex.SocketErrorCode, ex.ErrorCode, ex.Message);
        }
        catch (Exception ex)
        {
            this.loopbackError = String.Format("ERROR_GENERIC", ex.Message);
        }

        if (attempts == 0 && String.IsNullOrEmpty(this.loopbackError))
        {
            this.loopbackError = "";
        }

        return successes;
    }

    /// <summary>
    /// Opens an IPv4 TCP socket and connects it to port 80 of the host named in the call. Success
    /// leaves outboundError empty, and any exception replaces it with formatted error text. The
    /// socket is closed in finally without Shutdown, whether or not the connect worked.
    /// </summary>
    private void TestOutbound()
    {
        this.outboundError = "";
        Socket tempSocket = null;
        try
        {
            tempSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            tempSocket.Connect("", 80);
        }
        catch (SocketException ex)
        {
            this.outboundError = String.Format("ERROR: ", ex.SocketErrorCode, ex.ErrorCode, ex.Message);
        }
        catch (Exception ex)
        {
            this.outboundError = String.Format("ERROR_GENERIC", ex.Message);
        }
        finally
        {
            if (tempSocket != null)
            {
                tempSocket.Close();
            }
        }
    }

    /// <summary>
    /// First records the process's SecurityProtocol. Then it builds one RegistryEntry per module
    /// name and root pair, reading two values from the key built with RegistryKeyFormat in the
    /// 32-bit HKLM view. The first value fills entry.c and may set StrongCrypto64 or
    /// StrongCrypto32; the second fills entry.d. Finally the install-path fields are read in both
    /// views.
    /// </summary>
    private void ReadRegistrySettings()
    {
        try
        {
            this.securityProtocol = System.Net.ServicePointManager.SecurityProtocol;
        }
        catch { }

        this.registryEntries = new ArrayList();

        foreach (String moduleName in moduleNames)
        {
            foreach (String moduleRoot in moduleRoots)
            {
                RegistryEntry entry = new RegistryEntry(moduleName, moduleRoot);

                try
                {
                    String keyPath = String.Format(RegistryKeyFormat, moduleName, moduleRoot);

                    RegistryKey baseKey = null;
                    RegistryKey subKey = null;
                    try
                    {
                        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                        if (baseKey != null)
                        {
                            subKey = baseKey.OpenSubKey(keyPath);
                            if (subKey != null)
                            {
                                try
                                {
                                    // A value that is absent returns the null default and is
                                    // skipped, as is empty text. Two specific texts are replaced
                                    // by fixed texts, and anything else is stored verbatim.
                                    Object rawValue = subKey.GetValue("", null);
                                    if (rawValue != null)
                                    {
                                        String text = rawValue.ToString();
                                        if (!String.IsNullOrEmpty(text))
                                        {
                                            if (String.Compare(text, "") == 0)
                                            {
                                                entry.c = "";
                                            }
                                            else if (String.Compare(text, "") == 0)
                                            {
                                                entry.c = "";
                                            }
                                            else
                                            {
                                                entry.c = text;
                                            }

                                            // The StrongCrypto flags change only for an entry
                                            // matching these e() and b() comparisons. Two texts
                                            // set the flag true, and a third, compared ignoring
                                            // case, sets it false. Other text leaves the flag as
                                            // it was, so a later entry can still set it.
                                            if (String.Compare(entry.e(), "", true) == 0 && String.Compare(entry.b(), "", true) == 0)
                                            {
                                                if (String.Compare(text, "") == 0)
                                                {
                                                    this.StrongCrypto64 = true;
                                                }
                                                else if (String.Compare(text, "") == 0)
                                                {
                                                    this.StrongCrypto64 = true;
                                                }
                                                else if (String.Compare(text, "", true) == 0)
                                                {
                                                    this.StrongCrypto64 = false;
                                                }
                                            }

                                            if (String.Compare(entry.e(), "", true) == 0 && String.Compare(entry.b(), "", true) == 0)
                                            {
                                                if (String.Compare(text, "") == 0)
                                                {
                                                    this.StrongCrypto32 = true;
                                                }
                                                else if (String.Compare(text, "") == 0)
                                                {
                                                    this.StrongCrypto32 = true;
                                                }
                                                else if (String.Compare(text, "", true) == 0)
                                                {
                                                    this.StrongCrypto32 = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                // The second value read has its own try, so a failure on the first
                                // value does not prevent it.
                                try
                                {
                                    Object rawValue = subKey.GetValue("", null);
                                    if (rawValue != null)
                                    {
                                        String text = rawValue.ToString();
                                        if (!String.IsNullOrEmpty(text))
                                        {
                                            if (String.Compare(text, "") == 0)
                                            {
                                                entry.d = "";
                                            }
                                            else if (String.Compare(text, "") == 0)
                                            {
                                                entry.d = "";
                                            }
                                            else
                                            {
                                                entry.d = text;
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (subKey != null)
                        {
                            subKey.Close();
                        }
                    }
                }
                catch
                {
                }

                // The entry is added only when its a() method returns true. Otherwise the pair
                // leaves nothing in the report.
                if (entry.a())
                {
                    this.registryEntries.Add(entry);
                }
            } // LOOP: Module Roots
        } // LOOP: Module Names

        // Each install-path field is read separately for each view. A key that is absent just
        // leaves that field null.
        this.citrixPath32 = ReadInstallPath(RegistryView.Registry32, citrixKey);
        this.citrixPath64 = ReadInstallPath(RegistryView.Registry64, citrixKey);
        this.hyperspaceFolder32 = ReadExecutableFolder(RegistryView.Registry32, hyperspaceKey);
        this.hyperspaceFolder64 = ReadExecutableFolder(RegistryView.Registry64, hyperspaceKey);
        this.expertBrowserPath32 = ReadInstallPath(RegistryView.Registry32, expertBrowserKey);
        this.expertBrowserPath64 = ReadInstallPath(RegistryView.Registry64, expertBrowserKey);
        this.productFolder32 = ReadExecutableFolder(RegistryView.Registry32, productCodeKey);
        this.productFolder64 = ReadExecutableFolder(RegistryView.Registry64, productCodeKey);
        this.inBasketPath32 = ReadInstallPath(RegistryView.Registry32, inBasketKey);
        this.inBasketPath64 = ReadInstallPath(RegistryView.Registry64, inBasketKey);
        this.hyperspaceExeFolder32 = ReadExecutableFolder(RegistryView.Registry32, hyperspaceExeKey);
        this.hyperspaceExeFolder64 = ReadExecutableFolder(RegistryView.Registry64, hyperspaceExeKey);
    }

    /// <summary>
    /// Reads the ExecutableFolder value from the given HKLM subkey in the requested registry view
    /// and returns it trimmed. Returns null when the key or value is absent or any step throws. A
    /// value of any registry type is turned into text with ToString. On a 32-bit operating system
    /// the 64-bit view maps to the same registry as the 32-bit view.
    /// </summary>
    private static string ReadExecutableFolder(RegistryView view, String subKeyPath)
    {
        object rawValue = null;
        string result = null;
        RegistryKey baseKey = null;
        RegistryKey subKey = null;
        try
        {
            baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            if (baseKey != null)
            {
                subKey = baseKey.OpenSubKey(subKeyPath);
                if (subKey != null)
                {
                    rawValue = subKey.GetValue(executableFolderValue, null);
                    if (rawValue != null)
                    {
                        result = rawValue.ToString();
                        if (!String.IsNullOrEmpty(result))
                        {
                            result = result.Trim();
                        }
                    }
                }
            }
        }
        catch
        {
        }
        finally
        {
            if (subKey != null)
            {
                subKey.Close();
            }
        }

        return result;
    }

    /// <summary>
    /// Follows the same steps as ReadExecutableFolder but reads the ALTATECPath value. The two
    /// should change together when their error handling changes.
    /// </summary>
    private static string ReadInstallPath(RegistryView view, String subKeyPath)
    {
        object rawValue = null;
        string result = null;
        RegistryKey baseKey = null;
        RegistryKey subKey = null;
        try
        {
            baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            if (baseKey != null)
            {
                subKey = baseKey.OpenSubKey(subKeyPath);
                if (subKey != null)
                {
                    rawValue = subKey.GetValue("ALTATECPath", null);
                    if (rawValue != null)
                    {
                        result = rawValue.ToString();
                        if (!String.IsNullOrEmpty(result))
                        {
                            result = result.Trim();
                        }
                    }
                }
            }
        }
        catch
        {
        }
        finally
        {
            if (subKey != null)
            {
                subKey.Close();
            }
        }

        return result;
    }

    /// <summary>
    /// Lists the function names of the local SSL crypto context. The new modifier hides the
    /// inherited member, so an unqualified WriteInfo() inside this class resolves here, while
    /// Logger.WriteInfo() reaches the base member.
    /// </summary>
    public new ArrayList WriteInfo()
    {
        FunctionNamesBlock block = default(FunctionNamesBlock);
        ArrayList names = new ArrayList();
        nint buffer = IntPtr.Zero;
        try
        {
            uint size = 0;
            // size starts at 0 and buffer at zero, so the API allocates the block itself. A
            // nonzero status is stored in cipherError, and the returned list stays empty.
            uint status = BCryptEnumContextFunctions(1, "SSL", 65538, ref size, ref buffer);

            if (status != 0)
            {
                cipherError = String.Format("NCrypt: Error {0} Occured", status);
            }
            else
            {
                // The block gives the count and the address of an array of string pointers. Each
                // step reads one pointer and advances by IntPtr.Size. Example: with NameCount 3 in
                // a 64-bit process, the pointers are read at offsets 0, 8 and 16 from
                // NamesPointer.
                block = (FunctionNamesBlock)Marshal.PtrToStructure(buffer, typeof(FunctionNamesBlock));
                IntPtr current = block.NamesPointer;

                for (int index = 0; index < block.NameCount; index++)
                {
                    names.Add(Marshal.PtrToStringUni(Marshal.ReadIntPtr(current)));
                    current += IntPtr.Size;
                }
                // LOOP
            }
        }
        catch (Exception ex)
        {
            cipherError = ex.Message;
        }
        finally
        {
            try
            {
                // The buffer is released even after a failure while reading. By then
                // PtrToStringUni has already copied each name into managed strings.
                if (buffer != IntPtr.Zero)
                {
                    BCryptFreeBuffer(buffer);
                }
            }
            catch
            {
            }
        }

        // Returns the names gathered so far, so a failure part-way yields a partial list together
        // with cipherError.
        return names;
    }

    /// <summary>
    /// Counts how many names from CipherSuiteTable.WeakSuiteNames appear in cipherSuites.
    /// totalCount is the table's full length, including null or empty names that the count skips.
    /// Returns null when cipherSuites is null or an exception occurs; weakCount keeps any partial
    /// tally in the second case. Example: a table of 10 names with 2 of them enabled gives
    /// weakCount 2, totalCount 10 and true.
    /// </summary>
    private bool? CountWeakCipherSuites(out int weakCount, out int totalCount)
    {
        weakCount = 0;
        totalCount = CipherSuiteTable.WeakSuiteNames.Length;
        bool? result = null;
        try
        {
            if (this.cipherSuites != null)
            {
                if (this.cipherSuites.Count > 0)
                {
                    foreach (string name in CipherSuiteTable.WeakSuiteNames)
                    {
                        if (string.IsNullOrEmpty(name))
                            continue;

                        // ArrayList.Contains compares strings ordinally, so a name that differs
                        // only in case is not counted.
                        if (!this.cipherSuites.Contains(name))
                            continue;

                        weakCount += 1;
                    } // LOOP
                }

                // An empty list still gives false here, not null, because the loop is simply
                // skipped.
                result = weakCount > 0;
            }
        }
        catch
        {
        }

        return result;
    }
}
