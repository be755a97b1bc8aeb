/*
 * Implements IRoleService by passing each call to the ASP.NET Roles API, so code that depends on
 * the interface uses the configured role provider.
 */
using System.Web;
using DomainModel.Abstract;
using System.Web.Security;

namespace WebUI.Services
{
    public class RoleService : IRoleService
    {
        public string[] GetAllRoles()
        {
            return Roles.GetAllRoles();
        }

        public void AddUserToRole(string username, string roleName)
        {
            Roles.AddUserToRole(username, roleName);
        }
        public void RemoveUserFromRole(string username, string roleName)
        {
            Roles.RemoveUserFromRole(username, roleName);
        }
        public bool IsUserInRole(string username, string roleName)
        {
            return Roles.IsUserInRole(username, roleName);
        }


        public string[] GetUsersInRole(string roleName)
        {
            return Roles.GetUsersInRole(roleName);
        }

        public void CreateRole(string roleName)
        {
            Roles.CreateRole(roleName);
        }

        public bool DeleteRole(string roleName)
        {
            // Passing true makes Roles.DeleteRole throw when the role still has members, instead
            // of removing it.
            return Roles.DeleteRole(roleName,true);
        }
    }
}
