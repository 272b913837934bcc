using System;
using System.IO;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    /// <summary>
    /// Tests that install a service locator (a process-wide setting) run one after the other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServiceLocatorCollection
    {
        public const string Name = "ServiceLocator";
    }

    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tuishared-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
