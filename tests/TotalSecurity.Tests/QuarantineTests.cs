using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Avira.SavapiNET;
using ICSharpCode.SharpZipLib.Zip;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>Cleaning found items into the quarantine, restore and delete, and real-time protection.</summary>
    public class QuarantineTests
    {
        static QuarantineTests()
        {
            // The service starts before a test moves the data folder.
            RuntimeHelpers.RunClassConstructor(typeof(ScanServiceTests).TypeHandle);
        }

        /// <summary>Scans the folder and hands the found items over for cleaning.</summary>
        private static void ScanAndHandOver(string folder, eActionTakenType action = eActionTakenType.MOVETOQUARANTINE)
        {
            ScanServiceTests.UseScanSettings(folder, true);
            HandOver(ScanServiceTests.RunCustomScan(), action);
        }

        /// <summary>
        /// Writes the items to clean, each with its chosen action, where the UI writes them. The data
        /// folder moves to the service's first: the engine opened its quarantine database there.
        /// </summary>
        private static void HandOver(IEnumerable<string> paths, eActionTakenType action)
        {
            Environment.SetEnvironmentVariable(RegionCatalog.DataFolderVariable, ScanServiceTests.ServiceData.Root);
            List<cInfectedItemData> items = paths.Select(path => new cInfectedItemData
            {
                FilePath = path,
                Infectedby = "Eicar-Test-Signature",
                ScanArea = cEnums.eScanAreas.FileSystem,
                ActionToPerformStatic = action,
                IsSelected = true
            }).ToList();
            Assert.True(new DataSerializer().SaveObjectToXml(items, RegionCatalog.GetInfectedItemsPath()));
        }

        /// <summary>Asks the service to clean, waits until the cleaning ends; returns each item's report.</summary>
        private static List<cCleanInfectedItems> Clean(Action<cCleanInfectedItems> onItem = null)
        {
            List<cCleanInfectedItems> cleaned = new List<cCleanInfectedItems>();
            ManualResetEvent done = new ManualResetEvent(false);
            CleanItemCallback onClean = item =>
            {
                cleaned.Add(item);
                if (onItem != null)
                    onItem(item);
            };
            ActionCallback onDone = () => done.Set();
            ScanningEngine.AddCleanHandler(onClean);
            ScanningEngine.AddCleanCompletedHandler(onDone);
            try
            {
                Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().RemoveInfectedFiles());
                Assert.True(done.WaitOne(60000), "the cleaning did not end");
            }
            finally
            {
                ScanningEngine.RemoveCleanHandler(onClean);
                ScanningEngine.RemoveCleanCompletedHandler(onDone);
            }
            return cleaned;
        }

        /// <summary>The quarantine database the engine opened when the service started.</summary>
        private static QuarantineManager EngineQuarantine()
        {
            Environment.SetEnvironmentVariable(RegionCatalog.DataFolderVariable, ScanServiceTests.ServiceData.Root);
            return new QuarantineManager();
        }

        private static ScanQueueItem RowOf(QuarantineManager quarantine, string path)
        {
            return quarantine.GetQuarantineItems().SingleOrDefault(row => string.Equals(row.sQResotePath, path, StringComparison.OrdinalIgnoreCase));
        }

        private static string WriteEicar(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, ScanServiceTests.Eicar + " " + name);
            return path;
        }

        [Fact]
        public void CleaningQuarantinesTheFoundFileAndItIsRestoredThenDeleted()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                string infected = WriteEicar(folder, "eicar.com");
                byte[] original = File.ReadAllBytes(infected);
                ScanAndHandOver(folder);

                List<cCleanInfectedItems> cleaned = Clean();

                Assert.Equal((short)cEnums.eActionToPerform.Quarantine, cleaned.Single().GetFinalStatus());
                Assert.False(File.Exists(infected));
                Assert.False(File.Exists(RegionCatalog.GetInfectedItemsPath()));
                QuarantineManager quarantine = EngineQuarantine();
                ScanQueueItem row = RowOf(quarantine, infected);
                Assert.NotNull(row);
                Assert.Equal("Eicar-Test-Signature", row.sQname);
                Assert.Equal(RegionCatalog.QuarantineFolderName, Path.GetFileName(Path.GetDirectoryName(row.Location)));
                Assert.EndsWith(RegionCatalog.QuarantineExtension, row.Location);
                using (ZipFile zip = new ZipFile(row.Location))
                {
                    ZipEntry entry = zip.Cast<ZipEntry>().Single();
                    Assert.True(entry.IsCrypted);
                    Assert.ThrowsAny<Exception>(() => zip.GetInputStream(entry).ReadByte());
                    zip.Password = RegionCatalog.QuarantinePassword;
                    MemoryStream content = new MemoryStream();
                    zip.GetInputStream(entry).CopyTo(content);
                    Assert.Equal(original, content.ToArray());
                }

                // A damaged archive restores nothing, rather than an empty file in the original's place.
                // The damaged byte is the entry's first compressed byte, after the local header and the
                // 12-byte encryption header: its deflate block header breaks, so reading the entry fails.
                byte[] archive = File.ReadAllBytes(row.Location), damaged = (byte[])archive.Clone();
                damaged[30 + BitConverter.ToUInt16(archive, 26) + BitConverter.ToUInt16(archive, 28) + 12] ^= 0x5A;
                File.WriteAllBytes(row.Location, damaged);
                bool extractFailed = false, restorePathFound = false;
                quarantine.RestoreQuarantineById(row.QueueId, null, true, ref extractFailed, ref restorePathFound);
                Assert.False(File.Exists(infected));
                File.WriteAllBytes(row.Location, archive);

                quarantine.RestoreQuarantineById(row.QueueId, null, true, ref extractFailed, ref restorePathFound);

                Assert.False(extractFailed);
                Assert.True(restorePathFound);
                Assert.Equal(original, File.ReadAllBytes(infected));
                Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(row.Location)));

                quarantine.DeleteQuarantineById(row.QueueId);

                Assert.Null(RowOf(quarantine, infected));
                Assert.False(File.Exists(row.Location));
            }
        }

        [Fact]
        public void RestoreByPathAndToAnotherFolderAndDeleteByIds()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                string first = WriteEicar(folder, "one.com");
                string second = WriteEicar(folder, "two.com");
                ScanAndHandOver(folder);
                Clean();
                QuarantineManager quarantine = EngineQuarantine();
                ScanQueueItem firstRow = RowOf(quarantine, first), secondRow = RowOf(quarantine, second);

                bool invalidPassword = false;
                Assert.Equal(firstRow.QueueId, quarantine.RestoreQuarantineByPath(first.ToUpper(), ref invalidPassword));
                Assert.True(File.Exists(first));
                string elsewhere = Path.Combine(data.Root, "restored");
                bool extractFailed = false, restorePathFound = false;
                quarantine.RestoreQuarantineById(secondRow.QueueId, elsewhere, false, ref extractFailed, ref restorePathFound);
                Assert.Equal(ScanServiceTests.Eicar + " two.com", File.ReadAllText(Path.Combine(elsewhere, "two.com")));
                Assert.False(File.Exists(second));

                quarantine.DeleteQuarantineByIds(new List<int> { firstRow.QueueId, secondRow.QueueId });

                Assert.Null(RowOf(quarantine, first));
                Assert.Null(RowOf(quarantine, second));
                Assert.False(File.Exists(firstRow.Location) || File.Exists(secondRow.Location));
            }
        }

        [Fact]
        public void RestoringAnIdOrPathNotInTheQuarantineDoesNothing()
        {
            using (TestData data = new TestData())
            {
                QuarantineManager quarantine = EngineQuarantine();
                int count = quarantine.GetQuarantineItems().Count;
                bool extractFailed = false, restorePathFound = false, invalidPassword = false;

                quarantine.RestoreQuarantineById(int.MaxValue, data.Root, false, ref extractFailed, ref restorePathFound);

                Assert.False(extractFailed);
                Assert.True(restorePathFound);
                Assert.Equal(0, quarantine.RestoreQuarantineByPath(Path.Combine(data.Root, "never.com"), ref invalidPassword));
                Assert.Empty(Directory.GetFiles(data.Root));
                Assert.Equal(count, quarantine.GetQuarantineItems().Count);
            }
        }

        [Fact]
        public void PausedCleaningWaitsAndStoppedCleaningLeavesTheRest()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                string[] files = { WriteEicar(folder, "a.com"), WriteEicar(folder, "b.com"), WriteEicar(folder, "c.com") };
                ScanAndHandOver(folder);
                ScanRequestService service = new ScanRequestService();
                int leftWhilePaused = 0;

                // Paused after the first item, resumed, and stopped after the second.
                List<cCleanInfectedItems> cleaned = Clean(item =>
                {
                    if (!File.Exists(item.GetFilePath()) && files.Count(File.Exists) == 2)
                    {
                        service.CleanItemPauseRequest();
                        ThreadPool.QueueUserWorkItem(state =>
                        {
                            Thread.Sleep(500);
                            leftWhilePaused = files.Count(File.Exists);
                            service.CleanItemResumeRequest();
                        });
                    }
                    else
                    {
                        service.CleanItemStopRequest();
                    }
                });

                Assert.Equal(2, leftWhilePaused);
                Assert.Equal(2, cleaned.Count);
                string left = files.Single(File.Exists);
                Assert.DoesNotContain(left, cleaned.Select(item => item.GetFilePath()));
                QuarantineManager quarantine = EngineQuarantine();
                Assert.Null(RowOf(quarantine, left));
                Assert.Equal(2, files.Count(file => RowOf(quarantine, file) != null));

                // The next cleaning is not stopped by the last one.
                HandOver(new[] { left }, eActionTakenType.MOVETOQUARANTINE);
                Assert.Single(Clean());
                Assert.False(File.Exists(left));
            }
        }

        [Fact]
        public void AnItemChosenForExclusionStaysAndIsExcluded()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                string infected = WriteEicar(folder, "keep.com");
                ScanAndHandOver(folder, eActionTakenType.EXCLUSION);

                Assert.Equal((short)cEnums.eActionToPerform.Exclude, Clean().Single().GetFinalStatus());

                Assert.True(File.Exists(infected));
                Assert.Null(RowOf(EngineQuarantine(), infected));
            }
        }

        [Fact]
        public void RealTimeProtectionDoesNotStartForAnUnregisteredProduct()
        {
            using (TestData data = new TestData())
            {
                string infected = WriteEicar(Path.Combine(data.Root, "docs"), "opened.com");
                ScanRequestService service = new ScanRequestService();
                Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.UpdateTrailStatus(true));

                Assert.Equal(cEnums.eErrorCodes.FAILED, service.StartRealTimeProtection());

                Assert.NotEqual(eRegStats.Registered, RegionCatalog.Registration.GetDetails().GetRegStatus());
                Assert.Equal(OnAccessScanAction.DO_NOTHING, Savapi.onAccess.ReportFileAccess(infected));
                Assert.True(File.Exists(infected));
                Assert.Null(RowOf(EngineQuarantine(), infected));
                Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.StopRealTimeProtection());
            }
        }

        [Fact]
        public void OnAccessDetectionsSentBackByTheUiAreQuarantined()
        {
            using (TestData data = new TestData())
            {
                string infected = WriteEicar(Path.Combine(data.Root, "docs"), "detected.com");
                List<cOnAccessInfectedItemData> items = new List<cOnAccessInfectedItemData>
                {
                    new cOnAccessInfectedItemData { FilePath = infected, Infectedby = "Eicar-Test-Signature" }
                };

                Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().RemoveOnAccessInfectedFiles(items));

                // Each on-access removal opens the quarantine database of the data folder of the moment.
                Assert.NotNull(RowOf(new QuarantineManager(), infected));
                Assert.False(File.Exists(infected));
            }
        }
    }
}
