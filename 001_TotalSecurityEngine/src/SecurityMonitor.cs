/*
 * Runs a firewall monitor on a background thread. Run sets the registration status from a remote
 * lookup, adds a language entry, starts the firewall engine and picks the current language. It
 * then creates the shared service caller and web filter and wires the filter's events to handlers.
 * Connection and response events go to thread-pool tasks, while some other filter events are
 * forwarded straight to the service caller. Open connections are recorded in
 * RegionCatalog.ActiveConnections and removed by connection id when they end. Crc64Hash2 is a
 * separate table-driven 64-bit CRC, usable through HashAlgorithm or its static Compute.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

using TotalSecurityEngine.Base;
using TotalSecurityEngine.Firewall;

/// <summary>
/// Holds the engine, the service caller and the database helper for one monitor. The locks and the
/// caller are static, so every instance shares and replaces them.
/// </summary>
public sealed class SecurityMonitor
{
    public FirewallEngine engine;
    /// <summary>
    /// Static and assigned in Run before any filter handler is registered. ReportValue,
    /// ReportCount, SendRule and ReleaseConnection all send through whichever instance was assigned
    /// last.
    /// </summary>
    public static ServiceCaller firewall;
    private Thread workerThread;
    /// <summary>
    /// Static, yet reassigned by every constructor call, so a second SecurityMonitor replaces the
    /// locks the first one created.
    /// </summary>
    private static System.Threading.ReaderWriterLockSlim eventLock = null, startLock = null;
    private DataManager database;
    /// <summary>
    /// If creating any of the three objects throws, the error is logged and every field not yet
    /// assigned stays null.
    /// </summary>
    public SecurityMonitor()
    {
        try
        {
            startLock = new ReaderWriterLockSlim();
            eventLock = new ReaderWriterLockSlim();
            database = new DataManager();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544438137), ex);
        }
    }
    /// <summary>
    /// Returns as soon as the thread starts, and Run does all its work on that thread. IsBackground
    /// means the thread does not keep the process alive. A second call starts another thread and
    /// overwrites workerThread.
    /// </summary>
    public void StartMonitor()
    {
        RegionCatalog.Logger.LogError(StringTable.GetString2(1544438175));
        this.workerThread = new Thread(RunWorker);
        this.workerThread.Name = StringTable.GetString2(1544438211);
        this.workerThread.IsBackground = true;
        this.workerThread.Start();
        RegionCatalog.Logger.LogError(StringTable.GetString2(1544438235));
    }
    /// <summary>
    /// The whole start-up sequence sits in one try block, so the first exception skips every later
    /// step and is logged. The finally block still releases startLock if the write lock was taken.
    /// </summary>
    public void Run()
    {
        try
        {
            RegionCatalog.Registration.SetDetails(new RegDetails());
            // Registered only when the lookup returns null or empty; a non-empty response
            // downgrades it. The status is set once the answer is known, because the scanner
            // service in this process reads the same status meanwhile.
            string query = string.Format(StringTable.GetString2(1544438266), RegionCatalog.GetMachineId(),
                RegionCatalog.GetProductVersion());
            // The query is built from the machine id and the product version, and it is sent to
            // RemoteLookup.ServiceAddress.
            string response = RemoteLookup.Query(RemoteLookup.ServiceAddress, query, RemoteLookup.LookupFlags.NONE, StringTable.GetString2(1544439315));
            if (!string.IsNullOrEmpty(response))
            {
                // Any non-empty response that does not match the expected text counts as not
                // registered (Trial), not only a specific refusal.
                RegionCatalog.Registration.GetDetails().SetRegStatus(response == StringTable.GetString2(1544439334) ? eRegStats.SubscriptionExpired : eRegStats.Trial);
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544439342), RegionCatalog.Registration.GetDetails().GetRegStatus());
            }
            else
            {
                RegionCatalog.Registration.GetDetails().SetRegStatus(eRegStats.Registered);
            }
            // Must run before ApplyEngineSettings, which looks up the language entry this call
            // adds.
            LoadProcessList();
            // The write lock is held from here until Run ends. Any code that takes startLock as a
            // reader waits until the engine and filter are set up.
            startLock.EnterWriteLock();
            engine = new FirewallEngine();
            engine.Start();
            // Engine settings are applied after Start, and LoadProcessList has already added its
            // entry. The engine lookup depends on that entry being in LsLanguageSettings.
            ApplyEngineSettings();
            // Created before the filter so that the handlers registered below already have a
            // caller to send through.
            firewall = new ServiceCaller();
            RegionCatalog.Filter = new WebFilter();
            // Each DataReceived event goes through QueueConnection, which marks a connection
            // opening or ending with its bool.
            RegionCatalog.Filter.AddDataReceived(new WebFilter.DataReceivedHandler(QueueConnection));
            // ConnectionClosed calls ReleaseConnection directly, so the closing id is sent on the
            // filter's thread. A DataReceived event with connected false sends the same id again
            // from a task.
            RegionCatalog.Filter.AddConnectionClosed(new WebFilter.ConnectionClosedHandler(ReleaseConnection));
            RegionCatalog.Filter.AddUrlBlocked(new WebFilter.UrlBlockedHandler(SendRule));
            // A connection's start and end (DataReceived) are queued to tasks that run
            // ProcessConnection; the other events are sent on the filter's thread.
            RegionCatalog.Filter.AddBytesSent(new WebFilter.BytesSentHandler(ReportValue));
            RegionCatalog.Filter.AddBytesReceived(new WebFilter.BytesReceivedHandler(ReportCount));
            // ResponseReady also goes through a task, because QueueEvent starts one for each
            // response.
            RegionCatalog.Filter.AddResponseReady(new WebFilter.ResponseHandler(QueueEvent));
            // Settings and rules are loaded only after all handlers are attached.
            RegionCatalog.Settings.GetProcessDetails();
            RegionCatalog.Filter.LoadFirewallSettings();
            RegionCatalog.Filter.LoadAllRules();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439368), ex);
        }
        finally
        {
            EnumIterators.ReleaseWriteLockIfHeld(startLock);
        }
    }
    
    
    /// <summary>
    /// A failure to create or add the entry is logged, and the connection then goes untracked.
    /// Later removal by id simply finds nothing.
    /// </summary>
    private void TrackConnection(ulong id, CertificateInfo connection)
    {
        ScanOffsets entry = null;
        try
        {
            entry = new ScanOffsets();
            // Flags holds the process id here, the same value used as ProcessId in
            // ProcessConnection. LargeOffset keeps the connection id, which removal matches on.
            entry.SetSmallOffset(connection.Flags);
            entry.SetLargeOffset(id);
            RegionCatalog.ActiveConnections.Add(entry);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439416), ex);
        }
    }

    public delegate void SocketEventHandler(ulong id, CertificateInfo connection, bool connected);
    /// <summary>
    /// When the filter is disabled, both openings and endings are dropped, so ActiveConnections is
    /// neither grown nor pruned. Each event gets its own task, so the open and close work for one
    /// id can run in either order.
    /// </summary>
    public void QueueConnection(ulong id, CertificateInfo connection, bool connected)
    {
        if (!RegionCatalog.Filter.IsEnabled)
            return;

        Task.Factory.StartNew(() => {
            ProcessConnection(id, connection, connected);
        });
    }
    /// <summary>
    /// On open, the connection is tracked, reported as a rule and, if its process is new,
    /// announced. On close, its id is released and its tracking entries are removed.
    /// </summary>
    private void ProcessConnection(ulong id, CertificateInfo connection, bool connected)
    {
        try
        {
            if (connected)
            {
                string description = string.Empty;
                try
                {
                    // Tracking comes first, so the entry is recorded even when a later step in
                    // this block throws.
                    this.TrackConnection(id, connection);
                    // Hash is converted as the local address and Signature as the remote one.
                    System.Net.SocketAddress localAddress = SocketAddressConverter.ToSocketAddress(connection.Hash);
                    description += SocketAddressConverter.ToEndPointString(localAddress);
                    description += StringTable.GetString2(1544439455);
                    System.Net.SocketAddress remoteAddress = SocketAddressConverter.ToSocketAddress(connection.Signature);
                    description += SocketAddressConverter.ToEndPointString(remoteAddress);
                    description += StringTable.GetString2(1544439461) + connection.Flags + StringTable.GetString2(1544439472) + FirewallApi.GetProcessName(connection.Flags) + StringTable.GetString2(1544439490) + FirewallApi.GetProcessName(connection.Flags);
                    string imagePath = FirewallApi.GetProcessName(connection.Flags);
                    ConnectionInfo rule = new ConnectionInfo();
                    rule.ProcessId = connection.Flags;
                    rule.ConnectionId = id;
                    rule.RemoteAddress = SocketAddressConverter.ToEndPointString(remoteAddress);
                    rule.LocalAddress = SocketAddressConverter.ToEndPointString(localAddress);
                    rule.ProcessName = string.Empty;
                    rule.ImagePath = FirewallApi.GetProcessName(connection.Flags);
                    // Only connections whose local address is IPv4 are sent as rules. Other
                    // families are still tracked and checked below.
                    if (localAddress.Family == AddressFamily.InterNetwork)
                    {
                        this.SendRule(rule);
                    }
                    // Worked out from the image path before the path checks, then passed to
                    // InsertProcessDetails so the stored record carries the allow decision.
                    bool allowed = RegionCatalog.Filter.IsAllowedApp(rule.ImagePath);
                    if (!String.IsNullOrEmpty((imagePath)))
                    {
                        // An application is considered only when its path exists on disk, the SSL
                        // filter is on and the process list is loaded. A null ProcessList skips
                        // the announcement entirely.
                        if (System.IO.File.Exists(imagePath) && RegionCatalog.Filter.SslFilterEnabled && RegionCatalog.ProcessList != null)
                        {
                            // A path is reported only when no known process has it as its file path,
                            // and the database accepts the registration. This keeps an application
                            // from being announced twice.
                            if (RegionCatalog.ProcessList.FirstOrDefault(details => details.sFilePath == imagePath) == null && this.database.InsertProcessDetails(imagePath, allowed))
                            {
                                SecurityMonitor.firewall.SendText(imagePath);
                                RegionCatalog.Settings.InsertFirewallLog(imagePath, cEnums.FirewallOperation.APP_ATTACHED);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // The release is sent before the local entries are removed. The Count() guard
                // skips RemoveAll when the list is empty or missing.
                this.ReleaseConnection(id);
                if (RegionCatalog.ActiveConnections != null && RegionCatalog.ActiveConnections.Count() > 0)
                {
                    // Every entry with this connection id is removed, so duplicates added for the
                    // same id go together.
                    RegionCatalog.ActiveConnections.RemoveAll(entry => entry.GetLargeOffset() == id);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private delegate void ConnectionEventHandler(ulong id, HttpMessage eventInfo, bool outgoing);
    /// <summary>
    /// Unlike QueueConnection, this does not check IsEnabled, so responses are handled even while
    /// the filter is off.
    /// </summary>
    public void QueueEvent(ulong id, HttpMessage eventInfo, bool outgoing)
    {
        Task.Factory.StartNew(() => {
            ProcessEvent(id, eventInfo, outgoing);
        });
    }
    private void ProcessEvent(ulong id, HttpMessage eventInfo, bool outgoing)
    {
        // Only Sent and Received operations are acted on, and every other type is ignored.
        switch (eventInfo.GetOpType())
        {
            case HttpStatus.Sent:
            case HttpStatus.Received:
                this.HandleTransfer(id, eventInfo, outgoing);
                break;
        }
    }
    /// <summary>
    /// Reads the text of stream 2 as an int. Sent goes to ReportValue and anything else to
    /// ReportCount, so the caller must pass only Sent or Received. Text that is not a number throws
    /// FormatException, which is not caught here and ends the task.
    /// </summary>
    private void HandleTransfer(ulong id, HttpMessage eventInfo, bool outgoing)
    {
        if (eventInfo.GetOpType() == HttpStatus.Sent)
            this.ReportValue(id, Convert.ToInt32(eventInfo.GetStream(2).ReadText()));
        else
            this.ReportCount(id, Convert.ToInt32(eventInfo.GetStream(2).ReadText()));
    }
    /// <summary>
    /// Adds one English entry to LsLanguageSettings on each call, so calling it again adds a
    /// duplicate. A failure is logged and leaves the list unchanged.
    /// </summary>
    internal void LoadProcessList()
    {
        try
        {
            var engines = RegionCatalog.Settings.LsLanguageSettings;
            ServiceSettings info = new ServiceSettings();
            info.SetKind(cEnumsAll.LanguageCode.English);
            info.SetEnabled(true);
            info.SetTitle(StringTable.GetString2(1544439497));
            info.SetPath(StringTable.GetString2(1544439512));

            // This is the same string ApplyEngineSettings reads as its version, which is how that
            // method finds this entry.
            info.SetVersion(StringTable.GetString2(1544439530));
            info.SetPath(StringTable.GetString2(1544439512));
            info.SetDescription(StringTable.GetString2(1544439537));
            engines.Add(info);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439593), ex);
        }
    }
    /// <summary>
    /// Forwards the number to the service caller with SendIdWithValue. Any exception is logged and
    /// never reaches the filter or the task.
    /// </summary>
    private void ReportValue(ulong id, int value)
    {
        try
        {
            firewall.SendIdWithValue(id, value);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439624), ex);
        }
    }
    /// <summary>
    /// Same as ReportValue, but the number goes out through SendIdWithCount.
    /// </summary>
    private void ReportCount(ulong id, int value)
    {
        try
        {
            firewall.SendIdWithCount(id, value);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439668), ex);
        }
    }
    /// <summary>
    /// Sends the connection details as a packet. Any failure is logged and not rethrown.
    /// </summary>
    private void SendRule(ConnectionInfo rule)
    {
        try
        {
            firewall.SendPacket(rule);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439722), ex);
        }
    }
    /// <summary>
    /// Sends only the connection id. It is reached both from ConnectionClosed and from a
    /// DataReceived ending.
    /// </summary>
    private void ReleaseConnection(ulong id)
    {
        try
        {
            firewall.SendId(id);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439722), ex);
        }
    }
    /// <summary>
    /// Picks CurrentLanguage from LsLanguageSettings, then loads the strings. With a non-empty
    /// version, LangAbv becomes that version and the lookup finds the entry LoadProcessList added
    /// with the same string. Any failure is logged and leaves the earlier language in place.
    /// </summary>
    private void ApplyEngineSettings()
    {
        try
        {
            string query = string.Format(StringTable.GetString2(1544438266), RegionCatalog.GetMachineId(),
                RegionCatalog.GetProductVersion());
            var version = StringTable.GetString2(1544439530);
            // The version is stored only when it is non-empty, so an earlier LangAbv value
            // survives an empty one.
            if (!String.IsNullOrEmpty(version))
            {
                RegionCatalog.Settings.LangAbv = version;
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544439771), version);
            }
            if (!String.IsNullOrEmpty(RegionCatalog.Settings.LangAbv))
            {
                // When LangAbv is set, the entry whose version matches it is chosen. If no
                // entry matches, CurrentLanguage becomes null.
                RegionCatalog.Settings.CurrentLanguage = RegionCatalog.Settings.LsLanguageSettings.FirstOrDefault(info => info.GetVersion() == RegionCatalog.Settings.LangAbv);
            }
            else
            {
                // This branch compares each entry against the same version string used above.
                RegionCatalog.Settings.CurrentLanguage = RegionCatalog.Settings.LsLanguageSettings.FirstOrDefault(info => info.GetVersion() == version);
            }
            StringResources loader = new StringResources();
            // The strings are loaded after the language is chosen, so they come from its table.
            loader.LoadStringsFromDb(false);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544439802), ex);
        }
    }
    /// <summary>
    /// Entry point of the worker thread, which simply runs the start-up sequence.
    /// </summary>
    private void RunWorker()
    {
        this.Run();
    }
}

/// <summary>
/// A table-driven CRC that shifts right and needs no final XOR. The seed passed to the constructor
/// is the starting CRC, and the digest is 8 bytes.
/// </summary>
public sealed class Crc64Hash2 : HashAlgorithm
{
    /// <summary>
    /// The starting CRC, kept so that Initialize can reset the running value and the object can
    /// hash again.
    /// </summary>
    private ulong seed;
    /// <summary>
    /// The running CRC, carried across HashCore calls until HashFinal.
    /// </summary>
    private ulong hash;
    public Crc64Hash2()
    {
        seed = 0UL;
        Initialize();
    }
    public Crc64Hash2(ulong initialValue)
    {
        seed = initialValue;
        Initialize();
    }
    /// <summary>
    /// Lookup table indexed by the low byte of the running CRC XORed with the next input byte. The
    /// mask with 255 keeps every index within these 256 entries.
    /// </summary>
    private static readonly ulong[] table = new ulong[256]
    {
        0UL, 121597189939003392UL, 243194379878006784UL, 202661983231672320UL, 486388759756013568UL, 535928355657089024UL, 405323966463344640UL, 292733975779082240UL,
        972777519512027136UL, 878201927337246720UL, 1071856711314178048UL, 1103381908705771520UL, 810647932926689280UL, 788129934789836800UL, 585467951558164480UL, 689050742987685888UL,
        1945555039024054272UL, 1923037040887201792UL, 1756403854674493440UL, 1859986646104014848UL, 2143713422628356096UL, 2049137830453575680UL, 2206763817411543040UL, 2238289014803136512UL,
        1621295865853378560UL, 1670835461754454016UL, 1576259869579673600UL, 1463669878895411200UL, 1170935903116328960UL, 1292533093055332352UL, 1378101485975371776UL, 1337569089329037312UL,
        3891110078048108544UL, 4012707267987111936UL, 3846074081774403584UL, 3805541685128069120UL, 3512807709348986880UL, 3562347305250062336UL, 3719973292208029696UL, 3607383301523767296UL,
        4287426845256712192UL, 4192851253081931776UL, 4098275660907151360UL, 4129800858298744832UL, 4413527634823086080UL, 4391009636686233600UL, 4476578029606273024UL, 4580160821035794432UL,
        3242591731706757120UL, 3220073733569904640UL, 3341670923508908032UL, 3445253714938429440UL, 3152519739159347200UL, 3057944146984566784UL, 2927339757790822400UL, 2958864955182415872UL,
        2341871806232657920UL, 2391411402133733376UL, 2585066186110664704UL, 2472476195426402304UL, 2756202971950743552UL, 2877800161889746944UL, 2675138178658074624UL, 2634605782011740160UL,
        7782220156096217088UL, 7903817346035220480UL, 8025414535974223872UL, 7984882139327889408UL, 7692148163548807168UL, 7741687759449882624UL, 7611083370256138240UL, 7498493379571875840UL,
        7025615418697973760UL, 6931039826523193344UL, 7124694610500124672UL, 7156219807891718144UL, 7439946584416059392UL, 7417428586279206912UL, 7214766603047534592UL, 7318349394477056000UL,
        8574853690513424384UL, 8552335692376571904UL, 8385702506163863552UL, 8489285297593384960UL, 8196551321814302720UL, 8101975729639522304UL, 8259601716597489664UL, 8291126913989083136UL,
        8827055269646172160UL, 8876594865547247616UL, 8782019273372467200UL, 8669429282688204800UL, 8953156059212546048UL, 9074753249151549440UL, 9160321642071588864UL, 9119789245425254400UL,
        6485183463413514240UL, 6606780653352517632UL, 6440147467139809280UL, 6399615070493474816UL, 6683341847017816064UL, 6732881442918891520UL, 6890507429876858880UL, 6777917439192596480UL,
        6305039478318694400UL, 6210463886143913984UL, 6115888293969133568UL, 6147413491360727040UL, 5854679515581644800UL, 5832161517444792320UL, 5917729910364831744UL, 6021312701794353152UL,
        4683743612465315840UL, 4661225614328463360UL, 4782822804267466752UL, 4886405595696988160UL, 5170132372221329408UL, 5075556780046548992UL, 4944952390852804608UL, 4976477588244398080UL,
        5512405943901487104UL, 5561945539802562560UL, 5755600323779493888UL, 5643010333095231488UL, 5350276357316149248UL, 5471873547255152640UL, 5269211564023480320UL, 5228679167377145856UL,
        15564440312192434176UL, 15686037502131437568UL, 15807634692070440960UL, 15767102295424106496UL, 16050829071948447744UL, 16100368667849523200UL, 15969764278655778816UL, 15857174287971516416UL,
        15384296327097614336UL, 15289720734922833920UL, 15483375518899765248UL, 15514900716291358720UL, 15222166740512276480UL, 15199648742375424000UL, 14996986759143751680UL, 15100569550573273088UL,
        14051230837395947520UL, 14028712839259095040UL, 13862079653046386688UL, 13965662444475908096UL, 14249389221000249344UL, 14154813628825468928UL, 14312439615783436288UL, 14343964813175029760UL,
        14879893168832118784UL, 14929432764733194240UL, 14834857172558413824UL, 14722267181874151424UL, 14429533206095069184UL, 14551130396034072576UL, 14636698788954112000UL, 14596166392307777536UL,
        17149707381026848768UL, 17271304570965852160UL, 17104671384753143808UL, 17064138988106809344UL, 16771405012327727104UL, 16820944608228802560UL, 16978570595186769920UL, 16865980604502507520UL,
        16393102643628605440UL, 16298527051453825024UL, 16203951459279044608UL, 16235476656670638080UL, 16519203433194979328UL, 16496685435058126848UL, 16582253827978166272UL, 16685836619407687680UL,
        17654110539292344320UL, 17631592541155491840UL, 17753189731094495232UL, 17856772522524016640UL, 17564038546744934400UL, 17469462954570153984UL, 17338858565376409600UL, 17370383762768003072UL,
        17906312118425092096UL, 17955851714326167552UL, 18149506498303098880UL, 18036916507618836480UL, 18320643284143177728UL, 18442240474082181120UL, 18239578490850508800UL, 18199046094204174336UL,
        12970366926827028480UL, 13091964116766031872UL, 13213561306705035264UL, 13173028910058700800UL, 12880294934279618560UL, 12929834530180694016UL, 12799230140986949632UL, 12686640150302687232UL,
        13366683694035632128UL, 13272108101860851712UL, 13465762885837783040UL, 13497288083229376512UL, 13781014859753717760UL, 13758496861616865280UL, 13555834878385192960UL, 13659417669814714368UL,
        12610078956637388800UL, 12587560958500536320UL, 12420927772287827968UL, 12524510563717349376UL, 12231776587938267136UL, 12137200995763486720UL, 12294826982721454080UL, 12326352180113047552UL,
        11709359031163289600UL, 11758898627064365056UL, 11664323034889584640UL, 11551733044205322240UL, 11835459820729663488UL, 11957057010668666880UL, 12042625403588706304UL, 12002093006942371840UL,
        9367487224930631680UL, 9489084414869635072UL, 9322451228656926720UL, 9281918832010592256UL, 9565645608534933504UL, 9615185204436008960UL, 9772811191393976320UL, 9660221200709713920UL,
        10340264744442658816UL, 10245689152267878400UL, 10151113560093097984UL, 10182638757484691456UL, 9889904781705609216UL, 9867386783568756736UL, 9952955176488796160UL, 10056537967918317568UL,
        11024811887802974208UL, 11002293889666121728UL, 11123891079605125120UL, 11227473871034646528UL, 11511200647558987776UL, 11416625055384207360UL, 11286020666190462976UL, 11317545863582056448UL,
        10700552714632298496UL, 10750092310533373952UL, 10943747094510305280UL, 10831157103826042880UL, 10538423128046960640UL, 10660020317985964032UL, 10457358334754291712UL, 10416825938107957248UL
    };
    /// <summary>
    /// Called by each constructor and by HashAlgorithm between hashes, so every new hash starts
    /// from the seed.
    /// </summary>
    public override void Initialize()
    {
        hash = seed;
    }
    /// <summary>
    /// HashAlgorithm passes an offset and a byte count here, so start + end is the exclusive end
    /// index. For example, offset 4 and count 10 hash bytes 4 through 13.
    /// </summary>
    protected override void HashCore(byte[] data, int start, int end)
    {
        hash = Compute(hash, data, start, start + end);
    }
    /// <summary>
    /// Stores the result in HashValue as well as returning it, so Hash reports the same 8 bytes.
    /// </summary>
    protected override byte[] HashFinal()
    {
        byte[] result = this.ToBytes(hash);
        HashValue = result;
        return result;
    }
    /// <summary>
    /// In bits, which matches the 8-byte array that ToBytes produces.
    /// </summary>
    public override int HashSize
    {
        get
        {
            return 64;
        }
    }
    /// <summary>
    /// Hashes the whole array from the given starting CRC. An empty array returns initialValue
    /// unchanged, and a null array throws when Length is read.
    /// </summary>
    public static ulong Compute(ulong initialValue, byte[] data)
    {
        return Compute(initialValue, data, 0, data.Length);
    }
    /// <summary>
    /// Processes the bytes in [start, end) one at a time, and with start equal to end the starting
    /// value comes back.
    /// </summary>
    private static ulong Compute(ulong initialValue, byte[] data, int start, int end)
    {
        ulong crc = initialValue;
        for (int index = start; index < end; ++index)
        {
            // The low byte of crc XOR the input byte selects a table entry, which is XORed into
            // crc shifted right by 8. The ulong shift cannot overflow, and the masked index is
            // always 0 to 255.
            crc = crc >> 8 ^ table[(data[index] ^ crc) & 255UL];
        }
        return crc;
    }
    /// <summary>
    /// Writes the value big-endian with the most significant byte first, so 0x0102030405060708
    /// becomes the bytes 01, 02, 03, 04, 05, 06, 07, 08.
    /// </summary>
    private byte[] ToBytes(ulong value)
    {
        return new byte[8]
        {
            (byte) (value >> 56 & 255UL),
            (byte) (value >> 48 & 255UL),
            (byte) (value >> 40 & 255UL),
            (byte) (value >> 32 & 255UL),
            (byte) (value >> 24 & 255UL),
            (byte) (value >> 16 & 255UL),
            (byte) (value >> 8 & 255UL),
            (byte) (value & 255UL)
        };
    }
}
