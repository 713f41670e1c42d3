/*
 * Records one traceroute hop: the constructor stores its hop number, address and host name through
 * private setters, so these values are fixed only at construction.
 */
using System;

public class TraceHop
{
    private int hop;

    private string hostName;

    private string address;

    [NonSerialized]
    internal string displayText;

    private void SetHop(int value)
    {
        hop = value;
    }

    private void SetHostName(string value)
    {
        hostName = value;
    }

    private void SetAddress(string value)
    {
        address = value;
    }

    public TraceHop(int hop, string address, string hostName)
    {
        SetHop(hop);
        SetAddress(address);
        SetHostName(hostName);
    }
}
