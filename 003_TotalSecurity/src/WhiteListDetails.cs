/*
 * Gathers the exclusion data a scan consults and checks files against a list of signing-key
 * hashes. The constructor runs LoadAllWhiteList, which reads ignored folders and files from scan
 * history, builds default excluded paths and skipped name fragments, then loads the key hashes.
 * IsDigitalWhiteListed combines SignatureChecker with that hash list. Failures are logged rather
 * than thrown, so after a failed step a list may be null or partly filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;

public sealed class WhiteListDetails
{
    /// <summary>
    /// One instance is reused by every IsDigitalWhiteListed call rather than created per file.
    /// </summary>
    public DigitalCertificate SignatureChecker = new DigitalCertificate();

    /// <summary>
    /// Static, so all instances read and replace the same folder list whenever any of them loads.
    /// </summary>
    private static List<String> _FoldersWhiteList;
    private List<String> _FilesWhiteList;
    private List<String> _DefaultExclusionList;
    private List<String> _skipDirectoryList;
    /// <summary>
    /// Key hashes parsed from the custom rules, matched against a file's GetPublicKeyHash value.
    /// </summary>
    private List<ulong> _UlCNHashList;

    public WhiteListDetails()
    {
        try
        {
            LoadAllWhiteList();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWhiteListDetails|cWhiteListDetails|" ,ex.Message);
        }
    }

    /// <summary>
    /// Getters return the stored list itself and setters keep the passed list rather than a copy,
    /// so callers' changes show up here.
    /// </summary>
    public List<String> GetFolderIgnoreList()
    {
        return _FoldersWhiteList;
    }
    public void SetFolderIgnoreList(List<String> value)
    {
        _FoldersWhiteList = value;
    }
    public List<String> GetIgnoredPaths()
    {
        return _FilesWhiteList;
    }
    public void SetIgnoredPaths(List<String> value)
    {
        _FilesWhiteList = value;
    }
    public List<String> GetExpandedExclusions()
    {
        return _DefaultExclusionList;
    }
    public void SetExpandedExclusions(List<String> value)
    {
        _DefaultExclusionList = value;
    }
    public List<String> GetExcludedNameFragments()
    {
        return _skipDirectoryList;
    }
    public void SetExcludedNameFragments(List<String> value)
    {
        _skipDirectoryList = value;
    }
    public List<ulong> GetDigitalWhiteListHashes()
    {
        return _UlCNHashList;
    }
    public void SetDigitalWhiteListHashes(List<ulong> value)
    {
        _UlCNHashList = value;
    }

    /// <summary>
    /// Steps run in order: history lists, default exclusions, key hashes, then sorting with the
    /// default string comparer. LoadDefaultExclusions and LoadCustomWhiteList catch their own
    /// errors, so only a failure in the scan-history reads skips the later steps.
    /// </summary>
    public void LoadAllWhiteList()
    {
        try
        {

            _FilesWhiteList = new List<string>();
            _FoldersWhiteList = new List<string>();

            // The history folder list replaces the one created above, while the file list keeps
            // its new instance and receives the sLocation of each ignored item.
            _FoldersWhiteList = RegionCatalog.ScanHistory.GetIgnoreList<string>(cEnums.eIgnoreListType.Folder);
            RegionCatalog.ScanHistory.GetIgnoredItems().ForEach(x => _FilesWhiteList.Add(x.sLocation));


            LoadDefaultExclusions();


            LoadCustomWhiteList();
            _FilesWhiteList.Sort();
            _FoldersWhiteList.Sort();
        }
        catch (Exception ex)
        {
             RegionCatalog.Logger.LogError("cWhiteListDetails|LoadAllWhiteList|" , ex.Message);
        }
    }



    public void LoadDefaultExclusions()
    {
        List<string> objlstDefaultExclusions = null;
        try
        {
            objlstDefaultExclusions = new List<string>();
            _DefaultExclusionList = new List<string>();
            _skipDirectoryList = new List<string>();

            objlstDefaultExclusions.Add(RegionCatalog.GetInstallPath().ToLower());
            objlstDefaultExclusions.Add((string.Format(@"{0}\{1}\{2}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RegionCatalog.GetCompanyFolder(), RegionCatalog.ProductName)).ToLower());
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Microsoft SQL Server");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Microsoft Visual Studio 9.0");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Microsoft Visual Studio 10.0");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Microsoft Visual Studio 12.0");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\WindowsApps");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Windows Defender");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Microsoft SDKs");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\Windows Kits");
            objlstDefaultExclusions.Add(@"%ProgramW6432%\dotnet");

            if (NativeMethods.GetOsArchitecture() == cEnumsAll.OsBitness.x64)
            {
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Microsoft SQL Server");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Microsoft Visual Studio 9.0");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Microsoft Visual Studio 10.0");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Microsoft Visual Studio 12.0");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\WindowsApps");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Windows Defender");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Microsoft SDKs");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\Windows Kits");
                objlstDefaultExclusions.Add(@"%PROGRAMFILES(X86)%\dotnet");
            }
            // Each entry is expanded, lowercased and trimmed. With ProgramW6432 set to C:\Program
            // Files, "%ProgramW6432%\dotnet" becomes "c:\program files\dotnet".
            // ExpandEnvironmentVariables leaves an undefined variable as literal text.
            objlstDefaultExclusions.ForEach(x => _DefaultExclusionList.Add(Environment.ExpandEnvironmentVariables(x).ToLower().Trim()));


            // Fragments are lowercased too, including the one mixed-case literal; some keep
            // leading or trailing backslashes as part of their text.
            _skipDirectoryList.Add("outlook".ToLower());
            _skipDirectoryList.Add("microsoft office".ToLower());
            _skipDirectoryList.Add("microsoft.net".ToLower());
            _skipDirectoryList.Add("net\\framework".ToLower());
            _skipDirectoryList.Add("mcafee".ToLower());
            _skipDirectoryList.Add("symantec".ToLower());
            _skipDirectoryList.Add("navw32".ToLower());
            _skipDirectoryList.Add("navw64".ToLower());
            _skipDirectoryList.Add("msocache".ToLower());
            _skipDirectoryList.Add("\\tracing".ToLower());
            _skipDirectoryList.Add("\\microsoft".ToLower());
            _skipDirectoryList.Add("\\Apple Computer\\MobileSync\\".ToLower());
            _skipDirectoryList.Add("\\$recycle.bin\\".ToLower());
            _skipDirectoryList.Add("\\.nuget\\".ToLower());
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWhiteListDetails|GetDefaultExclusionList|" , ex);
        }
        finally
        {
            objlstDefaultExclusions = null;
        }
    }



    /// <summary>
    /// Reads the WhiteListDS rules through ListLoader and converts each with Convert.ToUInt64. An
    /// entry that is not a number in the UInt64 range throws; the catch logs it, and the list keeps
    /// only the hashes converted before that entry.
    /// </summary>
    public string LoadCustomWhiteList()
    {
        List<String> strList;
        ListLoader objCustomDB;

        String strRet = String.Empty;

        objCustomDB = null;
        try
        {
            objCustomDB = new ListLoader();
            // The list is recreated first, so a reload drops earlier hashes, and a null rule list
            // leaves it empty.
            _UlCNHashList = new List<ulong>();
            strList = null;

            strList = objCustomDB.GetRules(cEnums.WhitelistEntryType.WhiteListDS);

            if (strList != null)
            {
                if ((strList.Where<String>(x => true)).Count() > 0)
                    strList.ForEach(x => _UlCNHashList.Add(Convert.ToUInt64(x)));

                RegionCatalog.Logger.LogError("White List Loaded Custom DB : {0}", (_UlCNHashList.Where<ulong>(x => true)).Count());
            }
            strList = null;
            objCustomDB = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWhiteListDetails|GetWhiteList : Error " , ex);
        }
        return strRet;
    }

    /// <summary>
    /// Returns true only when the file exists, its signature verifies, and its public-key hash is
    /// in the list. A missing file, failed verification, empty list or any exception gives false.
    /// </summary>
    public bool IsDigitalWhiteListed(String FilePath)
    {
        bool blnisDigitalWhiteList = false;
        try
        {
            if (System.IO.File.Exists(FilePath))
            {
                // Verification comes first; the certificate is loaded and its hash compared only
                // after GetVerified reports success.
                SignatureChecker.VerifyFileSignature(FilePath);

                if (SignatureChecker.GetVerified())
                {
                    SignatureChecker.LoadCertificateFromFile(FilePath);

                    if (_UlCNHashList.Count > 0)
                    {
                        if ((_UlCNHashList.Where<ulong>(x => x == SignatureChecker.GetPublicKeyHash())).Count() > 0)
                        {
                            blnisDigitalWhiteList = true;

                        }
                    }

                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|IsDigitalWhiteList|" , ex);
        }
        return blnisDigitalWhiteList;
    }
}
