using System.Threading;

/// <summary>
/// Guards one request at a time: the write lock is taken with TryEnterWriteLock(0) while a request
/// runs, and the answer is kept here and signalled through the wait handle.
/// </summary>
public sealed class ResultSlot<T>
{
    public ReaderWriterLockSlim RequestLock = new ReaderWriterLockSlim();

    public readonly ManualResetEvent Signal;

    public T Result;

    public ResultSlot(bool signalled)
    {
        this.Signal = new ManualResetEvent(signalled);
    }

    /// <summary>Clears the answer and the signal before a request is sent.</summary>
    public void Reset()
    {
        this.Result = default(T);
        this.Signal.Reset();
    }

    /// <summary>Keeps the answer and wakes whoever waits for it.</summary>
    public void SetResult(T result)
    {
        this.Result = result;
        this.Signal.Set();
    }
}
