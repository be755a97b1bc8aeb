/*
 * Puts an ASP.NET MembershipProvider behind IMembershipService, forwarding each call to one
 * provider chosen at construction: the provider passed in, or the application's configured default
 * when none is given.
 */
using System.Web;
using System.Web.Routing;
using System.Web.Security;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace WebUI.Services
{
    public class MembershipService : IMembershipService
    {
        private MembershipProvider _provider;

        public MembershipService() : this(null) { }

        public MembershipService(MembershipProvider provider)
        {
            _provider = provider ?? Membership.Provider;
            
        }

        public int MinPasswordLength
        {
            get { return _provider.MinRequiredPasswordLength; }
        }

        public bool ValidateUser(string username, string password)
        {
            return _provider.ValidateUser(username, password);
        }

        public MembershipCreateStatus CreateUser(string username, string password)
        {
            MembershipCreateStatus result;
            // Only the user name and password are supplied: email, question, answer and provider
            // key are null, and the account is approved at once. The outcome, including failure
            // reasons, comes back only through the status out value.
            _provider.CreateUser(username, password, null, null, null, true, null, out result);
            return result;
        }

        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // Passing true marks the user as online and updates their last activity while
            // fetching. GetUser below passes false, so a lookup there does not change that.
            MembershipUser user = _provider.GetUser(username, true);
            return user.ChangePassword(oldPassword, newPassword);
        }

        /// <summary>
        /// pageIndex is zero-based, and totalRecords receives the count of all users, not just
        /// those on this page.
        /// </summary>
        public MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            return _provider.GetAllUsers(pageIndex, pageSize, out totalRecords);
        }

        public MembershipUser GetUser(string username)
        {
            return _provider.GetUser(username, false);
        }

        public bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            return _provider.DeleteUser(username, deleteAllRelatedData);
        }

        public int GetNumberOfUsersOnline()
        {
            return _provider.GetNumberOfUsersOnline();
        }
    }
}
