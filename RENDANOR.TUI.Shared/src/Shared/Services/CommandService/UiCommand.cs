using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Prism.Commands;
using RENDANOR.TUI.Shared.Base;

namespace RENDANOR.TUI.Shared.Services.CommandService
{
    /// <summary>
    /// A registry command: id, display text, the ICommand it runs, an optional key gesture
    /// ("Ctrl+O", "ALT+SHIFT+CTRL+G", "F5"; case does not matter; an unknown key gives no binding),
    /// an icon id and a sort position.
    /// Without an icon id the icon is taken from CommandIconAutoMap by command id.
    /// </summary>
    public class UiCommand : PropertyChangedBase, IUiCommand
    {
        /// <summary>
        /// Command id to icon id, used when a command is created without an icon id.
        /// </summary>
        public static Dictionary<string, string> CommandIconAutoMap { get; set; } = new Dictionary<string, string>();

        private string displayName;
        private bool isEnabled = true;
        private bool? isChecked;
        private BitmapImage smallImage;

        public UiCommand(string id, string text, ICommand command = null, string keyGesture = null, string iconId = null, int position = CommandPosition.DEFAULT)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("must not be null or empty", nameof(id));

            ID = id;
            displayName = text;
            Command = command;
            Position = position;
            IconId = !string.IsNullOrEmpty(iconId) ? iconId
                : CommandIconAutoMap != null && CommandIconAutoMap.TryGetValue(id, out var mapped) ? mapped : null;
            ParseKeyGesture(keyGesture);
        }

        public UiCommand(string id, string text, ICommand command, int position)
            : this(id, text, command, null, null, position)
        {
        }

        public UiCommand(string id, string text, int position)
            : this(id, text, null, null, null, position)
        {
        }

        public string ID { get; }

        public string DisplayName
        {
            get => displayName;
            set
            {
                if (SetProperty(ref displayName, value))
                    OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Same as DisplayName (views bind either).
        /// </summary>
        public string Text => displayName;

        public int Position { get; }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public ICommand Command { get; }

        public string IconId { get; }

        public BitmapImage SmallImage => string.IsNullOrEmpty(IconId) ? null : smallImage ??= LoadImage(IconId);

        public BitmapImage LargeImage => SmallImage;

        public string KeyGestureText { get; private set; } = string.Empty;

        public Key KeyGestureKey { get; private set; } = Key.None;

        public ModifierKeys KeyGestureModifier { get; private set; } = ModifierKeys.None;

        public bool? IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        public void RaiseCommandCanExecuteChanged()
        {
            (Command as DelegateCommandBase)?.RaiseCanExecuteChanged();
        }

        public override string ToString() => $"{ID} ({displayName})";

        private void ParseKeyGesture(string gesture)
        {
            if (string.IsNullOrWhiteSpace(gesture)) return;

            var parts = gesture.Split('+').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            var modifiers = ModifierKeys.None;
            foreach (var part in parts.Take(parts.Count - 1))
            {
                switch (part.ToUpperInvariant())
                {
                    case "CTRL":
                    case "CONTROL":
                        modifiers |= ModifierKeys.Control;
                        break;
                    case "ALT":
                        modifiers |= ModifierKeys.Alt;
                        break;
                    case "SHIFT":
                        modifiers |= ModifierKeys.Shift;
                        break;
                    case "WIN":
                    case "WINDOWS":
                        modifiers |= ModifierKeys.Windows;
                        break;
                    default:
                        // not a gesture this command can bind: no key binding
                        return;
                }
            }

            var keyName = parts.Last();
            if (keyName.Length == 1 && char.IsDigit(keyName[0])) keyName = "D" + keyName;
            if (!Enum.TryParse(keyName, true, out Key key) || key == Key.None)
                return;

            KeyGestureKey = key;
            KeyGestureModifier = modifiers;
            var names = new List<string>();
            if (modifiers.HasFlag(ModifierKeys.Control)) names.Add("Ctrl");
            if (modifiers.HasFlag(ModifierKeys.Alt)) names.Add("Alt");
            if (modifiers.HasFlag(ModifierKeys.Shift)) names.Add("Shift");
            if (modifiers.HasFlag(ModifierKeys.Windows)) names.Add("Win");
            names.Add(parts.Last().Length == 1 ? parts.Last().ToUpperInvariant() : key.ToString());
            KeyGestureText = string.Join("+", names);
        }

        /// <summary>
        /// The icon of that resource key in the application resources (the modules merge their
        /// ModuleResources there), or null when there is none (or no WPF application).
        /// </summary>
        private static BitmapImage LoadImage(string iconId) => Application.Current?.TryFindResource(iconId) as BitmapImage;
    }
}
