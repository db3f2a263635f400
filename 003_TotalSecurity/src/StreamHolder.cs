/*
 * Holds one publicly settable FileStream field, null until assigned.
 */
using System.IO;

public sealed class StreamHolder
{
    public FileStream Stream;

    public StreamHolder()
    {
    }
}
