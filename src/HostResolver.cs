using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

/// <summary>
///     Names of this machine's IPv4 addresses, looked up once in the background.
/// </summary>
public class HostResolver
{
    private readonly Hashtable names = new Hashtable();

    /// <summary>
    ///     Looks up the name of each local IPv4 address.
    /// </summary>
    public static HostResolver a()
    {
        HostResolver resolver = new HostResolver();
        try
        {
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily != AddressFamily.InterNetwork)
                    continue;
                try
                {
                    resolver.names[address] = Dns.GetHostEntry(address).HostName;
                }
                catch
                {
                }
            }
        }
        catch
        {
        }
        return resolver;
    }

    /// <summary>
    ///     Name of the address, empty for none.
    /// </summary>
    public string a(IPAddress address)
    {
        return (string)this.names[address] ?? "";
    }
}
