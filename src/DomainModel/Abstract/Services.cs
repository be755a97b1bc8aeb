/*
 * Puts account and role operations behind two interfaces whose signatures mirror the ASP.NET
 * membership and role providers, returning their System.Web.Security types MembershipCreateStatus,
 * MembershipUser and MembershipUserCollection.
 */
using System.Web.Security;

namespace DomainModel.Abstract
{
    public interface IMembershipService
    {
        int MinPasswordLength { get; }
        bool ValidateUser(string username, string password);
        MembershipCreateStatus CreateUser(string username, string password);
        bool ChangePassword(string username, string oldPassword, string newPassword);
        /// <summary>
        /// pageIndex and pageSize select one page of users, and totalRecords returns the count
        /// across all pages.
        /// </summary>
        MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords);
        MembershipUser GetUser(string username);
        bool DeleteUser(string username, bool deleteAllRelatedData);
        int GetNumberOfUsersOnline();
    }

    public interface IRoleService
    {
        string[] GetAllRoles();
        void AddUserToRole(string username, string roleName);
        void RemoveUserFromRole(string username, string roleName);
        bool IsUserInRole(string username, string roleName);
        string[] GetUsersInRole(string roleName);
        void CreateRole(string roleName);
        bool DeleteRole(string roleName);
    }
}
