// 替代品：ASP.NET 的 SqlMembershipProvider 需要 SQL Server，这里没有。
// 这是一个小型的 MembershipProvider，把账户保存在 MariaDB 的 Users 表中(密码加盐哈希)，
// 只实现 MembershipService 与网站调用的成员，其余成员抛出 NotSupportedException。
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using MySqlConnector;

namespace WebUI.Services
{
    public class MariaDbMembershipProvider : MembershipProvider
    {
        private string _connectionString;
        private int _minRequiredPasswordLength = 6;

        public override void Initialize(string name, NameValueCollection config)
        {
            // The base gets an empty collection, so every setting except the connection string and
            // minimum length is ignored. A null name falls back to a default, where ProviderBase
            // throws ArgumentNullException.
            base.Initialize(name ?? "MariaDbMembershipProvider", new NameValueCollection());
            _connectionString = config["connectionString"] ?? ConfigurationManager.ConnectionStrings[config["connectionStringName"]].ConnectionString;
            if (config["minRequiredPasswordLength"] != null)
                _minRequiredPasswordLength = int.Parse(config["minRequiredPasswordLength"]);
        }

        private object Run(string sql, Func<MySqlCommand, object> action, params object[] args)
        {
            using (var connection = new MySqlConnection(_connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return action(command);
            }
        }

        private static string Hash(string password, string salt)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
        }

        private MembershipUser ToUser(MySqlDataReader r)
        {
            DateTime creation = r.GetDateTime(2);
            Func<int, DateTime> date = i => r.IsDBNull(i) ? creation : r.GetDateTime(i);
            // Every user is returned approved and never locked out, with no comment or password
            // question, unlike SqlMembershipProvider, which reads these values from its store.
            return new MembershipUser(Name, r.GetString(0), r.GetString(0), r.IsDBNull(1) ? null : r.GetString(1), null, null, true, false,
                creation, date(3), date(4), date(5), DateTime.MinValue);
        }

        private const string UserColumns = "SELECT UserName, Email, CreationDate, LastLoginDate, LastActivityDate, LastPasswordChangedDate FROM Users";

        public override int MinRequiredPasswordLength { get { return _minRequiredPasswordLength; } }

        /// <summary>
        /// Failed attempts are not counted, so an account never locks, unlike
        /// SqlMembershipProvider, which locks a user after repeated failures.
        /// </summary>
        public override bool ValidateUser(string username, string password)
        {
            var row = (object[])Run("SELECT PasswordHash, PasswordSalt FROM Users WHERE UserName=@p0", c =>
            {
                using (var r = c.ExecuteReader())
                    return r.Read() ? new object[] { r.GetString(0), r.GetString(1) } : null;
            }, username);
            if (row == null || (string)row[0] != Hash(password ?? "", (string)row[1]))
                return false;
            Run("UPDATE Users SET LastLoginDate=NOW(), LastActivityDate=NOW() WHERE UserName=@p0", c => c.ExecuteNonQuery(), username);
            return true;
        }

        /// <summary>
        /// isApproved, passwordQuestion, passwordAnswer and providerUserKey are ignored and e-mail
        /// uniqueness is not checked, where SqlMembershipProvider by default requires a question,
        /// an answer and a unique e-mail.
        /// </summary>
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            if (string.IsNullOrEmpty(username))
                status = MembershipCreateStatus.InvalidUserName;
            else if (password == null || password.Length < MinRequiredPasswordLength)
                status = MembershipCreateStatus.InvalidPassword;
            else if (GetUser(username, false) != null)
                status = MembershipCreateStatus.DuplicateUserName;
            else
            {
                var salt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                Run("INSERT INTO Users (UserName, Email, PasswordHash, PasswordSalt, CreationDate, LastPasswordChangedDate) VALUES (@p0, @p1, @p2, @p3, NOW(), NOW())",
                    c => c.ExecuteNonQuery(), username, email, Hash(password, salt), salt);
                status = MembershipCreateStatus.Success;
                return GetUser(username, false);
            }
            return null;
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            if (userIsOnline)
                Run("UPDATE Users SET LastActivityDate=NOW() WHERE UserName=@p0", c => c.ExecuteNonQuery(), username);
            return (MembershipUser)Run(UserColumns + " WHERE UserName=@p0", c =>
            {
                using (var r = c.ExecuteReader())
                    return r.Read() ? ToUser(r) : null;
            }, username);
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            if (newPassword == null || newPassword.Length < MinRequiredPasswordLength || !ValidateUser(username, oldPassword))
                return false;
            var salt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            Run("UPDATE Users SET PasswordHash=@p1, PasswordSalt=@p2, LastPasswordChangedDate=NOW() WHERE UserName=@p0",
                c => c.ExecuteNonQuery(), username, Hash(newPassword, salt), salt);
            return true;
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            totalRecords = Convert.ToInt32(Run("SELECT COUNT(*) FROM Users", c => c.ExecuteScalar()));
            var users = new MembershipUserCollection();
            Run(UserColumns + " ORDER BY UserName LIMIT @p0 OFFSET @p1", c =>
            {
                using (var r = c.ExecuteReader())
                    while (r.Read())
                        users.Add(ToUser(r));
                return null;
            }, pageSize, (long)pageIndex * pageSize);
            return users;
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            Run("DELETE FROM UsersInRoles WHERE UserName=@p0", c => c.ExecuteNonQuery(), username);
            return (int)Run("DELETE FROM Users WHERE UserName=@p0", c => c.ExecuteNonQuery(), username) > 0;
        }

        public override int GetNumberOfUsersOnline()
        {
            return Convert.ToInt32(Run("SELECT COUNT(*) FROM Users WHERE LastActivityDate > NOW() - INTERVAL @p0 MINUTE",
                c => c.ExecuteScalar(), Membership.UserIsOnlineTimeWindow));
        }

        public override bool EnablePasswordRetrieval { get { return false; } }
        public override bool EnablePasswordReset { get { return false; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override string ApplicationName { get; set; }
        /// <summary>
        /// SqlMembershipProvider defaults to five attempts in a ten-minute window and at least one
        /// non-alphanumeric character.
        /// </summary>
        public override int MaxInvalidPasswordAttempts { get { return int.MaxValue; } }
        public override int PasswordAttemptWindow { get { return 0; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override string PasswordStrengthRegularExpression { get { return string.Empty; } }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    }
}
