using System.Resources;

namespace RENDANOR.TUI.Shared.Services.Localization
{
  /// <summary>
  /// Looks up strings by name across a changeable set of added resource managers.
  /// </summary>
  public interface ILocalizationService
  {
    void Add(ResourceManager resourceManager);
    void Remove(ResourceManager resourceManager);
    string GetString(string name);
    void Clear();
  }
}
