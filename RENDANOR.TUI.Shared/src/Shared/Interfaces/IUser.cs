namespace RENDANOR.TUI.Shared.Interfaces
{
  /// <summary>
  /// A user as seen by the test controller and the user manager. Privileges are checked by name
  /// string, so a misspelled name simply fails the check.
  /// </summary>
  public interface IUser
  {
    /// <summary>
    /// Both names are writable through the interface.
    /// </summary>
    string FullName { get; set; }
    string UserName { get; set; }

    /// <summary>checks the cleartext password against the stored encrypted password. Returns true if these match.</summary>
    bool ValidatePassword(string password);

    /// <summary>
    /// Takes a privilege name, the same kind of string passed to ITestController.UserHasPrivilege.
    /// </summary>
    bool HasPrivilege(string privilege);
  }
}
