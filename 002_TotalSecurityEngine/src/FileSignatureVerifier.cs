/*
 * Checks the Authenticode signature of a file and records who signed it. VerifyTrust copies a
 * file-info block and a trust-data block into unmanaged memory, calls WinVerifyTrust from
 * wintrust.dll, frees the blocks and turns the returned code into two flags, signed and time
 * error. ReadCertificate separately loads the signer certificate embedded in the file and stores
 * its subject, issuer, validity dates and a 64-bit value computed from its public key. The two
 * methods share no state and can run in either order; the getters return whatever the latest call
 * left, and the setters overwrite it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

/// <summary>
/// Each ReadCertificate or VerifyTrust call replaces earlier results, and the fields are not
/// synchronized, so one instance should not be used for two files at once.
/// </summary>
public sealed class FileSignatureVerifier
{
    /// <summary>
    /// StructureToPtr copies this into unmanaged memory and also allocates a native copy of
    /// pcwszFilePath, which DestroyStructure releases later. cbStruct must hold the marshaled size,
    /// which VerifyTrust fills in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINTRUST_FILE_INFO
    {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }
    /// <summary>
    /// Field order and widths have to follow the native WINTRUST_DATA layout, since the struct is
    /// copied field by field into the block WinVerifyTrust reads. pInfoStruct carries the address
    /// of the marshaled file info.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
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

    // DLL export and method declaration
    [DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true, ThrowOnUnmappableChar = true)]
    private static extern uint WinVerifyTrust(
        IntPtr hwnd,
        IntPtr pgActionID,
        IntPtr pWVTData);

    /// <summary>
    /// Subject and issuer start empty rather than null, so getters called before ReadCertificate
    /// return an empty string.
    /// </summary>
    string _subject = string.Empty;
    string _issuer = string.Empty;

    /// <summary>
    /// Both flags are written only by VerifyTrust or the setters and read through GetIsSigned and
    /// GetIsTimeError.
    /// </summary>
    bool _signed = false;
    bool _timeError = false;

    /// <summary>
    /// These hold DateTime.MinValue until ReadCertificate succeeds, and are set back to it when
    /// reading fails.
    /// </summary>
    DateTime _NotBefore;
    DateTime _NotAfter;

    /// <summary>
    /// Zero means no certificate was read or reading failed; a key whose computed value is zero
    /// would look the same.
    /// </summary>
    UInt64 _publicKeyHash;

    /// <summary>
    /// Does no work; all results come from later calls to ReadCertificate and VerifyTrust.
    /// </summary>
    public FileSignatureVerifier()
    { }

    /// <summary>
    /// returns true if the file is signed; also set when its certificate is outside its validity period
    /// </summary>
    public bool GetIsSigned()
    {
        return _signed;
    }
    /// <summary>
    /// The next VerifyTrust call overwrites a value set here.
    /// </summary>
    public void SetIsSigned(bool val)
    {
        _signed = val;
    }

    /// <summary>
    /// returns true if a certificate of the file is not within its validity period
    /// </summary>
    public bool GetIsTimeError()
    {
        return _timeError;
    }
    public void SetIsTimeError(bool val)
    {
        _timeError = val;
    }


    /// <summary>
    /// Returns the subject name from the last successful ReadCertificate, or an empty string.
    /// </summary>
    public string GetSubject()
    {
        return _subject;
    }

    public void SetSubject(string val)
    {
        _subject = val;
    }


    public string GetIssuer()
    {
        return _issuer;
    }
    public void SetIssuer(string val)
    {
        _issuer = val;
    }

    public DateTime GetValidFrom()
    {
        return _NotBefore;
    }
    public void SetValidFrom(DateTime val)
    {
        _NotBefore = val;
    }


    public DateTime GetValidTo()
    {
        return _NotAfter;
    }
    public void SetValidTo(DateTime val)
    {
        _NotAfter = val;
    }


    /// <summary>
    /// The value is computed from the public key bytes alone, not from the whole certificate, so
    /// certificates that differ only in other fields give the same input.
    /// </summary>
    public UInt64 GetPublicKeyHash()
    {
        return _publicKeyHash;
    }
    public void SetPublicKeyHash(UInt64 val)
    {
        _publicKeyHash = val;
    }

    /// <summary>
    /// Function to extract digital signature certificate for the specified file
    /// </summary>
    public void ReadCertificate(string FilePath)
    {
        try
        {
            // Throws when the file has no embedded signature; the catch below logs it and clears
            // the fields.
            X509Certificate de_sign = X509Certificate.CreateFromSignedFile(FilePath);
            // Wrapping the certificate in X509Certificate2 gives access to the NotBefore and
            // NotAfter properties, which the base type lacks.
            X509Certificate2 x509cert = new X509Certificate2(de_sign);

            byte[] buff = x509cert.GetPublicKey();
            // Crc64Hash2.Compute is called with 0 as its first argument and the key bytes; its
            // result becomes the value returned by GetPublicKeyHash.
            ulong crc = Crc64Hash2.Compute(0, buff);

            // Fields are assigned only after every read above has succeeded, so an exception
            // leaves nothing half written before the catch clears them.
            this._publicKeyHash = crc;
            this._subject = x509cert.Subject;
            this._issuer = x509cert.Issuer;
            // X509Certificate2 reports NotBefore and NotAfter in local time.
            this._NotBefore = x509cert.NotBefore;
            this._NotAfter = x509cert.NotAfter;

            x509cert = null;
            de_sign = null;
            buff = null;
        }
        catch (Exception ex)
        {
            // All failures, including unsigned files, end up in the log and clear subject, issuer,
            // dates and hash, so no earlier file's signer is left in them.
            _publicKeyHash = 0; _subject = _issuer = string.Empty; _NotBefore = _NotAfter = default(DateTime);
            // The exception is logged, not rethrown, so callers learn of the failure only from the
            // cleared fields.
            RegionCatalog.Logger.LogError("cDigitalCertificate|GetDigitalSignature|error", ex);
        }
    }

    /// <summary>
    /// Function to verify whether the specified file is having valid digital signature. This functions will also update the signed and time error flags
    /// </summary>
    public void VerifyTrust(string FilePath)
    {
        // Every step is inside the try, so any exception is logged and swallowed. An exception
        // before the flags are reset leaves the previous call's flags in place.
        try
        {
            // Among these named codes, only CERT_E_EXPIRED changes a flag; the others just select
            // a message.
            const uint TRUST_E_NOSIGNATURE = 0x800B0100; // File does not signature
            const uint TRUST_E_EXPLICIT_DISTRUST = 0x800B0111; // File is explicitly not trusted

            const uint CERT_E_EXPIRED = 0x800B0101; // File's signing cert has expired
            const uint CERT_E_CHAINING = 0x800B010A; // Unable to verify signature chain

            // WinVerifyTrust takes the action id by pointer, so this string is parsed into a Guid
            // and copied into unmanaged memory below.
            const string WINTRUST_ACTION_TRUSTPROVIDER_TEST = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";


            //wintrust structures initialisation

            //initializing fileinfo structure of wintrust
            WINTRUST_FILE_INFO FileInfo = new WINTRUST_FILE_INFO();
            FileInfo.pcwszFilePath = FilePath;
            // cbStruct holds the marshaled size of the struct, which is the size of the block the
            // native side will read.
            FileInfo.cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));

            //initializing trustdata structure of wintrust
            WINTRUST_DATA WinTrustData = new WINTRUST_DATA();

            WinTrustData.cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            // The file info gets its own native block. Its address goes into pInfoStruct before
            // WinTrustData is marshaled, so the native copy of WinTrustData points at it.
            WinTrustData.pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            // The last argument is false because the block is freshly allocated and holds no
            // earlier structure to free. This call also allocates the native path string.
            Marshal.StructureToPtr(FileInfo, WinTrustData.pInfoStruct, false);

            // Union choice 1 selects the file form, telling WinVerifyTrust to read pInfoStruct as
            // a WINTRUST_FILE_INFO.
            WinTrustData.dwUnionChoice = 1;
            WinTrustData.pPolicyCallbackData = IntPtr.Zero;
            WinTrustData.pSIPCallbackData = IntPtr.Zero;
            WinTrustData.dwUIChoice = 2;
            WinTrustData.fdwRevocationChecks = 0;
            // With no state action and no state handle, the call keeps nothing open and needs no
            // second closing call.
            WinTrustData.dwStateAction = 0;
            WinTrustData.hWVTStateData = IntPtr.Zero;
            WinTrustData.pwszURLReference = IntPtr.Zero;
            WinTrustData.dwProvFlags = 0x00000080;      // revocation checking : check only the end certificate
            WinTrustData.dwUIContext = 0;

            //initializing actionid structure of wintrust

            Guid ActionID = new Guid(WINTRUST_ACTION_TRUSTPROVIDER_TEST);

            //Marshall acionID structure

            IntPtr pGuidActionID = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
            // A Guid is 16 bytes of blittable data, so this is a plain copy with nothing to
            // destroy later; FreeHGlobal alone releases it.
            Marshal.StructureToPtr(ActionID, pGuidActionID, false);

            //Marshall wintustdata structure

            IntPtr pWinTrustData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)));
            // Marshaled only after every field is set; changes to the managed WinTrustData after
            // this line would not reach the block WinVerifyTrust reads.
            Marshal.StructureToPtr(WinTrustData, pWinTrustData, false);

            // Call WinVerifyTrust, passing it an Invalid window handle

            // to indicate we don't want any UI
            IntPtr hWnd = new IntPtr(unchecked((int)0xFFFFFFFF));
            // The result is an HRESULT read as uint: 0 means the signature verified, and any other
            // value is one of the failure codes below.
            uint lErrorCode = WinVerifyTrust(hWnd, pGuidActionID, pWinTrustData);

            // All three native blocks are released right after the call; the switch below needs
            // only the returned code.
            Marshal.FreeHGlobal(pWinTrustData);
            Marshal.FreeHGlobal(pGuidActionID);
            // DestroyStructure frees the native path string the marshaler placed inside
            // pInfoStruct. It reads that pointer from the block, so it has to run before the block
            // itself is freed.
            Marshal.DestroyStructure(WinTrustData.pInfoStruct, typeof(WINTRUST_FILE_INFO));
            Marshal.FreeHGlobal(WinTrustData.pInfoStruct);

            // Both flags are cleared before the switch, so any code the switch does not act on
            // leaves the file reported as unsigned.
            _signed = false;
            _timeError = false;
            string errorMsg = String.Empty;

            // For example, 0 gives signed true and time error false; 0x800B0101 gives both true;
            // 0x800B0100 or any unlisted code gives both false.
            switch (lErrorCode)
            {
                case 0:
                    errorMsg = "The file is signed and the signature was verified";
                    // This has the same effect as _signed = true; _timeError stays false from the
                    // reset.
                    this.SetIsSigned(true);
                    break;
                // A file without an embedded signature lands here with both flags false.
                case TRUST_E_NOSIGNATURE:
                    errorMsg = "The file is not signed.";
                    break;
                case TRUST_E_EXPLICIT_DISTRUST:
                    errorMsg = "The signature is present, but specifically disallowed.";
                    break;
                case 0x800B010B:
                    errorMsg = "Generic trust failure.";
                    break;
                case 0x80092026:
                    errorMsg = "CRYPT_E_SECURITY_SETTINGS - The hash representing the subject or the publisher wasn't explicitly trusted by the admin and admin policy has disabled user trust. No signature, publisher or timestamp errors.";
                    break;
                case 0x800B0109:
                    errorMsg = "A certificate chain processed, but terminated in a root certificate which is not trusted by the trust provider.";
                    break;
                case 0x800B0001:
                    errorMsg = "Unknown trust provider.";
                    break;
                case 0x800B0002:
                    errorMsg = "The trust verification action specified is not supported by the specified trust provider.";
                    break;
                case 0x800B0003:
                    errorMsg = "The form specified for the subject is not one supported or known by the specified trust provider";
                    break;
                case 0x800B0004:
                    errorMsg = "The signature is present, but not trusted.";
                    break;
                case 0x80092001:
                    errorMsg = "The length specified for the output data was insufficient.";
                    break;
                case 0x80092002:
                    errorMsg = "An error occurred during encode or decode operation.";
                    break;
                case 0x80092003:
                    errorMsg = "An error occurred while reading or writing to a file.";
                    break;
                case 0x80092004:
                    errorMsg = "Cannot find object or property.";
                    break;
                case 0x80092005:
                    errorMsg = "The object or property already exists.";
                    break;
                case 0x80092006:
                    errorMsg = "No provider was specified for the store or object.";
                    break;
                case 0x80092007:
                    errorMsg = "The specified certificate is self signed.";
                    break;
                case 0x80092008:
                    errorMsg = "The previous certificate or CRL context was deleted.";
                    break;
                case 0x80092009:
                    errorMsg = "Cannot find the requested object.";
                    break;
                case 0x8009200A:
                    errorMsg = "The certificate does not have a property that references a private key.";
                    break;
                case 0x8009200B:
                    errorMsg = "Cannot find the certificate and private key for decryption.";
                    break;
                case 0x8009200C:
                    errorMsg = "Cannot find the certificate and private key to use for decryption.";
                    break;
                case 0x8009200D:
                    errorMsg = "Not a cryptographic message or the cryptographic message is not formatted correctly.";
                    break;
                case 0x8009200E:
                    errorMsg = "The signed cryptographic message does not have a signer for the specified signer index.";
                    break;
                case 0x8009200F:
                    errorMsg = "Final closure is pending until additional frees or closes.";
                    break;
                case 0x80092010:
                    errorMsg = "The certificate is revoked.";
                    break;
                case 0x80092011:
                    errorMsg = "No Dll or exported function was found to verify revocation.";
                    break;
                case 0x80092012:
                    errorMsg = "The revocation function was unable to check revocation for the certificate.";
                    break;
                case 0x80092013:
                    errorMsg = "The revocation function was unable to check revocation because the revocation server was offline.";
                    break;
                case 0x80092014:
                    errorMsg = "The certificate is not in the revocation server's database.";
                    break;
                case 0x80092020:
                    errorMsg = "The string contains a non-numeric character.";
                    break;
                case 0x80092021:
                    errorMsg = "The string contains a non-printable character.";
                    break;
                case 0x80092022:
                    errorMsg = "The string contains a character not in the 7 bit ASCII character set.";
                    break;
                case 0x80092023:
                    errorMsg = "The string contains an invalid X500 name attribute key, oid, value or delimiter.";
                    break;
                case 0x80092024:
                    errorMsg = "The dwValueType for the CERT_NAME_VALUE is not one of the character strings. Most likely it is either a CERT_RDN_ENCODED_BLOB or CERT_TDN_OCTED_STRING.";
                    break;
                case 0x80092025:
                    errorMsg = "The Put operation cannot continue. The file needs to be resized. However, there is already a signature present. A complete signing operation must be done.";
                    break;
                case 0x80092027:
                    errorMsg = "No DLL or exported function was found to verify subject usage.";
                    break;
                case 0x80092028:
                    errorMsg = "The called function was unable to do a usage check on the subject.";
                    break;
                case 0x80092029:
                    errorMsg = "Since the server was offline, the called function was unable to complete the usage check.";
                    break;
                case 0x8009202A:
                    errorMsg = "The subject was not found in a Certificate Trust List (CT)";
                    break;
                case 0x8009202B:
                    errorMsg = "None of the signers of the cryptographic message or certificate trust list is trusted.";
                    break;
                case 0x8009202C:
                    errorMsg = "The public key's algorithm parameters are missing.";
                    break;
                case 0x80093000:
                    errorMsg = "OSS Certificate encode/decode error code base See asn1code.h for a definition of the OSS runtime errors. The OSS error values are offset by CRYPT_E_OSS_ERROR.";
                    break;
                // An expired signer still counts as signed, so GetIsSigned alone does not mean the
                // signature verified. Callers that need that must also check that GetIsTimeError
                // is false.
                case CERT_E_EXPIRED:
                    errorMsg = "A required certificate is not within its validity period when verifying against the current system clock or the timestamp in the signed file.";
                    _signed = true;
                    _timeError = true;
                    break;
                case 0x800B0102:
                    errorMsg = "The validity periods of the certification chain do not nest correctly.";
                    break;
                case 0x800B0103:
                    errorMsg = "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
                    break;
                case 0x800B0104:
                    errorMsg = "A path length constraint in the certification chain has been violated.";
                    break;
                case 0x800B0105:
                    errorMsg = "A certificate contains an unknown extension that is marked 'critical'.";
                    break;
                case 0x800B0106:
                    errorMsg = "A certificate being used for a purpose other than the ones specified by its CA.";
                    break;
                case 0x800B0107:
                    errorMsg = "A parent of a given certificate in fact did not issue that child certificate.";
                    break;
                case 0x800B0108:
                    errorMsg = "A certificate is missing or has an empty value for an important field, such as a subject or issuer name.";
                    break;
                // A chain that cannot reach a trusted root is also reported as unsigned by the
                // flags.
                case CERT_E_CHAINING:
                    errorMsg = "A certificate chain could not be built to a trusted root authority.";
                    break;
                case 0x800B010C:
                    errorMsg = "A certificate was explicitly revoked by its issuer.";
                    break;
                case 0x800B010D:
                    errorMsg = "The certification path terminates with the test root which is not trusted with the current policy settings.";
                    break;
                case 0x800B010E:
                    errorMsg = "The revocation process could not continue - the certificate(s) could not be checked.";
                    break;
                case 0x800B010F:
                    errorMsg = "The certificate's CN name does not match the passed value.";
                    break;
                case 0x800B0110:
                    errorMsg = "The certificate is not valid for the requested usage.";
                    break;
                case 0x800B0112:
                    errorMsg = "A certification chain processed correctly, but one of the CA certificates is not trusted by the policy provider.";
                    break;
                case 0x800B0113:
                    errorMsg = "The certificate has invalid policy.";
                    break;
                case 0x800B0114:
                    errorMsg = "The certificate has an invalid name. The name is not included in the permitted list or is explicitly excluded.";
                    break;
                case 0x80096001:
                    errorMsg = "A system-level error occurred while verifying trust.";
                    break;
                case 0x80096002:
                    errorMsg = "The certificate for the signer of the message is invalid or not found.";
                    break;
                case 0x80096003:
                    errorMsg = "One of the counter signatures was invalid.";
                    break;
                case 0x80096004:
                    errorMsg = "The signature of the certificate cannot be verified.";
                    break;
                case 0x80096005:
                    errorMsg = "The timestamp signature and/or certificate could not be verified or is malformed.";
                    break;
                case 0x80096010:
                    errorMsg = "The digital signature of the object did not verify";
                    break;
                case 0x80096019:
                    errorMsg = "A certificate's basic constraint extension has not been observed";
                    break;
                case 0x8009601E:
                    errorMsg = "The certificate does not meet or contain the Authenticode(tm) financial extensions.";
                    break;
                // Codes not listed here fall through with both flags false.
                default:
                    errorMsg = String.Format("Error is:{0}", errorMsg);
                    break;
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed; the caller sees only the flags as they stood.
            RegionCatalog.Logger.LogError("cDigitalCertificates::VerifyTrust : ", ex);
        }
    }
}
