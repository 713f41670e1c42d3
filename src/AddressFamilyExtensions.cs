/*
 * Maps each AddressFamily value to a display string: every named member listed has its own case
 * returning the text PingClient.UnscrambleLiteral yields for that case's arguments, and any other
 * value falls through to the default branch. There the literal is used as a composite format
 * string with the family's integer value as argument {0}, so values without a case still get a
 * text built from their number.
 */
using System.Net.Sockets;

public static class AddressFamilyExtensions
{
	public static string ToDisplayName(this AddressFamily addressFamily)
	{
		switch (addressFamily)
		{
		case AddressFamily.AppleTalk:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Atm:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Cluster:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.DataLink:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.DecNet:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Ecma:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.FireFox:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.HyperChannel:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Ieee12844:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.InterNetwork:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.InterNetworkV6:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Ipx:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Irda:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Iso:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Lat:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.NetBios:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Sna:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Unix:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Unknown:
			return PingClient.UnscrambleLiteral("", 10);
		case AddressFamily.Unspecified:
			return PingClient.UnscrambleLiteral("", 10);
		default:
			// The enum is cast to int and boxed so the format item receives the raw numeric value
			// rather than the enum name.
			return string.Format(PingClient.UnscrambleLiteral("", 10), (object)(int)addressFamily);
		}
	}
}
