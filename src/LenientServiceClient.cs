/*
 * Service client that builds a PingClient channel, optionally with a custom certificate validator,
 * and probes it by sending a number and expecting that number plus one back. CreateChannel has to
 * run before GetState, and ResetState drops the channel again. GetState turns each exception type
 * into log entries, and for every branch except the null-reference one it also turns the exception
 * into an ErrorCode2 through ExceptionFormatter.MapException.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

public class LenientServiceClient : ServiceClientBase {
    // Variables
    private PingClient pingClient;
    [NonSerialized] internal string debugLabel;

    // Methods
    public LenientServiceClient(Option mode, ClientOptions options, string prefix) : base(options) {
        ConfiguredMode = mode;
        EndpointPrefix = prefix;
        ServiceAlias = PingClient.UnscrambleLiteral("", 6);
    }

    public override ICommunicationObject CreateChannel(Binding binding, EndpointAddress address) {
        // The previous client is dropped first, so the old one is released before the new one
        // takes its place.
        ResetState();
        pingClient = new PingClient(binding, address);
        Channel = pingClient;
        ServiceClientBase.ResetValuesEx();
        // Server certificate validation is switched to Custom with a CertificateChainValidator
        // only when Settings.IsReady() is true; otherwise this method leaves the client's
        // validation settings unchanged.
        if (Settings.IsReady()) {
            ConfigureCertificateValidation();
            pingClient.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            pingClient.ClientCredentials.ServiceCertificate.Authentication.CustomCertificateValidator = new CertificateChainValidator();
        }
        return pingClient;
    }

    public override void ResetState() {
        pingClient = null;
        Channel = null;
    }

    public override ErrorCode2 GetState() {
        ErrorCode2 result = ErrorCode2.Failure;
        try {
            int num = 1;
            // Sends 1 and requires 2 back; any other reply leaves the result at Failure and writes
            // no log entry.
            if (pingClient.Ping(num) == num + 1) {
                result = ErrorCode2.Success;
            }
        } catch (NullReferenceException ex) {
            LogWithSender(null, PingClient.UnscrambleLiteral("", 2));
            LogWithSender(null, ExceptionFormatter.FormatException((Exception)ex, null));
        } catch (EndpointNotFoundException ex2) {
            LogWithSender(null, ExceptionFormatter.FormatException((Exception)ex2, null));
            result = ExceptionFormatter.MapException(ex2);
        } catch (ProtocolException ex3) {
            LogWithSender(null, ExceptionFormatter.FormatException((Exception)ex3, null));
            result = ExceptionFormatter.MapException(ex3);
        } catch (TimeoutException ex4) {
            LogWithSender(null, ExceptionFormatter.FormatTimeoutDetailed(ex4, null));
            result = ExceptionFormatter.MapException(ex4);
        } catch (MessageSecurityException ex5) {
            LogWithSender(null, ExceptionFormatter.FormatException((Exception)ex5, null));
            result = ExceptionFormatter.MapException(ex5);
        } catch (InvalidOperationException ex6) {
            LogWithSender(null, ExceptionFormatter.FormatInvalidOperationError(ex6, null));
            result = ExceptionFormatter.MapException(ex6);
        } catch (ArgumentException ex7) {
            LogWithSender(null, ExceptionFormatter.FormatArgument(ex7, null));
            result = ExceptionFormatter.MapException(ex7);
        } catch (SecurityNegotiationException ex8) {
            LogWithSender(null, ExceptionFormatter.FormatException((Exception)ex8, null));
            result = ExceptionFormatter.MapException(ex8);
        } catch (Exception ex9) {
            LogWithSender(null, ExceptionFormatter.FormatException(ex9, null));
            result = ExceptionFormatter.MapException(ex9);
        }
        return result;
    }
}
