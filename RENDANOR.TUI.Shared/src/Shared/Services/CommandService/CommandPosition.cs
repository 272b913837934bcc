/*
 * Integer position constants covering the int range: TOP is int.MinValue, BOTTOM int.MaxValue,
 * DEFAULT int.MaxValue / 2 = 1073741823.
 */
namespace RENDANOR.TUI.Shared.Services.CommandService
{
    public abstract class CommandPosition
    {
        public const int TOP = int.MinValue;
        public const int DEFAULT = int.MaxValue / 2;
        public const int BOTTOM = int.MaxValue;
    }
}
