/*
 * Runs integration tests for AccountController against the real membership and role services and
 * the SQL repositories at the base class's ConnectionString. Forms authentication is replaced by
 * SignInRecorder, which keeps the last signed-in name in one field so tests can check who is
 * signed in. Controller() builds a fresh controller each time and passes it through the base
 * class's SignIn with a user name and roles. The recorder and the membership and role services are
 * shared by every controller within one test.
 */
using System.Linq;
using System.Web.Mvc;
using DomainModel.Concrete;
using DomainModel.Entities;
using WebUI.Controllers;
using WebUI.Services;
using Xunit;

namespace WebUI.Tests
{
    public class AccountTest : TestBase
    {
        private readonly MembershipService _membership;
        private readonly RoleService _role = new RoleService();
        private readonly SignInRecorder _formsAuth = new SignInRecorder();

        /// <summary>
        /// 记录登录的用户(FormsAuthentication 需要 ASP.NET 宿主)
        /// </summary>
        private class SignInRecorder : IFormsAuthenticationService
        {
            /// <summary>
            /// Set by SignIn and cleared by SignOut, so null means no one is signed in.
            /// </summary>
            public string UserName;
            public void SignIn(string username, bool createPersistentCookie) { UserName = username; }
            public void SignOut() { UserName = null; }
        }

        public AccountTest()
        {
            _membership = new MembershipService();
        }

        /// <summary>
        /// A new controller per call gives each action a clean ModelState; a null userName is used
        /// for anonymous requests.
        /// </summary>
        private AccountController Controller(string userName, params string[] roles)
        {
            return SignIn(new AccountController(_formsAuth, _membership, _role, new SqlUserProfilesRepository(ConnectionString),
                new SqlAuthoritiesRepository(ConnectionString), new SqlDepartmentsRepository(ConnectionString)), userName, roles);
        }

        private void Register(string userName)
        {
            // The shared password "secret1" is the one LogOnAcceptsOnlyTheRightPassword signs in
            // with.
            Controller(null).Register(userName, "secret1", "secret1", "张三", "P001", null);
        }

        [Fact]
        public void RegisterCreatesUserProfileAndRole()
        {
            var result = Controller(null).Register("zhang", "secret1", "secret1", "张三", "P001", null);

            Assert.IsType<RedirectToRouteResult>(result);
            Assert.NotNull(_membership.GetUser("zhang"));
            Assert.Equal("P001", new SqlUserProfilesRepository(ConnectionString).GetProfile("zhang").PoliceId);
            Assert.True(_role.IsUserInRole("zhang", "Users"));
            Assert.Equal("zhang", _formsAuth.UserName);
        }

        [Fact]
        public void RegisterRefusesMismatchedConfirmationAndDuplicateName()
        {
            var controller = Controller(null);
            // A mismatched confirmation returns the form view and creates no account.
            Assert.IsType<ViewResult>(controller.Register("li", "secret1", "secret2", "李四", "P002", null));
            Assert.Null(_membership.GetUser("li"));

            Register("zhang");
            controller = Controller(null);
            // The second registration of zhang fails, and the duplicate-name message is the only
            // _FORM error.
            controller.Register("zhang", "secret1", "secret1", "张三", "P001", null);
            Assert.Equal("用户名已存在", controller.ModelState["_FORM"].Errors.Single().ErrorMessage);
        }

        [Fact]
        public void LogOnAcceptsOnlyTheRightPassword()
        {
            Register("zhang");
            // Registering signs zhang in, so the recorder is cleared first to show that a wrong
            // password signs no one in.
            _formsAuth.SignOut();
            var controller = Controller(null);
            Assert.IsType<ViewResult>(controller.LogOn("zhang", "wrong", false, null));
            Assert.False(controller.ModelState.IsValid);
            Assert.Null(_formsAuth.UserName);

            var result = Controller(null).LogOn("zhang", "secret1", false, "/Pe/My");
            Assert.Equal("zhang", _formsAuth.UserName);
            Assert.Equal("/Pe/My", ((RedirectResult)result).Url);
            // A protocol-relative return URL is not local, so the controller redirects to Home
            // instead.
            Assert.IsType<RedirectToRouteResult>(Controller(null).LogOn("zhang", "secret1", false, "//example.com/Pe/My"));
        }

        [Fact]
        public void EditUserChangesRolesAndAuthorities()
        {
            Register("zhang");
            var authorities = new SqlAuthoritiesRepository(ConnectionString);
            var authority = new Authority { Name = "健康档案管理" };
            authorities.Save(authority);

            // Posting only "Experts" drops zhang from "Users", where registration put him, and
            // grants exactly the new authority.
            Controller("admin", "Administrators").EditUser("zhang", "张三丰", "P009", null, new[] { "Experts" }, new[] { authority.Id });

            Assert.True(_role.IsUserInRole("zhang", "Experts"));
            Assert.False(_role.IsUserInRole("zhang", "Users"));
            Assert.Equal(new[] { authority.Id }, authorities.GetUserAuthorities("zhang").Select(a => a.Id));
            Assert.Equal("张三丰", new SqlUserProfilesRepository(ConnectionString).GetProfile("zhang").Name);
        }

        [Fact]
        public void DeleteUserRemovesAccountProfileAndRoles()
        {
            Register("zhang");
            Controller("admin", "Administrators").DeleteUser("zhang");

            Assert.Null(_membership.GetUser("zhang"));
            Assert.Null(new SqlUserProfilesRepository(ConnectionString).GetProfile("zhang"));
            Assert.False(_role.IsUserInRole("zhang", "Users"));
        }
    }
}
