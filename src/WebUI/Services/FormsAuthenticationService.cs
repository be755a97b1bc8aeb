/*
 * Adapts ASP.NET FormsAuthentication to IFormsAuthenticationService. SignIn issues the
 * authentication cookie for a user name, optionally persistent across browser sessions, and
 * SignOut removes it.
 */
using System.Web;
using System.Web.Security;
using DomainModel.Entities;
using DomainModel.Abstract;

namespace WebUI.Services
{
    public class FormsAuthenticationService : IFormsAuthenticationService
    {
        #region IFormsAuthenticationService Members

        public void SignIn(string username, bool createPersistentCookie)
        {
            FormsAuthentication.SetAuthCookie(username, createPersistentCookie);
        }

        public void SignOut()
        {
            FormsAuthentication.SignOut();
        }

        #endregion
    }
}
