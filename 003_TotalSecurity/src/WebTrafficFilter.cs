/*
 * Filters network traffic through a user-mode filtering library and a kernel driver, and blocks or
 * rewrites web, mail, news and ICQ messages according to stored rules, settings and lists.
 * StartFirewall links internal forwarders into the handler chains, installs the library and the
 * driver rules, then loads settings, rules and custom lists; Uninstall and Cleanup release them.
 * For each connection, OnConnectionStarted attaches protocol filters. FilterDataPart then chooses
 * per data part whether to filter, block, bypass or wait for more data. FilterResponse runs the
 * protocol checks on a copy of each message and posts it unless a check consumed it.
 * Content-filter settings in mInfoData are read only under a lock on that table, while AllRules
 * and the lists are replaced as a whole by the load methods.
 */
#region NameSpace

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using nfapinet;
using TotalSecurityEngine.Firewall;
using System.Net;
using cEnums = TotalSecurityEngine.Base.cEnums;

#endregion

public sealed class WebTrafficFilter : FilterBase
{
    #region Member Declaration

    /// <summary>
    /// This class only clears this flag, in Uninstall. The forwarding callbacks read it through
    /// AppHost.objFilter rather than through this instance, while BlockDataFromClient reads this
    /// instance's field, so both must refer to the same filter for the switch to act everywhere.
    /// </summary>
    public bool IsFilteringEnabled;

    /// <summary>
    /// Each of these fields is a multicast delegate filled by one Add/Remove pair below. The field
    /// names do not follow the handler types (connection-closed handlers live in
    /// mDataReceivedAction, for example), so go by the registration methods when tracing a chain.
    /// </summary>
    private ConnectionClosedHandler mDataReceivedAction;
    private ConnectionAcceptedHandler mDataSentAction;
    private DataEventHandler mTcpConnectAction;
    private DataRelayHandler mUdpSendAction;
    private DataReceivedHandler mUdpReceiveAction;
    private OutboundPacketHandler mDataSentResumedDelegate;
    private DataSentHandler mUdpSendResumedAction;
    private InboundPacketHandler mDataReceivedResumedDelegate;
    private RequestObservedHandler mConnEstablishedCheckDelegate;
    private ResponseObservedHandler mDataFromClientCheckDelegate;
    /// <summary>
    /// Read by OnConnectionStarted when a connection begins, so a change made through
    /// SetSslInspection or LoadFirewallSettings affects only connections started afterwards.
    /// </summary>
    public bool AllowHttps = true;
    public bool AllowLog = true;
    public bool NotifyBlocked = true;
    public bool AddNewProcess = true;
    /// <summary>
    /// When false, BlockDataFromClient skips the rule and list check for HTTP requests; the process
    /// check before it still applies.
    /// </summary>
    public bool BlockUrl = true;
    /// <summary>
    /// Holds content-filter settings keyed by ContentFilterFlag values and also serves as the lock
    /// object; every read in this class happens inside a lock on it. A missing key gives null from
    /// the Hashtable indexer, which the string checks treat as not configured.
    /// </summary>
    private Hashtable mInfoData = new Hashtable();
    /// <summary>
    /// Replaced, not edited, by LoadRules; BlockHTTPsURL enumerates whichever list is current when
    /// a request arrives.
    /// </summary>
    public List<FirewallRule> AllRules = new List<FirewallRule>();
    /// <summary>
    /// Maps each web-assistant command to its command URL. StartFirewall builds it only after
    /// InstallFilter succeeds, so it is null before that, and mGetWebAssistanceCmd then ends in its
    /// catch with NONE.
    /// </summary>
    private Dictionary<cEnums.eWebAssistantCommand, string> mdCmdURLList;

    /// <summary>
    /// An entry matched here makes BlockHTTPsURL reject a URL, but only when no rule in AllRules
    /// decided first.
    /// </summary>
    public List<string> urlWhiteList;

    /// <summary>
    /// File names matched here make IsAppAllowed return false, and they drive the per-process
    /// updates in UpdateProcessfromDB.
    /// </summary>
    public List<string> appWhiteList;

    /// <summary>
    /// Hosts whose outgoing SSL handshake FilterDataPart passes through uninspected; IsByPassSSL
    /// matches them with CustomContains.
    /// </summary>
    public List<string> sslWhiteList;

    private ScanUtils mUtils = new ScanUtils();
    #endregion Member Declaration

    #region Handler Registration

    /// <summary>
    /// Each Add/Remove pair combines a handler into, or removes it from, one multicast field.
    /// Removing a handler that was never added leaves the field unchanged, and removing the last
    /// one sets the field to null.
    /// </summary>
    public void AddRequestObserved(RequestObservedHandler handler)
    {
        mConnEstablishedCheckDelegate += handler;
    }

    public void RemoveRequestObserved(RequestObservedHandler handler)
    {
        mConnEstablishedCheckDelegate -= handler;
    }

    public void AddResponseObserved(ResponseObservedHandler handler)
    {
        mDataFromClientCheckDelegate += handler;
    }

    public void RemoveResponseObserved(ResponseObservedHandler handler)
    {
        mDataFromClientCheckDelegate -= handler;
    }

    public void AddOutboundPacket(OutboundPacketHandler handler)
    {
        mDataSentResumedDelegate += handler;
    }

    public void RemoveOutboundPacket(OutboundPacketHandler handler)
    {
        mDataSentResumedDelegate -= handler;
    }

    public void AddConnectionAccepted(ConnectionAcceptedHandler handler)
    {
        mDataSentAction += handler;
    }

    public void RemoveConnectionAccepted(ConnectionAcceptedHandler handler)
    {
        mDataSentAction -= handler;
    }

    public void AddDataReceived(DataReceivedHandler handler)
    {
        mUdpReceiveAction += handler;
    }

    public void RemoveDataReceived(DataReceivedHandler handler)
    {
        mUdpReceiveAction -= handler;
    }

    public void AddDataSent(DataSentHandler handler)
    {
        mUdpSendResumedAction += handler;
    }

    public void RemoveDataSent(DataSentHandler handler)
    {
        mUdpSendResumedAction -= handler;
    }

    public void AddInboundPacket(InboundPacketHandler handler)
    {
        mDataReceivedResumedDelegate += handler;
    }

    public void RemoveInboundPacket(InboundPacketHandler handler)
    {
        mDataReceivedResumedDelegate -= handler;
    }

    public void AddConnectionClosed(ConnectionClosedHandler handler)
    {
        mDataReceivedAction += handler;
    }

    public void RemoveConnectionClosed(ConnectionClosedHandler handler)
    {
        mDataReceivedAction -= handler;
    }

    public void AddDataRelayed(DataRelayHandler handler)
    {
        mUdpSendAction += handler;
    }

    public void RemoveDataRelayed(DataRelayHandler handler)
    {
        mUdpSendAction -= handler;
    }

    public void AddDataEvent(DataEventHandler handler)
    {
        mTcpConnectAction += handler;
    }

    public void RemoveDataEvent(DataEventHandler handler)
    {
        mTcpConnectAction -= handler;
    }

    #endregion Handler Registration

    #region Fields, Events, and Callbacks

    /// <summary>
    /// Start User Mode Firewall.
    /// </summary>
    /// <returns>status code</returns>
    public cEnums.eErrorCodes StartFirewall()
    {
        // Stays NONE when InstallFilter returns false. It becomes SUCCESS once installation
        // succeeds, but any later exception in the loading steps turns it into FAILED while the
        // driver stays installed.
        cEnums.eErrorCodes status = cEnums.eErrorCodes.NONE;
        try
        {
            // Each call registers another set of forwarders. Inbound packets go to the outbound
            // packet handlers, connection-closed events to the connection-accepted handlers, data
            // events to the data-sent handlers, and relay events to the data-received handlers.
            // Calling StartFirewall twice therefore forwards each event twice.
            AddInboundPacket(new InboundPacketHandler(HandleDataSentResumed));
            AddConnectionClosed(new ConnectionClosedHandler(AddFWRule));
            AddDataEvent(new DataEventHandler(ResumeSend));
            AddDataRelayed(new DataRelayHandler(ResumeDataReceive));

            // The exclusion flag in AppHost is set and logged only when a process with this name
            // is running at start; this class does not check it again.
            if (AppHost.IsProcessRunning("firefox"))
            {
                AppHost.bFirefoxExcluded = true;
                AppHost.ErrorLogger.WriteLog("firefox Excluded.. not override certs");
            }

            // The command URLs and custom lists load only after the filter is installed.
            // GetProcessDetails runs before LoadCustomDatabases, whose UpdateProcessfromDB reads
            // AppHost.lstProcessDetails.
            if (InstallFilter())
            {
                status = cEnums.eErrorCodes.SUCCESS;
                mdCmdURLList = BuildCommandUrls();
                AppHost.objData.GetFireWallSettings();
                AppHost.objData.GetAllRules();
                AppHost.objData.GetProcessDetails();

                LoadCustomDatabases();

            }
        }

        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("Filter|StartFireWall|", excp);
            status = cEnums.eErrorCodes.FAILED;
        }
        return status;
    }


    /// <summary>
    /// Frees only the filter library, not the driver; Uninstall frees both.
    /// </summary>
    public static void Cleanup()
    {
        FilterApi.Free();
    }

    /// <summary>
    /// Forwards a packet notification to the outbound packet handlers.
    /// </summary>
    /// <param name="express">packet received from driver</param>
    private void HandleDataSentResumed(AppStatusResponse express)
    {
        // Registered by StartFirewall on the inbound packet chain, so each inbound packet
        // notification that passes the shared enabled flag reaches the outbound packet handlers
        // unchanged.
        if (!AppHost.objFilter.IsFilteringEnabled)
        {
            return;
        }
        mDataSentResumedDelegate.Invoke(express);
    }

    /// <summary>
    /// Forwards a process notification to the connection accepted handlers.
    /// </summary>
    /// <param name="processId">process identifier</param>
    private void AddFWRule(ulong processId)
    {
        // Registered on the connection-closed chain, so each close notification that passes the
        // enabled check reaches the connection-accepted handlers with the same process id.
        if (!AppHost.objFilter.IsFilteringEnabled)
        {
            return;
        }
        mDataSentAction.Invoke(processId);
    }

    /// <summary>
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="connectionIndex"></param>
    private void ResumeSend(ulong processId, int connectionIndex)
    {
        // Registered on the data-event chain; passes the process id and connection index unchanged
        // to the data-sent handlers while filtering is enabled.
        if (!AppHost.objFilter.IsFilteringEnabled)
        {
            return;
        }
        mUdpSendResumedAction.Invoke(processId, connectionIndex);
    }

    /// <summary>
    /// Forwards a relay notification to the data received handlers.
    /// </summary>
    /// <param name="processId">process id</param>
    /// <param name="connectionIndex"></param>
    private void ResumeDataReceive(ulong processId, int connectionIndex)
    {
        // Registered on the relay chain; passes the same two values to the data-received handlers
        // while filtering is enabled.
        if (!AppHost.objFilter.IsFilteringEnabled)
        {
            return;
        }
        mUdpReceiveAction.Invoke(processId, connectionIndex);
    }

    /// <summary>
    /// Registers the protocol filters for a new connection.
    /// </summary>
    /// <param name="processId">connection id</param>
    /// <param name="connection">connection details</param>
    public override void OnConnectionStarted(ulong processId, ProcessRecord connection)
    {
        // Protocol filters are attached only to connections whose Flags equal 2. Other connections
        // get no filters but are still reported to the request observers at the end.
        if (connection.Flags == 2)
        {
            bool sslAllowed = AllowHttps;
            FilterApi.AddFilter(processId, FilterProperty.Proxy, FilterFlags.None, FilterDirection.Both, FilterProperty.None);

            Hashtable objCounterHashTable = mInfoData;
            // The lock on the settings table covers both the per-connection SSL check and adding
            // the SSL handshake filter. sslAllowed ends true only if AllowHttps is set and
            // IsSslAllowed accepts this connection; with AllowHttps false, the check is skipped
            // entirely.
            lock (objCounterHashTable)
            {
                if (sslAllowed)
                {
                    sslAllowed = mUtils.IsSslAllowed(connection);
                }
                if (sslAllowed)
                {
                    FilterApi.AddFilter(processId, FilterProperty.Ssl, FilterFlags.SslHandshake, FilterDirection.Both, FilterProperty.None);
                }
            }

            // The SSL outcome becomes FilterSsl for SMTP, POP3, NNTP, FTP and XMPP, while HTTP and
            // ICQ are added without it. FTP and XMPP also get ReadOnlyIn and ReadOnlyOut, and
            // FilterResponse skips its checks for messages that come back read-only.
            FilterFlags sslFlag = sslAllowed ? FilterFlags.FilterSsl : FilterFlags.None;
            FilterApi.AddFilter(processId, FilterProperty.Http, FilterFlags.None, FilterDirection.Both, FilterProperty.None);
            FilterApi.AddFilter(processId, FilterProperty.Smtp, sslFlag, FilterDirection.Both, FilterProperty.None);
            FilterApi.AddFilter(processId, FilterProperty.Pop3, sslFlag, FilterDirection.Both, FilterProperty.None);
            FilterApi.AddFilter(processId, FilterProperty.Nntp, sslFlag, FilterDirection.Both, FilterProperty.None);
            FilterApi.AddFilter(processId, FilterProperty.Ftp, sslFlag | FilterFlags.ReadOnlyIn | FilterFlags.ReadOnlyOut, FilterDirection.Both, FilterProperty.None);
            FilterApi.AddFilter(processId, FilterProperty.Icq, FilterFlags.None, FilterDirection.Both, FilterProperty.None);
            FilterApi.AddFilter(processId, FilterProperty.Xmpp, sslFlag | FilterFlags.ReadOnlyIn | FilterFlags.ReadOnlyOut, FilterDirection.Both, FilterProperty.None);
        }
        // opened is true here and false from OnConnectionClosed, so one observer chain sees both
        // ends of a connection.
        mConnEstablishedCheckDelegate.Invoke(processId, connection, true);
    }

    /// <summary>
    /// Notifies the handlers that a connection was closed.
    /// </summary>
    /// <param name="processId">connection id</param>
    /// <param name="connection">connection details</param>
    public override void OnConnectionClosed(ulong processId, ProcessRecord connection)
    {
        // Runs the connection-closed chain first, which StartFirewall links to the
        // connection-accepted handlers, then tells the request observers that the connection
        // ended.
        mDataReceivedAction.Invoke(processId);
        mConnEstablishedCheckDelegate.Invoke(processId, connection, false);
    }

    /// <summary>
    /// Reads a stream as single byte characters.
    /// </summary>
    public unsafe string ReadAsciiText(ByteStream stream, bool rewind)
    {
        // Null or zero-size streams give an empty string. Each byte maps to the char with the same
        // code, 0 to 255, so bytes 0x48 0x69 give "Hi". Only the count that Read reports is
        // converted, and without rewind the read starts at the stream's current position.
        if (stream == null || stream.Size() == 0)
        {
            return "";
        }

        byte[] buffer = new byte[stream.Size() + 1];
        uint length = 0;
        if (rewind)
        {
            stream.Seek(0, 0);
        }
        fixed (byte* pBuffer = buffer)
        {
            length = stream.Read((IntPtr)pBuffer, (uint)stream.Size());
        }

        char[] chars = new char[length];
        for (int i = 0; i < length; i++)
        {
            chars[i] = (char)buffer[i];
        }
        return new string(chars);
    }

    /// <summary>
    /// Reads a stream as UTF-16 characters.
    /// </summary>
    public unsafe string ReadUnicodeText(ByteStream stream, bool rewind)
    {
        if (stream == null || stream.Size() == 0)
        {
            return "";
        }

        byte[] buffer = new byte[stream.Size() + 2];
        uint length = 0;
        if (rewind)
        {
            stream.Seek(0, 0);
        }
        fixed (byte* pBuffer = buffer)
        {
            length = stream.Read((IntPtr)pBuffer, (uint)stream.Size());
        }
        // The two zero bytes after the data let an odd byte count still read a full last pair:
        // with 3 bytes, i = 2 reads buffer[3], which is zero. Pairs combine little-endian, so 0x41
        // 0x00 gives 'A' (0x41 + 256 * 0).
        buffer[length] = 0;
        buffer[length + 1] = 0;

        char[] chars = new char[length + 1];
        for (int i = 0; i < length; i += 2)
        {
            chars[i / 2] = (char)(buffer[i] + 256 * buffer[i + 1]);
        }
        return new string(chars);
    }

    /// <summary>
    /// Reads a stream as UTF-8 text.
    /// </summary>
    public unsafe string ReadUtf8Text(ByteStream stream, bool rewind)
    {
        if (stream == null || stream.Size() == 0)
        {
            return "";
        }

        byte[] buffer = new byte[stream.Size() + 1];
        uint length = 0;
        if (rewind)
        {
            stream.Seek(0, 0);
        }
        fixed (byte* pBuffer = buffer)
        {
            length = stream.Read((IntPtr)pBuffer, (uint)stream.Size());
        }
        buffer[length] = 0;

        // GetString decodes the whole buffer, including the zero written after the data, so the
        // returned text ends with a '\0' character.
        Encoding encoding = new UTF8Encoding();
        return encoding.GetString(buffer);
    }

    /// <summary>
    /// Reads a 32 bit integer from a stream.
    /// </summary>
    public unsafe int ReadInt32(ByteStream stream, bool rewind)
    {
        // Copies 4 bytes straight into an int in the machine's byte order, so on little-endian
        // hardware the bytes 02 00 00 00 give 2. A null or empty stream gives 0, which callers
        // cannot tell apart from a stored 0.
        if (stream == null || stream.Size() == 0)
        {
            return 0;
        }

        int value = 0;
        if (rewind)
        {
            stream.Seek(0, 0);
        }
        stream.Read((IntPtr)(&value), 4);
        return value;
    }

    /// <summary>
    /// Writes a text into a stream, one byte per character.
    /// </summary>
    private unsafe bool UpdateData(ByteStream stream, string text, bool reset)
    {
        // Returns false for a null stream, or at the first write that stores fewer than one byte,
        // leaving any bytes already written in place. Each char is cast to a byte and keeps only
        // its low 8 bits: 'A' writes 0x41, and so does U+0141. With reset false, the stream is not
        // cleared first.
        if (stream == null)
        {
            return false;
        }
        if (reset)
        {
            stream.Reset();
        }

        foreach (char character in text.ToCharArray())
        {
            byte value = (byte)character;
            if (stream.Write((IntPtr)(&value), 1) < 1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Get URL Details
    /// </summary>
    /// <param name="objFlow"></param>
    /// <returns></returns>
    public string GetRequestUrl(HttpMessage objFlow)
    {
        string tmpURL = "";

        if (objFlow.GetOpcode() != HttpStatusCode.OT_HTTP_REQUEST && objFlow.GetOpcode() != HttpStatusCode.OT_HTTP_RESPONSE)
        {
            return "";
        }
        try
        {
            int pos;
            string mURl, hostname;

            // Data part 1 holds the headers for both requests and responses.
            HttpHeaders objHTTPHeaders = FilterApi.ReadHeaders(objFlow.GetDataPart(1));

            string host;
            if (objFlow.GetOpcode() == HttpStatusCode.OT_HTTP_REQUEST)
            {
                host = objHTTPHeaders["Host"];
                mURl = ReadAsciiText(objFlow.GetDataPart(0), true);
            }
            else
            {
                host = objHTTPHeaders["X-EXHDR-REQUEST-HOST"];
                mURl = objHTTPHeaders["X-EXHDR-REQUEST"];
            }

            pos = mURl.IndexOf(' ');
            if (pos != -1)
            {
                pos++;
                int encodedDataLength = mURl.IndexOf(' ', pos);
                if (encodedDataLength != -1)
                {
                    hostname = mURl.Substring(pos, encodedDataLength - pos);
                    if (hostname.StartsWith("http://"))
                    {
                        tmpURL = hostname;
                    }
                    else
                    {
                        tmpURL = "http://" + host + hostname;
                    }
                }
            }
        }
        catch (Exception)
        {
            tmpURL = "";
        }

        return tmpURL;
    }

    /// <summary>
    /// Block http url
    /// </summary>
    /// <param name="objProcessId"></param>
    /// <param name="objExpress"></param>
    /// <returns></returns>
    private bool BlockDataFromClient(ulong objProcessId, HttpMessage objExpress)
    {
        // Returns true when the request must not go on, either because its process is refused or
        // because its URL is blocked. Web-assistant command requests are answered or ignored but
        // never rejected, since reject stays false on that branch. An exception is logged and
        // returns the result reached so far.
        bool reject = false;
        try
        {
            if (!IsFilteringEnabled)
            {
                return false;
            }

            string processName = string.Empty;

            // The process check comes first and looks at no URL; IsProcessAllowedForBlock fills
            // processName for the log. Nothing is posted back to the client on this path.
            if (!mUtils.IsProcessAllowedForBlock(objProcessId, ref processName))
            {
                reject = true;
                AppHost.objData.InsertFirewallLog(processName, cEnums.FirewallEventKind.BLOCK_APP);
                return reject;
            }

            HttpHeaders objHTTPHeaders = FilterApi.ReadHeaders(objExpress.GetDataPart(1));
            // strHost takes the referer-based scheme and feeds the command lookup, while url
            // always uses http and feeds the block check and the block page.
            string strHost = GetRequestUrlWithScheme(objExpress);
            string url = GetRequestUrl(objExpress);

            cEnums.eWebAssistantCommand webAssistantCmd = mGetWebAssistanceCmd(strHost, objHTTPHeaders["Referer"]);

            if (webAssistantCmd != cEnums.eWebAssistantCommand.NONE && string.IsNullOrEmpty(strHost) == false)
            {
                // Only a user-action command whose URL contains the WEBSITEON description unlocks
                // a site. The target comes from the BITG_ThisWebsite_unlock query value and its
                // rule is stored as allowed. Rules are then reloaded so BlockHTTPsURL sees the
                // change at once, and the client gets a JSON reply.
                if (webAssistantCmd == cEnums.eWebAssistantCommand.USERACTION && strHost.IndexOf(EnumHelper.GetDescription(cEnums.WebsiteFlag.WEBSITEON)) >= 0)
                {
                    Uri _uri = new Uri(strHost, UriKind.RelativeOrAbsolute);

                    string processname = string.Empty;
                    string req = string.Empty;

                    var items = HttpUtility.ParseQueryString(_uri.Query).Get("BITG_ThisWebsite_unlock");

                    if (!string.IsNullOrEmpty(items))
                    {
                        // new Uri throws for a value that is not an absolute URI, which ends the
                        // method through the outer catch with reject false.
                        Uri uri = new Uri(items);
                        req = mUtils.GetDomainName(items, true);
                        processname = mUtils.GetDomainNameFilter(items);
                        if (AppHost.objData.UpdateRuleDetails(processname, true, req))
                        {
                            LoadRules();
                            ResponseBinaryCmd(objProcessId, mUtils.GetDomainName(objHTTPHeaders["Referer"], true), false, true);
                            AppHost.objData.InsertFirewallLog(processname, cEnums.FirewallEventKind.ALLOW_CONNECTION);
                        }

                    }
                    _uri = null;
                    items = string.Empty;
                }
                
            }
            else if (BlockUrl && BlockHTTPsURL(url, objProcessId))
            {
                // A 302 reply pointing to the block page, with the blocked URL in its burl
                // parameter, is posted to the client before true is returned.
                reject = true;

                string cmdLocation = string.Format("https://www.vendor.example/notify/blockpage.html?burl={0}", url);
                sendRedirect(objProcessId, cmdLocation);
                return reject;
            }
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), excp);
        }
        return reject;
    }

    private bool BlockHTTPsURL(string url, ulong objProcessId)
    {
        // Decides by the first rule in AllRules whose address and the URL's domain are equal or
        // CustomContains one another. A matching deny rule rejects only if the filtered URL domain
        // also contains the filtered rule address; otherwise the next rule is tried. A matching
        // allow rule that passes the same test ends the search as allowed. Only if no rule decided
        // is urlWhiteList consulted, and a match there rejects.
        bool reject = false;
        try
        {
            string domain = mUtils.GetDomainName(url, false);

            bool allowed = false;

            // ToList runs the filter before the loop body reassigns domain, so that reassignment
            // does not change which rules are visited. It does change the domain used by the
            // urlWhiteList check below.
            foreach (FirewallRule item in AllRules.Where(x => domain.Equals(x.sAddress, StringComparison.OrdinalIgnoreCase)
                || domain.CustomContains(x.sAddress, StringComparison.OrdinalIgnoreCase) || x.sAddress.CustomContains(domain, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                if (!item.IsAllowed)
                {
                    domain = mUtils.GetDomainNameFilter(url);
                    if (!domain.ToLower().Trim().Contains(mUtils.GetDomainNameFilter(item.sAddress.ToLower().Trim())))
                    {
                        continue;
                    }
                    reject = true;
                    AppHost.objData.InsertFirewallLog(item.sAddress, cEnums.FirewallEventKind.DISALLOW_CONNECTION);
                    break;
                }
                if (!mUtils.GetDomainNameFilter(url).ToLower().Trim().Contains(mUtils.GetDomainNameFilter(item.sAddress.ToLower().Trim())))
                {
                    continue;
                }
                allowed = true;
                break;
            }

            // An entry matches when either string CustomContains the other. The first matching
            // entry is logged and causes rejection.
            if (reject == false && allowed == false && urlWhiteList != null)
            {
                var matchedURL = urlWhiteList.FirstOrDefault(x => domain.CustomContains(x, StringComparison.OrdinalIgnoreCase) || x.CustomContains(domain, StringComparison.OrdinalIgnoreCase));

                if (matchedURL != null)
                {
                    reject = true;
                    AppHost.objData.InsertFirewallLog(matchedURL, cEnums.FirewallEventKind.DISALLOW_CONNECTION);
                    matchedURL = string.Empty;
                }
            }
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), excp);
        }
        return reject;
    }

    /// <summary>
    /// Block Email based on filter
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="objExpress"></param>
    /// <returns></returns>
    private bool BlockEmailBasedOnFilter(ulong processId, HttpMessage objExpress)
    {
        // Blocks an SMTP or NNTP message when its To header contains the configured address,
        // compared in lower case; Newsgroups is used when the To lookup returns null. With
        // CFP_BLOCK_ADDRESS "bad@x", To "Bad@X, ok@y" is blocked. A blocked message is answered
        // with a 554 SMTP response, and true tells FilterResponse not to post the original. An
        // unset or empty address turns the check off.
        bool result = false;
        string cfp_BLOCK_ADDRESS = string.Empty;
        Hashtable objCounterHashTable = mInfoData;
        lock (objCounterHashTable)
        {
            cfp_BLOCK_ADDRESS = (string)mInfoData[ContentFilterFlag.CFP_BLOCK_ADDRESS];
        }
        if (cfp_BLOCK_ADDRESS == null || cfp_BLOCK_ADDRESS.Length == 0)
        {
            return false;
        }
        // Headers are read from data part 0 here, unlike HTTP messages, which keep them in part 1.
        HttpHeaders httpResponse = FilterApi.ReadHeaders(objExpress.GetDataPart(0));

        string text = httpResponse["To"];
        if (text == null)
        {
            text = httpResponse["Newsgroups"];
        }

        if (text != null && text.ToLower().Contains(cfp_BLOCK_ADDRESS.ToLower()))
        {
            HttpMessage b = HttpMessage.Create(HttpStatusCode.OT_SMTP_RESPONSE, 1);
            UpdateData(b.GetDataPart(0), "554 Message blocked!\r\n", true);
            FilterApi.Post(processId, ref b);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Get Subject Header Information
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="objExpress"></param>
    private void GetSubjectHeaderInformation(ulong processId, HttpMessage objExpress)
    {
        // Prefixes the Subject of a retrieved mail or news article with CFP_MAIL_PREFIX and a
        // space, so prefix "[SPAM]" and Subject "Hi" become "[SPAM] Hi". The message is only
        // edited in place and never blocked, so FilterResponse posts the changed copy.
        string mCFP_MAIL_PREFIX = string.Empty;
        Hashtable objCounterHashTable = mInfoData;

        lock (objCounterHashTable)
        {
            mCFP_MAIL_PREFIX = (string)mInfoData[ContentFilterFlag.CFP_MAIL_PREFIX];
        }
        if (mCFP_MAIL_PREFIX != null && mCFP_MAIL_PREFIX.Length != 0)
        {
            ByteStream express = objExpress.GetDataPart(0);
            HttpHeaders httpMessageHeaders = FilterApi.ReadHeaders(express);
            string text3 = httpMessageHeaders["Subject"];
            if (text3 != null)
            {
                // The whole part is read as text to find the blank line that ends the headers.
                // After the stream is reset and the new headers are written, everything past the
                // four separator characters is written back as the body. Without a separator, the
                // message is left as it was.
                string text4 = ReadAsciiText(express, true);
                int num2 = text4.IndexOf("\r\n\r\n");
                if (num2 != -1)
                {
                    httpMessageHeaders.RemoveProperty("Subject");
                    httpMessageHeaders["Subject"] = mCFP_MAIL_PREFIX + " " + text3;
                    express.Reset();
                    FilterApi.WriteHeaders(express, httpMessageHeaders);
                    UpdateData(express, text4.Substring(num2 + 4), false);
                }
            }
        }
    }

    /// <summary>
    /// Set Destination BUDDY UIN for ICQ to DefaultBuddy Id
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="objExpress"></param>
    private unsafe void SetDestinationBUDDYUINforICQtoDefaultBuddyId(ulong processId, HttpMessage objExpress)
    {
        // For an ICQ reply, sends a new message with the matching request opcode whose data is a
        // copy of data part 0 with byte 26 set to zero. The original is not posted, because
        // callers return true. Other opcodes, and data shorter than 27 bytes, return without
        // posting anything.
        HttpStatusCode mOpcode;
        switch (objExpress.GetOpcode())
        {
            case HttpStatusCode.OT_ICQ_SERVER_REPLY:
                {
                    mOpcode = HttpStatusCode.OT_ICQ_SERVER;
                    break;
                }
            case HttpStatusCode.OT_ICQ_CLIENT_REPLY:
                {
                    mOpcode = HttpStatusCode.OT_ICQ_CLIENT;
                    break;
                }
            default:
                {
                    return;
                }
        }
        HttpMessage express = HttpMessage.Create(mOpcode, 1);
        ByteStream dataPart = objExpress.GetDataPart(0);
        byte[] array = new byte[dataPart.Size()];
        dataPart.Seek(0, 0);
        fixed (byte* pArray = array)
        {
            dataPart.Read((IntPtr)pArray, (uint)dataPart.Size());
        }
        if (array.Length < 27)
        {
            return;
        }
        array[26] = 0;
        dataPart = express.GetDataPart(0);
        fixed (byte* pArray = array)
        {
            dataPart.Write((IntPtr)pArray, (uint)array.Length);
        }
        // The new message is freed after posting; the original objExpress is left to the caller.
        FilterApi.Post(processId, ref express);
        express.Free();
    }

    /// <summary>
    /// Block ICQ data based on predefined content filters
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="objExpress"></param>
    /// <returns></returns>
    private bool BlockICQDataBasedOnPredefinedContentFilters(ulong processId, HttpMessage objExpress)
    {
        // The checks run in order and the first hit wins. First, data part 2 is compared exactly
        // with the blocked UIN; next, data part 4 is searched case-insensitively for the blocked
        // string; last, file transfers are checked. Each hit sends the altered packet through
        // SetDestinationBUDDYUINforICQtoDefaultBuddyId and returns true.
        string cfp_BLOCK_ICQ_UIN = string.Empty;
        string cfp_BLOCK_ICQ_STRING = string.Empty;
        bool cfp_BLOCK_ICQ_FILE_TRANSFERS = false;
        Hashtable objCounterHashTable = mInfoData;

        lock (objCounterHashTable)
        {
            cfp_BLOCK_ICQ_UIN = (string)mInfoData[ContentFilterFlag.CFP_BLOCK_ICQ_UIN];
            cfp_BLOCK_ICQ_STRING = (string)mInfoData[ContentFilterFlag.CFP_BLOCK_ICQ_STRING];
            // Unboxing throws when the file-transfer entry is absent from the table;
            // FilterResponse then catches the exception and posts the message unchanged.
            cfp_BLOCK_ICQ_FILE_TRANSFERS = (bool)mInfoData[ContentFilterFlag.CFP_BLOCK_ICQ_FILE_TRANSFERS];
        }
        if (cfp_BLOCK_ICQ_UIN != null && cfp_BLOCK_ICQ_UIN.Length > 0)
        {
            string text = ReadAsciiText(objExpress.GetDataPart(2), true);
            if (text == cfp_BLOCK_ICQ_UIN)
            {
                SetDestinationBUDDYUINforICQtoDefaultBuddyId(processId, objExpress);
                return true;
            }
        }
        // Data part 3 selects the encoding of part 4: 0 single-byte, 1 UTF-8, 2 UTF-16. The value
        // 3 marks a file transfer. Any other value leaves text2 empty, and an empty text never
        // contains a non-empty blocked string.
        int dataPartInt = ReadInt32(objExpress.GetDataPart(3), true);
        if (cfp_BLOCK_ICQ_STRING != null && cfp_BLOCK_ICQ_STRING.Length > 0)
        {
            string text2 = "";
            if (dataPartInt == 2)
            {
                text2 = ReadUnicodeText(objExpress.GetDataPart(4), true);
            }
            else if (dataPartInt == 1)
            {
                text2 = ReadUtf8Text(objExpress.GetDataPart(4), true);
            }
            else if (dataPartInt == 0)
            {
                text2 = ReadAsciiText(objExpress.GetDataPart(4), true);
            }
            if (text2.ToLower().Contains(cfp_BLOCK_ICQ_STRING.ToLower()))
            {
                SetDestinationBUDDYUINforICQtoDefaultBuddyId(processId, objExpress);
                return true;
            }
        }
        if (cfp_BLOCK_ICQ_FILE_TRANSFERS && dataPartInt == 3)
        {
            SetDestinationBUDDYUINforICQtoDefaultBuddyId(processId, objExpress);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Block Data From the client based on below options.
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="objExpress"></param>
    public override void FilterResponse(ulong processId, ref HttpMessage objExpress)
    {
        // Works on a clone that keeps the original's read-only state, and read-only messages skip
        // every check. A check returning true has already dealt with the message, by posting a
        // replacement or by dropping it, so the clone is posted only while flag stays false.
        // Exceptions from the checks are swallowed, which leaves flag false and the message
        // posted. The response observers then get the clone and the final flag.
        bool flag = false;
        HttpMessage express = objExpress.Clone();
        express.SetReadOnly(objExpress.IsReadOnly());

        if (!objExpress.IsReadOnly())
        {
            try
            {
                // Opcodes with no case here are posted unchanged.
                switch (objExpress.GetOpcode())
                {
                    case HttpStatusCode.OT_HTTP_REQUEST:
                        {
                            flag = BlockDataFromClient(processId, express);
                            break;
                        }
                    case HttpStatusCode.OT_HTTP_RESPONSE:
                        {
                            flag = CheckHttpResponse(processId, express);
                            break;
                        }
                    case HttpStatusCode.OT_SMTP_EHLO_REQUEST:
                    case HttpStatusCode.OT_NNTP_POST:
                        {
                            flag = BlockEmailBasedOnFilter(processId, express);
                            break;
                        }
                    case HttpStatusCode.OT_POP3_RETR_REPLY:
                    case HttpStatusCode.OT_NNTP_ARTICLE:
                        {
                            GetSubjectHeaderInformation(processId, express);
                            break;
                        }
                    case HttpStatusCode.OT_ICQ_SERVER_REPLY:
                    case HttpStatusCode.OT_ICQ_CLIENT_REPLY:
                        {
                            flag = BlockICQDataBasedOnPredefinedContentFilters(processId, express);
                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
        }
        if (!flag)
        {
            FilterApi.Post(processId, ref express);
        }
        mDataFromClientCheckDelegate.Invoke(processId, express, flag);
    }

    /// <summary>
    /// Checks whether the SSL host is listed for bypassing inspection
    /// </summary>
    /// <param name="host"></param>
    /// <returns></returns>
    private bool IsByPassSSL(string host)
    {
        bool bypass = false;
        try
        {
            host = host.Replace("www.", string.Empty).Replace("\0", string.Empty).ToLower().Trim();

            if (sslWhiteList != null && sslWhiteList.Count() > 0)
            {
                string matchedHost = sslWhiteList.FirstOrDefault(x => host.CustomContains(x, StringComparison.OrdinalIgnoreCase));
                if (matchedHost != null)
                {
                    bypass = true;
                }
            }
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("cFilter|isByPassSSL", excp);
        }
        return bypass;
    }

    /// <summary>
    /// Decides how a data part received from the driver is filtered
    /// </summary>
    /// <param name="processId">process id</param>
    /// <param name="expFilter">filter express</param>
    public override FilterVerdict FilterDataPart(ulong processId, ref HttpMessage expFilter)
    {
        // An outgoing SSL handshake gets Filter unless its host is on the SSL bypass list. An HTTP
        // response is handled in steps: first wait until data part 2 holds at least 5 bytes, then
        // Block when CheckHttpResponse says so. With no Content-Type it gets FilterReadOnly, and
        // HTML keeps full filtering while a stop word is configured. An HTTP request gets Block
        // when BlockDataFromClient rejects it. Every other case, including any exception, ends in
        // Bypass.
        try
        {
            FilterVerdict verdict = FilterVerdict.Filter;

            if (expFilter.GetOpcode() == HttpStatusCode.OT_SSL_HANDSHAKE_OUTGOING)
            {
                ByteStream dataPart0 = expFilter.GetDataPart(0);
                if (dataPart0 != null && dataPart0.Size() > 0)
                {
                    try
                    {
                        // Data part 0 of the handshake is read as single-byte text and used as the
                        // host name for the bypass check. A failure here is logged, and the
                        // handshake is still filtered.
                        string host = ReadAsciiText(dataPart0, true);
                        if (!string.IsNullOrEmpty(host) && IsByPassSSL(host))
                        {
                            return FilterVerdict.Bypass;
                        }
                    }
                    catch (Exception excp)
                    {
                        AppHost.ErrorLogger.WriteLog("cFilter: Inner : OT_SSL_HANDSHAKE_OUTGOING|dataPartAvailable", excp);
                    }
                }
                dataPart0 = null;
                return verdict;
            }

            if (expFilter.GetOpcode() == HttpStatusCode.OT_HTTP_RESPONSE)
            {
                // A body shorter than 5 bytes returns MoreDataRequired so that the checks below
                // see some body first; for example, a 3-byte body is held back until more arrives.
                if (expFilter.GetDataPart(2).Size() < 5u)
                {
                    return FilterVerdict.MoreDataRequired;
                }
                if (CheckHttpResponse(processId, expFilter))
                {
                    return FilterVerdict.Block;
                }

                HttpHeaders httpHeaders = FilterApi.ReadHeaders(expFilter.GetDataPart(1));
                string text = httpHeaders["Content-Type"];
                if (text == null)
                {
                    return FilterVerdict.FilterReadOnly;
                }
                // HTML without a configured stop word, and any other content type, falls through
                // to Bypass.
                if (text.Contains("text/html"))
                {
                    Hashtable objCounterHashTable = mInfoData;
                    lock (objCounterHashTable)
                    {
                        string cfp_HTML_STOP_WORD = (string)mInfoData[ContentFilterFlag.CFP_HTML_STOP_WORD];
                        if (cfp_HTML_STOP_WORD != null && cfp_HTML_STOP_WORD.Length > 0)
                        {
                            return FilterVerdict.Filter;
                        }
                    }
                }
            }
            else if (expFilter.GetOpcode() == HttpStatusCode.OT_HTTP_REQUEST && BlockDataFromClient(processId, expFilter))
            {
                // On the URL path, BlockDataFromClient has already posted the block-page redirect
                // before Block is returned; on the process path, nothing is sent back.
                return FilterVerdict.Block;
            }
        }
        catch (Exception)
        {
        }
        return FilterVerdict.Bypass;
    }

    /// <summary>
    /// Initializes the filter library and the driver and adds the driver rules.
    /// </summary>
    public bool InstallFilter()
    {
        // Initialises in a fixed order: the filter library with its log folder, then the root
        // certificate subject for SSL, then the driver with the library's event handler. If the
        // driver fails, the library is freed again before false is returned.
        if (!FilterApi.Init(this, mUtils.GetLogFolder()))
        {
            return false;
        }

        FilterApi.SetRootSslCertSubject(AppHost.SslCertSubject);

        if ((int)DriverApi.Init("qualetra", FilterApi.GetDriverEventHandler()) != 0)
        {
            FilterApi.Free();
            return false;
        }

        DriverApi.SetTcpTimeout(0);

        DriverApi.AddRule(new NF_RULE
        {
            filteringFlag = 0,
            ip_family = 2,
            remoteIpAddress = IPAddress.Parse("127.0.0.1").GetAddressBytes(),
            remoteIpAddressMask = IPAddress.Parse("255.0.0.0").GetAddressBytes()
        }, 1);
        // Protocol 6 is TCP and 17 is UDP. The UDP rules name ports 80 and 443 in network byte
        // order, so 80 (0x0050) is stored as 0x5000 on little-endian machines.
        DriverApi.AddRule(new NF_RULE { protocol = 6, filteringFlag = 2 }, 1);
        DriverApi.AddRule(new NF_RULE { protocol = 17, remotePort = (ushort)IPAddress.HostToNetworkOrder((short)80), filteringFlag = 1 }, 1);
        DriverApi.AddRule(new NF_RULE { protocol = 17, remotePort = (ushort)IPAddress.HostToNetworkOrder((short)443), filteringFlag = 1 }, 1);
        return true;
    }

    public void Uninstall()
    {
        // Clears the enabled flag first so that the forwarding callbacks and BlockDataFromClient
        // stop acting during teardown. It then frees the driver before the library, the reverse of
        // the order in InstallFilter.
        IsFilteringEnabled = false;
        DriverApi.Free();
        FilterApi.Free();
    }

    /// <summary>
    /// Redirects the request to the given location
    /// </summary>
    /// <param name="processId"></param>
    /// <param name="location"></param>
    private void sendRedirect(ulong processId, string location)
    {
        // Builds a three-part HTTP response: the status line in part 0, headers in part 1, and an
        // empty body in part 2 that matches Content-Length 0. The message is posted to the
        // connection of processId and then freed.
        string body = string.Empty;
        HttpMessage redirect = HttpMessage.Create(HttpStatusCode.OT_HTTP_RESPONSE, 3);
        UpdateData(redirect.GetDataPart(0), "HTTP/1.1 302 found\r\n", true);

        HttpHeaders headers = new HttpHeaders();
        headers.AddProperty("Location", location);
        headers.AddProperty("Content-Length", "0");

        FilterApi.WriteHeaders(redirect.GetDataPart(1), headers);
        UpdateData(redirect.GetDataPart(2), body, true);
        FilterApi.Post(processId, ref redirect);
        redirect.Free();
    }

    /// <summary>
    /// Loads the firewall settings
    /// </summary>
    internal void LoadFirewallSettings()
    {
        try
        {
            // A null result leaves all five flags as they were; otherwise each one is overwritten.
            // AllowHttps applies to connections opened later, and BlockUrl applies from the next
            // request.
            ProtectionOptions objFirewallSettings = AppHost.objData.GetFireWallSettings();

            if (objFirewallSettings == null)
            {
                return;
            }
            else
            {
                AllowLog = objFirewallSettings.IsAllowLog;
                NotifyBlocked = objFirewallSettings.IsNotifyBlocked;
                AddNewProcess = objFirewallSettings.IsAddNewProcess;
                BlockUrl = objFirewallSettings.IsBlockURL;
                AllowHttps = objFirewallSettings.IsAllowHTTPS;
            }
            objFirewallSettings = null;
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("cMainWorker::GetFirewallSettings : ", excp);
        }
    }

    /// <summary>
    /// Only changes AllowHttps; filters already attached to open connections keep their SSL
    /// setting.
    /// </summary>
    internal void SetSslInspection(bool value)
    {
        try
        {
            AllowHttps = value;
            AppHost.ErrorLogger.WriteLog("FirewallSSL::SSL : {0}", AllowHttps);
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("cMainWorker::FirewallSSL : ", excp);
        }
    }

    /// <summary>
    /// Loads the firewall rules
    /// </summary>
    internal void LoadRules()
    {
        try
        {
            // If GetAllRules throws, AllRules stays as the empty list assigned just before, so no
            // rule matches until a later load succeeds.
            AllRules = new List<FirewallRule>();
            AllRules = AppHost.objData.GetAllRules();
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("cMainWorker::GetFirewallSettings : ", excp);
        }
    }

    /// <summary>
    /// Web command status
    /// </summary>
    /// <returns></returns>
    public Dictionary<cEnums.eWebAssistantCommand, string> BuildCommandUrls()
    {
        // Builds one entry per command value: a command described "x" maps to the protector
        // domain, then PLUGIN_URL_SCHEME, then "/x". An exception stops the loop, and the
        // dictionary is returned with the entries added so far. Add throws on a repeated key,
        // which Enum.GetValues yields if two command names share a value.
        Dictionary<cEnums.eWebAssistantCommand, string> mdCmdURLs = null;

        try
        {
            mdCmdURLs = new Dictionary<cEnums.eWebAssistantCommand, string>();

            foreach (cEnums.eWebAssistantCommand cmd in (cEnums.eWebAssistantCommand[])Enum.GetValues(typeof(cEnums.eWebAssistantCommand)))
            {
                mdCmdURLs.Add(cmd, string.Format("{0}{1}/{2}", AppHost.GetProtectorDomainURL(), AppHost.PLUGIN_URL_SCHEME, EnumHelper.GetDescription(cmd)));
            }
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("cUtils|IsAppURL", excp);
        }
        return mdCmdURLs;
    }

    /// <summary>
    /// Assistance Command Status
    /// </summary>
    /// <param name="url"></param>
    /// <param name="strRef"></param>
    /// <returns></returns>
    private cEnums.eWebAssistantCommand mGetWebAssistanceCmd(string url, string strRef)
    {
        // Returns the key of the first command URL that contains scheme + "://" + url + "/". When
        // no entry matches, FirstOrDefault returns a default pair whose Key is the command with
        // value 0. A null mdCmdURLList ends in the catch and returns NONE.
        cEnums.eWebAssistantCommand mWebAssistantCmd = cEnums.eWebAssistantCommand.NONE;

        // A command counts only when the block page's site sent it.
        if (string.IsNullOrEmpty(strRef) || !strRef.StartsWith("https://www.vendor.example/"))
        {
            return mWebAssistantCmd;
        }

        try
        {
            string strScheme = string.Empty;

            // The referer must already start with the block page's https origin to get here, so
            // this test finds "https" for every referer that reaches it.
            if (strRef.IndexOf("https") >= 0)
                strScheme = "https";
            else
                strScheme = "http";

            mWebAssistantCmd = mdCmdURLList.FirstOrDefault(c => c.Value.CustomContains(strScheme + "://" + url + "/")).Key;
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("Filter|GetWebAssistanctEvent", excp);
        }

        return mWebAssistantCmd;
    }

    /// <summary>
    /// Get URL Details with the scheme of the referer
    /// </summary>
    /// <param name="objFlow"></param>
    /// <returns></returns>
    public string GetRequestUrlWithScheme(HttpMessage objFlow)
    {
        string tmpURL = "";

        if (objFlow.GetOpcode() != HttpStatusCode.OT_HTTP_REQUEST && objFlow.GetOpcode() != HttpStatusCode.OT_HTTP_RESPONSE)
        {
            return "";
        }
        try
        {
            int pos;
            string mURl, hostname;

            HttpHeaders objHTTPHeaders = FilterApi.ReadHeaders(objFlow.GetDataPart(1));

            string host;
            if (objFlow.GetOpcode() == HttpStatusCode.OT_HTTP_REQUEST)
            {
                host = objHTTPHeaders["host"];
                mURl = ReadAsciiText(objFlow.GetDataPart(0), true);
            }
            else
            {
                host = objHTTPHeaders["X-EXHDR-REQUEST-HOST"];
                mURl = objHTTPHeaders["X-EXHDR-REQUEST"];
            }

            pos = mURl.IndexOf(' ');
            if (pos != -1)
            {
                pos++;
                int encodedDataLength = mURl.IndexOf(' ', pos);
                if (encodedDataLength != -1)
                {
                    hostname = mURl.Substring(pos, encodedDataLength - pos);
                    if (hostname.StartsWith("http://"))
                    {
                        tmpURL = hostname;
                    }
                    else if (objHTTPHeaders["Referer"].Contains("https://"))
                    {
                        tmpURL = "https://" + host + hostname;
                    }
                    else
                    {
                        tmpURL = "http://" + host + hostname;
                    }
                }
            }
        }
        catch (Exception)
        {
            tmpURL = "";
        }

        return tmpURL;
    }

    /// <summary>
    /// Send Response
    /// </summary>
    /// <param name="objProcessId"></param>
    /// <param name="strResult"></param>
    /// <param name="CSPMode"></param>
    /// <param name="bOpenFlag"></param>
    private void ResponseBinaryCmd(ulong objProcessId, string strResult, bool CSPMode, bool bOpenFlag)
    {
        // Answers the client with a 200 JSON response and Connection: close. With bOpenFlag set,
        // the body is {"isOpen":1}; otherwise it is empty. Content-Length uses the string length,
        // which equals the byte count because UpdateData writes one byte per character.
        try
        {
            string payLoadJSON = string.Empty;
            Hashtable objCounterHashTable = mInfoData;
            lock (objCounterHashTable)
            {
                if (bOpenFlag)
                {
                    payLoadJSON = "{\"isOpen\":1}";
                }
            }

            HttpMessage b = HttpMessage.Create(HttpStatusCode.OT_HTTP_RESPONSE, 3);
            UpdateData(b.GetDataPart(0), "HTTP/1.1 200 OK\r\n", true);

            HttpHeaders ml = new HttpHeaders();
            ml.AddProperty("Content-Type", "application/json");
            ml.AddProperty("Access-Control-Allow-Origin", "*");
            ml.AddProperty("Cache-Control", "no-cache");
            ml.AddProperty("Content-Length", Convert.ToString(payLoadJSON.Length));
            ml.AddProperty("Connection", "close");

            FilterApi.WriteHeaders(b.GetDataPart(1), ml);



            UpdateData(b.GetDataPart(2), payLoadJSON, true);
            FilterApi.Post(objProcessId, ref b);

            b.Free();
            ml = null;
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("Filter|UpdateCountersResponse", excp);
        }
    }

    /// <summary>
    /// Load Custom DB Data
    /// </summary>
    internal void LoadCustomDatabases()
    {
        // Resets the four lists to empty before loading, so if a GetList call throws, the lists
        // loaded earlier are kept and the rest stay empty. The app list must load before
        // UpdateProcessfromDB, which reads it, and GetProcessDetails runs after those updates.
        CustomDatabase objFirewallDAL = null;

        try
        {
            urlWhiteList = new List<string>();
            appWhiteList = new List<string>();
            sslWhiteList = new List<string>();
            AppHost.WhitelistSSLEXEAppList = new List<string>();

            objFirewallDAL = new CustomDatabase();

            urlWhiteList = objFirewallDAL.GetList(cEnums.eCustomDBType.URL);

            appWhiteList = objFirewallDAL.GetList(cEnums.eCustomDBType.Application);
            sslWhiteList = objFirewallDAL.GetList(cEnums.eCustomDBType.SSL);

            AppHost.WhitelistSSLEXEAppList = objFirewallDAL.GetList(cEnums.eCustomDBType.SSLEXE);

            UpdateProcessfromDB();

            AppHost.objData.GetProcessDetails();

            if (urlWhiteList != null)
            {
                AppHost.ErrorLogger.WriteLog("White List URL Loaded Custom DB : {0}", urlWhiteList.Count());
            }

            if (appWhiteList != null)
            {
                AppHost.ErrorLogger.WriteLog("White List App Loaded Custom DB : {0}", appWhiteList.Count());
            }
            if (sslWhiteList != null)
            {
                AppHost.ErrorLogger.WriteLog("White List SSL URL Loaded Custom DB : {0}", sslWhiteList.Count());
            }
            if (AppHost.WhitelistSSLEXEAppList != null)
            {
                AppHost.ErrorLogger.WriteLog("White List SSL EXE APP Loaded Custom DB : {0}", AppHost.WhitelistSSLEXEAppList.Count());
            }

        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("Filter|LoadCustomDB", excp);

        }
        finally
        {
            objFirewallDAL = null;
        }
    }

    /// <summary>
    /// Update Process from DB
    /// </summary>
    private void UpdateProcessfromDB()
    {
        // For each listed app, finds the first process record whose name FileEquals it ignoring
        // case. When that process is not allowed by the user, it calls UpdateProcessNameAllowed
        // with false and the process name. Entries with no process record are skipped, and a null
        // or empty app list does nothing.
        FirewallDataManager objFirewallData = null;
        try
        {
            objFirewallData = new FirewallDataManager();

            if (appWhiteList == null || appWhiteList.Count() == 0)
            {
                return;
            }

            foreach (var mApps in appWhiteList)
            {
                cProcessDetails objProcessDetails = AppHost.lstProcessDetails.FirstOrDefault(x => x.sProcessName.FileEquals(mApps, StringComparison.OrdinalIgnoreCase));

                if (objProcessDetails != null && !objProcessDetails.IsAllowedbyUser)
                {
                    objFirewallData.UpdateProcessNameAllowed(false, objProcessDetails.sProcessName);
                }
            }
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("Filter|UpdateProcessfromDB", excp);
        }
    }

    /// <summary>
    /// Allowed App
    /// </summary>
    /// <param name="strFile"></param>
    /// <returns></returns>
    internal bool IsAppAllowed(string strFile)
    {
        // Defaults to true: an empty or null app list, a path that does not exist, or an exception
        // all allow the app. Only the file name from FileVersionInfo is compared with FileEquals
        // ignoring case (for C:\tools\app.exe the name is app.exe), and a match returns false.
        bool blAllow = true;

        try
        {
            if (appWhiteList == null || appWhiteList.Count() == 0)
            {
                return blAllow;
            }
            if (!File.Exists(strFile))
            {
                return blAllow;
            }

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(strFile);

            strFile = Path.GetFileName(info.FileName);

            if (!string.IsNullOrEmpty(strFile))
            {
                string mMatchedApps = appWhiteList.FirstOrDefault(x => x.FileEquals(strFile, StringComparison.OrdinalIgnoreCase));
                if (mMatchedApps != null)
                {
                    blAllow = false;
                }
            }
            info = null;
        }
        catch (Exception excp)
        {
            AppHost.ErrorLogger.WriteLog("Filter|IsAllowedApp", excp);
        }
        return blAllow;
    }
    #endregion Fields, Events, and Callbacks

    #region Delegates

    /// <summary>
    /// Signatures for the handler chains above; the forwarders pass processId and connectionIndex
    /// through unchanged.
    /// </summary>
    public delegate void ConnectionClosedHandler(ulong processId);

    public delegate void ConnectionAcceptedHandler(ulong processId);

    public delegate void DataEventHandler(ulong processId, int connectionIndex);

    public delegate void DataSentHandler(ulong processId, int connectionIndex);

    public delegate void DataRelayHandler(ulong processId, int connectionIndex);

    public delegate void OutboundPacketHandler(AppStatusResponse packet);

    public delegate void DataReceivedHandler(ulong processId, int connectionIndex);

    public delegate void InboundPacketHandler(AppStatusResponse packet);

    /// <summary>
    /// opened is true when a connection starts and false when it closes.
    /// </summary>
    public delegate void RequestObservedHandler(ulong processId, ProcessRecord connection, bool opened);

    /// <summary>
    /// blocked carries FilterResponse's flag: true when a check consumed the message and the clone
    /// was not posted.
    /// </summary>
    public delegate void ResponseObservedHandler(ulong processId, HttpMessage message, bool blocked);

    #endregion Delegates
}
