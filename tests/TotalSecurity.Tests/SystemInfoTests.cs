using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using TotalSecurityEngine.Utility;
using Xunit;

namespace TotalSecurity.Tests
{
    public class SystemInfoTests
    {
        private static string EngineLog()
        {
            return File.ReadAllText(RegionCatalog.GetLogFolder() + "\\TotalSecurityEngine.log");
        }

        private static void DeleteRegistryValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length)))
                key.DeleteValue(name, false);
        }

        /// <summary>An Authenticode-signed assembly of this machine's .NET runtime.</summary>
        private static string SignedSdkFile()
        {
            string[] roots = { Environment.GetEnvironmentVariable("DOTNET_ROOT"), "/usr/share/dotnet", "/usr/lib/dotnet" };
            return roots.Where(r => !string.IsNullOrEmpty(r) && Directory.Exists(Path.Combine(r, "shared")))
                .SelectMany(r => Directory.GetFiles(Path.Combine(r, "shared"), "System.Private.CoreLib.dll", SearchOption.AllDirectories))
                .First();
        }

        [Fact]
        public void SignatureOfAnUnsignedFileAndOfASignedSdkAssembly()
        {
            using (TestData data = new TestData())
            {
                string unsigned = Path.Combine(data.Root, "plain.exe");
                File.WriteAllBytes(unsigned, new byte[] { 0x4d, 0x5a, 0, 0 });
                DigitalCertificate plain = new DigitalCertificate();
                plain.LoadCertificateFromFile(unsigned);
                Assert.Equal(string.Empty, plain.GetSubject());
                Assert.Equal(0UL, plain.GetPublicKeyHash());

                string signedFile = SignedSdkFile();
                DigitalCertificate signer = new DigitalCertificate();
                signer.LoadCertificateFromFile(signedFile);
                Assert.Contains("O=Microsoft Corporation", signer.GetSubject());
                Assert.Contains("Microsoft", signer.GetIssuer());
                Assert.True(signer.GetValidFrom() < signer.GetValidTo());
                Assert.NotEqual(0UL, signer.GetPublicKeyHash());

                // WinVerifyTrust (wintrust.dll) is Windows' own: its call fails, the failure is
                // logged, and no file counts as verified, so even a white-listed signer's file is
                // not skipped by the scanner.
                signer.VerifyFileSignature(signedFile);
                Assert.False(signer.GetVerified());
                Assert.Contains("cDigitalCertificates::VerifyTrust", EngineLog());
                WhiteListDetails exclusions = new WhiteListDetails();
                exclusions.SetDigitalWhiteListHashes(new List<ulong> { signer.GetPublicKeyHash() });
                Assert.False(exclusions.IsDigitalWhiteListed(signedFile));

                // An unsigned file read next on the same instance leaves no signer behind.
                signer.LoadCertificateFromFile(unsigned);
                Assert.Equal(string.Empty, signer.GetSubject());
                Assert.Equal(0UL, signer.GetPublicKeyHash());
            }
        }

        [Fact]
        public void PathCheckFindsAFolderNamedWithItsTrailingBackslash()
        {
            using (TestData data = new TestData())
            {
                Assert.True(RegionCatalog.Helper.CheckRegistryOrFileExists(data.Root + "\\", 0, false));
            }
        }

        [Fact]
        public void HardwareDetailsComeFromTheRegistryCacheAndAreNoneWithoutWmi()
        {
            using (new TestData())
            {
                DeleteRegistryValue("hdata");
                try
                {
                    // WMI is absent here: its first query throws, the code logs it, returns no
                    // details and caches nothing.
                    Assert.Null(new HardwareInfo().GetAllSystemDetails2());
                    Assert.Contains("GetAllSystemDetails()", EngineLog());
                    Assert.Null(RegionCatalog.GetRegistryValue<byte[]>("hdata", null));

                    cHardwareDetails saved = new cHardwareDetails { ComputerName = Environment.MachineName, OS = "Windows 10 Pro", sOsImage = "" };
                    Assert.True(new HardwareInfo().SaveSystemDetails(saved));
                    cHardwareDetails cached = new HardwareInfo().GetAllSystemDetails2();
                    Assert.Equal(Environment.MachineName, cached.ComputerName);
                    Assert.Equal("w", cached.sOsImage);

                    // A cache that can't be read counts as none.
                    RegionCatalog.SetRegistryValue("hdata", new byte[] { 1, 2, 3 }, RegistryValueKind.Binary);
                    Assert.Null(new HardwareInfo().GetAllSystemDetails2());
                    Assert.Contains("GetAllSystemDetailsFromReg()", EngineLog());
                }
                finally
                {
                    DeleteRegistryValue("hdata");
                }
            }
        }
    }
}
