#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://licensing.example/Licensing/PingService", ConfigurationName="IPingService")]
public interface IPingService {
    
    [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.EncryptAndSign, Action="http://licensing.example/Licensing/PingService/IPingService/Ping", ReplyAction="http://licensing.example/Licensing/PingService/IPingService/PingResponse")]
    int Ping(int Data);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.EncryptAndSign, Action="http://licensing.example/Licensing/PingService/IPingService/Ping", ReplyAction="http://licensing.example/Licensing/PingService/IPingService/PingResponse")]
    System.IAsyncResult BeginPing(int Data, System.AsyncCallback callback, object asyncState);
    
    int EndPing(System.IAsyncResult result);
}

public enum CredentialKind {
    
    Default = 0,
    
    None = 1,
    
    UserName = 2,
    
    Windows = 3,
}

public enum HttpAuthScheme {
    
    Default = 0,
    
    None = 1,
    
    Basic = 2,
    
    Digest = 3,
    
    Ntlm = 4,
    
    Windows = 5,
}

public enum SettingChoice {
    
    None = 0,
    
    Default = 1,
    
    Extended = 2,
}

public enum Tier {
    
    Tier0 = 0,
    
    Tier1 = 1,
    
    Tier2 = 2,
    
    Tier3 = 3,
    
    Tier4 = 4,
    
    Tier5 = 5,
}

public enum Phase {
    
    Phase0 = 0,
    
    Phase1 = 1,
    
    Phase2 = 2,
    
    Phase3 = 3,
}

#pragma warning restore 1591
