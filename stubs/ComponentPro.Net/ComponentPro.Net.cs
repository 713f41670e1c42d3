// Stand-in for the ComponentPro.Net network library, which no package registry here serves.
// Written from ConnectionTester's calls alone (HostPinger, TraceRouteTracer, ExceptionFormatter):
// only the members they use, doing the real work through System.Net.NetworkInformation.Ping.
using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;

namespace ComponentPro.Net
{
    public class EchoReplyMessage
    {
    }

    public class IcmpException : Exception
    {
        public IcmpException(string message, Exception inner, IPStatus status) : base(message, inner)
        {
            Status = status;
        }

        public IPStatus Status { get; private set; }
    }

    public class ProxySocketException : Exception
    {
        public int ErrorCode { get; private set; }

        public IPStatus Status { get; private set; }
    }

    public class TraceRouteException : Exception
    {
        public TraceRouteException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class IcmpClient
    {
        private readonly string host;

        public IcmpClient(string host)
        {
            this.host = host;
        }

        public int Timeout { get; set; }

        /// <summary>Sends count echo requests; returns a message when any was answered, else null.</summary>
        public EchoReplyMessage Echo(int count)
        {
            IPAddress address = Dns.GetHostAddresses(host)[0];
            bool answered = false;
            using (Ping ping = new Ping())
            {
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        answered |= ping.Send(address, Timeout).Status == IPStatus.Success;
                    }
                    catch (PingException ex)
                    {
                        throw new IcmpException(ex.Message, ex, IPStatus.Unknown);
                    }
                }
            }
            return answered ? new EchoReplyMessage() : null;
        }
    }

    public class TraceRouteReply
    {
        public TraceRouteReply(int hop, IPAddress host, string hostName)
        {
            Hop = hop;
            Host = host;
            HostName = hostName;
        }

        public int Hop { get; private set; }

        public IPAddress Host { get; private set; }

        public string HostName { get; private set; }
    }

    public class TraceRouteHopStartingEventArgs : EventArgs
    {
    }

    public class TraceRouteReplyPacketReceivedEventArgs : EventArgs
    {
    }

    public class TraceRouteReplyReceivedEventArgs : EventArgs
    {
        public TraceRouteReplyReceivedEventArgs(TraceRouteReply reply)
        {
            Reply = reply;
        }

        public TraceRouteReply Reply { get; private set; }
    }

    public class TraceRouteClient
    {
        public int Timeout { get; set; }

        public int MaxHops { get; set; }

        public event EventHandler<TraceRouteHopStartingEventArgs> HopStarting;

        public event EventHandler<TraceRouteReplyPacketReceivedEventArgs> ReplyPacketReceived;

        public event EventHandler<TraceRouteReplyReceivedEventArgs> ReplyReceived;

        /// <summary>Echoes the host with a rising time-to-live, a reply per hop, until it answers or MaxHops.</summary>
        public IList Tracert(string host)
        {
            IPAddress target;
            try
            {
                target = Dns.GetHostAddresses(host)[0];
            }
            catch (Exception ex)
            {
                throw new TraceRouteException(ex.Message, ex);
            }
            ArrayList replies = new ArrayList();
            using (Ping ping = new Ping())
            {
                for (int hop = 1; hop <= MaxHops; hop++)
                {
                    HopStarting?.Invoke(this, new TraceRouteHopStartingEventArgs());
                    PingReply packet = ping.Send(target, Timeout, new byte[32], new PingOptions(hop, true));
                    ReplyPacketReceived?.Invoke(this, new TraceRouteReplyPacketReceivedEventArgs());
                    bool answered = packet.Status == IPStatus.Success || packet.Status == IPStatus.TtlExpired;
                    IPAddress address = answered ? packet.Address : null;
                    TraceRouteReply reply = new TraceRouteReply(hop, address, address == null ? null : LookUpName(address));
                    replies.Add(reply);
                    ReplyReceived?.Invoke(this, new TraceRouteReplyReceivedEventArgs(reply));
                    if (packet.Status == IPStatus.Success)
                        break;
                }
            }
            return replies;
        }

        private static string LookUpName(IPAddress address)
        {
            try
            {
                return Dns.GetHostEntry(address).HostName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
