using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

/// <summary>
/// Digital Certificate 
/// </summary>
public sealed class DigitalCertificate
{
    private UInt64 _ReservedDigitalCertificateKey = 0;
    private string _Subject = string.Empty;
    private string _Issuer = string.Empty;
    private DateTime _validFrom;
    private DateTime _validTo;
    private Boolean _fileDigitalSigned = false;
    private Boolean _isExpired = false;

    
    /// <summary>
    /// WINTRUST_DATA Out parameter PInvoke function (wintrust.dll) 
    /// </summary>
    public struct WINTRUST_DATA
    {
        public UInt32 cbStruct; // DWORD
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPCallbackData;
        public UInt32 dwUIChoice;
        public UInt32 fdwRevocationChecks;
        public UInt32 dwUnionChoice;
        public IntPtr pInfoStruct;
        public UInt32 dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public UInt32 dwProvFlags;
        public UInt32 dwUIContext;
    }

    /// <summary>
    /// WINTRUST_FILE_INFO Out parameter PInvoke function (wintrust.dll)
    /// </summary>
    public struct WINTRUST_FILE_INFO
    {
        public uint cbStruct; // DWORD
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath; // LPCWSTR
        public IntPtr hFile; // HANDLE
        public IntPtr pgKnownSubject;
     }

    /// <summary>
    /// WinVerifyTrust API for API level support
    /// Refer : https://msdn.microsoft.com/en-us/library/windows/desktop/aa388208(v=vs.85).aspx
    /// PInvoke the Native C API from C# call created structure to call C function
    /// PInvoke.net : https://www.pinvoke.net/default.aspx/wintrust/WinVerifyTrust.html
    /// </summary>
    /// <param name="hwnd">HWND - Wind owner </param>
    /// <param name="pgActionID">GUID - The policy provider and the total verification process (WinVerifyTrust) </param>
    /// <param name="pWVTData">LPVOID - The data for the policy (WinVerifyTrust) </param>
    /// <returns></returns>
    [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, ThrowOnUnmappableChar = true)]
    static extern uint WinVerifyTrust(IntPtr hWnd, IntPtr pgActionID, IntPtr pWVTData);

    /// <summary>
    /// Return whether the file is digitally signed
    /// </summary>
    /// <returns>Out param</returns>
    public bool GetVerified()
    {
        return _fileDigitalSigned;
    }

    /// <summary>
    /// Set whether the file is digitally signed
    /// </summary>
    public void SetVerified(bool value)
    {
        _fileDigitalSigned = value;
    }

    public bool IsExpired
    {
        get { return _isExpired; }
        set { _isExpired = value; }
    }
    /// <summary>
    /// Return Subject
    /// </summary>
    /// <returns>Out param</returns>
    public string GetSubject()
    {
        return _Subject;
    }
    /// <summary>
    /// Set Subject
    /// </summary>
    /// <returns>Out param</returns>
    public void SetSubject(string sMessage)
    {
        _Subject = sMessage;
    }

    /// <summary>
    /// Return Issuer
    /// </summary>
    /// <returns>Out param</returns>
    public string GetIssuer()
    {
        return _Issuer;
    }

    /// <summary>
    /// Set Issuer
    /// </summary>
    /// <returns>Out param</returns>
    public void SetIssuer(string sMessage)
    {
        _Issuer = sMessage;
    }

    /// <summary>
    /// Return Valid From
    /// </summary>
    /// <returns>Out param</returns>
    public DateTime GetValidFrom()
    {
        return _validFrom;
    }

    /// <summary>
    /// Set IsValidFrom
    /// </summary>
    /// <returns>Out param</returns>
    public void SetValidFrom(DateTime dDateTime)
    {
        _validFrom = dDateTime;
    }

    /// <summary>
    /// Return Valid To  
    /// </summary>
    /// <returns>Out param</returns>
    public DateTime GetValidTo()
    {
        return _validTo;
    }
    
    /// <summary>
    /// Set ValidTo
    /// </summary>
    /// <returns>Out param</returns>
    public void SetValidTo(DateTime dDateTime)
    {
        _validTo = dDateTime;
    }
    
   
    /// <summary>
    /// Return the public key hash of the certificate
    /// </summary>
    /// <returns>Out param</returns>
    public UInt64 GetPublicKeyHash()
    {
        return _ReservedDigitalCertificateKey;
    }
    /// <summary>
    /// Set the public key hash of the certificate
    /// </summary>
    /// <returns>Out param</returns>
    public void SetPublicKeyHash(UInt64 value)
    {
        _ReservedDigitalCertificateKey = value;
    }

    /// <summary>
    /// Get file's DigitalCertificate
    /// Refer : https://msdn.microsoft.com/en-us/library/system.security.cryptography.x509certificates(v=vs.71).aspx
    /// </summary>
    /// <param name="FilePath">File to be scanned for digital certificate</param>
    public void LoadCertificateFromFile(string FilePath)
    {
        try
        {
           
            X509Certificate ReceivedDigitalCert = X509Certificate.CreateFromSignedFile(FilePath);
            X509Certificate2 bcc = new X509Certificate2(ReceivedDigitalCert);
            Byte[] dd = bcc.GetPublicKey();
            UInt64 ui = Crc64Hash.ComputeCrc(0, dd);
            _ReservedDigitalCertificateKey = ui;
            _Subject = bcc.Subject;
            _Issuer = bcc.Issuer;
            _validFrom = bcc.NotBefore; //DateTime value retrieved
            _validTo = bcc.NotAfter; //DateTime value retrieved
            bcc = null;
            ReceivedDigitalCert = null;
            dd = null;
        }
        catch (Exception ex)
        {
            // A file with no certificate must not keep the previous file's signer.
            _ReservedDigitalCertificateKey = 0; _Subject = _Issuer = string.Empty; _validFrom = _validTo = default(DateTime);
            RegionCatalog.Logger.LogError("cDigitalCertificate|GetDigitalSignature|error", ex);
        }
    }

    /// <summary>
    /// Refer : https://msdn.microsoft.com/en-us/library/windows/desktop/aa388205(v=vs.85).aspx
    /// Pass built parameters to the WinVerifyTrust API (pass the PID invoke function for the API)
    /// </summary>
    /// <param name="FilePath">File to be checked for digital certificate</param>
    public void VerifyFileSignature(string FilePath)
    {
        try
        {
            string strMessage;
            string pcwszFilePath = FilePath;
            uint WinVerifyTrustResult;
            IntPtr pgActionID;
            IntPtr pWVTData;
            Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}"); //Step 1: Get the Action Id

            //Step 2:  Populate the WinVerifyTrust struct
            WINTRUST_FILE_INFO fileData = new WINTRUST_FILE_INFO();
            fileData.pcwszFilePath = pcwszFilePath;
            fileData.cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));


            WINTRUST_DATA wtd = new WINTRUST_DATA();

            wtd.cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            // Allocate memory for the WINTRUST_FILE_INFO structure.
            wtd.pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            // Copy the WINTRUST_FILE_INFO structure to the allocated memory.
            Marshal.StructureToPtr(fileData, wtd.pInfoStruct, false);

            wtd.dwUnionChoice = 0x1;
            wtd.pPolicyCallbackData = IntPtr.Zero;
            wtd.pSIPCallbackData = IntPtr.Zero;
            wtd.dwUIChoice = 0x2; // No window shown 
            wtd.fdwRevocationChecks = 0x0;
            wtd.dwStateAction = 0x0;
            wtd.hWVTStateData = IntPtr.Zero;
            wtd.pwszURLReference = IntPtr.Zero;
            wtd.dwProvFlags = 0x00000080;
            wtd.dwUIContext = 0x0;         
           

            //Step 3:   Call the trust provider with the action and data
            //Allocate memory for the action Id structure
            pgActionID = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(System.Guid)));
            Marshal.StructureToPtr(WINTRUST_ACTION_GENERIC_VERIFY_V2, pgActionID, false);

            //Allocate memory for the data structure
            pWVTData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)));
            Marshal.StructureToPtr(wtd, pWVTData, false);

            IntPtr hwnd = new IntPtr(-1);

            // The blocks are freed also when the call throws (wintrust.dll missing).
            try
            {
                WinVerifyTrustResult = WinVerifyTrust(hwnd, pgActionID, pWVTData);
            }
            finally
            {
                Marshal.DestroyStructure(wtd.pInfoStruct, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(wtd.pInfoStruct);
                Marshal.FreeHGlobal(pgActionID);
                Marshal.FreeHGlobal(pWVTData);
            }

            IsExpired = false;
            _fileDigitalSigned = false;
            strMessage = string.Empty;
            switch (WinVerifyTrustResult)
            {
                case 0:
                    strMessage = "The file is signed and the signature was verified";
                    SetVerified(true);
                    break;

                case 0x800B0100:
                    strMessage = "The file is not signed.";
                    // The file is not signed.
                    break;

                case 0x800B0111:
                    strMessage = "The signature is present, but specifically disallowed.";
                    break;

                case 0x800B0004:
                    // The signature is present, but not trusted.
                    strMessage = "The signature is present, but not trusted.";
                    break;

                case 0x80096010:
                    strMessage = "The digital signature of the object did not verify";
                    //  Trust Failure: The digital signature of the object did not verify.
                    break;

                case 0x80096019:
                    // Trust Failure: A certificate's basic constraint extension has not been observed.
                    strMessage = "A certificate's basic constraint extension has not been observed";
                    break;

                case 0x8009601E:
                    // Trust Failure: The certificate does not meet the Authenticode(tm) financial extensions criteria. 
                    strMessage = "The certificate does not meet or contain the Authenticode(tm) financial extensions.";
                    break;

                case 0x800B0101:
                    //A required certificate is not within its validity period when verifying against the current system clock or the timestamp in the signed file.
          
                    strMessage = "A required certificate is not within its validity period when verifying against the current system clock or the timestamp in the signed file.";
                    IsExpired = true;
                    _fileDigitalSigned = true;
                    break;

                case 0x800B0102:
                    // The validity periods of the certification chain do not nest correctly.
                    strMessage = "The validity periods of the certification chain do not nest correctly.";
                    break;

                case 0x800B0103:
                    // A certificate that can only be used as an end-entity is being used as a CA or visa versa.
                    strMessage = "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
                    break;

                case 0x800B0104:
                    // A path length constraint in the certification chain has been violated.
                    strMessage = "A path length constraint in the certification chain has been violated.";
                    break;

                case 0x800B0105:
                    // A certificate contains an unknown extension that is marked 'critical'.
                    strMessage = "A certificate contains an unknown extension that is marked 'critical'.";
                    break;

                case 0x800B0106:
                    // A certificate being used for a purpose other than the ones specified by its CA.
                    strMessage = "A certificate being used for a purpose other than the ones specified by its CA.";
                    break;

                case 0x800B0107:
                    strMessage = "A parent of a given certificate in fact did not issue that child certificate.";
                    // A parent of a given certificate in fact did not issue that child certificate.
                    break;

                case 0x800B0108:
                    // A certificate is missing or has an empty value for an important field, such as a subject or issuer name.
                    strMessage = "A certificate is missing or has an empty value for an important field, such as a subject or issuer name.";
                    break;

                case 0x800B0109:
                    // A certificate chain processed, but terminated in a root certificate which is not trusted by the trust provider.
                    strMessage = "A certificate chain processed, but terminated in a root certificate which is not trusted by the trust provider.";
                    break;

                case 0x800B010A:
                    // A certificate chain could not be built to a trusted root authority.
                    strMessage = "A certificate chain could not be built to a trusted root authority.";
                    break;

                case 0x800B010C:
                    // A certificate was explicitly revoked by its issuer.
                    strMessage = "A certificate was explicitly revoked by its issuer.";
                    break;

                case 0x800B010D:
                    // The certification path terminates with the test root which is not trusted with the current policy settings.
                    strMessage = "The certification path terminates with the test root which is not trusted with the current policy settings.";
                    break;

                case 0x800B010E:
                    // The revocation process could not continue - the certificate(s) could not be checked.
                    strMessage = "The revocation process could not continue - the certificate(s) could not be checked.";
                    break;

                case 0x800B010F:
                    // The certificate's CN name does not match the passed value.
                    strMessage = "The certificate's CN name does not match the passed value.";
                    break;

                case 0x800B0110:
                    // The certificate is not valid for the requested usage.
                    strMessage = "The certificate is not valid for the requested usage.";
                    break;

                case 0x800B0112:
                    // A certification chain processed correctly, but one of the CA certificates is not trusted by the policy provider.
                    strMessage = "A certification chain processed correctly, but one of the CA certificates is not trusted by the policy provider.";
                    break;

                // These are certificate chain policy errors
                case 0x800B0113:
                    // The certificate has invalid policy.
                    strMessage = "The certificate has invalid policy.";
                    break;

                case 0x800B0114:
                    strMessage = "The certificate has an invalid name. The name is not included in the permitted list or is explicitly excluded.";
                    // The certificate has an invalid name. The name is not included in the permitted list or is explicitly excluded.
                    break;

                // Generic trust failure
                case 0x800B010B:
                    strMessage = "Generic trust failure.";
                    // Generic trust failure.
                    break;

                // System-level errors
                case 0x80096001:
                    strMessage = "A system-level error occurred while verifying trust.";
                    //A system-level error occurred while verifying trust.
                    break;

                case 0x80096002:
                    // The certificate for the signer of the message is invalid or not found.
                    strMessage = "The certificate for the signer of the message is invalid or not found.";
                    break;

                case 0x80096003:
                    // One of the counter signatures was invalid.
                    strMessage = "One of the counter signatures was invalid.";
                    break;

                case 0x80096004:
                    // The signature of the certificate cannot be verified.
                    strMessage = "The signature of the certificate cannot be verified.";
                    break;

                case 0x80096005:
                    // The timestamp countersignature could not be verified.
                    strMessage = "The timestamp signature and/or certificate could not be verified or is malformed.";
                    break;

                case 0x800B0003:
                    // The form specified for the subject is not one supported or known by the specified trust provider.
                    strMessage = "The form specified for the subject is not one supported or known by the specified trust provider";
                    break;

                case 0x800B0001:
                    strMessage = "Unknown trust provider.";
                    // Unknown trust provider.
                    break;

                case 0x800B0002:
                    strMessage = "The trust verification action specified is not supported by the specified trust provider.";
                    //  The trust verification action specified is not supported by the specified trust provider.
                    break;

                case 0x80092001:
                    strMessage = "The length specified for the output data was insufficient.";
                    //The length specified for the output data was insufficient.
                    break;

                case 0x80092002:
                    strMessage = "An error occurred during encode or decode operation.";
                    // An error occurred during encode or decode operation.
                    break;

                case 0x80092003:
                    strMessage = "An error occurred while reading or writing to a file.";
                    // An error occurred while reading or writing to a file.
                    break;

                case 0x80092004:
                    strMessage = "Cannot find object or property.";
                    // Cannot find object or property.
                    break;

                case 0x80092005:
                    strMessage = "The object or property already exists.";
                    // The object or property already exists.
                    break;

                case 0x80092006:
                    strMessage = "No provider was specified for the store or object.";
                    // No provider was specified for the store or object.
                    break;

                case 0x80092007:
                    strMessage = "The specified certificate is self signed.";
                    // The specified certificate is self signed.
                    break;

                case 0x80092008:
                    strMessage = "The previous certificate or CRL context was deleted.";
                    // The previous certificate or CRL context was deleted.
                    break;

                case 0x80092009:
                    strMessage = "Cannot find the requested object.";
                    // Cannot find the requested object.
                    break;

                case 0x8009200A:
                    strMessage = "The certificate does not have a property that references a private key.";
                    // The certificate does not have a property that references a private key.
                    break;

                case 0x8009200B:
                    strMessage = "Cannot find the certificate and private key for decryption.";
                    // Cannot find the certificate and private key for decryption.
                    break;

                case 0x8009200C:
                    strMessage = "Cannot find the certificate and private key to use for decryption.";
                    // Cannot find the certificate and private key to use for decryption.
                    break;

                case 0x8009200D:
                    strMessage = "Not a cryptographic message or the cryptographic message is not formatted correctly.";
                    // Not a cryptographic message or the cryptographic message is not formatted correctly.
                    break;

                case 0x8009200E:
                    strMessage = "The signed cryptographic message does not have a signer for the specified signer index.";
                    // The signed cryptographic message does not have a signer for the specified signer index.
                    break;

                case 0x8009200F:
                    strMessage = "Final closure is pending until additional frees or closes.";
                    // Final closure is pending until additional frees or closes.
                    break;

                case 0x80092010:
                    strMessage = "The certificate is revoked.";
                    // The certificate is revoked.
                    break;

                case 0x80092011:
                    strMessage = "No Dll or exported function was found to verify revocation.";
                    // No Dll or exported function was found to verify revocation.
                    break;

                case 0x80092012:
                    strMessage = "The revocation function was unable to check revocation for the certificate.";
                    // The revocation function was unable to check revocation for the certificate.
                    break;

                case 0x80092013:
                    strMessage = "The revocation function was unable to check revocation because the revocation server was offline.";
                    // The revocation function was unable to check revocation because the revocation server was offline.
                    break;

                case 0x80092014:
                    strMessage = "The certificate is not in the revocation server's database.";
                    // The certificate is not in the revocation server's database.
                    break;

                case 0x80092020:
                    strMessage = "The string contains a non-numeric character.";
                    // The string contains a non-numeric character.
                    break;

                case 0x80092021:
                    strMessage = "The string contains a non-printable character.";
                    // The string contains a non-printable character.
                    break;

                case 0x80092022:
                    strMessage = "The string contains a character not in the 7 bit ASCII character set.";
                    // The string contains a character not in the 7 bit ASCII character set.
                    break;

                case 0x80092023:
                    strMessage = "The string contains an invalid X500 name attribute key, oid, value or delimiter.";
                    // The string contains an invalid X500 name attribute key, oid, value or delimiter.
                    break;

                case 0x80092024:
                    strMessage = "The dwValueType for the CERT_NAME_VALUE is not one of the character strings. Most likely it is either a CERT_RDN_ENCODED_BLOB or CERT_TDN_OCTED_STRING.";
                    // The dwValueType for the CERT_NAME_VALUE is not one of the character strings.  Most likely it is either a CERT_RDN_ENCODED_BLOB or CERT_TDN_OCTED_STRING.
                    break;

                case 0x80092025:
                    strMessage = "The Put operation cannot continue. The file needs to be resized. However, there is already a signature present. A complete signing operation must be done.";
                    //The Put operation cannot continue.  The file needs to be resized.  However, there is already a signature present.  A complete signing operation must be done.
                    break;

                case 0x80092026:
                    strMessage = "CRYPT_E_SECURITY_SETTINGS - The hash representing the subject or the publisher wasn't explicitly trusted by the admin and admin policy has disabled user trust. No signature, publisher or timestamp errors.";
                    // The hash representing the subject or the publisher wasn't explicitly trusted by the admin and admin policy has disabled user trust.
                    break;

                case 0x80092027:
                    strMessage = "No DLL or exported function was found to verify subject usage.";
                    // No DLL or exported function was found to verify subject usage.
                    break;

                case 0x80092028:
                    strMessage = "The called function was unable to do a usage check on the subject.";
                    // The called function was unable to do a usage check on the subject.
                    break;

                case 0x80092029:
                    strMessage = "Since the server was offline, the called function was unable to complete the usage check.";
                    // Since the server was offline, the called function was unable to complete the usage check.
                    break;

                case 0x8009202A:
                    strMessage = "The subject was not found in a Certificate Trust List (CT)";
                    //The subject was not found in a Certificate Trust List (CT).
                    break;

                case 0x8009202B:
                    strMessage = "None of the signers of the cryptographic message or certificate trust list is trusted.";
                    //None of the signers of the cryptographic message or certificate trust list is trusted.
                    break;

                case 0x8009202C:
                    strMessage = "The public key's algorithm parameters are missing.";
                    // The public key's algorithm parameters are missing.
                    break;

                case 0x80093000:
                    strMessage = "OSS Certificate encode/decode error code base See asn1code.h for a definition of the OSS runtime errors. The OSS error values are offset by CRYPT_E_OSS_ERROR.";
                    // OSS Certificate encode/decode error code base  See asn1code.h for a definition of the OSS runtime errors.  The OSS error values are offset by CRYPT_E_OSS_ERROR.
                    break;
                default:
                     strMessage = Convert.ToString(string.Format("Error is:{0}",strMessage));
                    break;
            }

        }
        catch (Exception err) { RegionCatalog.Logger.LogError("cDigitalCertificates::VerifyTrust : ", err); }
    }
}
