/*
 * Declares a contract to sign a user in, optionally persistently, and out; no implementation is
 * shown here.
 */
using System.Web.Security;

namespace WebUI.Services {
    public interface IFormsAuthenticationService {
        void SignIn(string username, bool createPersistentCookie);
        void SignOut();
    }
}
