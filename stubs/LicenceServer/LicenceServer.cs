// Stand-in for the vendor's licence server, which no machine here has. It hosts the project's own
// IPingService contract on the address in ConnectionTester's settings (ServiceAddress in src/App.config)
// and refuses every call with a fault: it never answers a ping, so no licence is ever granted. Mono hides
// a service's fault text unless the exception details are included, hence the ServiceBehavior.
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

[ServiceBehavior(IncludeExceptionDetailInFaults = true)]
public class LicenceServer : IPingService
{
    public const string Refusal = "The licence server refuses this client.";

    public int Ping(int Data)
    {
        throw new FaultException(Refusal);
    }

    public IAsyncResult BeginPing(int Data, AsyncCallback callback, object asyncState)
    {
        throw new FaultException(Refusal);
    }

    public int EndPing(IAsyncResult result)
    {
        throw new FaultException(Refusal);
    }

    /// <summary>
    ///     Opens the service on the address, over net.tcp or HTTP by its scheme, without security.
    /// </summary>
    public static ServiceHost Open(string address)
    {
        ServiceHost host = new ServiceHost(typeof(LicenceServer));
        Binding binding = address.StartsWith("net.tcp:") ? (Binding)new NetTcpBinding(SecurityMode.None) : new WSHttpBinding(SecurityMode.None);
        host.AddServiceEndpoint(typeof(IPingService), binding, address);
        host.Open();
        return host;
    }

    static void Main(string[] args)
    {
        string address = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["ServiceAddress"];
        Open(address);
        Console.WriteLine("Licence server stand-in refusing every call on " + address);
        Thread.Sleep(Timeout.Infinite);
    }
}
