using System;
using System.IO;
using Xunit;

// The data folder and the registry are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TotalSecurity.Tests
{
    /// <summary>Points the product's data folder at a fresh temp folder for one test.</summary>
    public sealed class TestData : IDisposable
    {
        public TestData()
        {
            Root = Path.Combine(Path.GetTempPath(), "ts-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable(RegionCatalog.DataFolderVariable, Root);
        }

        public string Root { get; private set; }

        /// <summary>Points the data folder at this one again.</summary>
        public void Use()
        {
            Environment.SetEnvironmentVariable(RegionCatalog.DataFolderVariable, Root);
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
