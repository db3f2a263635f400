/*
 * Collects signing information about a file through two independent calls that write into the same
 * instance. VerifyCertificateFile takes the signer certificate out of the file and stores its
 * subject, issuer, validity dates and a 64-bit hash of its public key. VerifyFileTrust copies
 * WINTRUST_DATA and WINTRUST_FILE_INFO into unmanaged memory, calls WinVerifyTrust, frees that
 * memory and reduces the returned code to the trusted and unknownSigner flags. Neither method
 * returns a result; both catch every exception and log it, and callers read the outcome through
 * the Get methods afterwards.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;


public sealed class SignatureVerifier
{
	// Fields
    private bool trusted;
    /// <summary>
    /// Set only for return code 0x800B0101 in VerifyFileTrust, or through SetUnknownSigner.
    /// </summary>
    private bool unknownSigner;
    /// <summary>
    /// notBefore and notAfter stay default(DateTime) until VerifyCertificateFile succeeds, and
    /// return to that value when the call fails.
    /// </summary>
    private DateTime notBefore;
    private DateTime notAfter;
    /// <summary>
    /// subject and issuer begin as String.Empty from the constructor and return to it when a
    /// certificate read fails.
    /// </summary>
    private string subject;
    private string issuer;
    /// <summary>
    /// Holds Crc64Hash.ComputeCrc over the public key bytes with a starting value of 0; it is 0
    /// before any read and after a failed one.
    /// </summary>
    private ulong keyHash;

	// Methods
    public SignatureVerifier ()
    {
        // Starting both strings empty means GetSubject and GetIssuer return an empty string rather
        // than null before any certificate has been read.
        this.subject = String.Empty;
        this.issuer = String.Empty;
    }

    /// <summary>
    /// ExactSpelling binds to the export by this exact name, with no A or W suffix. The uint return
    /// lets VerifyFileTrust compare the hex status codes without sign conversion. SetLastError
    /// keeps the native last-error value available through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("wintrust.dll", 
        EntryPoint = "WinVerifyTrust",
        CharSet = CharSet.Unicode, 
        SetLastError = true, 
        ExactSpelling = true, 
        ThrowOnUnmappableChar = true)]
    static extern uint  WinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWinTrustData);
    /// <summary>
    /// Fields are marshalled in declaration order, since C# structs default to sequential layout,
    /// so reordering or adding a field changes what WinVerifyTrust reads at each offset.
    /// </summary>
    public struct WINTRUST_DATA
    {
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPCallbackData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pInfoStruct;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
    }
    /// <summary>
    /// Holds the path of the file to check; VerifyFileTrust fills only cbStruct and pcwszFilePath
    /// and leaves hFile and pgKnownSubject zero.
    /// </summary>
    public struct WINTRUST_FILE_INFO
    {
        public uint cbStruct;                                   // = sizeof(WINTRUST_FILE_INFO)
    /// <summary>
    /// Because the path is a string, StructureToPtr allocates a separate unmanaged copy of it, and
    /// Marshal.DestroyStructure must free that copy.
    /// </summary>
    [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;                            // required, file path of signed file
        public IntPtr hFile;                                    // optional, open handle to pcwszFilePath
        public IntPtr pgKnownSubject;                           // optional, subject type if it is known
    }

    /// <summary>
    /// The Get and Set pairs read and write fields with no checks; a later verification call
    /// overwrites whatever a setter stored in the fields that call touches.
    /// </summary>
    public bool GetTrusted()
    {
        return this.trusted;
    }

    public void SetTrusted(bool value)
    {
        this.trusted = value;
    }

    public bool GetUnknownSigner()
    {
        return this.unknownSigner;
    }

    public void SetUnknownSigner(bool value)
    {
        this.unknownSigner = value;
    }

    public string GetSubject()
    {
        return this.subject;
    }

    public void SetSubject(string value)
    {
        this.subject = value;
    }

    public string GetIssuer()
    {
        return this.issuer;
    }

    public void SetIssuer(string value)
    {
        this.issuer = value;
    }

    /// <summary>
    /// X509Certificate2 reports NotBefore and NotAfter in local time, so both values stored here
    /// are in local time.
    /// </summary>
    public DateTime GetNotBefore()
    {
        return this.notBefore;
    }

    public void SetNotBefore(DateTime value)
    {
        this.notBefore = value;
    }

    public DateTime GetNotAfter()
    {
        return this.notAfter;
    }

    public void SetNotAfter(DateTime value)
    {
        this.notAfter = value;
    }

    public ulong GetKeyHash()
    {
        return this.keyHash;
    }

    public void SetKeyHash(ulong value)
    {
        this.keyHash = value;
    }

	
    /// <summary>
    /// Reads the certificate embedded in a signed file and stores its subject, issuer, validity
    /// period and key hash. It does not check the signature's validity. On any failure, such as an
    /// unsigned file or a missing path, the error is logged and the fields are cleared.
    /// </summary>
    public void VerifyCertificateFile(string filePath)
    {

        try
        {
            // CreateFromSignedFile reads the certificate embedded in the file's signature;
            // wrapping it on the next line adds the NotBefore and NotAfter properties that
            // X509Certificate lacks.
            X509Certificate cert = X509Certificate.CreateFromSignedFile(filePath);
            X509Certificate2 cert2 = new X509Certificate2(cert);

            // GetPublicKey returns only the raw key bytes, so two certificates that share a key
            // give ComputeCrc the same input even if their subjects or dates differ.
            byte[] res = cert2.GetPublicKey();
            ulong val = Crc64Hash.ComputeCrc(0, res);

            // keyHash is written before Subject and the dates are read. If one of those reads
            // throws, the catch resets all five fields, so old and new values never mix.
            keyHash = val;

            subject = cert2.Subject;
            issuer = cert2.Issuer;
            notBefore = cert2.NotBefore;
            notAfter = cert2.NotAfter;

            cert2 = null;
            cert = null;
            res = null;
        }
        catch (Exception ex)
        {
            // keyHash becomes 0, subject and issuer become String.Empty, and both dates become
            // default(DateTime); trusted and unknownSigner are not touched.
            keyHash = 0; subject = issuer = String.Empty; notBefore = notAfter = default(DateTime);
            // Logged under the tag DigitalSignature, which separates these failures from
            // VerifyFileTrust's DigitalNewSignature entries.
            RegionCatalog.Logger.LogError("DigitalSignature", ex);
        }
    }


    /// <summary>
    /// Runs WinVerifyTrust on the file with no UI and no revocation checking, and keeps only two
    /// facts from the result: whether it was 0 and whether it was 0x800B0101.
    /// </summary>
    public void VerifyFileTrust(string filePath)
    {
        try
        {
            String strResult;
            uint lngReturn;

            string filename = filePath;
            // The action GUID comes from a StringTable entry. If that text is not a valid GUID,
            // new Guid throws and the catch logs it before any unmanaged memory is allocated.
            System.Guid actionID = new System.Guid(StringTable.GetString2(1544424297));
            WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO();
            fileInfo.pcwszFilePath = filename;
            // Marshal.SizeOf yields the unmanaged size of each struct, which is the size the
            // native side reads from cbStruct.
            fileInfo.cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            WINTRUST_DATA trustData = new WINTRUST_DATA();
            trustData.cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            // use the file on the disk
            trustData.pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            // fileInfo is copied into the block at this moment, so later changes to it would not
            // reach the native call; the copy includes a newly allocated path string.
            Marshal.StructureToPtr(fileInfo, trustData.pInfoStruct, false);
            trustData.dwUnionChoice = 1; // WTD_CHOICE_FILE;
            trustData.pPolicyCallbackData = IntPtr.Zero;
            trustData.pSIPCallbackData = IntPtr.Zero;
            trustData.dwUIChoice = 2; // WTD_UI_NONE
            trustData.fdwRevocationChecks = 0; //WTD_REVOKE_NONE
            trustData.dwStateAction = 0; // WTD_STATEACTION_IGNORE
            trustData.hWVTStateData = IntPtr.Zero;// hWVTStateData
            trustData.pwszURLReference = IntPtr.Zero; // pwszURLReference
            trustData.dwProvFlags = 128; //WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT
            trustData.dwUIContext = 0;
            // setup pgActionID
            IntPtr pgActionID = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(System.Guid)));
            // WinVerifyTrust takes the action ID by pointer, so the Guid is copied into its own
            // unmanaged 16-byte block.
            Marshal.StructureToPtr(actionID, pgActionID, false);
            // setup data
            IntPtr pWinTrustData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)));
            // trustData is copied by value here, so every field above, including pInfoStruct, must
            // already hold its final value before this call.
            Marshal.StructureToPtr(trustData, pWinTrustData, false);

            // do the verification...
            IntPtr hwnd = new IntPtr(-1);
            // A window handle of -1 tells WinVerifyTrust there is no interactive user. The call
            // returns 0 for a trusted signature and a nonzero status code otherwise.
            lngReturn = WinVerifyTrust(hwnd, pgActionID, pWinTrustData);
            // DestroyStructure frees the unmanaged path string held inside pInfoStruct, so it has
            // to run while that block is still allocated, before FreeHGlobal releases it.
            Marshal.DestroyStructure(trustData.pInfoStruct, typeof(WINTRUST_FILE_INFO));
            Marshal.FreeHGlobal(trustData.pInfoStruct);
            // The GUID block and the WINTRUST_DATA copy contain no separately allocated members,
            // so FreeHGlobal alone releases each of them.
            Marshal.FreeHGlobal(pgActionID);
            Marshal.FreeHGlobal(pWinTrustData);

            // Both flags are cleared before the switch so that results from an earlier call on
            // this instance cannot survive a new verification.
            trusted = false;
            unknownSigner = false;

            // default
            strResult = string.Empty;
            // Every case chooses a message for strResult, and only case 0 and case 0x800B0101 also
            // change instance state. Many messages come from StringTable.GetString2 by numeric
            // key; the rest are literals.
            switch (lngReturn)
            {
                case 0:
                    strResult = "Digitally signed file is okay";
                    // This is the only place the method sets trusted to true, so a nonzero code,
                    // listed or not, always leaves it false.
                    this.SetTrusted(true);
                    break;
                case 0x80092001:
                    strResult = StringTable.GetString2(1544423874);
                    break;
                case 0x80092002:
                    strResult = StringTable.GetString2(1544424961);
                    break;
                case 0x80092003:
                    strResult = StringTable.GetString2(1544425022);
                    break;
                case 0x80092004:
                    strResult = StringTable.GetString2(1544425082);
                    break;
                case 0x80092005:
                    strResult = StringTable.GetString2(1544425116);
                    break;
                case 0x80092006:
                    strResult = StringTable.GetString2(1544425167);
                    break;
                case 0x80092007:
                    strResult = StringTable.GetString2(1544425222);
                    break;
                case 0x80092008:
                    strResult = StringTable.GetString2(1544425270);
                    break;
                case 0x80092009:
                    strResult = StringTable.GetString2(1544425331);
                    break;
                case 0x8009200A:
                    strResult = StringTable.GetString2(1544425371);
                    break;
                case 0x8009200B:
                    strResult = StringTable.GetString2(1544425445);
                    break;
                case 0x8009200C:
                    strResult = StringTable.GetString2(1544424491);
                    break;
                case 0x8009200D:
                    strResult = StringTable.GetString2(1544424562);
                    break;
                case 0x8009200E:
                    strResult = StringTable.GetString2(1544424655);
                    break;
                case 0x8009200F:
                    strResult = StringTable.GetString2(1544424745);
                    break;
                case 0x80092010:
                    strResult = StringTable.GetString2(1544424808);
                    break;
                case 0x80092011:
                    strResult = StringTable.GetString2(1544424846);
                    break;
                case 0x80092012:
                    strResult = StringTable.GetString2(1544424908);
                    break;
                case 0x80092013:
                    strResult = StringTable.GetString2(1544426018);
                    break;
                case 0x80092014:
                    strResult = StringTable.GetString2(1544426122);
                    break;
                case 0x80092020:
                    strResult = StringTable.GetString2(1544426184);
                    break;
                case 0x80092021:
                    strResult = StringTable.GetString2(1544426237);
                    break;
                case 0x80092022:
                    strResult = StringTable.GetString2(1544426288);
                    break;
                case 0x80092023:
                    strResult = StringTable.GetString2(1544426364);
                    break;
                case 0x80092024:
                    strResult = StringTable.GetString2(1544426453);
                    break;
                case 0x80092025:
                    strResult = StringTable.GetString2(1544425591);
                    break;
                case 0x80092026:
                    strResult = StringTable.GetString2(1544423547);
                    break;
                case 0x80092027:
                    strResult = StringTable.GetString2(1544425750);
                    break;
                case 0x80092028:
                    strResult = StringTable.GetString2(1544425817);
                    break;
                case 0x80092029:
                    strResult = StringTable.GetString2(1544425888);
                    break;
                case 0x8009202A:
                    strResult = StringTable.GetString2(1544427008);
                    break;
                case 0x8009202B:
                    strResult = StringTable.GetString2(1544427079);
                    break;
                case 0x8009202C:
                    strResult = StringTable.GetString2(1544427170);
                    break;
                case 0x80093000:
                    strResult = StringTable.GetString2(1544427225);
                    break;
                case 0x800B0001:
                    strResult = "Trust provider is not recognized on this system";
                    break;
                case 0x800B0002:
                    strResult = "Trust provider does not support the specified action";
                    break;
                case 0x800B0003:
                    strResult = "Trust provider does not support the form specified for the subject";
                    break;
                case 0x800B0004:
                    strResult = "Trust provider does not have the signer certificate";
                    break;
                case 0x800B0100:
                    strResult = "WVTPolicyCreate has already been called, value set on second call";
                    break;
                case 0x800B0101:
                    strResult = "WVTPolicyCreate has not been called, value returned by first call";
                    // The one code that marks the signer as unknown; trusted stays false here,
                    // since only code 0 sets it.
                    unknownSigner = true;
                    break;
                case 0x800B0102:
                    strResult = "Signature is not trusted for the specified policy";
                    break;
                case 0x800B0103:
                    strResult = "Signature does not check out";
                    break;
                case 0x800B0104:
                    strResult = "Signature provider expired. Could be due to lack of revocation data";
                    break;
                case 0x800B0105:
                    strResult = "Invalid policy data structure";
                    break;
                case 0x800B0106:
                    strResult = "Policy data is present but no policy provider is defined";
                    break;
                case 0x800B0107:
                    strResult = StringTable.GetString2(1544426931);
                    break;
                case 0x800B0108:
                    strResult = StringTable.GetString2(1544428039);
                    break;
                case 0x800B0109:
                    strResult = StringTable.GetString2(1544423752);
                    break;
                case 0x800B010A:
                    strResult = "Certificate Trust Chain is not trusted for the specified policy";
                    break;
                case 0x800B010B:
                    strResult = StringTable.GetString2(1544423512);
                    break;
                case 0x800B010C:
                    strResult = StringTable.GetString2(1544428222);
                    break;
                case 0x800B010D:
                    strResult = StringTable.GetString2(1544428276);
                    break;
                case 0x800B010E:
                    strResult = StringTable.GetString2(1544428394);
                    break;
                case 0x800B010F:
                    strResult = StringTable.GetString2(1544428487);
                    break;
                case 0x800B0110:
                    strResult = StringTable.GetString2(1544427526);
                    break;
                case 0x800B0111:
                    strResult = StringTable.GetString2(1544424430);
                    break;
                case 0x800B0112:
                    strResult = StringTable.GetString2(1544427586);
                    break;
                case 0x800B0113:
                    strResult = StringTable.GetString2(1544427707);
                    break;
                case 0x800B0114:
                    strResult = StringTable.GetString2(1544427745);
                    break;
                case 0x80096001:
                    strResult = "Algorithm MD2 for has known weaknesses and will not be supported in this software.";
                    break;
                case 0x80096002:
                    strResult = "Algorithm MD4 for has known weaknesses and will not be supported in this software.";
                    break;
                case 0x80096003:
                    strResult = "Algorithm MD5 for has known weaknesses and will not be supported in this software.";
                    break;
                case 0x80096004:
                    strResult = "Algorithm SHA1 is not approved and will not be supported in this software.";
                    break;
                case 0x80096005:
                    strResult = "Sgn Header could not be decoded and verification of signature failed.";
                    break;
                case 0x80096010:
                    strResult = StringTable.GetString2(1544429216);
                    break;
                case 0x80096019:
                    strResult = StringTable.GetString2(1544429279);
                    break;
                case 0x8009601E:
                    strResult = StringTable.GetString2(1544429344);
                    break;
                default:
                    // Codes without a case label land here with both flags still false.
                    strResult = String.Format("An unknown error occurred trying to verify the signature of the {0} file.", strResult);
                    break;
            }
        }
        catch (Exception exception)
        {
            // Failures are logged under the tag DigitalNewSignature, and this handler does not
            // change the flags.
            RegionCatalog.Logger.LogError("DigitalNewSignature", exception);
        }
    }
}
