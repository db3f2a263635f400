/*
 * Extension and helper methods that merge, filter and diff dictionaries, especially maps from keys
 * to lists; remove duplicates by key; deep-clone objects through a BinaryFormatter round trip; and
 * wrap locks, timers, threads and WinForms controls. No state is shared between the methods.
 * DeepClone and DeepCloneAs both go through SerializeRoundTrip, and both write-lock runners
 * release the lock through ReleaseWriteLockIfHeld.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

public static partial class EnumIterators
{
    /// <summary>
    /// Adds only the keys that source lacks, so an existing key keeps its value in source. Only
    /// range is checked for null.
    /// </summary>
    public static void AddMissingEntries<T, S>(this Dictionary<T, S> source,Dictionary<T,S> range)
    {
        if (range == null)
        {
            throw new ArgumentNullException("Collection is null");
        }

        foreach(var item in range)
        {
            if(!source.ContainsKey(item.Key))
            {
                source.Add(item.Key, item.Value);
            }
        }
    }

    /// <summary>
    /// GroupBy buffers the whole input when enumerated and emits groups in order of each key's
    /// first appearance, so the first element for each key is kept.
    /// </summary>
    public static IEnumerable<T> DistinctByKey<T, TKey>(this IEnumerable<T> input,Func<T,TKey> prop)
    {            
        var output = input.GroupBy(prop).Select(x => x.First()).Select(x => x);
        return output;
    }
    /// <summary>
    /// Streams the input and yields each element whose key has not been seen yet. Each enumeration
    /// starts with a new key set.
    /// </summary>
    public static IEnumerable<TSource> DistinctByLazy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        var knownKeys = new HashSet<TKey>();
        foreach (TSource el in source)
        {
            if (knownKeys.Add(keySelector(el)))
            {
                yield return el;
            }
        }
    }
    /// <summary>
    /// Flattens all the dictionaries and groups their values by key. By default the first value in
    /// array order wins, so [{a:1},{a:2,b:3}] gives {a:1,b:3}.
    /// </summary>
    public static Dictionary<TKey, TValue> MergeDictionaries<TKey, TValue>(Dictionary<TKey, TValue>[] input, Func<IGrouping<TKey, TValue>, TValue> valueSelector = null)
    {
        if (valueSelector is null)
            valueSelector = a => a.First();

        var output = input.SelectMany(a => a).ToLookup(a => a.Key, a => a.Value).ToDictionary(a => a.Key, valueSelector);
        return output;
    }


    public static Dictionary<TKey, TValue> MergeDictionaryCollection<TKey, TValue>(this IEnumerable<Dictionary<TKey, TValue>> input, Func<IGrouping<TKey, TValue>, TValue> valueSelector = null)
    {
        if (valueSelector is null)
            valueSelector = a => a.First();

        var output = input.SelectMany(a => a).ToLookup(a => a.Key, a => a.Value).ToDictionary(a => a.Key, valueSelector);
        return output;
    }

    /// <summary>
    /// Returns true when source is null, has no keys, or every list in it is empty.
    /// </summary>
    public static bool IsEmptyOfValues<TKey, TValue>(this Dictionary<TKey, List<TValue>> source)
    {
        return (!(source != null && source.Count > 0 && source.Values.Sum(e => e.Count) > 0));
    }

    /// <summary>
    /// After Concat, a key's First entry comes from m_Source_1 and its Last from m_Source_2, so the
    /// flag only sets which list's items lead. For k:[1,2] and k:[2,3], union=true gives [1,2,3]
    /// and false gives [2,3,1]. A key in only one map is unioned with itself, which removes its
    /// duplicates.
    /// </summary>
    public static Dictionary<TKey, List<TValue>> CombineListMaps<TKey, TValue>(this Dictionary<TKey, List<TValue>> m_Source_1, Dictionary<TKey, List<TValue>> m_Source_2, bool union = true)
    {
        Dictionary<TKey, List<TValue>> m_Result = new Dictionary<TKey, List<TValue>>();
        if (!union)
        {
            m_Result = m_Source_1.Concat(m_Source_2)
                .GroupBy(d => d.Key)
                .ToDictionary(d => d.Key, d => d.Last().Value.Union(d.First().Value).ToList());
        } else
        {
            m_Result = m_Source_1.Concat(m_Source_2)
                .GroupBy(d => d.Key)
                .ToDictionary(d => d.Key, d => d.First().Value.Union(d.Last().Value).ToList());
        }
        
        return m_Result;
    }


    /// <summary>
    /// Writes NotifyIcon's private text field directly, bypassing the public Text property. The
    /// tooltip is then refreshed through UpdateIcon only if the icon is already added. A missing
    /// private member makes GetField or GetMethod return null, and the call throws.
    /// </summary>
    public static void SetTooltipText(this NotifyIcon ni, string text)
    {
        // Shell tooltips hold 128 characters including the terminator, so at most 127 are
        // accepted.
        if (text.Length >= 128)
            throw new ArgumentOutOfRangeException("Text limited to 127 characters");
        Type t = typeof(NotifyIcon);
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        t.GetField("text", hidden).SetValue(ni, text);
        if ((bool)t.GetField("added", hidden).GetValue(ni))
            t.GetMethod("UpdateIcon", hidden).Invoke(ni, new object[] { true });
    }

    /// <summary>
    /// Replaces each matching list in m_Source_1 itself with a new list, then returns a separate
    /// dictionary without the empty lists. Keys only in m_Source_2 are ignored. Except also removes
    /// duplicates, so k:[1,1,2] minus k:[2] gives [1].
    /// </summary>
    public static Dictionary<TKey, List<TValue>> ExceptValuesFrom<TKey, TValue>(this Dictionary<TKey, List<TValue>> m_Source_1, Dictionary<TKey, List<TValue>> m_Source_2)
    {
        foreach (var m_Update in m_Source_2)
        {
            if (m_Source_1.ContainsKey(m_Update.Key))
                m_Source_1[m_Update.Key] = m_Source_1[m_Update.Key].Except(m_Update.Value).ToList();
        }
        m_Source_1 = m_Source_1.Where(g => g.Value.Count > 0).ToDictionary(g => g.Key, g => g.Value);
        return m_Source_1;
    }

    /// <summary>
    /// Builds a new dictionary that shares the original list instances.
    /// </summary>
    public static Dictionary<TKey, List<TValue>> WithoutEmptyLists<TKey, TValue>(this Dictionary<TKey, List<TValue>> m_Source)
    {
        var m_Ready = m_Source.Where(g => g.Value.Count > 0).ToDictionary(g => g.Key, g => g.Value);
        return m_Ready;
    }

    /// <summary>
    /// Keeps the entries for which predicate is false, so the predicate picks what to remove.
    /// </summary>
    public static Dictionary<T, U> FilterEntries<T, U>(this Dictionary<T, U> source, Func<KeyValuePair<T, U>, bool> predicate)
    {
        return source
            .Where(a => !predicate(a))
            .ToDictionary(a => a.Key, a => a.Value);
    }

    /// <summary>
    /// ToLower uses the current culture.
    /// </summary>
    public static List<string> ToLowerAll(this List<string> input)
    {
        Func<string, string> lowerFunc = a => a.ToLower();

        var output = input.Select(lowerFunc).ToList();
        return output;
    }
    public static long CountAllValues<TKey, TValue>(this Dictionary<TKey, List<TValue>> m_Source)
    {
        long m_Result = m_Source.Values.Sum(d => d.Count);
        return m_Result;
    }

    /// <summary>
    /// If a Dispose call throws, the loop stops and the list is not cleared.
    /// </summary>
    public static void DisposeAll<T>(this List<T> items) where T : IDisposable
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Dispose();
        }
        items.Clear();
        items = null;
    }

    /// <summary>
    /// The serializability check looks at the static type T, not at the runtime type of source.
    /// </summary>
    public static T DeepCloneSerialized<T>(T source)
    {
        if (!typeof(T).IsSerializable)
        {
            throw new ArgumentException("The type must be serializable.", "source");
        }

        // Don't serialize a null object, simply return the default for that object
        if (ReferenceEquals(source, null))
        {
            return default(T);
        }

        IFormatter formatter = new BinaryFormatter();
        Stream stream = new MemoryStream();
        using (stream)
        {
            formatter.Serialize(stream, source);
            stream.Seek(0, SeekOrigin.Begin);
            return (T)formatter.Deserialize(stream);
        }
    }

    /// <summary>
    /// Throws InvalidCastException when objectToCopy is not a T.
    /// </summary>
    public static T DeepCloneAs<T>(this object objectToCopy)
    {
        T returnValue = SerializeRoundTrip<T>((T)objectToCopy);
        return returnValue;
    }
    public static T DeepClone<T>(T obj)
    {
        T returnValue = SerializeRoundTrip<T>(obj);
        return returnValue;
    }

    /// <summary>
    /// Deep copy an object.  A new object is returned completely without reference at all to the original source.
    /// </summary>
    public static T SerializeRoundTrip<T>(T obj)
    {
        // SerializeRoundTrip has no serializability check, so a non-serializable object graph
        // fails inside Serialize.
        if (obj == null) return default(T);
        
        var formatter = new BinaryFormatter();
        var stream = new MemoryStream();

        // Convert the object to Stream
        formatter.Serialize(stream, obj);
        // Serialize leaves the position at the end of the stream. Without rewinding, Deserialize
        // would have nothing to read.
        stream.Seek(0, SeekOrigin.Begin);

        // Convert the Stream to Object
        T returnValue = (T)formatter.Deserialize(stream);
        stream.Close();

        return returnValue;
    }

    /// <summary>
    /// ExitWriteLock throws when the lock is not held. This check lets finally blocks call it even
    /// when EnterWriteLock itself failed.
    /// </summary>
    public static void ReleaseWriteLockIfHeld(this ReaderWriterLockSlim locker)
    {
        if (locker.IsWriteLockHeld) locker.ExitWriteLock();
    }
    public static string WithRandomSuffix(this string filename)
    {
        // Drops the directory part and keeps the extension: "C:\dir\log.txt" becomes
        // "log_<random>.txt", with the random file name's own extension removed.
        var m_Result = Path.GetFileNameWithoutExtension(filename) + "_" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + Path.GetExtension(filename);
        return m_Result;
    }
    public static bool EqualsIgnoreCase(this string input, string s)
    {
        if (input == null && s == null) return true;
        if (input == null || s == null) return false;
        // Compares culture-sensitive lowercase forms, and two nulls count as equal.
        return input.ToLower() == s.ToLower();
    }

    public static string EscapeForRegex(this string input)
    {
        // Backslashes are doubled first, so the backslashes added for +, ^, . and $ are not
        // doubled again. "A.b+" becomes "a\.b\+", and the input is lowercased as well.
        input = input.ToLower().Replace("\\", "\\\\").Replace("+", "\\+").Replace("^", "\\^").Replace(".", "\\.").Replace("$", "\\$");
        var output = input;
        return output;
    }
   
    public static IEnumerable<T> EnumValuesOf<T>(this Enum enumful)
    {
        // Keeps each defined value of T whose bits are all set in enumful. A null enumful yields
        // nothing, and a zero-valued member passes HasFlag for any non-null enumful.
        Func<T, bool> takePredicate = a => (enumful?.HasFlag(a as Enum) ?? false);
        var output = typeof(T)
                .GetEnumValues().OfType<T>()
                .Where(takePredicate);           

        return output;
    }

    public static IEnumerable<T> EnumValues<T>() where T : struct
    {
        Func<T, T> takeFunc = a => a;
        var newEnum = Enum.GetValues(typeof(T)).Cast<T>()
            .Select(takeFunc);
        return newEnum;
    }

    /// <summary>
    /// When key is already present, the stored value stays unchanged and only the handler runs.
    /// </summary>
    public static void AddOrInvoke<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue val, Action handler)
    {
        if (dict.ContainsKey(key))
        {
            handler();
        }
        else
        {
            dict.Add(key, val);
        }
    }

    /// <summary>
    /// Every exception is swallowed and reported only as false.
    /// </summary>
    public static bool TryInvoke(Action action, string name)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void RunWriteLocked(ReaderWriterLockSlim locker, Action action)
    {
        try
        {
            // EnterWriteLock sits inside the try, so the finally runs even if it throws, and
            // ReleaseWriteLockIfHeld makes that harmless. Exceptions from action propagate after
            // the lock is released.
            locker.EnterWriteLock();
            action();
        }
        finally
        {
            locker.ReleaseWriteLockIfHeld();
        }
    }
    public static void RunWriteLockedIgnoreErrors(Action action, ReaderWriterLockSlim locker, string name)
    {
        try
        {
            locker.EnterWriteLock();
            action();
        }
        catch (Exception)
        {
        }
        finally
        {
            locker.ReleaseWriteLockIfHeld();
        }
    }

    // timeOut - action
    public static R RunWithTimeout<R>(Func<R> function, TimeSpan timeout)
    {
        R result = default(R);
        Exception ex = null;

        // result and ex are shared with the worker thread and read only after Join has returned
        // true.
        Thread thread = new Thread(() => {
            try
            {
                result = function(); ;
            }
            catch (Exception e)
            {
                ex = e;
            }
        });

        thread.Start();
        // Join returns false when the timeout elapses before the function finishes. The worker is
        // then aborted, and the default of R is returned.
        bool isCompleted = thread.Join(timeout);
         if (!isCompleted)
         {
             thread.Abort();           
             // Gives the aborted thread up to about twenty 1 ms joins to finish before the method
             // returns.
             for (int i = 0; (!thread.Join(1) && i < 20); i++) ;
             return default(R);
         }
        // Rethrowing with throw ex replaces the worker's stack trace with this one.
        if (ex != null)
            throw ex;
        return result;
    }

    public static void InvokeAfterDelay(TimeSpan timeSpan, Action action)
    {
        System.Threading.Timer timer = null;
        // The timer variable is captured so the callback can dispose its own timer. A period of -1
        // ms makes it fire once, on a thread-pool thread.
        timer = new System.Threading.Timer(_ => {
            action();
            timer.Dispose();
        }, null, timeSpan, TimeSpan.FromMilliseconds(-1));
    }

    public static void PostAfterDelay(this SynchronizationContext sc, TimeSpan timeSpan, Action action)
    {
        System.Threading.Timer timer = null;
        timer = new System.Threading.Timer(_ => {
            // The timer is disposed right after posting, not after action has run on the context.
            sc.Post((sende) => { action(); }, null);
            timer.Dispose();
        }, null, timeSpan, TimeSpan.FromMilliseconds(-1));
    }

    /// <summary>
    /// Returns false only for a null timer.
    /// </summary>
    public static bool StartTimer(this System.Timers.Timer timer)
    {
        if (timer == null) return false;
        if (timer.Enabled) return true;
        timer.Start();
        timer.Enabled = true;
        return true;
    }

    public static void StopTimer(System.Timers.Timer timer)
    {
        if (timer == null || !timer.Enabled)
            return;
        timer.Stop();
        timer.Enabled = false;
    }


    public static bool IsMatchSafe(this Regex regEx, string input)
    {
        if (regEx != null)
        {
            return regEx.IsMatch(input);
        }

        return false;
    }
    /// <summary>
    /// Removes head at most once. StartsWith here is culture-sensitive; "pre_x" with "pre_" gives
    /// "x".
    /// </summary>
    public static string RemovePrefix(this string input, string head)
    {
        string output;
        if (input.StartsWith(head))
        {
            input = input.Remove(0, head.Length);
        }
        output = input;
        return output;
    }

    public static T ParseEnum<T>(this string value)
    {
        // Case-insensitive. Unknown names throw, while numeric strings and comma-separated names
        // are accepted.
        return (T)Enum.Parse(typeof(T), value, true);
    }


    // control invoke
    public static void BeginInvokeIfNeeded(this Control control, Action action)
    {
        // On the UI thread, action runs at once and synchronously; otherwise it is queued without
        // waiting.
        if (control.InvokeRequired)
            control.BeginInvoke(action);
        else
            action();
    }

    /// <summary>
    /// From another thread, this call blocks until the UI thread has run action.
    /// </summary>
    public static void InvokeIfNeeded(this Control control, Action action)
    {
        if (control.InvokeRequired)
            control.Invoke(action);
        else
            action();
    }
}
