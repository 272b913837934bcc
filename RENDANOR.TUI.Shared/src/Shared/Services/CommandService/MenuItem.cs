using System.Collections.ObjectModel;
using RENDANOR.TUI.Shared.Base;

namespace RENDANOR.TUI.Shared.Services.CommandService
{
    /// <summary>
    /// An entry of the registry's menu tree: a (sub)menu with Items, a command entry, or a
    /// separator. Items holds only the entries that can be shown (registered commands, separators,
    /// submenus), in Position order.
    /// </summary>
    public class MenuItem : PropertyChangedBase
    {
        /// <summary>
        /// Pseudo command id that puts a separator into a menu.
        /// </summary>
        public const string SEPARATOR_ID = "MENU_SEPARATOR";

        private IUiCommand command;
        private string displayText;

        public MenuItem(string id, string displayText, int position = CommandPosition.DEFAULT, bool isSeparator = false)
        {
            ID = id;
            this.displayText = displayText;
            Position = position;
            IsSeparator = isSeparator;
        }

        public string ID { get; }

        public string DisplayText
        {
            get => command != null ? command.DisplayName : displayText;
            set => SetProperty(ref displayText, value);
        }

        public int Position { get; }

        public bool IsSeparator { get; }

        public bool IsSubMenu => !IsSeparator && Command == null && Items.Count > 0;

        /// <summary>
        /// The command of a command entry; null for menus and separators.
        /// </summary>
        public IUiCommand Command
        {
            get => command;
            internal set
            {
                if (SetProperty(ref command, value))
                    OnPropertyChanged(nameof(DisplayText));
            }
        }

        public ObservableCollection<MenuItem> Items { get; } = new ObservableCollection<MenuItem>();

        public override string ToString() => IsSeparator ? "----" : $"{ID} ({DisplayText})";
    }
}
