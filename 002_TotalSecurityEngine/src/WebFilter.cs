/*
 * Filters network traffic through the nfapinet library. StartFirewall installs the driver and its
 * rules, builds the web-assistant command URLs and loads the rules and custom lists. For each
 * connection, OnConnectionStarted builds a chain of protocol filters. OnDataPartAvailable and
 * OnRequestReceived then inspect HTTP, mail, news and ICQ messages, answering blocked ones with a
 * synthetic block, redirect, SMTP 554 or ICQ reply posted through FilterUtils.PostObject. A
 * lock-guarded hashtable keyed by ContentFilterFlag holds the block page, stop word, mail prefix
 * and ICQ settings that these handlers share, while Rules and three string lists drive the URL,
 * application and SSL decisions. Subscribers hear of connection and response activity through
 * private events reached by paired Add/Remove methods.
 */
using nfapinet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Firewall;

using File = System.IO.File;
using eErrorCodes = TotalSecurityEngine.Base.cEnums.eErrorCodes;
using eWebAssistantCommand = TotalSecurityEngine.Base.cEnums.eWebAssistantCommand;
using FirewallOperation = TotalSecurityEngine.Base.cEnums.FirewallOperation;
using WebsiteUnlockFlag = TotalSecurityEngine.Base.cEnums.WebsiteUnlockFlag;
using WhitelistEntryType = TotalSecurityEngine.Base.cEnums.WhitelistEntryType;

public sealed partial class WebFilter : FilterBase
{
    #region Local Variables

    #region Delegates
    /// <summary>
    /// Callback signatures for the events below; the ulong is the connection id that the filtering
    /// callbacks receive and pass on unchanged.
    /// </summary>
    public delegate void ConnectionOpenedHandler(ulong id);
    public delegate void ConnectionClosedHandler(ulong id);
    public delegate void ConnectionStatusHandler(ulong id, int dataSize);
    public delegate void BytesReceivedHandler(ulong id, int dataSize);
    public delegate void ConnectionProgressHandler(ulong id, int dataSize);
    public delegate void UrlBlockedHandler(ConnectionInfo connectionInfo);
    public delegate void BytesSentHandler(ulong id, int dataSize);
    public delegate void HostBlockedHandler(ConnectionInfo connectionInfo);
    /// <summary>
    /// bBlockState is true when raised from OnConnectionStarted and false when raised from
    /// OnConnectionEnded.
    /// </summary>
    public delegate void DataReceivedHandler(ulong id, CertificateInfo certificateInfo, bool bBlockState);
    /// <summary>
    /// bBlockState tells subscribers whether the message was withheld instead of being posted on.
    /// </summary>
    public delegate void ResponseHandler(ulong id, HttpMessage httpMessage, bool bBlockState);
    #endregion

    #region Events

    /// <summary>
    /// The callbacks invoke these delegates directly, so each event that gets raised needs at least
    /// one subscriber first, or the call throws NullReferenceException.
    /// </summary>
    private event DataReceivedHandler dataReceived;
    private event ResponseHandler responseReady;
    private event UrlBlockedHandler urlBlocked;
    private event ConnectionClosedHandler connectionClosed;
    private event BytesSentHandler bytesSent;
    private event BytesReceivedHandler bytesReceived;
    private event HostBlockedHandler hostBlocked;
    private event ConnectionOpenedHandler connectionOpened;
    private event ConnectionProgressHandler connectionProgress;
    private event ConnectionStatusHandler connectionStatus;

    #endregion

    #region Filter Values
    /// <summary>
    /// When false, the four relay callbacks drop their events and IsBlockedbyUserSetting lets every
    /// request through; DisableFirewall clears it.
    /// </summary>
    public bool IsEnabled = false;
    /// <summary>
    /// Read per connection in OnConnectionStarted to decide whether an SSL filter may be added; set
    /// by LoadFirewallSettings and SetSslEnabled.
    /// </summary>
    public bool SslEnabled = true;
    /// <summary>
    /// These three flags are filled from ProtectionOptions by LoadFirewallSettings.
    /// </summary>
    public bool UrlFilterEnabled = true;
    public bool AppFilterEnabled = true;
    public bool SslFilterEnabled = true;
    /// <summary>
    /// Gates the rule and list lookup in IsBlockedbyUserSetting; when false, no URL is blocked by
    /// Rules or UrlWhiteList.
    /// </summary>
    public bool ExeFilterEnabled = true;
    #endregion

    /// <summary>
    /// Maps a ContentFilterFlag to a string or bool setting. Every read and write locks on the
    /// table itself, and OnConnectionStarted also takes this lock around IsSslAllowed. A key that
    /// was never stored reads back as null.
    /// </summary>
    private Hashtable htABLCToInfo = new Hashtable();
    /// <summary>
    /// Replaced wholesale by LoadAllRules and scanned in list order by IsURLBlockedbyList, where
    /// the first deciding rule wins.
    /// </summary>
    public List<AddressRule> Rules = new List<AddressRule>();
    /// <summary>
    /// Shared helper used for domain extraction, process and certificate checks and the log
    /// directory.
    /// </summary>
    private ScanUtils _gUtility = new ScanUtils();

    /// <summary>
    /// Maps each web-assistant command to its URL; null until StartFirewall calls BuildCommandUrls.
    /// </summary>
    private Dictionary<eWebAssistantCommand, string> mWebAssistantURL = null;

    /// <summary>
    /// A host that contains any entry of this list is blocked by IsURLBlockedbyList, not allowed.
    /// </summary>
    public List<String> UrlWhiteList = null;
    /// <summary>
    /// A file name listed here makes IsAllowedApp return false, and UpdateProcessfromDB pushes
    /// these names to the database.
    /// </summary>
    public List<String> AppWhiteList = null;
    /// <summary>
    /// A client hello whose host contains an entry of this list gets FilterAction.Bypass in
    /// OnDataPartAvailable.
    /// </summary>
    public List<String> SslWhiteList = null;

    #endregion

    #region Handler Registration

    /// <summary>
    /// Each Add/Remove pair subscribes or unsubscribes one handler on the matching private event;
    /// removing a handler that was never added has no effect.
    /// </summary>
    public void AddDataReceived(DataReceivedHandler handler)
    {
        dataReceived += handler;
    }

    public void RemoveDataReceived(DataReceivedHandler handler)
    {
        dataReceived -= handler;
    }

    public void AddResponseReady(ResponseHandler handler)
    {
        responseReady += handler;
    }

    public void RemoveResponseReady(ResponseHandler handler)
    {
        responseReady -= handler;
    }

    public void AddUrlBlocked(UrlBlockedHandler handler)
    {
        urlBlocked += handler;
    }

    public void RemoveUrlBlocked(UrlBlockedHandler handler)
    {
        urlBlocked -= handler;
    }

    public void AddConnectionClosed(ConnectionClosedHandler handler)
    {
        connectionClosed += handler;
    }

    public void RemoveConnectionClosed(ConnectionClosedHandler handler)
    {
        connectionClosed -= handler;
    }

    public void AddBytesSent(BytesSentHandler handler)
    {
        bytesSent += handler;
    }

    public void RemoveBytesSent(BytesSentHandler handler)
    {
        bytesSent -= handler;
    }

    public void AddBytesReceived(BytesReceivedHandler handler)
    {
        bytesReceived += handler;
    }

    public void RemoveBytesReceived(BytesReceivedHandler handler)
    {
        bytesReceived -= handler;
    }

    public void AddHostBlocked(HostBlockedHandler handler)
    {
        hostBlocked += handler;
    }

    public void RemoveHostBlocked(HostBlockedHandler handler)
    {
        hostBlocked -= handler;
    }

    public void AddConnectionOpened(ConnectionOpenedHandler handler)
    {
        connectionOpened += handler;
    }

    public void RemoveConnectionOpened(ConnectionOpenedHandler handler)
    {
        connectionOpened -= handler;
    }

    public void AddConnectionProgress(ConnectionProgressHandler handler)
    {
        connectionProgress += handler;
    }

    public void RemoveConnectionProgress(ConnectionProgressHandler handler)
    {
        connectionProgress -= handler;
    }

    public void AddConnectionStatus(ConnectionStatusHandler handler)
    {
        connectionStatus += handler;
    }

    public void RemoveConnectionStatus(ConnectionStatusHandler handler)
    {
        connectionStatus -= handler;
    }

    #endregion

    /// <summary>
    /// Returns NONE when InstallFirewallRules fails, SUCCESS when setup completes, and FAILED on
    /// any exception. SUCCESS is set before the settings are loaded, so an exception during loading
    /// still turns the result into FAILED.
    /// </summary>
    public eErrorCodes StartFirewall()
    {
        eErrorCodes eRetError = eErrorCodes.NONE;

        try
        {
            #region Set EventHandle
            // Relays the library-facing events into subscriber events: hostBlocked feeds
            // urlBlocked, connectionOpened feeds connectionClosed, connectionStatus feeds
            // bytesReceived and connectionProgress feeds bytesSent. Each call to StartFirewall
            // adds another set of relays.
            AddHostBlocked(new HostBlockedHandler(OnUrlBlocked));
            AddConnectionOpened(new ConnectionOpenedHandler(OnConnectionClosed));
            AddConnectionStatus(new ConnectionStatusHandler(OnBytesReceived));
            AddConnectionProgress(new ConnectionProgressHandler(OnBytesSent));
            #endregion

            // When Firefox is installed, the catalog is told to ignore certificates, and the
            // choice is logged.
            if (RegionCatalog.IsProgramInstalled("firefox")) // ignore certificates for firefox
            {
                RegionCatalog.IgnoreCertificates = true;
                RegionCatalog.Logger.LogInfo("firefox Excluded.. not override certs", new object[0]);
            }

            // The command URLs, settings and lists are loaded only after the library and driver
            // are up.
            if (InstallFirewallRules())
            {
                eRetError = eErrorCodes.SUCCESS;

                // Must be built before traffic is checked, because GetWebAssistanctEvent searches
                // this map.
                mWebAssistantURL = BuildCommandUrls();

                RegionCatalog.Settings.GetFireWallSettings();
                RegionCatalog.Settings.GetAllRules();

                RegionCatalog.Settings.GetProcessDetails();

                // Runs last; it fills the three lists and RegionCatalog.FirewallExcludeAppList
                // that the per-connection checks read.
                LoadCustomLists();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Filter|StartFireWall|", ex);
            eRetError = eErrorCodes.FAILED;
        }

        return eRetError;
    }

    /// <summary>
    /// Frees only the filtering library; DisableFirewall also releases the driver with nf_free.
    /// </summary>
    public static void ShutdownEngine()
    {
        FilterUtils.Free();
    }

    #region CallBack

    /// <summary>
    /// Each relay below checks RegionCatalog.Filter rather than this instance's own flag before
    /// raising its event.
    /// </summary>
    private void OnUrlBlocked(ConnectionInfo connectionInfo)
    {
        if (RegionCatalog.Filter.IsEnabled == false)
            return;

        urlBlocked(connectionInfo);
    }

    private void OnConnectionClosed(ulong id)
    {
        if (RegionCatalog.Filter.IsEnabled == false)
            return;

        connectionClosed(id);
    }

    #region  BlockPage

    private void OnBytesReceived(ulong id, int dataSize)
    {
        if (RegionCatalog.Filter.IsEnabled == false)
            return;

        bytesReceived(id, dataSize);
    }

    private void OnBytesSent(ulong id, int dataSize)
    {
        if (RegionCatalog.Filter.IsEnabled == false)
            return;

        bytesSent(id, dataSize);
    }
    #endregion

    #endregion

    #region Connection Handlers
    /// <summary>
    /// Builds a filter chain only for connections whose certificate level is 2. Every filter is
    /// appended with FilterPosition.Last, so the order of these calls is the chain order: proxy,
    /// then the optional SSL filter, then HTTP and the mail, news, file-transfer and chat
    /// protocols.
    /// </summary>
    public override void OnConnectionStarted(ulong id, CertificateInfo certificateInfo)
    {
        bool bNeedFiltering;

        if (certificateInfo.Level == 2)
        {
            bNeedFiltering = SslEnabled;
            FilterUtils.AddFilter(id, FilterType.Proxy, FilterFlags.None, FilterPosition.Last, FilterType.None);
            // The SSL filter is added only when SslEnabled is set and IsSslAllowed approves the
            // certificate.
            lock (htABLCToInfo)
            {
                if (bNeedFiltering)
                    bNeedFiltering = _gUtility.IsSslAllowed(certificateInfo);

                if (bNeedFiltering)
                    FilterUtils.AddFilter(id, FilterType.Ssl, FilterFlags.SslInfo, FilterPosition.Last, FilterType.None);
            }
            FilterUtils.AddFilter(id, FilterType.Http, FilterFlags.None, FilterPosition.Last, FilterType.None);

            // The same SSL decision carries over to SMTP, POP3, NNTP, FTP and XMPP; HTTP and ICQ
            // get no SSL flag. For example, with SslEnabled false every protocol gets
            // FilterFlags.None apart from the FTP and XMPP direction flags.
            FilterFlags sslFlag = bNeedFiltering ? FilterFlags.FilterSsl : FilterFlags.None;
            FilterUtils.AddFilter(id, FilterType.Smtp, sslFlag, FilterPosition.Last, FilterType.None);
            FilterUtils.AddFilter(id, FilterType.Pop3, sslFlag, FilterPosition.Last, FilterType.None);
            FilterUtils.AddFilter(id, FilterType.Nntp, sslFlag, FilterPosition.Last, FilterType.None);
            FilterUtils.AddFilter(id, FilterType.Ftp, sslFlag | FilterFlags.FilterIn | FilterFlags.FilterOut, FilterPosition.Last, FilterType.None);
            FilterUtils.AddFilter(id, FilterType.Icq, FilterFlags.None, FilterPosition.Last, FilterType.None);
            FilterUtils.AddFilter(id, FilterType.Xmpp, sslFlag | FilterFlags.FilterIn | FilterFlags.FilterOut, FilterPosition.Last, FilterType.None);
        }

        // Raised for every connection, whatever its certificate level.
        dataReceived(id, certificateInfo, true);
    }

    public override void OnConnectionEnded(ulong id, CertificateInfo certificateInfo)
    {
        // StartFirewall wired connectionOpened to the OnConnectionClosed relay, so an ended
        // connection reaches connectionClosed subscribers while IsEnabled holds.
        connectionOpened(id);
        dataReceived(id, certificateInfo, false);
    }

    /// <summary>
    /// Reads four bytes in the machine's byte order into nRet. A null or empty stream returns 0,
    /// which cannot be told apart from a stored zero.
    /// </summary>
    public unsafe int ReadInt32(StreamReader2 stream, bool bReset_stream_head)
    {
        int nRet = 0;

        if (stream == null || stream.GetSize() == 0ul)
        {
            return 0;
        }

        if (bReset_stream_head)
        {
            // Rewinds the stream head so the value comes from the start, not from wherever an
            // earlier read stopped.
            stream.Seek(0ul, 0);
        }

        stream.Read((IntPtr)(&nRet), sizeof(int));

        return nRet;
    }

    /// <summary>
    /// Sizes the buffer to the whole stream, reads from the current position and then trims to the
    /// bytes actually read. For example, with size 100 and the head at 40 and no reset, a 60-byte
    /// read yields a 60-byte array. Callers check the stream for null first.
    /// </summary>
    unsafe byte[] readBytesfromStream(StreamReader2 stream, bool bReset_stream_head)
    {
        byte[] buffer = new byte[stream.GetSize()];
        uint nRead;

        if (bReset_stream_head)
        {
            stream.Seek(0ul, 0);
        }

        fixed (byte* pBuffer = buffer)
        {
            nRead = stream.Read((IntPtr)pBuffer, (uint)buffer.Length);
        }
        Array.Resize(ref buffer, (int)nRead);

        return buffer;
    }

    public string readStringfromStream(StreamReader2 stream, bool bReset_stream_head)
    {
        if (stream == null || stream.GetSize() == 0ul)
            return "";

        // Maps each byte to the char with the same code (0 to 255), so writeStringToStream can
        // write the text back byte for byte.
        return new string(Array.ConvertAll(readBytesfromStream(stream, bReset_stream_head), b => (char)b));
    }

    public string readStringfromUtf8(StreamReader2 stream, bool bReset_stream_head)
    {
        if (stream == null || stream.GetSize() == 0ul)
            return "";

        // Decodes the bytes as UTF-8.
        return Encoding.UTF8.GetString(readBytesfromStream(stream, bReset_stream_head));
    }

    public string readStringfromUnicode(StreamReader2 stream, bool bReset_stream_head)
    {
        if (stream == null || stream.GetSize() == 0ul)
            return "";

        // Encoding.Unicode decodes the bytes as little-endian UTF-16.
        return Encoding.Unicode.GetString(readBytesfromStream(stream, bReset_stream_head));
    }

    /// <summary>
    /// Writes one byte per char, keeping only the low byte. U+0100 therefore becomes 0x00. A null
    /// stream returns false, and the first short write stops the loop and returns false. With
    /// bReset the stream is cleared first so the text replaces it; without it the text is appended.
    /// </summary>
    private unsafe bool writeStringToStream(StreamReader2 stream, string strData, bool bReset)
    {
        bool bRet = stream != null;
        if (!bRet)
            return bRet;

        if (bReset)
        {
            stream.Reset();
        }

        char[] testChar = strData.ToCharArray();

        for (int i = 0; i < testChar.Length; i++)
        {
            char Char = testChar[i];
            byte nByte = (byte)Char;
            uint nCnt = stream.Write((IntPtr)(&nByte), 1u);
            if (nCnt < 1u)
            {
                bRet = false;
                break;
            }
        }

        return bRet;
    }

    public string ResolveHostUrl(HttpMessage i_hxStream)
    {
        string strRet = "";
        if (i_hxStream.GetOpType() != HttpStatus.OT_HTTP_REQUEST && i_hxStream.GetOpType() != HttpStatus.OT_HTTP_RESPONSE)
            return strRet;

        try
        {
            string strResponse, strHost;
            HttpHeaders itrStream = FilterUtils.ParseHeaders(i_hxStream.GetStream(1));
            if (i_hxStream.GetOpType() == HttpStatus.OT_HTTP_REQUEST)
            {
                strHost = itrStream["Host"];
                strResponse = readStringfromStream(i_hxStream.GetStream(0), true);
            }
            else
            {
                strHost = itrStream["X-EXHDR-REQUEST-HOST"];
                strResponse = itrStream["X-EXHDR-REQUEST"];
            }

            int nPos = strResponse.IndexOf(' ');
            if (nPos != -1)
            {
                nPos++;
                int nEnd = strResponse.IndexOf(' ', nPos);
                if (nEnd != -1)
                {
                    string URLPath = strResponse.Substring(nPos, nEnd - nPos);
                    if (URLPath.StartsWith(@"http://"))
                        strRet = URLPath;
                    else
                        strRet = @"http://" + strHost + URLPath;
                }
            }
        }
        catch (Exception)
        {
            strRet = "";
        }
        return strRet;
    }

    /// <summary>
    /// Answers with a 404 carrying the page stored under CFP_BLOCK_PAGE; that value must be
    /// present, or the Length call throws.
    /// </summary>
    void SendBlockPage(ulong id)
    {
        string strResponse = string.Empty;
        lock (htABLCToInfo)
        {
            strResponse = (string)htABLCToInfo[ContentFilterFlag.CFP_BLOCK_PAGE];
        }

        HttpMessage stream_send_to_client = HttpMessage.Create(HttpStatus.OT_HTTP_RESPONSE, 3);
        _ = writeStringToStream(stream_send_to_client.GetStream(0), "HTTP/1.1 404 Not OK\r\n", true);

        HttpHeaders response_header = new HttpHeaders();
        response_header.Add("Content-Type", @"text/html");
        // The character count equals the byte count because writeStringToStream writes one byte
        // per char.
        response_header.Add("Content-Length", Convert.ToString(strResponse.Length));
        response_header.Add("Connection", "close");
        FilterUtils.WriteHeaders(stream_send_to_client.GetStream(1), response_header);

        _ = writeStringToStream(stream_send_to_client.GetStream(2), strResponse, true);

        // Posted to the connection, then released; every synthetic reply here follows this
        // pattern.
        FilterUtils.PostObject(id, ref stream_send_to_client);

        stream_send_to_client.Release();
    }

    /// <summary>
    /// Returns true only when the request must be withheld. When IsEnabled is false everything
    /// passes. A process refused by IsProcessAllowedForBlock is blocked and logged with the message
    /// it returns. A web-assistant command sent from the block page is handled in place and still
    /// returns false. Otherwise a URL caught by IsURLBlockedbyList is redirected to the block page.
    /// Exceptions are logged, and the result set so far is returned.
    /// </summary>
    bool IsBlockedbyUserSetting(ulong id, HttpMessage stream_GotData_From_Remote)
    {
        bool IsBlockedbyUser = false;

        string strResponse = "";

        eWebAssistantCommand eCommandResult = eWebAssistantCommand.NONE;

        try
        {

            if (!IsEnabled)
                return IsBlockedbyUser;

            strResponse = string.Empty;
            // strResponse first receives the process message; it is reused below for the plain
            // URL.
            if (!_gUtility.IsProcessAllowedForBlock(id, ref strResponse))
            {
                IsBlockedbyUser = true;
                RegionCatalog.Settings.InsertFirewallLog(strResponse, FirewallOperation.BLOCK_APP);
                return IsBlockedbyUser;
            }

            HttpHeaders stream_2_http_header;
            string strHostPath = "", strWalmostUnlockToken = "", URl;
            stream_2_http_header = FilterUtils.ParseHeaders(stream_GotData_From_Remote.GetStream(1));

            strHostPath = ResolveHostUrlWithScheme(stream_GotData_From_Remote);
            strResponse = ResolveHostUrl(stream_GotData_From_Remote);
            eCommandResult = GetWebAssistanctEvent(strHostPath, stream_2_http_header["Referer"]);

            // The command branch runs only when a command was found and the scheme-aware URL is
            // not empty.
            if (!(eCommandResult == eWebAssistantCommand.NONE || string.IsNullOrEmpty(strHostPath)))
            {
                // Only an unlock action is handled: its URL must contain the WEBSITEON
                // description, and the site to unlock comes from the BITG_ThisWebsite_unlock query
                // value.
                if (eCommandResult == eWebAssistantCommand.USERACTION && strHostPath.IndexOf(EnumHelper.GetDescription(WebsiteUnlockFlag.WEBSITEON)) >= 0)
                {
                    Uri actionURI = new Uri(strHostPath, UriKind.RelativeOrAbsolute);
                    string strWebSiteURL = string.Empty;

                    strWalmostUnlockToken = HttpUtility.ParseQueryString(actionURI.Query).Get("BITG_ThisWebsite_unlock");
                    if (!string.IsNullOrEmpty(strWalmostUnlockToken))
                    {
                        // Constructing a Uri throws for a token that is not an absolute URI, which
                        // ends the method through the catch below with false.
                        Uri urlUnlockHost = new Uri(strWalmostUnlockToken);

                        strWebSiteURL = _gUtility.GetDomainNameFilter(strWalmostUnlockToken, true);
                        URl = _gUtility.GetDomainName(strWalmostUnlockToken);
                        // Only a successful update reloads Rules, so the next IsURLBlockedbyList
                        // call sees the new allow rule. It then answers the page with {"isOpen":1}
                        // for the Referer's domain and logs the allowed connection.
                        if (RegionCatalog.Settings.UpdateRuleDetails(URl, true, strWebSiteURL))
                        {
                            LoadAllRules();
                            SendsuccessPage(id, _gUtility.GetDomainNameFilter(stream_2_http_header["Referer"], true), false, true);
                            RegionCatalog.Settings.InsertFirewallLog(URl, FirewallOperation.ALLOW_CONNECTION);
                        }
                    }
                    actionURI = null;
                    strWalmostUnlockToken = string.Empty;
                }
            }
            else
            {

                // Checked only when ExeFilterEnabled is set.
                if (ExeFilterEnabled && IsURLBlockedbyList(strResponse, id))
                {
                    IsBlockedbyUser = true;//Bypass should be treated as block: to give opportunity for next getting content
                    // The blocked URL is appended unescaped as the burl value of the fixed
                    // block-page address and sent as a 302.
                    string strBlockPageURL = string.Format("https://www.vendor.example/notify/blockpage.html?burl={0}", strResponse);
                    SendRedirectPage(id, strBlockPageURL);
                    return IsBlockedbyUser;
                }
            }

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
        }

        return IsBlockedbyUser;
    }

    /// <summary>
    /// Picks candidate rules whose address contains the target's filter domain, ignoring case. A
    /// block rule whose domain occurs in the target's domain blocks and logs the request. An allow
    /// rule that matches ends the search as allowed. If no rule decides, any UrlWhiteList entry
    /// contained in the host blocks. Exceptions are logged and return false.
    /// </summary>
    bool IsURLBlockedbyList(string sTargetURL, ulong nSessionId)
    {
        bool bIsBlockedbyUser = false;

        try
        {
            string strHostByUser = _gUtility.GetDomainNameFilter(sTargetURL, false);
            bool bIsAllowed = false;
            string strMatchedURL;
            // ToList takes a snapshot, so a concurrent LoadAllRules swapping Rules does not
            // disturb the loop. An empty filter domain is contained in every address, so every
            // rule becomes a candidate.
            foreach (AddressRule _ruleInfo in Rules.Where(p => p.sAddress.ToLower().Trim().Contains(strHostByUser.ToLower().Trim())).ToList())
            {
                if (!_ruleInfo.IsAllowed)
                {
                    // After a block rule has been examined, strHostByUser holds GetDomainName's
                    // form instead of GetDomainNameFilter's, and the list check below uses
                    // whichever value it last held.
                    strHostByUser = _gUtility.GetDomainName(sTargetURL);
                    if (strHostByUser.ToLower().Trim().Contains(_gUtility.GetDomainName(_ruleInfo.sAddress.ToLower().Trim())))
                    {
                        bIsBlockedbyUser = true;
                        RegionCatalog.Settings.InsertFirewallLog(_ruleInfo.sAddress, FirewallOperation.DISALLOW_CONNECTION);
                        break;
                    }
                }
                else if (_gUtility.GetDomainName(sTargetURL).ToLower().Trim().Contains(_gUtility.GetDomainName(_ruleInfo.sAddress.ToLower().Trim())))
                {
                    bIsAllowed = true;
                    break;
                }
            }

            if (!bIsBlockedbyUser && !bIsAllowed)
            {
                if (UrlWhiteList != null)
                {
                    // Plain substring test: an entry "ads" blocks the host "loads.com" because
                    // "loads.com" contains "ads".
                    strMatchedURL = UrlWhiteList.FirstOrDefault(s => strHostByUser.ToLower().Trim().Contains(s.ToLower().Trim()));
                    if (strMatchedURL != null)
                    {
                        bIsBlockedbyUser = true;
                        RegionCatalog.Settings.InsertFirewallLog(strMatchedURL, FirewallOperation.DISALLOW_CONNECTION);
                        strMatchedURL = string.Empty;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
        }

        return bIsBlockedbyUser;
    }

    /// <summary>
    /// Blocks outgoing mail or news posts addressed to the value stored under CFP_BLOCK_ADDRESS.
    /// Nothing is stored means nothing is blocked. The To header is tried first, then Newsgroups.
    /// Only the header is lowercased, so a stored address with capital letters never matches.
    /// </summary>
    bool CheckSMTPFilter(ulong id, HttpMessage stream_first)
    {
        bool bIsBlocked = false;
        string strBlockedDomain = "";
        string strHTTPHeader;

        lock (htABLCToInfo)
        {
            strBlockedDomain = (String)htABLCToInfo[ContentFilterFlag.CFP_BLOCK_ADDRESS];
        }

        if (string.IsNullOrEmpty(strBlockedDomain))
            return false;

        HttpHeaders header_parser = FilterUtils.ParseHeaders(stream_first.GetStream(0));
        strHTTPHeader = header_parser["To"];
        if (strHTTPHeader == null)
            strHTTPHeader = header_parser["Newsgroups"];

        if (strHTTPHeader != null)
        {
            if ((strHTTPHeader.ToLower()).Contains(strBlockedDomain))
            {
                // Answers the client with an SMTP 554 reply; returning true keeps
                // OnRequestReceived from posting the original message.
                HttpMessage chkBlockResult = HttpMessage.Create(HttpStatus.OT_SMTP_RESPONSE, 1);
                _ = writeStringToStream(chkBlockResult.GetStream(0), "554 Message blocked!\r\n", true);

                FilterUtils.PostObject(id, ref chkBlockResult);

                bIsBlocked = true;
            }
        }

        return (bIsBlocked);
    }

    /// <summary>
    /// Prefixes the Subject of an incoming mail or news article with CFP_MAIL_PREFIX. For example,
    /// prefix "[SPAM]" and Subject "Hi" give "[SPAM] Hi". A missing prefix, a missing Subject or a
    /// message without a blank line leaves the message untouched.
    /// </summary>
    void AddMailSubject(ulong id, HttpMessage stream_GotData_From_Remote)
    {
        StreamReader2 stream_send_to_reomote;
        HttpHeaders stream_1_http_header;
        string strHTTPHeader, strMailPrefix;

        lock (htABLCToInfo)
        {
            strMailPrefix = (string)htABLCToInfo[ContentFilterFlag.CFP_MAIL_PREFIX];
        }

        if (string.IsNullOrEmpty(strMailPrefix))
            return;

        stream_send_to_reomote = stream_GotData_From_Remote.GetStream(0);

        stream_1_http_header = FilterUtils.ParseHeaders(stream_send_to_reomote);
        strHTTPHeader = stream_1_http_header["Subject"];

        if (strHTTPHeader != null)
        {
            // The byte-per-char read and write keep the body bytes the same when the body is
            // rewritten below.
            string strMailContent = readStringfromStream(stream_send_to_reomote, true);
            int iCut = strMailContent.IndexOf("\r\n\r\n");
            if (iCut != -1)
            {
                stream_1_http_header.Remove("Subject");
                stream_1_http_header["Subject"] = strMailPrefix + " " + strHTTPHeader;
                // Clears the stream, writes the edited headers and then appends the body after the
                // first blank line; the append uses no reset so the headers stay.
                stream_send_to_reomote.Reset();
                FilterUtils.WriteHeaders(stream_send_to_reomote, stream_1_http_header);

                _ = writeStringToStream(stream_send_to_reomote, strMailContent.Substring(iCut + 4), false);
            }
        }
    }

    /// <summary>
    /// Runs three checks in order, each answered through SendFailPage with a return of true. First,
    /// stream 2 equal to the stored UIN. Second, stream 4 containing the stored text, ignoring
    /// case. Third, a type-3 message when file transfers are blocked.
    /// </summary>
    bool IsBlockedIcq(ulong id, HttpMessage stream_GotData_From_Remote)
    {
        string strICQUIN;
        string strICQString;
        string icqContent, strRet;
        int icqType;
        bool bBlockFileTransfers;
        bool bCanBeBlockedbyUIN, bCanBeBlockedbyString;

        lock (htABLCToInfo)
        {
            strICQUIN = (string)htABLCToInfo[ContentFilterFlag.CFP_BLOCK_ICQ_UIN];
            strICQString = (string)htABLCToInfo[ContentFilterFlag.CFP_BLOCK_ICQ_STRING];
            // The bool cast needs CFP_BLOCK_ICQ_FILE_TRANSFERS to be stored; a missing key throws
            // here.
            bBlockFileTransfers = (bool)htABLCToInfo[ContentFilterFlag.CFP_BLOCK_ICQ_FILE_TRANSFERS];
        }

        bCanBeBlockedbyUIN = (strICQUIN != null && strICQUIN.Length > 0);
        if (bCanBeBlockedbyUIN)
        {
            strRet = readStringfromStream(stream_GotData_From_Remote.GetStream(2), true);
            if (strRet == strICQUIN)
            {
                SendFailPage(id, stream_GotData_From_Remote);
                return true;
            }
        }

        // The int in stream 3 selects how stream 4 is decoded: 2 is UTF-8, 1 is UTF-16 and 0 is
        // one byte per char. Any other value leaves the content empty, so the text check cannot
        // match.
        icqType = ReadInt32(stream_GotData_From_Remote.GetStream(3), true);
        bCanBeBlockedbyString = (strICQString != null && strICQString.Length > 0);
        if (bCanBeBlockedbyString)
        {
            icqContent = "";
            if (icqType == 2)
            {
                icqContent = readStringfromUtf8(stream_GotData_From_Remote.GetStream(4), true);
            }
            else if (icqType == 1)
            {
                icqContent = readStringfromUnicode(stream_GotData_From_Remote.GetStream(4), true);
            }
            else if (icqType == 0)
            {
                icqContent = readStringfromStream(stream_GotData_From_Remote.GetStream(4), true);
            }

            if (icqContent.ToLower().Contains(strICQString.ToLower()))
            {
                SendFailPage(id, stream_GotData_From_Remote);
                return true;
            }
        }

        if (bBlockFileTransfers)
        {
            if (icqType == 3)
            {
                SendFailPage(id, stream_GotData_From_Remote);
                return true;
            }
        }
        return false;
    }

    // Answers a blocked ICQ message with a copy of it whose byte 26 is cleared.
    unsafe void SendFailPage(ulong id, HttpMessage stream_GotData_From_Remote)
    {
        // Replies to a request with OT_ICQ_CLIENT and to a response with OT_ICQ_SERVER; any other
        // type sends nothing.
        HttpStatus eReplyType;
        if (stream_GotData_From_Remote.GetOpType() == HttpStatus.OT_ICQ_REQUEST)
            eReplyType = HttpStatus.OT_ICQ_CLIENT;
        else if (stream_GotData_From_Remote.GetOpType() == HttpStatus.OT_ICQ_RESPONSE)
            eReplyType = HttpStatus.OT_ICQ_SERVER;
        else
            return;

        byte[] message = readBytesfromStream(stream_GotData_From_Remote.GetStream(0), true);
        // Messages shorter than 27 bytes get no reply, yet IsBlockedIcq still returns true, so the
        // message is only withheld.
        if (message.Length < 27)
            return;

        message[26] = 0;
        HttpMessage stream_send_to_client = HttpMessage.Create(eReplyType, 1);
        fixed (byte* pMessage = message)
        {
            // The array stays pinned while its bytes are written into the reply stream.
            stream_send_to_client.GetStream(0).Write((IntPtr)pMessage, (uint)message.Length);
        }

        FilterUtils.PostObject(id, ref stream_send_to_client);
        stream_send_to_client.Release();
    }

    // An HTML answer holding the stop word is replaced by the block page.
    bool IsSubmitPassBypass(ulong id, HttpMessage stream_GotData_From_Remote)
    {
        // Checks the full response: it needs a stored stop word, an HTML Content-Type and a body
        // that contains the word ignoring case. For example, the stop word "Casino" matches a body
        // with "casino".
        string strStopWord;
        lock (htABLCToInfo)
        {
            strStopWord = (string)htABLCToInfo[ContentFilterFlag.CFP_HTML_STOP_WORD];
        }

        if (string.IsNullOrEmpty(strStopWord))
            return false;

        string strContentType = FilterUtils.ParseHeaders(stream_GotData_From_Remote.GetStream(1))["Content-Type"];
        if (strContentType == null || !strContentType.Contains("text/html"))
            return false;

        if (!readStringfromStream(stream_GotData_From_Remote.GetStream(2), true).ToLower().Contains(strStopWord.ToLower()))
            return false;

        // The block page is posted here; returning true makes the caller withhold the original.
        SendBlockPage(id);
        return true;
    }

    #endregion

    /// <summary>
    /// Works on a clone with the same read-only state and inspects it only when writable. Handlers
    /// that throw are ignored, which leaves bBlockState false, so the clone is posted unchanged.
    /// Edits such as AddMailSubject's apply to the clone, which is what gets posted. responseReady
    /// fires for every message with the clone and its block state.
    /// </summary>
    public override void OnRequestReceived(ulong id, ref HttpMessage http_request)
    {
        bool bBlockState = false;
        HttpMessage bridge_http_request = http_request.Clone();
        bridge_http_request.SetReadOnly(http_request.IsReadOnly());
        if (!http_request.IsReadOnly())
        {
            try
            {
                switch (http_request.GetOpType())
                {
                    case HttpStatus.OT_HTTP_REQUEST:
                        bBlockState = IsBlockedbyUserSetting(id, bridge_http_request);
                        break;

                    case HttpStatus.OT_HTTP_RESPONSE:
                        bBlockState = IsSubmitPassBypass(id, bridge_http_request);
                        break;

                    case HttpStatus.OT_POP3_MAIL:
                    case HttpStatus.OT_NNTP_ARTICLE:
                        AddMailSubject(id, bridge_http_request);
                        break;

                    case HttpStatus.OT_SMTP_MAIL:
                    case HttpStatus.OT_NNTP_POST:
                        bBlockState = CheckSMTPFilter(id, bridge_http_request);
                        break;

                    case HttpStatus.OT_ICQ_REQUEST:
                    case HttpStatus.OT_ICQ_RESPONSE:
                        bBlockState = IsBlockedIcq(id, bridge_http_request);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        if (!bBlockState)
            FilterUtils.PostObject(id, ref bridge_http_request);

        responseReady(id, bridge_http_request, bBlockState);
    }

    private bool IsPassSSLBypass(string strHost)
    {
        bool bIsBypass = false;
        try
        {
            strHost = strHost.Replace("www.", string.Empty).Replace("\0", string.Empty).ToLower().Trim();
            if (SslWhiteList != null && SslWhiteList.Count() > 0)
            {
                string strHostByUser = SslWhiteList.FirstOrDefault(s => strHost.Contains(s));
                if (strHostByUser != null)
                {
                    bIsBypass = true;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFilter|isByPassSSL", ex);
        }
        return bIsBypass;
    }

    /// <summary>
    /// Chooses how the library treats each data part; anything not decided earlier, including any
    /// exception, ends in Bypass.
    /// </summary>
    public override FilterAction OnDataPartAvailable(ulong id, ref HttpMessage http_request)
    {
        try
        {
            String strHostPath;
            FilterAction eRet = FilterAction.Filter;
            switch (http_request.GetOpType())
            {
                case HttpStatus.OT_SSL_CLIENT_HELLO:
                    {
                        // A client hello whose stream-0 text matches SslWhiteList is bypassed;
                        // otherwise it is filtered.
                        StreamReader2 sstream_GotData_From_Remote = http_request.GetStream(0);
                        if (sstream_GotData_From_Remote != null && sstream_GotData_From_Remote.GetSize() != 0ul)
                        {
                            try
                            {
                                strHostPath = readStringfromStream(sstream_GotData_From_Remote, true);
                                if (!string.IsNullOrEmpty(strHostPath))
                                {
                                    if (IsPassSSLBypass(strHostPath))
                                    {
                                        return FilterAction.Bypass;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                RegionCatalog.Logger.LogError("cFilter: Inner : OT_SSL_HANDSHAKE_OUTGOING|dataPartAvailable", ex);
                            }
                        }
                        return eRet;
                    }

                case HttpStatus.OT_HTTP_RESPONSE:
                    {
                        // Fewer than 5 body bytes means waiting for more data before any check.
                        if (http_request.GetStream(2).GetSize() < 5ul)
                            return FilterAction.Wait;

                        // The stop word can already match in a partial body; the block page has
                        // been posted by then.
                        if (IsSubmitPassBypass(id, http_request))
                            return FilterAction.Block;

                        HttpHeaders parser = FilterUtils.ParseHeaders(http_request.GetStream(1));
                        String strContentType = parser["Content-Type"];
                        if (strContentType == null)
                            return FilterAction.WaitForMoreData;

                        // Non-HTML responses are bypassed.
                        if (!strContentType.Contains("text/html"))
                            break;

                        string strStopWord;
                        lock (htABLCToInfo)
                        {
                            strStopWord = (String)htABLCToInfo[ContentFilterFlag.CFP_HTML_STOP_WORD];
                            if (strStopWord != null && strStopWord.Length > 0)
                            {
                                // HTML with a stop word set is filtered, so the whole response
                                // later reaches OnRequestReceived for the full check.
                                return FilterAction.Filter;
                            }
                        }

                        break;
                    }

                case HttpStatus.OT_HTTP_REQUEST:
                    {
                        // A blocked request has already been answered by IsBlockedbyUserSetting;
                        // any other request is bypassed.
                        if (IsBlockedbyUserSetting(id, http_request))
                            return FilterAction.Block;
                    }
                    break;
            }
        }
        catch (Exception)
        {
        }

        return FilterAction.Bypass;
    }

    #region Initialization

    /// <summary>
    /// Stores or replaces one content-filter value under the table's lock.
    /// </summary>
    private void SaveValueHashTable(ContentFilterFlag eValueType, object nValue)
    {
        lock (htABLCToInfo)
        {
            htABLCToInfo[eValueType] = nValue;
        }
    }

    #endregion

    /// <summary>
    /// Initializes the library with this filter and the log directory, sets the root certificate
    /// and then starts the driver. If the driver fails, the library is freed before false is
    /// returned, so it is not left initialized.
    /// </summary>
    public bool InstallFirewallRules()
    {
        if (!FilterUtils.Initialize(this, _gUtility.GetLogDirectory()))
            return false;

        FilterUtils.SetRootCertificate(RegionCatalog.RootCertificateName);

        if (FirewallApi.InitializeDriver("qualetra", FilterUtils.GetEventHandler()) != NetfilterStatus.Success)
        {
            FilterUtils.Free();
            return false;
        }

        FirewallApi.nf_setOptions(0u, 0u);
        FirewallApi.AddRule(new NF_RULE
        {
            filteringFlag = 0,
            ip_family = 2,
            remoteIpAddress = IPAddress.Loopback.GetAddressBytes(),
            remoteIpAddressMask = IPAddress.Parse("255.0.0.0").GetAddressBytes()
        }, 1);

        // Protocols 6 and 17 are TCP and UDP. HostToNetworkOrder puts the port in network byte
        // order; on a little-endian machine 80 becomes 0x5000.
        FirewallApi.AddRule(new NF_RULE { protocol = 6, filteringFlag = 2 }, 1);
        FirewallApi.AddRule(new NF_RULE { protocol = 17, remotePort = (ushort)IPAddress.HostToNetworkOrder((short)80), filteringFlag = 1 }, 1);
        FirewallApi.AddRule(new NF_RULE { protocol = 17, remotePort = (ushort)IPAddress.HostToNetworkOrder((short)443), filteringFlag = 1 }, 1);

        return true;
    }

    /// <summary>
    /// Clears IsEnabled and releases both the driver and the library.
    /// </summary>
    public void DisableFirewall()
    {
        IsEnabled = false;
        FirewallApi.nf_free();
        FilterUtils.Free();
    }

    #region SendToClient
    /// <summary>
    /// Sends a 302 to strLocation with an empty body and Content-Length 0.
    /// </summary>
    private void SendRedirectPage(ulong id, string strLocation)
    {
        string strResponse = string.Empty;
        HttpMessage stream_send_to_client = HttpMessage.Create(HttpStatus.OT_HTTP_RESPONSE, 3);
        _ = writeStringToStream(stream_send_to_client.GetStream(0), "HTTP/1.1 302 found\r\n", true);

        HttpHeaders response_header = new HttpHeaders();
        response_header.Add("Location", strLocation);
        response_header.Add("Content-Length", "0");
        FilterUtils.WriteHeaders(stream_send_to_client.GetStream(1), response_header);
        _ = writeStringToStream(stream_send_to_client.GetStream(2), strResponse, true);

        FilterUtils.PostObject(id, ref stream_send_to_client);
        stream_send_to_client.Release();
    }

    /// <summary>
    /// The body depends only on bIsOpen. {"isOpen":1} is 12 characters, so Content-Length is 12;
    /// otherwise it is 0. Access-Control-Allow-Origin * lets a script on any origin read the reply.
    /// Errors are logged.
    /// </summary>
    void SendsuccessPage(ulong id, string strContent, bool bRedirect = false, bool bIsOpen = false)
    {
        try
        {
            string strResponse = string.Empty;
            lock (htABLCToInfo)
            {
                if (bIsOpen)
                    strResponse = "{\"isOpen\":1}";
            }
            HttpMessage stream_send_to_client = HttpMessage.Create(HttpStatus.OT_HTTP_RESPONSE, 3);
            _ = writeStringToStream(stream_send_to_client.GetStream(0), "HTTP/1.1 200 OK\r\n", true);

            HttpHeaders response_header = new HttpHeaders();
            response_header.Add("Content-Type", @"application/json");
            response_header.Add("Access-Control-Allow-Origin", "*");
            response_header.Add("Cache-Control", "no-cache");
            response_header.Add("Content-Length", Convert.ToString(strResponse.Length));
            response_header.Add("Connection", "close");
            FilterUtils.WriteHeaders(stream_send_to_client.GetStream(1), response_header);
            _ = writeStringToStream(stream_send_to_client.GetStream(2), strResponse, true);

            FilterUtils.PostObject(id, ref stream_send_to_client);
            stream_send_to_client.Release();
            response_header = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError($"Filter|UpdateCountersResponse", ex);
        }
    }
    #endregion

    /// <summary>
    /// Copies five flags from ProtectionOptions; null settings leave the current values as they
    /// are, and errors are logged.
    /// </summary>
    internal void LoadFirewallSettings()
    {

        try
        {

            ProtectionOptions objFirewallSettings = RegionCatalog.Settings.GetFireWallSettings();

            if (objFirewallSettings != null)
            {
                UrlFilterEnabled = objFirewallSettings.IsAllowLog;
                AppFilterEnabled = objFirewallSettings.IsNotifyBlocked;
                SslFilterEnabled = objFirewallSettings.IsAddNewProcess;
                ExeFilterEnabled = objFirewallSettings.IsBlockURL;
                SslEnabled = objFirewallSettings.IsAllowHTTPS;
            }
            objFirewallSettings = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMainWorker::GetFirewallSettings : ", ex);
        }
    }
    /// <summary>
    /// Affects only connections started afterwards, because OnConnectionStarted reads SslEnabled
    /// per connection.
    /// </summary>
    internal void SetSslEnabled(bool bFlag)
    {
        try
        {
            SslEnabled = bFlag;
            RegionCatalog.Logger.LogInfo("FirewallSSL::SSL : {0}", new object[] { SslEnabled });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMainWorker::FirewallSSL : ", ex);
        }
    }
    /// <summary>
    /// If GetAllRules throws, Rules is left as the empty list assigned first, so no rule matches
    /// until the next load.
    /// </summary>
    internal void LoadAllRules()
    {
        try
        {
            Rules = new List<AddressRule>();
            Rules = RegionCatalog.Settings.GetAllRules();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMainWorker::GetFirewallSettings : ", ex);
        }
    }
    /// <summary>
    /// Adds one entry per enum value, built as service URL, web-assistant path, "/" and the value's
    /// description. An exception leaves the entries added so far in the returned map.
    /// </summary>
    public Dictionary<eWebAssistantCommand, string> BuildCommandUrls()
    {
        int nIDX;
        Dictionary<eWebAssistantCommand, string> WebAssistantURLDictionary = null;
        try
        {
            WebAssistantURLDictionary = new Dictionary<eWebAssistantCommand, string>();
            eWebAssistantCommand[] eAllowedCommand = (eWebAssistantCommand[])Enum.GetValues(typeof(eWebAssistantCommand));
            for (nIDX = 0; nIDX < eAllowedCommand.Length; nIDX++)
                WebAssistantURLDictionary.Add(eAllowedCommand[nIDX], string.Format(@"{0}{1}/{2}", RegionCatalog.GetServiceUrl(), RegionCatalog.WebAssistantPath, EnumHelper.GetDescription(eAllowedCommand[nIDX])));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|IsAppURL", ex);
        }
        return (WebAssistantURLDictionary);
    }
    private eWebAssistantCommand GetWebAssistanctEvent(string strHostPath, string strReferer)
    {
        eWebAssistantCommand eEvent = eWebAssistantCommand.NONE;
        try
        {
            // A command counts only when the block page's site sent it.
            if (string.IsNullOrEmpty(strReferer) || !strReferer.StartsWith("https://www.vendor.example/"))
                return (eEvent);

            string strProtocol = strReferer.IndexOf("https") < 0 ? "http" : "https";
            return (mWebAssistantURL.FirstOrDefault(s => strHostPath.Contains(string.Format("{0}://{1}", strProtocol, s.Value))).Key);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Filter|GetWebAssistanctEvent", ex);
        }
        return (eEvent);
    }
    public string ResolveHostUrlWithScheme(HttpMessage i_hxStream)
    {
        string strRet = "";
        if (i_hxStream.GetOpType() != HttpStatus.OT_HTTP_REQUEST && i_hxStream.GetOpType() != HttpStatus.OT_HTTP_RESPONSE)
            return strRet;

        try
        {
            string strResponse, strHost;
            HttpHeaders itrStream = FilterUtils.ParseHeaders(i_hxStream.GetStream(1));
            if (i_hxStream.GetOpType() == HttpStatus.OT_HTTP_REQUEST)
            {
                strHost = itrStream["host"];
                strResponse = readStringfromStream(i_hxStream.GetStream(0), true);
            }
            else
            {
                strHost = itrStream["X-EXHDR-REQUEST-HOST"];
                strResponse = itrStream["X-EXHDR-REQUEST"];
            }

            int nPos = strResponse.IndexOf(' ');
            if (nPos != -1)
            {
                nPos++;
                int nEnd = strResponse.IndexOf(' ', nPos);
                if (nEnd != -1)
                {
                    string URLPath = strResponse.Substring(nPos, nEnd - nPos);
                    if (URLPath.StartsWith(@"http://"))
                        strRet = URLPath;
                    else
                    {
                        if (itrStream["Referer"].Contains("https://"))
                            strRet = @"https://" + strHost + URLPath;
                        else
                            strRet = @"http://" + strHost + URLPath;
                    }
                }
            }
        }
        catch (Exception)
        {
            strRet = "";
        }
        return strRet;
    }
    /// <summary>
    /// Loads the URL, application, SSL and SSL-executable lists. The empty lists set first remain
    /// if a later GetRules call throws. UpdateProcessfromDB runs after AppWhiteList is filled, and
    /// GetProcessDetails follows it. Each count is logged only for a non-null list.
    /// </summary>
    internal void LoadCustomLists()
    {
        ListLoader objXmlData = null;
        try
        {
            UrlWhiteList = new List<string>();
            AppWhiteList = new List<string>();
            SslWhiteList = new List<string>();
            RegionCatalog.FirewallExcludeAppList = new List<String>();
            objXmlData = new ListLoader();
            UrlWhiteList = objXmlData.GetRules(WhitelistEntryType.URL);
            AppWhiteList = objXmlData.GetRules(WhitelistEntryType.Application);
            SslWhiteList = objXmlData.GetRules(WhitelistEntryType.SSL);
            RegionCatalog.FirewallExcludeAppList = objXmlData.GetRules(WhitelistEntryType.SSLEXE);
            UpdateProcessfromDB();
            RegionCatalog.Settings.GetProcessDetails();
            if (UrlWhiteList != null)
                RegionCatalog.Logger.LogInfo("White List URL Loaded Custom DB : {0}", new object[] { UrlWhiteList.Count() });
            if (AppWhiteList != null)
                RegionCatalog.Logger.LogInfo("White List App Loaded Custom DB : {0}", new object[] { AppWhiteList.Count() });
            if (SslWhiteList != null)
                RegionCatalog.Logger.LogInfo("White List SSL URL Loaded Custom DB : {0}", new object[] { SslWhiteList.Count() });

            if (RegionCatalog.FirewallExcludeAppList != null)
                RegionCatalog.Logger.LogInfo("White List SSL EXE APP Loaded Custom DB : {0}", new object[] { RegionCatalog.FirewallExcludeAppList.Count() });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Filter|LoadCustomDB", ex);
        }
        finally
        {
            objXmlData = null;
        }
    }

    /// <summary>
    /// For each name in AppWhiteList, finds a process with exactly that name in
    /// RegionCatalog.ProcessList. If it is not allowed by the user, the record is updated in the
    /// database through UpdateProcessByName with false. A null or empty list does nothing.
    /// </summary>
    private void UpdateProcessfromDB()
    {
        DataManager objDataManager = null;
        try
        {
            objDataManager = new DataManager();

            if (AppWhiteList == null)
                return;

            if (AppWhiteList.Count() == 0)
                return;

            foreach (var appname in AppWhiteList)
            {
                cProcessDetails processdetails = RegionCatalog.ProcessList.FirstOrDefault(s => s.sProcessName == appname);
                if (processdetails != null)
                {
                    if (!processdetails.IsAllowedbyUser)
                    {
                        objDataManager.UpdateProcessByName(false, processdetails.sProcessName);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Filter|UpdateProcessfromDB", ex);
        }
    }

    /// <summary>
    /// Returns false only when AppWhiteList is non-empty, the file exists and its file name equals
    /// an entry's file name, case-sensitively. For example, C:\Apps\tool.exe with the entry
    /// "tool.exe" returns false, but the entry "Tool.exe" returns true. Errors return true.
    /// </summary>
    internal bool IsAllowedApp(string sAppName)
    {
        bool bRet = true;

        try
        {
            if (AppWhiteList == null || AppWhiteList.Count() == 0)
                return bRet;

            if (!File.Exists(sAppName))
                return bRet;

            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(sAppName);
            sAppName = Path.GetFileName(fileInfo.FileName);
            if (!string.IsNullOrEmpty(sAppName))
            {
                string strRet = AppWhiteList.FirstOrDefault(s => Path.GetFileName(s) == Path.GetFileName(sAppName));
                if (strRet != null)
                {
                    bRet = false;
                }
            }
            fileInfo = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Filter|IsAllowedApp", ex);
        }

        return (bRet);
    }
}
