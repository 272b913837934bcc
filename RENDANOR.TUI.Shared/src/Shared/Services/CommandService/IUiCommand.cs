/*
 * Describes one bindable UI command: a WPF ICommand plus the ID, label, position, icon images, key
 * gesture and optional check state shown by toolbars and menus. INotifyPropertyChanged lets bound
 * views follow changes.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace RENDANOR.TUI.Shared.Services.CommandService
{
  public interface IUiCommand : INotifyPropertyChanged
  {
    string ID { get; }
    string DisplayName { get; set; }
    int Position { get; }
    bool IsEnabled { get; set; }

    ICommand Command { get; }
    string IconId { get; }
    BitmapImage SmallImage { get; }
    BitmapImage LargeImage { get; }

    string KeyGestureText { get; }
    Key KeyGestureKey { get; }
    ModifierKeys KeyGestureModifier { get; }

    bool? IsChecked { get; set; }

    void RaiseCommandCanExecuteChanged();
  }
}
