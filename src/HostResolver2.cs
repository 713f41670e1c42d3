/*
 * Resolves the local machine's address as text through three lazily filled static caches: the host
 * name from Dns.GetHostName, its fully qualified name from a DNS lookup, then an address from a
 * lookup of that name. Each stage returns its cached value once set and throws
 * ArgumentNullException when it yields nothing. Both public resolvers share the cached address, so
 * the first to succeed fixes the result for both until Reset.
 */
using System;
using System.Net;
using System.Net.Sockets;

public class HostResolver2
{
	private static string cachedAddress;

	public static string HostName { get; private set; }

	public static string ResolvedHostName { get; private set; }

	public static int AddressCount { get; private set; }

	public static AddressFamily PreferredFamily { get; private set; }

	/// <summary>
	/// Clears every cache so the next resolve repeats all DNS lookups.
	/// </summary>
	public static void Reset()
	{
		HostName = null;
		ResolvedHostName = null;
		AddressCount = 0;
		PreferredFamily = AddressFamily.Unknown;
		cachedAddress = null;
	}

	public static string ResolveAddress()
	{
		if (cachedAddress != null)
		{
			return cachedAddress;
		}
		IPHostEntry hostEntry = Dns.GetHostByName(GetFullHostName());
		AddressCount = 0;
		if (hostEntry != null && hostEntry.AddressList != null)
		{
			AddressCount = hostEntry.AddressList.Length;
		}
		// Takes the first address of any family; an empty list leaves the cache null and reaches
		// the throw.
		if (hostEntry != null && hostEntry.AddressList.Length > 0)
		{
			cachedAddress = hostEntry.AddressList[0].ToString();
		}
		if (cachedAddress != null)
		{
			return cachedAddress;
		}
		throw new ArgumentNullException(PingClient.UnscrambleLiteral("", 0));
	}

	private static string GetFullHostName()
	{
		if (ResolvedHostName != null)
		{
			return ResolvedHostName;
		}
		string text = GetLocalHostName();
		if (text != null)
		{
			IPHostEntry iPHostEntry = Dns.GetHostByName(text);
			if (iPHostEntry != null)
			{
				ResolvedHostName = iPHostEntry.HostName;
			}
		}
		if (ResolvedHostName != null)
		{
			return ResolvedHostName;
		}
		throw new ArgumentNullException(PingClient.UnscrambleLiteral("", 12));
	}

	private static string GetLocalHostName()
	{
		if (HostName != null)
		{
			return HostName;
		}
		HostName = Dns.GetHostName();
		if (HostName != null)
		{
			return HostName;
		}
		throw new ArgumentNullException(PingClient.UnscrambleLiteral("", 3));
	}

	public static string ResolveAddressText()
	{
		if (cachedAddress != null)
		{
			return cachedAddress;
		}
		IPHostEntry iPHostEntry = Dns.GetHostEntry(GetFullHostName());
		if (iPHostEntry != null && iPHostEntry.AddressList != null)
		{
			AddressCount = iPHostEntry.AddressList.Length;
		}
		AddressFamily addressFamily;
		// IPv4 is preferred whenever supported; only this path records the choice in
		// PreferredFamily.
		if (Socket.OSSupportsIPv4)
		{
			addressFamily = AddressFamily.InterNetwork;
		}
		else
		{
			addressFamily = AddressFamily.InterNetworkV6;
		}
		PreferredFamily = addressFamily;
		IPAddress iPAddress = SelectAddress(iPHostEntry, addressFamily);
		if (iPAddress != null)
		{
			cachedAddress = iPAddress.ToString();
		}
		if (cachedAddress != null)
		{
			return cachedAddress;
		}
		throw new ArgumentNullException(PingClient.UnscrambleLiteral("", 15));
	}

	internal static IPAddress SelectAddress(IPHostEntry A_0, AddressFamily A_1)
	{
		IPAddress result = null;
		if (A_0 == null)
		{
			return result;
		}
		IPAddress[] addressList = A_0.AddressList;
		for (int i = 0; i < addressList.Length; i++)
		{
			if (addressList[i].AddressFamily == A_1)
			{
				result = addressList[i];
				break;
			}
		}
		return result;
	}
}
