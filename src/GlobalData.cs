using System;

namespace Common {
    /// <summary>
    /// The local water sample that all water densities are shifted by; set by the program.
    /// Until then the sample is distilled water.
    /// </summary>
    public static class GlobalData {
        public static double SampleTemp = 20;
        public static double SampleDensity = Formulas.DistilledWaterDensityFromTemp(SampleTemp);
        public static double Buoyancy;
    }

    /// <summary>
    /// A logged-in user, implemented by the program with its user database.
    /// </summary>
    public interface IUser {
        string UserName { get; }
        string FullName { get; }
        int Number { get; }
        bool IsPowerUser();
        bool IsMemberOf(GID groupId);
        bool IsMemberOf(GID[] groupIds);
    }

    /// <summary>
    /// A UserAndForm pairs up each entry of login with the form wague of the corresponded Form
    /// </summary>
    internal class UserAndForm {
        public readonly IUser User;
        public readonly System.Windows.Forms.Form Form;
        /// <summary>
        /// Pairs a login with the form that owns it, so the login can be dropped when that form
        /// closes.
        /// </summary>
        public UserAndForm(IUser user, System.Windows.Forms.Form form) {
            this.User = user;
            this.Form = form;
        }
    }

    /// <summary>
    /// A static collection of information about the current user/logon.
    /// Essentially a LIFO stack is maintained. Whenever a new form is shown there is an obligatory call to "Change()"
    /// And whenever a form is about to close, its closing procedure must call "Back()", which pops the LIFO to previous top.
    /// Whenever logon is needed because of elapsed pause period, the top record is updated, otherwise the records remain unchanged.
    /// </summary>
    public static class CurrentUser {
        /// <summary>
        /// A stack with UserAndForm entries (for every logged in form one entry)
        /// </summary>
        private static readonly System.Collections.Generic.Stack<UserAndForm> userStack = new System.Collections.Generic.Stack<UserAndForm> ();
        /// <summary>
        /// Shared by all forms and not reset by Change or Restore.
        /// </summary>
        public static AuthorizedAs AuthorizedAs;   // local or remote
        public static IUser User2;        // some procedures need authorization from manager or electrician
        public static IUser User3;        // some procedures need authorization from manager or electrician

        /// <summary>
        /// In order to use the LIFO mechanism of user accounter, call this function whenever the last instance of CurrentUser object should be replace by the new attributes
        /// </summary>
        /// <param name="currentForm">This form will be remembered to restore the attributes when it will close</param>
        /// <param name="newUser">The new object of CurrentUser type</param>
        public static void Change(IUser newUser, System.Windows.Forms.Form currentForm) {    // a new session must persist along the duration of a particular form 
            // Logging in again on the same form replaces its entry instead of stacking a second
            // one.
            if(userStack.Count > 0  &&  userStack.Peek().Form == currentForm)  // This will be the case when we went through authorization again (after timed out) while we stayed in the same form
                userStack.Pop();
            userStack.Push(new UserAndForm(newUser, currentForm));
        }
        /// <summary>
        /// Obligatory must be called before closing a Form object, in order to recover the user object that the creator may have used when creating this form.
        /// </summary>
        /// <param name="formBeingClosed">As a protect, the form meaning the current setting of the attributes is entered to compare with the top form in the stack</param>
        public static bool Restore(System.Windows.Forms.Form formBeingClosed) {     // a closing form may downgrade the attributes to the old level
            // Pops only when the closing form owns the top entry; a form closing out of order
            // leaves the stack unchanged and returns false.
            if(userStack.Count > 0  &&  userStack.Peek().Form == formBeingClosed) {  // This protects the consistency of the session manipulations
                // Restoring of the downgraded attributes only if the closing Form is indeed the owner of the authorization session
                userStack.Pop();        // this is not the last session of the stack, however it is the last session of the last form, therefore we need to restore the attributes that this session has modified
                return true;
            } 
            return false;
        }
        /// <summary>
        /// ATTENTION!!! This null may occur only if absolutely unauthorized enterring of the program is allowed
        /// </summary>
        /// <returns></returns>
        public static IUser User() {
            // Null when no form has logged in.
            if(userStack.Count <= 0)
                return null;
            return userStack.Peek().User;
        }

        /// <summary>
        /// Retransmits the info about the current user's name
        /// </summary>
        /// <returns>User name string</returns>
        public static string UserName() {
            // Names are joined in order: the main user, then User2, then User3, stopping at the
            // first missing one.
            if(User() == null  ||  User().UserName == null)
                return string.Empty;
            if(User2 == null  ||  User2.UserName == null)
                return User().UserName;
            if(User3 == null  ||  User3.UserName == null)
                return string.Format("{0},{1}",  User().UserName, User2.UserName);
            return string.Format("{0},{1},{2}", User().UserName, User2.UserName, User3.UserName);
        }

        public static string GetEncodedString(string legalizator) {
            if(User() == null  ||  User().UserName == null)
                return string.Empty;
            // Fields are separated by '~'; null full name or legalizator becomes empty, but a '~'
            // inside a name is not escaped.
            return string.Format("{0}~{1}~{2}", User().UserName, (User().FullName == null ? string.Empty : User().FullName), (legalizator == null ? string.Empty : legalizator));
        }

        public static int Number() {
            if(User() == null)
                return 0;
            return User().Number;
        }
        public static bool IsPowerUser() {
            if(User() == null)
                return false;
            return User().IsPowerUser();
        }
        public static bool IsMemberOf(GID groupId) {
            if(User() == null)
                return false;
            return User().IsMemberOf(groupId);
        }
        public static bool IsMemberOf(GID[] groupIds) {
            // With nobody logged in, only a null group list counts as a match.
            if(User() == null)
                return groupIds == null;
            return User().IsMemberOf(groupIds);
        }

        public const string AdminUsername = "admin";
        public const string AdminPassword = "<ADMIN_PASSWORD>";

        /// A global variable set in LoginForm defining the requirements for new passwords
        public static int MinPasswdLength = 0;
        public static int PasswdExpirationPeriodDays = 0;
        /// <summary>
        /// For century logging in, we need to access two user databases: central and backup.
        /// These variables are concatenated settings for this iprrpose
        /// </summary>
        public static DBSettings RemoteUsersDB = null;
        public static DBSettings LocalUsersDB = null;

        /// <summary>
        /// Starts at the time the class is first used.
        /// </summary>
        public static DateTime LastAuthorization = DateTime.Now;
    }

    /// <summary>
    /// For the sake of debugging, we separate our terminal fatal exceptions into a special category.
    /// This may help catching and not reacting, so that we could test if these have become reproducible.
    /// </summary>
    public class QuitAppException : Exception {
        public QuitAppException(string message)
            : base(message) {
        }
    }
}
