using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;

internal sealed partial class ServiceTypeBinder : SerializationBinder {
}
