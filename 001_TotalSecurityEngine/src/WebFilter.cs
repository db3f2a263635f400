/*
 * Intercepts connection and content events from a network-filtering library through the FilterBase
 * overrides, and answers each one by configuring the connection, forwarding content, or replacing
 * it with a generated response. Start must run first: it chains the internal Raise methods onto
 * four delegate fields, calls Initialize to register this filter and its driver rules, builds the
 * command URL table and loads the block lists. When a connection reaches status 2,
 * OnPacketReceived picks per-protocol flags. OnDataAvailable and OnDataPartAvailable then inspect
 * HTTP, mail and chat content against addressRules, the block lists and the options hashtable,
 * which is read under its own lock. Subscribers attach through the Add/Remove pairs and are
 * invoked from the overrides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using nfapinet;
using static TotalSecurityEngine.Base.cEnums;
using TotalSecurityEngine.Firewall;

public sealed partial class WebFilter : FilterBase
{
	public delegate void ConnectionClosedEventHandler(ulong id);

	public delegate void PortEventHandler(ulong id);

	public delegate void DataReceivedEventHandler(ulong id, int value);

	public delegate void ConnectEventHandler(ulong id, int value);

	public delegate void DataTransferEventHandler(ulong id, int value);

	public delegate void ProcessEventHandler(AppRule rule);

	public delegate void DisconnectEventHandler(ulong id, int value);

	public delegate void ProcessExitEventHandler(AppRule rule);

	/// <summary>
	/// The received argument is true when raised from OnPacketReceived and false when raised from
	/// OnPacketSent.
	/// </summary>
	public delegate void RequestEventHandler(ulong id, FileDescriptor descriptor, bool received);

	/// <summary>
	/// The blocked argument carries the flag from OnDataAvailable: true means the content was held
	/// back rather than posted on.
	/// </summary>
	public delegate void HttpEventHandler(ulong id, EventInfo info, bool blocked);

	/// <summary>
	/// CheckHttpRequest does nothing while this is false, and Shutdown clears it; the Raise methods
	/// check RegionCatalog.Filter.IsActive instead.
	/// </summary>
	public bool IsActive;

	private RequestEventHandler requestHandler;

	private HttpEventHandler httpHandler;

	private ProcessEventHandler processHandler;

	private PortEventHandler portHandler;

	private DisconnectEventHandler disconnectHandler;

	private ConnectEventHandler connectHandler;

	private ProcessExitEventHandler processExitHandler;

	private ConnectionClosedEventHandler connectionClosedHandler;

	private DataTransferEventHandler dataTransferHandler;

	private DataReceivedEventHandler dataReceivedHandler;

	/// <summary>
	/// Stays null until Start builds it; GetCommand searches its values as URL fragments.
	/// </summary>
	private Dictionary<eWebAssistantCommand, string> commandNames;

	/// <summary>
	/// IsUrlBlocked matches an entry when it contains the request host as a substring, ignoring
	/// case and surrounding spaces.
	/// </summary>
	public List<string> urlBlockList;

	public List<string> applicationBlockList;

	/// <summary>
	/// IsSslListed needs an exact match after lowercasing and trimming; a match makes the SSL
	/// handshake bypass filtering.
	/// </summary>
	public List<string> sslBlockList;

	/// <summary>
	/// In this class it is read only when a connection reaches status 2, so changing it affects
	/// later connections, not ones already set up.
	/// </summary>
	public bool IsBlockingEnabled = true;

	public bool IsNotifyEnabled = true;

	public bool IsLoggingEnabled = true;

	public bool IsPageInjectionEnabled = true;

	public bool IsSslCheckEnabled = true;

	/// <summary>
	/// Every read in this class takes lock(options). OnPacketReceived also holds the same lock
	/// around environment.ShouldScanFile.
	/// </summary>
	private Hashtable options = new Hashtable();

	/// <summary>
	/// RefreshAddressRules swaps in a new list instead of editing this one, so an IsUrlBlocked call
	/// already running keeps its own snapshot.
	/// </summary>
	public List<AddressRule> addressRules = new List<AddressRule>();

	private ScanEnvironment environment = new ScanEnvironment();

	/// <summary>
	/// Adds a subscriber without locks: combine the handler with the value last read, then
	/// CompareExchange stores the result only if the field still holds that value. If another
	/// thread changed it in between, CompareExchange returns the newer value and the loop retries
	/// from it, so no concurrent add or remove is lost.
	/// </summary>
	private static void AddHandler<T>(ref T field, T handler) where T : class
	{
		T current = field;
		T previous;
		do
		{
			previous = current;
			T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)handler);
			current = Interlocked.CompareExchange(ref field, combined, previous);
		}
		while (current != previous);
	}

	/// <summary>
	/// Same retry loop as AddHandler, using Delegate.Remove; removing the last subscriber leaves
	/// the field null, and removing one that is absent leaves it unchanged.
	/// </summary>
	private static void RemoveHandler<T>(ref T field, T handler) where T : class
	{
		T current = field;
		T previous;
		do
		{
			previous = current;
			T reduced = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)handler);
			current = Interlocked.CompareExchange(ref field, reduced, previous);
		}
		while (current != previous);
	}

	/// <summary>
	/// Each public Add/Remove pair below only forwards to AddHandler or RemoveHandler for its own
	/// field.
	/// </summary>
	public void AddRequestHandler(RequestEventHandler handler)
	{
		AddHandler(ref requestHandler, handler);
	}

	public void RemoveRequestHandler(RequestEventHandler handler)
	{
		RemoveHandler(ref requestHandler, handler);
	}

	public void AddHttpHandler(HttpEventHandler handler)
	{
		AddHandler(ref httpHandler, handler);
	}

	public void RemoveHttpHandler(HttpEventHandler handler)
	{
		RemoveHandler(ref httpHandler, handler);
	}

	public void AddProcessHandler(ProcessEventHandler handler)
	{
		AddHandler(ref processHandler, handler);
	}

	public void RemoveProcessHandler(ProcessEventHandler handler)
	{
		RemoveHandler(ref processHandler, handler);
	}

	public void AddPortHandler(PortEventHandler handler)
	{
		AddHandler(ref portHandler, handler);
	}

	public void RemovePortHandler(PortEventHandler handler)
	{
		RemoveHandler(ref portHandler, handler);
	}

	public void AddDisconnectHandler(DisconnectEventHandler handler)
	{
		AddHandler(ref disconnectHandler, handler);
	}

	public void RemoveDisconnectHandler(DisconnectEventHandler handler)
	{
		RemoveHandler(ref disconnectHandler, handler);
	}

	public void AddConnectHandler(ConnectEventHandler handler)
	{
		AddHandler(ref connectHandler, handler);
	}

	public void RemoveConnectHandler(ConnectEventHandler handler)
	{
		RemoveHandler(ref connectHandler, handler);
	}

	public void AddProcessExitHandler(ProcessExitEventHandler handler)
	{
		AddHandler(ref processExitHandler, handler);
	}

	public void RemoveProcessExitHandler(ProcessExitEventHandler handler)
	{
		RemoveHandler(ref processExitHandler, handler);
	}

	public void AddConnectionClosedHandler(ConnectionClosedEventHandler handler)
	{
		AddHandler(ref connectionClosedHandler, handler);
	}

	public void RemoveConnectionClosedHandler(ConnectionClosedEventHandler handler)
	{
		RemoveHandler(ref connectionClosedHandler, handler);
	}

	public void AddDataTransferHandler(DataTransferEventHandler handler)
	{
		AddHandler(ref dataTransferHandler, handler);
	}

	public void RemoveDataTransferHandler(DataTransferEventHandler handler)
	{
		RemoveHandler(ref dataTransferHandler, handler);
	}

	public void AddDataReceivedHandler(DataReceivedEventHandler handler)
	{
		AddHandler(ref dataReceivedHandler, handler);
	}

	public void RemoveDataReceivedHandler(DataReceivedEventHandler handler)
	{
		RemoveHandler(ref dataReceivedHandler, handler);
	}

	public eErrorCodes Start()
	{
		eErrorCodes eErrorCodes = eErrorCodes.NONE;
		try
		{
			// These four calls make each source event pass through a Raise method that forwards to
			// a second field: process exit to processHandler, connection closed to portHandler,
			// data received to connectHandler, data transfer to disconnectHandler. Calling Start
			// again adds them again, so each would fire twice.
			AddProcessExitHandler(RaiseProcessEvent);
			AddConnectionClosedHandler(RaisePortEvent);
			AddDataReceivedHandler(RaiseConnectEvent);
			AddDataTransferHandler(RaiseDisconnectEvent);
			// When a particular program is reported installed, certificate checks are switched off
			// and that fact is logged.
			if (RegionCatalog.IsProgramInstalled(StringTable.GetString2(1544422389)))
			{
				RegionCatalog.IgnoreCertificates = true;
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544421383));
			}
			// If Initialize returns false, the result stays NONE, not FAILED, and no lists or
			// command names are loaded.
			if (Initialize())
			{
				eErrorCodes = eErrorCodes.SUCCESS;
				commandNames = BuildCommandNames();
				RegionCatalog.Settings.ded();
				RegionCatalog.Settings.dee();
				RegionCatalog.Settings.dej();
				LoadLists();
			}
		}
		catch (Exception ex)
		{
			// Any exception, including one from Initialize or LoadLists, turns the result into
			// FAILED.
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544421427), ex);
			eErrorCodes = eErrorCodes.FAILED;
		}
		return eErrorCodes;
	}

	public static void ResetState()
	{
		AddressHelper.vy();
	}

	/// <summary>
	/// The four Raise methods drop the event while RegionCatalog.Filter.IsActive is false.
	/// </summary>
	private void RaiseProcessEvent(AppRule rule)
	{
		if (RegionCatalog.Filter.IsActive)
		{
			processHandler(rule);
		}
	}

	private void RaisePortEvent(ulong id)
	{
		if (RegionCatalog.Filter.IsActive)
		{
			portHandler(id);
		}
	}

	private void RaiseConnectEvent(ulong id, int value)
	{
		if (RegionCatalog.Filter.IsActive)
		{
			connectHandler(id, value);
		}
	}

	private void RaiseDisconnectEvent(ulong id, int value)
	{
		if (RegionCatalog.Filter.IsActive)
		{
			disconnectHandler(id, value);
		}
	}

	/// <summary>
	/// At status 2 the connection gets a flag set for each protocol; every descriptor, whatever its
	/// status, is then reported to requestHandler as received.
	/// </summary>
	public override void OnPacketReceived(ulong id, FileDescriptor descriptor)
	{
		if (descriptor.Status == 2)
		{
			// flag starts as the blocking switch and is narrowed by ShouldScanFile. For example,
			// with blocking on but ShouldScanFile false, flag is false: SSL checking is not
			// enabled, and SMTP, POP3 and NNTP get ag.None instead of ag.Filter.
			bool flag = IsBlockingEnabled;
			AddressHelper.cuv(id, cu.Proxy, ag.None, pf.Both, cu.None);
			lock (options)
			{
				if (flag)
				{
					flag = environment.ShouldScanFile(descriptor);
				}
				if (flag)
				{
					// SSL checking is enabled only when both blocking and ShouldScanFile agree.
					AddressHelper.cuv(id, cu.Ssl, ag.SslCheck, pf.Both, cu.None);
				}
			}
			AddressHelper.cuv(id, cu.Http, ag.None, pf.Both, cu.None);
			AddressHelper.cuv(id, cu.Smtp, flag ? ag.Filter : ag.None, pf.Both, cu.None);
			AddressHelper.cuv(id, cu.Pop3, flag ? ag.Filter : ag.None, pf.Both, cu.None);
			AddressHelper.cuv(id, cu.Nntp, flag ? ag.Filter : ag.None, pf.Both, cu.None);
			// FTP and XMPP are always marked read-only in both directions; filtering is added on
			// top only when flag is true.
			AddressHelper.cuv(id, cu.Ftp, (flag ? ag.Filter : ag.None) | ag.ReadOnlyIn | ag.ReadOnlyOut, pf.Both, cu.None);
			AddressHelper.cuv(id, cu.Icq, ag.None, pf.Both, cu.None);
			AddressHelper.cuv(id, cu.Xmpp, (flag ? ag.Filter : ag.None) | ag.ReadOnlyIn | ag.ReadOnlyOut, pf.Both, cu.None);
		}
		requestHandler(id, descriptor, true);
	}

	/// <summary>
	/// Sent packets first raise connectionClosedHandler, which Start wired to RaisePortEvent, and
	/// then requestHandler with received set to false.
	/// </summary>
	public override void OnPacketSent(ulong id, FileDescriptor descriptor)
	{
		connectionClosedHandler(id);
		requestHandler(id, descriptor, false);
	}

	/// <summary>
	/// Copies up to del() bytes into a pinned array and widens each byte to one char, so bytes 0x48
	/// 0x69 give "Hi". A null or empty buffer returns an empty string without touching the buffer's
	/// position.
	/// </summary>
	public string ReadAsciiString(NetworkBuffer buffer, bool rewind)
	{
		if (buffer == null || buffer.del() == 0)
		{
			return string.Empty;
		}
		byte[] array = new byte[buffer.del() + 1];
		uint num = 0u;
		if (rewind)
		{
			// Rewinding moves the read position back to the start so the whole buffer is read, not
			// only what follows an earlier read.
			buffer.beo(0uL, 0);
		}
		unsafe
		{
			fixed (byte* value = array)
			{
				num = buffer.beo((IntPtr)value, (uint)buffer.del());
			}
		}
		char[] array2 = new char[num];
		for (int i = 0; i < num; i++)
		{
			array2[i] = (char)array[i];
		}
		return new string(array2);
	}

	/// <summary>
	/// Decodes little-endian UTF-16 pairs by hand: bytes 0x41 0x00 0x42 0x00 give 0x41 + 256*0 and
	/// 0x42 + 256*0, that is 'A' and 'B'.
	/// </summary>
	public string ReadUnicodeString(NetworkBuffer buffer, bool rewind)
	{
		if (buffer == null || buffer.del() == 0)
		{
			return string.Empty;
		}
		byte[] array = new byte[buffer.del() + 2];
		uint num = 0u;
		if (rewind)
		{
			buffer.beo(0uL, 0);
		}
		unsafe
		{
			fixed (byte* value = array)
			{
				num = buffer.beo((IntPtr)value, (uint)buffer.del());
			}
		}
		// The two zeroed bytes after the data give an odd byte count a zero high byte for its
		// final pair.
		array[num] = 0;
		array[num + 1] = 0;
		char[] array2 = new char[num + 1];
		for (int i = 0; i < num; i += 2)
		{
			array2[i / 2] = (char)((int)array[i] + 256 * array[i + 1]);
		}
		return new string(array2);
	}

	/// <summary>
	/// Copies the buffer and decodes the bytes as UTF-8, with a zero byte written just after the
	/// data.
	/// </summary>
	public string ReadUtf8String(NetworkBuffer buffer, bool rewind)
	{
		if (buffer == null || buffer.del() == 0)
		{
			return string.Empty;
		}
		byte[] array = new byte[buffer.del() + 1];
		uint num = 0u;
		if (rewind)
		{
			buffer.beo(0uL, 0);
		}
		unsafe
		{
			fixed (byte* value = array)
			{
				num = buffer.beo((IntPtr)value, (uint)buffer.del());
			}
		}
		array[num] = 0;
		string @string = new UTF8Encoding().GetString(array);
		return @string;
	}

	/// <summary>
	/// Copies at most 4 bytes straight into the int's memory, so the buffer's byte order must match
	/// the machine's; on a little-endian CPU, 02 00 00 00 reads as 2. Fewer than 4 bytes leave the
	/// remaining bytes zero.
	/// </summary>
	public int ReadInt32(NetworkBuffer buffer, bool rewind)
	{
		if (buffer == null || buffer.del() == 0)
		{
			return 0;
		}
		int num = 0;
		if (rewind)
		{
			buffer.beo(0uL, 0);
		}
		unsafe
		{
			buffer.beo((IntPtr)(&num), 4u);
		}
		return num;
	}

	/// <summary>
	/// Writes one byte per char by keeping only the low 8 bits, so U+00E9 becomes 0xE9 but U+0141
	/// becomes 0x41. It stops and returns false at the first byte the buffer does not accept,
	/// leaving a partial write behind; reset clears the buffer first.
	/// </summary>
	private unsafe bool WriteAsciiString(NetworkBuffer buffer, string text, bool reset)
	{
		if (buffer == null)
		{
			return false;
		}
		if (reset)
		{
			buffer.dem();
		}
		char[] array = text.ToCharArray();
		foreach (char c in array)
		{
			byte value = (byte)c;
			if (buffer.bep((IntPtr)(&value), 1u) < 1)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes the token between the first and second space of the start line; for "GET /a/b
	/// HTTP/1.1" that is "/a/b". A token that already begins with the fixed prefix is returned as
	/// it is; otherwise the prefix and host header are put in front of it. Other event kinds, a
	/// line with fewer than two spaces, or any exception give an empty string.
	/// </summary>
	public string GetRequestUrl(EventInfo info)
	{
		string text = string.Empty;
		if (info.dfh() != EventKind.HttpRequest && info.dfh() != EventKind.HttpResponse)
		{
			return string.Empty;
		}
		try
		{
			// Buffer 1 holds the headers; for requests the start line comes from buffer 0, while
			// responses take both values from headers.
			HeaderCollection headers = AddressHelper.vx(info.bjc(1));
			string text2;
			string line;
			if (info.dfh() == EventKind.HttpRequest)
			{
				text2 = headers[StringTable.GetString2(1544421455)];
				line = ReadAsciiString(info.bjc(0), true);
			}
			else
			{
				text2 = headers[StringTable.GetString2(1544421460)];
				line = headers[StringTable.GetString2(1544421489)];
			}
			int num = line.IndexOf(' ');
			if (num != -1)
			{
				num++;
				int num2 = line.IndexOf(' ', num);
				if (num2 != -1)
				{
					string text3 = line.Substring(num, num2 - num);
					if (text3.StartsWith(StringTable.GetString2(1544421515)))
					{
						text = text3;
					}
					else
					{
						text = StringTable.GetString2(1544421515) + text2 + text3;
					}
				}
			}
		}
		catch (Exception)
		{
			text = string.Empty;
		}
		return text;
	}

	/// <summary>
	/// Returns true when the request was answered here and must not be forwarded. The process check
	/// runs first and blocks regardless of URL.
	/// </summary>
	private bool CheckHttpRequest(ulong id, EventInfo info)
	{
		bool flag = false;
		eWebAssistantCommand eWebAssistantCommand = eWebAssistantCommand.NONE;
		try
		{
			if (!IsActive)
			{
				return flag;
			}
			string iI = string.Empty;
			if (!environment.IsProcessAllowed(id, ref iI))
			{
				flag = true;
				RegionCatalog.Settings.bcp(iI, LogEventType.BLOCK_APP);
				return flag;
			}
			string i;
			HeaderCollection headers = AddressHelper.vx(info.bjc(1));
			string text = GetRequestHost(info);
			string text2 = GetRequestUrl(info);
			eWebAssistantCommand = GetCommand(text, headers[StringTable.GetString2(1544421636)]);
			// When a command is recognised, the URL block check below is skipped entirely.
			if (eWebAssistantCommand != eWebAssistantCommand.NONE && !string.IsNullOrEmpty(text))
			{
				if (eWebAssistantCommand == eWebAssistantCommand.USERACTION && text.IndexOf(EnumAttributeReader.GetCode(rh.WEBSITEON)) >= 0)
				{
					Uri uri = new Uri(text, UriKind.RelativeOrAbsolute);
					string text3 = string.Empty;
					// For the user-action command, the target URL comes from a query parameter;
					// new Uri throws on a malformed value, and the catch below logs it and returns
					// false.
					i = HttpUtility.ParseQueryString(uri.Query).Get(StringTable.GetString2(1544421654));
					if (!string.IsNullOrEmpty(i))
					{
						new Uri(i);
						text3 = environment.GetHostFromUrl(i, true);
						iI = environment.GetUrlHost(i);
						// When settings accept the address, the rules are reloaded and a
						// confirmation page is sent, but flag stays false, so the caller still
						// forwards the original request.
						if (RegionCatalog.Settings.bcp(iI, true, text3))
						{
							RefreshAddressRules();
							SendConfirmationPage(id, environment.GetHostFromUrl(headers[StringTable.GetString2(1544421636)], true), false, true);
							RegionCatalog.Settings.bcp(iI, LogEventType.ALLOW_CONNECTION);
						}
					}
				}
			}
			else if (IsSslCheckEnabled && IsUrlBlocked(text2, id))
			{
				// A blocked URL is answered with a redirect to the block page that includes the
				// URL, and the request is withheld.
				flag = true;
				string text4 = string.Format(StringTable.GetString2(1544421680), text2);
				SendRedirect(id, text4);
				return flag;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544421750), GetType().Name, MethodBase.GetCurrentMethod().Name), ex);
		}
		return flag;
	}

	/// <summary>
	/// The first address rule whose host equals the URL host, ignoring case, decides the result. An
	/// allowing rule ends the search without checking the block list. A disallowing rule blocks
	/// only if its address host appears in the URL host; otherwise the next rule is tried.
	/// </summary>
	private bool IsUrlBlocked(string url, ulong id)
	{
		bool result = false;
		try
		{
			string iI = environment.GetHostFromUrl(url, false);
			bool flag = false;
			foreach (AddressRule item in addressRules.Where((AddressRule rule) => rule.Host.ToLower().Trim() == iI.ToLower().Trim()).ToList())
			{
				if (!item.IsAllowed)
				{
					// This reassigns iI, and the block-list lookup below uses whichever value iI
					// last held.
					iI = environment.GetUrlHost(url);
					if (!iI.ToLower().Trim().Contains(environment.GetUrlHost(item.sAddress.ToLower().Trim())))
					{
						continue;
					}
					result = true;
					RegionCatalog.Settings.bcp(item.sAddress, LogEventType.DISALLOW_CONNECTION);
					break;
				}
				flag = true;
				break;
			}
			if (!result && !flag)
			{
				string text;
				if (urlBlockList != null && (text = urlBlockList.FirstOrDefault((string entry) => entry.ToLower().Trim().Contains(iI.ToLower().Trim()))) != null)
				{
					result = true;
					RegionCatalog.Settings.bcp(text, LogEventType.DISALLOW_CONNECTION);
				}
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544421750), GetType().Name, MethodBase.GetCurrentMethod().Name), ex);
		}
		return result;
	}

	/// <summary>
	/// Rejects outgoing mail or news whose header, or a fallback header when the first is missing,
	/// contains the configured address; an empty option means nothing is checked.
	/// </summary>
	private bool CheckMailAddress(ulong id, EventInfo info)
	{
		bool result = false;
		string text;
		lock (options)
		{
			text = (string)options[FilterOption.CFP_BLOCK_ADDRESS];
		}
		if (text == null || text.Length == 0)
		{
			return false;
		}
		HeaderCollection headers = AddressHelper.vx(info.bjc(0));
		string text2 = headers[StringTable.GetString2(1544421767)];
		if (text2 == null)
		{
			text2 = headers[StringTable.GetString2(1544421774)];
		}
		if (text2 != null && text2.ToLower().Contains(text))
		{
			// The rejection reply is posted in place of the message, and returning true stops
			// OnDataAvailable from forwarding the original.
			EventInfo reply = EventInfo.dfg(EventKind.MailReject, 1);
			WriteAsciiString(reply.bjc(0), StringTable.GetString2(1544421789), true);
			AddressHelper.vx(id, ref reply);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Rewrites one header by putting the configured prefix in front, then rebuilds the buffer from
	/// the new headers followed by the original text after the separator.
	/// </summary>
	private void AddMailSubjectPrefix(ulong id, EventInfo info)
	{
		string text;
		lock (options)
		{
			text = (string)options[FilterOption.CFP_MAIL_PREFIX];
		}
		if (text == null || text.Length == 0)
		{
			return;
		}
		NetworkBuffer buffer = info.bjc(0);
		HeaderCollection headers = AddressHelper.vx(buffer);
		string text2 = headers[StringTable.GetString2(1544421816)];
		if (text2 == null)
		{
			return;
		}
		string text3 = ReadAsciiString(buffer, true);
		// The body is taken from 4 characters past the start of the separator match; when the
		// separator is absent, the message is left untouched.
		int num = text3.IndexOf(StringTable.GetString2(1544421834));
		if (num != -1)
		{
			// The old entry is removed before the new value is set, so only one copy of the header
			// is written back.
			headers.RemoveEntry(StringTable.GetString2(1544421816));
			headers[StringTable.GetString2(1544421816)] = text + StringTable.GetString2(1544449940) + text2;
			buffer.dem();
			AddressHelper.vx(buffer, headers);
			WriteAsciiString(buffer, text3.Substring(num + 4), false);
		}
	}

	/// <summary>
	/// Answers a chat message with a status event in the same direction, built from a copy of the
	/// message's buffer 0. Other event kinds, and messages shorter than 27 bytes, get no reply.
	/// </summary>
	private unsafe void BlockChatMessage(ulong id, EventInfo info)
	{
		NetworkBuffer target;
		EventInfo reply;
		if (info.dfh() == EventKind.ChatMessageIncoming)
		{
			reply = EventInfo.dfg(EventKind.ChatStatusIncoming, 1);
		}
		else
		{
			if (info.dfh() != EventKind.ChatMessageOutgoing)
			{
				return;
			}
			reply = EventInfo.dfg(EventKind.ChatStatusOutgoing, 1);
		}
		NetworkBuffer source = info.bjc(0);
		byte[] array = new byte[source.del()];
		source.beo(0uL, 0);
		fixed (byte* value = array)
		{
			source.beo((IntPtr)value, (uint)source.del());
		}
		// Byte index 26 exists only from 27 bytes up; the copy is zeroed there before it is
		// written to the reply.
		if (array.Length >= 27)
		{
			array[26] = 0;
			target = reply.bjc(0);
			fixed (byte* value = array)
			{
				target.bep((IntPtr)value, (uint)array.Length);
			}
			AddressHelper.vx(id, ref reply);
			reply.dfr();
		}
	}

	/// <summary>
	/// Blocks a chat message when the sender buffer equals the configured identifier exactly, when
	/// the text contains the configured string ignoring case, or when file transfers are blocked
	/// and the type value is 3.
	/// </summary>
	private bool CheckChatMessage(ulong id, EventInfo info)
	{
		string text;
		string text2;
		bool flag;
		lock (options)
		{
			text = (string)options[FilterOption.CFP_BLOCK_ICQ_UIN];
			text2 = (string)options[FilterOption.CFP_BLOCK_ICQ_STRING];
			flag = (bool)options[FilterOption.CFP_BLOCK_ICQ_FILE_TRANSFERS];
		}
		if (text != null && text.Length > 0 && ReadAsciiString(info.bjc(2), true) == text)
		{
			BlockChatMessage(id, info);
			return true;
		}
		// Buffer 3 holds a type number: 0, 1 and 2 choose how buffer 4 is decoded, and any other
		// value leaves the text empty, which cannot match a non-empty string.
		int num = ReadInt32(info.bjc(3), true);
		if (text2 != null && text2.Length > 0)
		{
			string text3 = string.Empty;
			if (num == 2)
			{
				text3 = ReadUnicodeString(info.bjc(4), true);
			}
			else if (num == 1)
			{
				text3 = ReadUtf8String(info.bjc(4), true);
			}
			else if (num == 0)
			{
				text3 = ReadAsciiString(info.bjc(4), true);
			}
			if (text3.ToLower().Contains(text2.ToLower()))
			{
				BlockChatMessage(id, info);
				return true;
			}
		}
		if (flag && num == 3)
		{
			BlockChatMessage(id, info);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Works on a copy so that the original event is never changed; when the copy is not blocked it
	/// is posted back, and every event is reported to httpHandler with the blocked flag.
	/// </summary>
	public override void OnDataAvailable(ulong id, ref EventInfo info)
	{
		bool flag = false;
		EventInfo copy = info.bjd();
		copy.bjd(info.dfi());
		// Events that already carry the dfi flag skip inspection and are forwarded without checks.
		if (!info.dfi())
		{
			try
			{
				// Incoming mail and news are only edited, never blocked; kinds not listed pass
				// through unchanged.
				switch (info.dfh())
				{
				case EventKind.HttpRequest:
					flag = CheckHttpRequest(id, copy);
					break;
				case EventKind.HttpResponse:
					flag = bsx(id, copy);
					break;
				case EventKind.MailIncoming:
				case EventKind.NewsIncoming:
					AddMailSubjectPrefix(id, copy);
					break;
				case EventKind.MailOutgoing:
				case EventKind.NewsOutgoing:
					flag = CheckMailAddress(id, copy);
					break;
				case EventKind.ChatMessageOutgoing:
				case EventKind.ChatMessageIncoming:
					flag = CheckChatMessage(id, copy);
					break;
				}
			}
			catch (Exception)
			{
			}
		}
		// An exception in a check leaves flag false, so the content is forwarded.
		if (!flag)
		{
			AddressHelper.vx(id, ref copy);
		}
		httpHandler(id, copy, flag);
	}

	private bool IsSslListed(string host)
	{
		bool result = false;
		try
		{
			// Two fixed substrings are removed before the exact comparison, so host values
			// differing only by them, by case or by outer spaces compare equal.
			host = host.Replace(StringTable.GetString2(1544421847), string.Empty).Replace(StringTable.GetString2(1544421852), string.Empty).ToLower()
				.Trim();
			if (sslBlockList != null && sslBlockList.Count() > 0)
			{
				string text = sslBlockList.FirstOrDefault((string entry) => entry.ToLower().Trim() == host);
				if (text != null)
				{
					result = true;
				}
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544421860), ex);
		}
		return result;
	}

	/// <summary>
	/// Decides per event kind whether content is filtered, replaced, skipped, waited on or
	/// bypassed; unmatched kinds and any exception fall through to Bypass.
	/// </summary>
	public override Verdict OnDataPartAvailable(ulong id, ref EventInfo info)
	{
		try
		{
			Verdict verdict = Verdict.Filter;
			if (info.dfh() == EventKind.SslHandshake)
			{
				NetworkBuffer buffer = info.bjc(0);
				if (buffer != null && buffer.del() > 0)
				{
					try
					{
						string text = ReadAsciiString(buffer, true);
						if (!string.IsNullOrEmpty(text) && IsSslListed(text))
						{
							return Verdict.Bypass;
						}
					}
					catch (Exception ex)
					{
						RegionCatalog.Logger.LogError(StringTable.GetString2(1544422914), ex);
					}
				}
				return verdict;
			}
			if (info.dfh() == EventKind.HttpResponse)
			{
				// A response body under 5 bytes is held with NeedMoreData until more arrives.
				if (info.bjc(2).del() < 5)
				{
					return Verdict.NeedMoreData;
				}
				if (bsx(id, info))
				{
					return Verdict.Replace;
				}
				HeaderCollection headers = AddressHelper.vx(info.bjc(1));
				string text2 = headers[StringTable.GetString2(1544421553)];
				// A response without that header is skipped; one whose header contains the fixed
				// marker is filtered only while a stop word is configured.
				if (text2 == null)
				{
					return Verdict.Skip;
				}
				if (text2.Contains(StringTable.GetString2(1544421574)))
				{
					lock (options)
					{
						string iI = (string)options[FilterOption.CFP_HTML_STOP_WORD];
						if (iI != null && iI.Length > 0)
						{
							return Verdict.Filter;
						}
					}
				}
			}
			else if (info.dfh() == EventKind.HttpRequest && CheckHttpRequest(id, info))
			{
				return Verdict.Replace;
			}
		}
		catch (Exception)
		{
		}
		return Verdict.Bypass;
	}

	/// <summary>
	/// Registers this filter, loads the root certificate and starts the driver, then adds four
	/// rules; if starting the driver returns nonzero, the earlier setup is undone and false is
	/// returned.
	/// </summary>
	public bool Initialize()
	{
		if (!AddressHelper.vx(this, environment.GetAppDataDirectory()))
		{
			return false;
		}
		AddressHelper.vy(RegionCatalog.RootCertificateName);
		if (ImageHelper.apj(StringTable.GetString2(1544422983), AddressHelper.cuu()) != 0)
		{
			AddressHelper.vy();
			return false;
		}
		ImageHelper.apj(0u);
		// ip_family 2 is IPv4 (AF_INET); the remote address and mask are parsed from fixed
		// strings.
		NF_RULE rule = new NF_RULE
		{
			filteringFlag = 0u,
			ip_family = 2,
			remoteIpAddress = IPAddress.Parse(StringTable.GetString2(1544422997)).GetAddressBytes(),
			remoteIpAddressMask = IPAddress.Parse(StringTable.GetString2(1544423013)).GetAddressBytes()
		};
		ImageHelper.apj(rule, 1);
		NF_RULE rule2 = new NF_RULE
		{
			protocol = 6,
			filteringFlag = 2u
		};
		ImageHelper.apj(rule2, 1);
		// Protocol 6 is TCP and 17 is UDP. Ports are stored in network byte order: on a
		// little-endian machine 80 (0x0050) becomes 0x5000, or 20480, and 443 (0x01BB) becomes
		// 0xBB01, or 47873.
		NF_RULE rule3 = new NF_RULE
		{
			protocol = 17,
			remotePort = (ushort)IPAddress.HostToNetworkOrder((short)80),
			filteringFlag = 1u
		};
		ImageHelper.apj(rule3, 1);
		NF_RULE rule4 = new NF_RULE
		{
			protocol = 17,
			remotePort = (ushort)IPAddress.HostToNetworkOrder((short)443),
			filteringFlag = 1u
		};
		ImageHelper.apj(rule4, 1);
		return true;
	}

	/// <summary>
	/// IsActive is cleared first so HTTP checks stop before the driver is stopped and state is
	/// released.
	/// </summary>
	public void Shutdown()
	{
		IsActive = false;
		ImageHelper.apj();
		AddressHelper.vy();
	}

	/// <summary>
	/// Builds a three-buffer HTTP response: status line, headers with the location and a fixed
	/// value, and an empty body. It is posted on the connection and then released with dfr.
	/// </summary>
	private void SendRedirect(ulong id, string location)
	{
		string body = string.Empty;
		EventInfo response = EventInfo.dfg(EventKind.HttpResponse, 3);
		WriteAsciiString(response.bjc(0), StringTable.GetString2(1544423029), true);
		HeaderCollection headers = new HeaderCollection();
		headers.SetEntry(StringTable.GetString2(1544423058), location);
		headers.SetEntry(StringTable.GetString2(1544421590), StringTable.GetString2(1544441000));
		AddressHelper.vx(response.bjc(1), headers);
		WriteAsciiString(response.bjc(2), body, true);
		AddressHelper.vx(id, ref response);
		response.dfr();
	}

	/// <summary>
	/// A null rule or an exception leaves all five switches at their previous values.
	/// </summary>
	internal void LoadSettings()
	{
		try
		{
			FirewallRule rule = RegionCatalog.Settings.ded();
			if (rule != null)
			{
				IsNotifyEnabled = rule.bna();
				IsLoggingEnabled = rule.bnd();
				IsPageInjectionEnabled = rule.bnb();
				IsSslCheckEnabled = rule.bne();
				IsBlockingEnabled = rule.bnc();
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544423075), ex);
		}
	}

	/// <summary>
	/// The new value is written to the log together with the message.
	/// </summary>
	internal void SetBlockingEnabled(bool enabled)
	{
		try
		{
			IsBlockingEnabled = enabled;
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544423113), IsBlockingEnabled);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544423140), ex);
		}
	}

	internal void RefreshAddressRules()
	{
		try
		{
			// If dee() throws, the fresh empty list assigned here remains, so no address rules
			// apply until the next successful refresh.
			addressRules = new List<AddressRule>();
			addressRules = RegionCatalog.Settings.dee();
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544423075), ex);
		}
	}

	/// <summary>
	/// Maps each enum value to a URL formatted from the service URL, the assistant path and the
	/// value's code. If Add throws, for example on an enum with two names for the same value, the
	/// entries added so far are returned.
	/// </summary>
	public Dictionary<eWebAssistantCommand, string> BuildCommandNames()
	{
		Dictionary<eWebAssistantCommand, string> dictionary = null;
		try
		{
			dictionary = new Dictionary<eWebAssistantCommand, string>();
			eWebAssistantCommand[] array = (eWebAssistantCommand[])Enum.GetValues(typeof(eWebAssistantCommand));
			foreach (eWebAssistantCommand key in array)
			{
				dictionary.Add(key, string.Format(StringTable.GetString2(1544423178), RegionCatalog.GetServiceUrl(), RegionCatalog.WebAssistantPath, EnumAttributeReader.GetCode(key)));
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544423193), ex);
		}
		return dictionary;
	}

	private eWebAssistantCommand GetCommand(string url, string referer)
	{
		eWebAssistantCommand eWebAssistantCommand = eWebAssistantCommand.NONE;
		try
		{
			// A command counts only when the block page's site sent it.
			if (string.IsNullOrEmpty(referer) || !referer.StartsWith(new Uri(string.Format(StringTable.GetString2(1544421680), string.Empty)).GetLeftPart(UriPartial.Authority)))
			{
				return eWebAssistantCommand;
			}
			// The scheme is chosen by what the referer contains and is put in front of each stored
			// value before matching.
			string scheme = string.Empty;
			if (referer.IndexOf(StringTable.GetString2(1544423219)) >= 0)
			{
				scheme = StringTable.GetString2(1544423219);
			}
			else
			{
				scheme = StringTable.GetString2(1544423231);
			}
			// With no match, FirstOrDefault yields a default pair whose Key is the enum value with
			// underlying number zero; a null commandNames, before Start, throws and is logged
			// here.
			eWebAssistantCommand = commandNames.FirstOrDefault((KeyValuePair<eWebAssistantCommand, string> pair) => url.Contains(scheme + pair.Value)).Key;
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544423236), ex);
		}
		return eWebAssistantCommand;
	}

	/// <summary>
	/// Works like GetRequestUrl but reads a different host header for requests, and uses a second
	/// prefix when the referer header contains it. A missing referer header throws on Contains, and
	/// the catch returns an empty string.
	/// </summary>
	public string GetRequestHost(EventInfo info)
	{
		string text = string.Empty;
		if (info.dfh() != EventKind.HttpRequest && info.dfh() != EventKind.HttpResponse)
		{
			return string.Empty;
		}
		try
		{
			HeaderCollection headers = AddressHelper.vx(info.bjc(1));
			string text2;
			string line;
			if (info.dfh() == EventKind.HttpRequest)
			{
				text2 = headers[StringTable.GetString2(1544423273)];
				line = ReadAsciiString(info.bjc(0), true);
			}
			else
			{
				text2 = headers[StringTable.GetString2(1544421460)];
				line = headers[StringTable.GetString2(1544421489)];
			}
			int num = line.IndexOf(' ');
			if (num != -1)
			{
				num++;
				int num2 = line.IndexOf(' ', num);
				if (num2 != -1)
				{
					string text3 = line.Substring(num, num2 - num);
					if (text3.StartsWith(StringTable.GetString2(1544421515)))
					{
						text = text3;
					}
					else if (headers[StringTable.GetString2(1544421636)].Contains(StringTable.GetString2(1544423286)))
					{
						text = StringTable.GetString2(1544423286) + text2 + text3;
					}
					else
					{
						text = StringTable.GetString2(1544421515) + text2 + text3;
					}
				}
			}
		}
		catch (Exception)
		{
			text = string.Empty;
		}
		return text;
	}

	/// <summary>
	/// Sends a generated HTTP response; the body is included only when withBody is true.
	/// </summary>
	private void SendConfirmationPage(ulong id, string address, bool secure, bool withBody)
	{
		try
		{
			string text = string.Empty;
			lock (options)
			{
				if (withBody)
				{
					text = StringTable.GetString2(1544423303);
				}
			}
			EventInfo response = EventInfo.dfg(EventKind.HttpResponse, 3);
			WriteAsciiString(response.bjc(0), StringTable.GetString2(1544423316), true);
			HeaderCollection headers = new HeaderCollection();
			headers.SetEntry(StringTable.GetString2(1544421553), StringTable.GetString2(1544423340));
			headers.SetEntry(StringTable.GetString2(1544423365), StringTable.GetString2(1544444432));
			headers.SetEntry(StringTable.GetString2(1544423403), StringTable.GetString2(1544423423));
			// The length header is a character count, which equals the byte count because
			// WriteAsciiString writes one byte per char.
			headers.SetEntry(StringTable.GetString2(1544421590), Convert.ToString(text.Length));
			headers.SetEntry(StringTable.GetString2(1544421609), StringTable.GetString2(1544421624));
			AddressHelper.vx(response.bjc(1), headers);
			WriteAsciiString(response.bjc(2), text, true);
			AddressHelper.vx(id, ref response);
			response.dfr();
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544422408), ex);
		}
	}

	/// <summary>
	/// Replaces all four lists. A loader result may be null, so each count is logged only when its
	/// list exists. The application list is applied before the settings call that follows.
	/// </summary>
	internal void LoadLists()
	{
		try
		{
			urlBlockList = new List<string>();
			applicationBlockList = new List<string>();
			sslBlockList = new List<string>();
			RegionCatalog.FirewallExcludeAppList = new List<string>();
			ListLoader loader = new ListLoader();
			urlBlockList = loader.ape(eCustomDBType.URL);
			applicationBlockList = loader.ape(eCustomDBType.Application);
			sslBlockList = loader.ape(eCustomDBType.SSL);
			RegionCatalog.FirewallExcludeAppList = loader.ape(eCustomDBType.SSLEXE);
			ApplyApplicationBlockList();
			RegionCatalog.Settings.dej();
			if (urlBlockList != null)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544422444), urlBlockList.Count());
			}
			if (applicationBlockList != null)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544422488), applicationBlockList.Count());
			}
			if (sslBlockList != null)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544422532), sslBlockList.Count());
			}
			if (RegionCatalog.FirewallExcludeAppList != null)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544422580), RegionCatalog.FirewallExcludeAppList.Count());
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544422632), ex);
		}
	}

	/// <summary>
	/// For each blocked path, finds a running process with exactly that path, and saves a
	/// disallowing rule by process name unless the user allowed it.
	/// </summary>
	private void ApplyApplicationBlockList()
	{
		FirewallDatabase database = null;
		try
		{
			database = new FirewallDatabase();
			if (applicationBlockList == null || applicationBlockList.Count() == 0)
			{
				return;
			}
			foreach (string path in applicationBlockList)
			{
				cProcessDetails cProcessDetails = RegionCatalog.ProcessList.FirstOrDefault((cProcessDetails details) => details.sProcessPath == path);
				if (cProcessDetails != null && !cProcessDetails.IsAllowedbyUser)
				{
					database.SaveAddressRule(false, cProcessDetails.sProcessName);
				}
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544422662), ex);
		}
	}

	/// <summary>
	/// Defaults to allowed: an empty list, a missing file or an exception all return true.
	/// Otherwise the file name taken from the version info is compared exactly, with case, so
	/// "C:\x\app.exe" is checked as "app.exe".
	/// </summary>
	internal bool IsApplicationAllowed(string path)
	{
		bool result = true;
		try
		{
			if (applicationBlockList == null || applicationBlockList.Count() == 0 || !File.Exists(path))
			{
				return result;
			}
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
			path = Path.GetFileName(versionInfo.FileName);
			if (!string.IsNullOrEmpty(path) && applicationBlockList.FirstOrDefault((string entry) => entry == path) != null)
			{
				result = false;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544422693), ex);
		}
		return result;
	}
}
