/*
 * Derives from SerializationBinder and declares an empty parameterless constructor.
 */
using System.Runtime.Serialization;

internal sealed partial class SerializationTypeBinder : SerializationBinder
{
    public SerializationTypeBinder()
    {
    }
}
