using System.Runtime.Serialization;

/// <summary>
/// A network connection of an application, as the firewall reports it to the UI.
/// </summary>
[DataContract]
public sealed class ConnectionInfo
{
    [DataMember]
    public uint ProcessId { get; set; }

    [DataMember]
    public ulong ConnectionId { get; set; }

    [DataMember]
    public string LocalAddress { get; set; }

    [DataMember]
    public string RemoteAddress { get; set; }

    [DataMember]
    public string ProcessName { get; set; }

    [DataMember]
    public string ImagePath { get; set; }
}
