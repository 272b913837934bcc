// Test-only stand-in for the WPF PresentationFramework members that methods under test name (see
// PresentationFramework.csproj): no WPF application runs under Mono, so Current is null. No WPF behaviour.
using System.Collections.ObjectModel;

namespace System.Windows
{
    public class Application
    {
        /// <summary>No WPF application runs in the tests.</summary>
        public static Application Current => null;

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public class ResourceDictionary
    {
        public Uri Source { get; set; }

        public Collection<ResourceDictionary> MergedDictionaries { get; } = new Collection<ResourceDictionary>();
    }
}

namespace System.Windows.Controls
{
    /// <summary>Type of view-model fields (018 UutOverviewViewModel).</summary>
    public enum Orientation
    {
        Horizontal,
        Vertical
    }
}
