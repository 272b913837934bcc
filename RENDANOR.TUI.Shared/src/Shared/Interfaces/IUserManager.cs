namespace RENDANOR.TUI.Shared.Interfaces
{
  /// <summary>
  /// Defines an interface for a user manager for controlling access privileges and authentication
  /// </summary>
  public interface IUserManager
  {
    /// <summary>
    /// Null is not excluded by this contract when no one is logged in, so callers should check
    /// before use.
    /// </summary>
    IUser CurrentUser { get; }
    /// <summary>
    /// Check this before offering login, because two Login overloads follow.
    /// </summary>
    bool CanLogin { get; }
    bool Login(string username, string password, out string errorMsg);
    /// <summary>
    /// The overload without parameters returns no result and no error text. Any outcome has to be
    /// read back from CurrentUser.
    /// </summary>
    void Login();

    void Logout();

    /// <summary>
    /// Looks up a user by login name rather than display name.
    /// </summary>
    IUser FindUser(string username);
  }
}
