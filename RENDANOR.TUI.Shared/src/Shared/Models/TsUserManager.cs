using System.ComponentModel.Composition;
using CommonServiceLocator;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using Ni = NationalInstruments.TestStand.Interop.API;
using RENDANOR.TUI.Shared;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Shared.Base;

namespace RENDANOR.TUI.Shared.Models
{
    /// <summary>
    /// Class for current user management
    /// </summary>
    [Export(typeof(IUserManager))]
    public class TsUserManager : MefBase, IUserManager
    {
        /// <summary>
        /// User control layer
        /// </summary>
        private TsUser user;

        /// <summary>
        /// Gets the test stand engine
        /// </summary>
        /// <value>The engine.</value>
        private Engine engine
        {
            // The engine is fetched from the application manager on every access, not cached.
            get
            {
                // The engine object is kept in the TestController object.
                return TestController.ApplicationManager.GetEngine();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TsUserManager"/> class.
        /// </summary>
        public TsUserManager() : base()
        {

        }

        /// <summary>
        /// Used to initialize object
        /// </summary>
        public override void Initialize()
        {
            // This follows user switches made by the engine, including those started by the
            // parameterless Login.
            TestController.ApplicationManager.UserChanged +=
                 new _ApplicationMgrEvents_UserChangedEventHandler(ApplicationManager_UserChanged);

            base.Initialize();
        }

        /// <summary>
        /// Handles the UserChanged event of the ApplicationManager control.
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="e">Event data holding the new TestStand user</param>
        void ApplicationManager_UserChanged(
                object sender,
                _ApplicationMgrEvents_UserChangedEvent e)
        {

            // The engine can raise UserChanged while the application manager is closing. The
            // handler returns before touching the manager, so the current user stays as it was.
            if (TestController.ApplicationManager == null ||
                TestController.ApplicationManager.Disposing ||
                TestController.ApplicationManager.IsShuttingDown)
            {
                AppLog.Debug("Ignoring user changed event, application manager is shutting down or already disposed...");
                return;
            }

            // This is logged before the field is overwritten, so the old name is still available
            // for the message.
            AppLog.Info("User changed from '{0}' to '{1}'", this.user != null ? user.UserName : "<no user>", e.user != null ? e.user.LoginName : "<no user>");
            // A wrapper is always stored, even when e.user is null. In that case CurrentUser is
            // non-null, but its UserName is null and its privilege and password checks return
            // false.
            SetProperty(ref user, new TsUser(e.user), "CurrentUser");

            // This is published after the field is set, so subscribers that read CurrentUser see
            // the new user.
            SharedEvents.GetEvent<CurrentUserChangedEvent>().Publish(new UserChangedEventArgs { User = user });
        }

        /// <summary>
        /// Gets the current user
        /// </summary>
        public IUser CurrentUser
        {
            get
            {
                return user;
            }
        }

        /// <summary>
        /// Determines whether this instance can login.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can login; otherwise, <c>false</c>.
        /// </returns>
        public bool CanLogin
        {
            get
            {
                // Login is refused while the application manager is running a login or logout.
                return !TestController.ApplicationManager.LoginLogoutRunning;
            }
        }

        /// <summary>
        /// Attempts to login the specified username.
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="password">user password</param>
        /// <returns><c>true</c> if login was successful, otherwise <c>false</c></returns>
        public bool Login(string username, string password, out string errorMessage)
        {
            // GetUser returns null for a name with no account. That case is handled below.
            User testStandUser = engine.GetUser(username);

            if (testStandUser == null)
            {
                // Normally, this won't happen because the Login dialog only shows a box with valid accounts.
                errorMessage = Resources.USERMGR_TXT_UnknownUsername;
                return false;
            }
            // Validate the user's password.
            else if (testStandUser.ValidatePassword(password))
            {
                // Change the current TestStand user.
                engine.CurrentUser = testStandUser;

                // On success the error message is empty, never null.
                errorMessage = string.Empty;

                // The name "CurrentUser" must match the property, or change notifications will not
                // reach bindings.
                SetProperty(ref user, new TsUser(testStandUser), "CurrentUser");

                // Subscribers get the same wrapper instance that CurrentUser returns.
                SharedEvents.GetEvent<CurrentUserChangedEvent>().Publish(new UserChangedEventArgs {User = user});
                AppLog.Info("User '{0}' logged in", user != null ? user.UserName : "<no user>");

                return true;
            }
            else
            {
                errorMessage = Resources.USERMGR_TXT_InvalidPassword;

                // Only the login name is logged here, never the password.
                AppLog.Info("User login failed user '{0}': {1}", username ?? "<no user>", errorMessage);

                return false;
            }
        }

        /// <summary>
        /// Attempts to login the current TestStand user.
        /// </summary>
        public void Login()
        {
            // This avoids opening a second login dialog while one is already running.
            if (!TestController.ApplicationManager.LoginRunning)
            {
                TestController.ApplicationManager.Login();
            }
        }

        /// <summary>
        /// Logout from test stand.
        /// </summary>
        public void Logout()
        {
            // When no user is signed in, nothing is logged, the engine is left alone and no event
            // is published. Repeated calls are therefore harmless.
            if (CurrentUser != null)
            {
                AppLog.Info("Logging out user '{0}'", CurrentUser.UserName);
                // The cached wrapper is cleared before the engine user, so CurrentUser is already
                // null when the event is published.
                SetProperty(ref user, null, "CurrentUser");
                engine.CurrentUser = null;
                // Subscribers receive a null User to signal that nobody is signed in.
                SharedEvents.GetEvent<CurrentUserChangedEvent>().Publish(new UserChangedEventArgs { User = null });
            }
        }

        /// <summary>
        /// Finds the test stand user with the specified login name.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <returns><see cref="TsUser"/> class</returns>
        public IUser FindUser(string username)
        {
            // Unknown names give null rather than an empty wrapper.
            TsUser usr = null;
            User testStandUser = engine.GetUser(username);
            if (testStandUser != null)
            {
                usr = new TsUser(testStandUser);
            }

            return usr;
        }
    }

    /// <summary>
    /// Test stand user class
    /// </summary>
    public class TsUser : IUser
    {
        /// <summary>
        /// Test stand user class instance
        /// </summary>
        private Ni.User user;

        /// <summary>
        /// Initializes a new instance of the <see cref="TsUser"/> class.
        /// </summary>
        /// <param name="testStandUser">The user.</param>
        public TsUser(User testStandUser)
        {
            // A null TestStand user is accepted. Every member below treats it as "no user".
            user = testStandUser;
        }

        /// <summary>
        /// Gets or sets the full name of the user.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName
        {
            get
            {
                // With no underlying user, FullName reads as null and writes are ignored.
                return user != null ? user.FullName : null;
            }
            set
            {
                if (user != null)
                {
                    user.FullName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName
        {
            get
            {
                // With no underlying user, UserName reads as null and writes are ignored.
                return user != null ? user.LoginName : null;
            }
            set
            {
                if (user != null)
                {
                    user.LoginName = value;
                }
            }
        }

        /// <summary>
        /// Validates the user password
        /// </summary>
        /// <param name="password">user password</param>
        /// <returns>true on success, otherwise false</returns>
        public bool ValidatePassword(string password)
        {
            // With no underlying user, every password is rejected.
            if (user == null)
                return false;
            return user.ValidatePassword(password);
        }

        /// <summary>
        /// Checks user privilege
        /// </summary>
        /// <param name="privilege">Privilege name (see TestStand documentation for exact spelling)</param>
        /// <returns>true if user has privilege, otherwise false</returns>
        public bool HasPrivilege(string privilege)
        {
            // With no underlying user, every privilege is denied.
            if (user == null)
                return false;
            return user.HasPrivilege(privilege);
        }

        private void RaiseCurrentUserChanged(IUser user)
        {
            if (user != null)
            {
                _ = user.UserName;
            }

            ServiceLocator.Current.GetInstance<Prism.Events.IEventAggregator>().GetEvent<CurrentUserChangedEvent>().Publish(new UserChangedEventArgs { User = user });
        }
    }
}
