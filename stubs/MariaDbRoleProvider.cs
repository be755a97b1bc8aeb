// 替代品：ASP.NET 的 SqlRoleProvider 需要 SQL Server，这里没有。
// 这是一个小型的 RoleProvider，把角色保存在 MariaDB 的 Roles 与 UsersInRoles 表中，
// 只实现 RoleService 与角色管理器调用的成员，其余成员抛出 NotSupportedException。
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Web.Security;
using MySqlConnector;

namespace WebUI.Services
{
    public class MariaDbRoleProvider : RoleProvider
    {
        private string _connectionString;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name ?? "MariaDbRoleProvider", new NameValueCollection());
            _connectionString = config["connectionString"] ?? ConfigurationManager.ConnectionStrings[config["connectionStringName"]].ConnectionString;
        }

        private List<string> Query(string sql, params object[] args)
        {
            var list = new List<string>();
            Execute(sql, c =>
            {
                using (var r = c.ExecuteReader())
                    while (r.Read())
                        list.Add(r.GetString(0));
                return 0;
            }, args);
            return list;
        }

        private int Execute(string sql, Func<MySqlCommand, int> action, params object[] args)
        {
            using (var connection = new MySqlConnection(_connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i]);
                return action(command);
            }
        }

        private int Execute(string sql, params object[] args)
        {
            return Execute(sql, c => c.ExecuteNonQuery(), args);
        }

        public override string[] GetAllRoles()
        {
            return Query("SELECT RoleName FROM Roles ORDER BY RoleName").ToArray();
        }

        public override string[] GetRolesForUser(string username)
        {
            return Query("SELECT RoleName FROM UsersInRoles WHERE UserName=@p0", username).ToArray();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            return Query("SELECT RoleName FROM UsersInRoles WHERE UserName=@p0 AND RoleName=@p1", username, roleName).Any();
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            foreach (var user in usernames)
                foreach (var role in roleNames)
                    Execute("INSERT IGNORE INTO UsersInRoles (UserName, RoleName) VALUES (@p0, @p1)", user, role);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            foreach (var user in usernames)
                foreach (var role in roleNames)
                    Execute("DELETE FROM UsersInRoles WHERE UserName=@p0 AND RoleName=@p1", user, role);
        }

        public override string[] GetUsersInRole(string roleName)
        {
            return Query("SELECT UserName FROM UsersInRoles WHERE RoleName=@p0 ORDER BY UserName", roleName).ToArray();
        }

        public override void CreateRole(string roleName)
        {
            // An existing role is left as it is without error, where SqlRoleProvider throws a
            // ProviderException for a duplicate role.
            Execute("INSERT IGNORE INTO Roles (RoleName) VALUES (@p0)", roleName);
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            if (throwOnPopulatedRole && GetUsersInRole(roleName).Length > 0)
                throw new System.Configuration.Provider.ProviderException("角色中还有用户");
            Execute("DELETE FROM UsersInRoles WHERE RoleName=@p0", roleName);
            return Execute("DELETE FROM Roles WHERE RoleName=@p0", roleName) > 0;
        }

        public override bool RoleExists(string roleName)
        {
            return GetAllRoles().Contains(roleName);
        }

        public override string ApplicationName { get; set; }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
    }
}
