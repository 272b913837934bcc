// Test-only stand-in for the WPF PresentationCore types that TUI model classes name in their fields and
// properties (see PresentationCore.csproj); lets those classes load under Mono. No WPF behaviour.
namespace System.Windows.Media
{
    /// <summary>Type of ExecutionInfo.UutPicture.</summary>
    public abstract class ImageSource
    {
    }

    /// <summary>Type of AppSettings.NonStandardUserColor.</summary>
    public struct Color
    {
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Type of IUiCommand.SmallImage/LargeImage.</summary>
    public class BitmapImage : ImageSource
    {
    }
}

namespace System.Windows.Input
{
    /// <summary>Element type of ICommandRegistry.InputBindings.</summary>
    public class InputBinding
    {
    }
}

namespace System.Windows
{
    /// <summary>Type of fields of view-model helpers (018 ExecutionInfoWrapper).</summary>
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
