using System.ServiceModel;
using System.ServiceModel.Channels;

/// <summary>
///     WCF client of the licensing service's IPingService.
/// </summary>
public class PingClient : ClientBase<IPingService>
{
    /// <summary>
    ///     Hidden literal handed to UnscrambleLiteral.
    /// </summary>
    public static string label = "";

    public PingClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
    {
    }

    public int Ping(int Data)
    {
        return base.Channel.Ping(Data);
    }

    /// <summary>
    ///     Returns the hidden literal as it is: nothing is decoded.
    /// </summary>
    public static string UnscrambleLiteral(string text, int key)
    {
        return text;
    }
}
