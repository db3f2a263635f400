// A plain stand-in for the packet-filter driver's protocol-filter .NET library (the managed side of
// a device driver's API, which can't be had here). It is written from the project's callers
// (002 WebFilter, NetfilterFacade, FirewallApi, pfapinet, NfApiDispatcher) and has only what they
// use. No traffic is intercepted: a test builds an HttpMessage from raw request text, hands it to
// the filter's own handlers through FilterBase, and reads back what the filter posted with
// FilterUtils.PostObject from FilterUtils.GetPosted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>Status the driver returns from its calls; 0 is success, anything else an error.</summary>
public enum NetfilterStatus { Success = 0 }

/// <summary>What a filter tells the library to do with a message that is still arriving.</summary>
public enum FilterAction { Bypass = 0, Filter = 1, Block = 2, Wait = 3, WaitForMoreData = 4 }

/// <summary>What kind of object a message is; it decides what its streams hold.</summary>
public enum HttpStatus
{
    OT_HTTP_REQUEST, OT_HTTP_RESPONSE, OT_SSL_CLIENT_HELLO,
    OT_SMTP_MAIL, OT_SMTP_RESPONSE, OT_POP3_MAIL, OT_NNTP_ARTICLE, OT_NNTP_POST,
    OT_ICQ_REQUEST, OT_ICQ_RESPONSE, OT_ICQ_CLIENT, OT_ICQ_SERVER,
    Sent, Received
}

/// <summary>The protocol filters that can be put on a connection.</summary>
public enum FilterType { None, Proxy, Ssl, Http, Smtp, Pop3, Nntp, Ftp, Icq, Xmpp }

[Flags]
public enum FilterFlags { None = 0, SslInfo = 1, FilterSsl = 2, FilterIn = 4, FilterOut = 8 }

public enum FilterPosition { Last }

/// <summary>A growable byte stream with a read/write position, one part of an HttpMessage.</summary>
public sealed class StreamReader2
{
    internal readonly MemoryStream Data = new MemoryStream();

    public ulong GetSize() => (ulong)Data.Length;

    public void Seek(ulong offset, int origin) => Data.Seek((long)offset, (SeekOrigin)origin);

    public void Reset() => Data.SetLength(0);

    /// <summary>The whole stream as text, one byte per character.</summary>
    public string ReadText() => Encoding.GetEncoding(28591).GetString(Data.ToArray());

    /// <summary>Copies up to count bytes from the position to dest; returns how many it copied.</summary>
    public uint Read(IntPtr dest, uint count)
    {
        var bytes = new byte[count];
        int n = Data.Read(bytes, 0, (int)count);
        Marshal.Copy(bytes, 0, dest, n);
        return (uint)n;
    }

    /// <summary>Writes count bytes from src at the position; returns how many it wrote.</summary>
    public uint Write(IntPtr src, uint count)
    {
        var bytes = new byte[count];
        Marshal.Copy(src, bytes, 0, (int)count);
        Data.Write(bytes, 0, (int)count);
        return count;
    }
}

/// <summary>
/// A message split into streams. For HTTP: stream 0 is the first line with its CRLF, stream 1 the
/// header lines ending with the blank line, stream 2 the body. Text is one byte per character.
/// </summary>
public sealed class HttpMessage
{
    static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    HttpStatus op;
    StreamReader2[] streams;
    bool readOnly;

    HttpMessage(HttpStatus op, int count)
    {
        this.op = op;
        streams = new StreamReader2[count];
        for (int i = 0; i < count; i++) streams[i] = new StreamReader2();
    }

    /// <summary>Parses raw HTTP text; a first line starting "HTTP/" makes a response, else a request.</summary>
    public HttpMessage(string raw)
        : this(raw.StartsWith("HTTP/") ? HttpStatus.OT_HTTP_RESPONSE : HttpStatus.OT_HTTP_REQUEST, 3)
    {
        int lineEnd = raw.IndexOf("\r\n");
        int first = lineEnd < 0 ? raw.Length : lineEnd + 2;
        int blank = raw.IndexOf("\r\n\r\n", Math.Max(first - 2, 0));
        int head = blank < 0 ? raw.Length : blank + 4;
        Put(0, raw.Substring(0, first));
        Put(1, raw.Substring(first, head - first));
        Put(2, raw.Substring(head));
    }

    /// <summary>Reads the message as null-terminated raw text at data (the stand-in's object handle).
    /// The text is always copied, so the flag has nothing to decide.</summary>
    public HttpMessage(IntPtr data, bool owned) : this(Marshal.PtrToStringAnsi(data)) { }

    public static HttpMessage Create(HttpStatus op, int streamCount) => new HttpMessage(op, streamCount);

    public HttpStatus GetOpType() => op;

    public StreamReader2 GetStream(int index) => index >= 0 && index < streams.Length ? streams[index] : null;

    public bool IsReadOnly() => readOnly;

    public void SetReadOnly(bool value) => readOnly = value;

    public HttpMessage Clone()
    {
        var copy = new HttpMessage(op, streams.Length) { readOnly = readOnly };
        for (int i = 0; i < streams.Length; i++) streams[i].Data.WriteTo(copy.streams[i].Data);
        return copy;
    }

    /// <summary>Nothing to free: the streams are managed memory.</summary>
    public void Release() { }

    /// <summary>All streams one after another, e.g. the whole raw HTTP message.</summary>
    public string ToText()
    {
        var text = new StringBuilder();
        foreach (var s in streams) text.Append(Latin1.GetString(s.Data.ToArray()));
        return text.ToString();
    }

    void Put(int index, string text)
    {
        var bytes = Latin1.GetBytes(text);
        streams[index].Data.Write(bytes, 0, bytes.Length);
    }

    internal static string Text(StreamReader2 stream) => Latin1.GetString(stream.Data.ToArray());

    internal static void Append(StreamReader2 stream, string text)
    {
        var bytes = Latin1.GetBytes(text);
        stream.Data.Write(bytes, 0, bytes.Length);
    }
}

/// <summary>Header lines in order; names are matched ignoring case.</summary>
public sealed class HttpHeaders
{
    internal readonly List<KeyValuePair<string, string>> Lines = new List<KeyValuePair<string, string>>();

    public void Add(string name, string value) => Lines.Add(new KeyValuePair<string, string>(name, value));

    public void Remove(string name) => Lines.RemoveAll(l => string.Equals(l.Key, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>The first value of that name, or null; setting replaces every line of that name.</summary>
    public string this[string name]
    {
        get => Lines.Find(l => string.Equals(l.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        set { Remove(name); Add(name, value); }
    }
}

/// <summary>The filter the library calls for each connection and message.</summary>
public abstract class FilterBase
{
    public abstract void OnConnectionStarted(ulong id, CertificateInfo info);
    public abstract void OnConnectionEnded(ulong id, CertificateInfo info);
    /// <summary>A whole message; the filter posts what should go on with FilterUtils.PostObject.</summary>
    public abstract void OnRequestReceived(ulong id, ref HttpMessage message);
    /// <summary>Part of a message so far; the answer says whether to pass, filter, block or wait.</summary>
    public abstract FilterAction OnDataPartAvailable(ulong id, ref HttpMessage message);
}

public static class FilterUtils
{
    static readonly object sync = new object();
    static FilterBase filter;
    static readonly Dictionary<ulong, List<KeyValuePair<FilterType, FilterFlags>>> filters = new Dictionary<ulong, List<KeyValuePair<FilterType, FilterFlags>>>();
    static readonly Dictionary<ulong, List<HttpMessage>> posted = new Dictionary<ulong, List<HttpMessage>>();

    public static bool Initialize(FilterBase handler, string logDirectory)
    {
        lock (sync) filter = handler;
        return true;
    }

    public static void Free()
    {
        lock (sync) { filter = null; filters.Clear(); posted.Clear(); }
    }

    /// <summary>Nothing to do: the stand-in doesn't intercept TLS, so it makes no certificates.</summary>
    public static void SetRootCertificate(string name) { }

    /// <summary>The driver's event table target: it tells the filter when TCP connections open and close.</summary>
    public static IDriverBinding GetEventHandler() => new DriverEvents();

    public static void AddFilter(ulong id, FilterType type, FilterFlags flags, FilterPosition position, FilterType after)
    {
        lock (sync)
        {
            if (!filters.TryGetValue(id, out var list)) filters[id] = list = new List<KeyValuePair<FilterType, FilterFlags>>();
            list.Add(new KeyValuePair<FilterType, FilterFlags>(type, flags));
        }
    }

    /// <summary>The filters added to a connection, in order (for a test to read).</summary>
    public static List<KeyValuePair<FilterType, FilterFlags>> GetFilters(ulong id)
    {
        lock (sync) return filters.TryGetValue(id, out var list) ? new List<KeyValuePair<FilterType, FilterFlags>>(list) : new List<KeyValuePair<FilterType, FilterFlags>>();
    }

    /// <summary>Sends a message on the connection; the stand-in keeps a copy for a test to read.</summary>
    public static void PostObject(ulong id, ref HttpMessage message)
    {
        var copy = message.Clone();
        lock (sync)
        {
            if (!posted.TryGetValue(id, out var list)) posted[id] = list = new List<HttpMessage>();
            list.Add(copy);
        }
    }

    /// <summary>What was posted on a connection, oldest first.</summary>
    public static List<HttpMessage> GetPosted(ulong id)
    {
        lock (sync) return posted.TryGetValue(id, out var list) ? new List<HttpMessage>(list) : new List<HttpMessage>();
    }

    /// <summary>Reads "Name: value" lines from the stream's start up to the first blank line.</summary>
    public static HttpHeaders ParseHeaders(StreamReader2 stream)
    {
        var headers = new HttpHeaders();
        foreach (var line in HttpMessage.Text(stream).Split(new[] { "\r\n" }, StringSplitOptions.None))
        {
            if (line.Length == 0) break;
            int colon = line.IndexOf(':');
            if (colon > 0) headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
        }
        return headers;
    }

    /// <summary>Writes the header lines and the blank line after them at the stream's position.</summary>
    public static void WriteHeaders(StreamReader2 stream, HttpHeaders headers)
    {
        var text = new StringBuilder();
        foreach (var l in headers.Lines) text.Append(l.Key).Append(": ").Append(l.Value).Append("\r\n");
        HttpMessage.Append(stream, text.Append("\r\n").ToString());
    }

    sealed class DriverEvents : IDriverBinding
    {
        static FilterBase Target { get { lock (sync) return filter; } }
        public void Bind(ulong id, CertificateInfo info) => Target?.OnConnectionStarted(id, info);   // TCP connected
        public void Unbind(ulong id, CertificateInfo info) => Target?.OnConnectionEnded(id, info);   // TCP closed
        // The rest carry raw traffic, which the stand-in doesn't reassemble into messages.
        public void Bind() { }
        public void Unbind() { }
        public void Bind(ulong id, ref CertificateInfo info) { }
        public void Bind(ulong id, IntPtr buffer, int length) { }
        public void Unbind(ulong id, IntPtr buffer, int length) { }
        public void Bind(ulong id) { }
        public void Unbind(ulong id) { }
        public void Bind(ulong id, Descriptor descriptor) { }
        public void Bind(ulong id, ref ExtendedDescriptor descriptor) { }
        public void Unbind(ulong id, Descriptor descriptor) { }
        public void Bind(ulong id, IntPtr address, IntPtr buffer, int length, IntPtr options, int optionsLength) { }
        public void Unbind(ulong id, IntPtr address, IntPtr buffer, int length, IntPtr options, int optionsLength) { }
        public void Release(ulong id) { }
        public void Reset(ulong id) { }
    }
}
