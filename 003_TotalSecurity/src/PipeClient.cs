/*
 * Sends objects to a local named-pipe server as binary-serialized data. A caller sets the pipe
 * name, calls EnsureConnected to open or replace the client stream and create the formatter, then
 * calls SendMessage or WriteMessage, which serialize onto the stream while holding the exclusive
 * write lock. Sends report nothing back: if the stream is disconnected or the formatter was never
 * created, the object is silently dropped, and any exception is caught.
 */
using System;
using System.IO.Pipes;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

internal sealed class PipeClient
{
    NamedPipeClientStream pipeStream = null;
    IFormatter _formatter = null;
    private string clientName = string.Empty;
    /// <summary>
    /// Taken in write mode by both send methods, so two threads never interleave serialized bytes
    /// on the same stream.
    /// </summary>
    private readonly ReaderWriterLockSlim _readWriteLock = new ReaderWriterLockSlim();
    private readonly ReaderWriterLockSlim _readLock = new ReaderWriterLockSlim();
    private static object m_Object = new object();

    /// <summary>
    /// Gets the pipe name.
    /// </summary>
    internal string GetPipeName()
    {
        return clientName;
    }

    /// <summary>
    /// Sets the pipe name.
    /// </summary>
    internal void SetPipeName(string value)
    {
        clientName = value;
    }

    /// <summary>
    /// Sends the message while holding the write lock.
    /// </summary>
    /// <returns>null</returns>
    public object SendMessage(object message)
    {
        object lobjRecivedData = null;
        try
        {
            _readWriteLock.EnterWriteLock();
            if (pipeStream.IsConnected)
            {
                if (_formatter != null)
                {
                    _formatter.Serialize(pipeStream, message);
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Sits in finally so the lock release is reached even when Serialize throws.
            EnumIterators.ReleaseWriteLockIfHeld(_readWriteLock);
        }
        return lobjRecivedData;
    }

    /// <summary>
    /// Initializes the client.
    /// </summary>
    internal bool EnsureConnected()
    {
        // Reconnects when there is no stream, the stream has dropped, or the server reports zero
        // instances; otherwise the existing connection is kept and true is returned.
        if (pipeStream == null || !pipeStream.IsConnected || pipeStream.NumberOfServerInstances == 0)
        {
            try
            {
                // A broken stream can't connect again, so any kept stream is closed and replaced.
                if (pipeStream != null)
                {
                    pipeStream.Close();
                    pipeStream = null;
                }
                if (pipeStream == null)
                {
                    pipeStream = new NamedPipeClientStream(".", clientName, PipeDirection.InOut,
                      PipeOptions.Asynchronous);
                }
                // Waits at most 20 milliseconds; a timeout or other failure returns false and
                // leaves the new, unconnected stream in the field.
                pipeStream.Connect(20);
            }
            catch (Exception)
            {
                return false;
            }
            if (pipeStream.IsConnected)
            {
                // A new formatter is made on each successful reconnect; until one exists both send
                // methods skip serialization.
                _formatter = new BinaryFormatter();
            }
        }
        return true;
    }

    /// <summary>
    /// Sends the data.
    /// </summary>
    /// <param name="_lstSettings">The _LST settings.</param>
    internal void WriteMessage(object _lstSettings)
    {
        try
        {
            _readWriteLock.EnterWriteLock();
            if (pipeStream.IsConnected)
            {
                if (_formatter != null)
                {
                    _formatter.Serialize(pipeStream, _lstSettings);
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(_readWriteLock);
        }
    }
}
