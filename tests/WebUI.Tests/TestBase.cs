using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using System.Web.Routing;
using MySqlConnector;
using WebUI.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebUI.Tests
{
    /// <summary>
    /// 测试基类：每个测试前清空测试数据库(PoliceHealthTest)
    /// </summary>
    public abstract class TestBase
    {
        protected static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString;

        /// <summary>
        /// Mono 在 ASP.NET 宿主之外只读 machine.config 的 system.web：把 App.config 中的会员与角色配置交给 Membership 与 Roles
        /// </summary>
        static TestBase()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The runtime's private static fields are replaced by name. If a name is absent,
            // GetField returns null, and the static constructor then fails for every test.
            typeof(Roles).GetField("config", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, config.GetSection("system.web/roleManager"));
            var roleProvider = new MariaDbRoleProvider();
            roleProvider.Initialize("MariaDbRoleProvider", new NameValueCollection { { "connectionString", ConnectionString } });
            typeof(Roles).GetField("providersCollection", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new RoleProviderCollection { roleProvider });
            var provider = new MariaDbMembershipProvider();
            provider.Initialize("MariaDbMembershipProvider", new NameValueCollection { { "connectionString", ConnectionString } });
            var providers = new MembershipProviderCollection { provider };
            typeof(Membership).GetField("providers", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, providers);
            // Both fields are set: the providers collection alone would leave Membership.Provider
            // without the default provider.
            typeof(Membership).GetField("provider", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, provider);
        }

        protected TestBase()
        {
            // Only the listed tables are emptied before each test; rows in any other table survive
            // between tests. The tests share one database, which is why parallel test runs are
            // disabled.
            foreach (var table in new[] { "Article", "ArticleCategory", "ArticleTag", "Question", "Answer", "QuestionCategory", "Department", "Authority",
                "UserAuthority", "Position", "UserProfile", "Link", "Resource", "Keyword", "Configuration", "PhysicalExaminationItem",
                "PhysicalExaminationItemOption", "PhysicalExaminationRecord", "PhysicalExaminationDetail", "PeResult", "PeResultDetail",
                "PeCollectiveResult", "Users", "UsersInRoles" })
                Sql("DELETE FROM `" + table + "`");
            // Configuration was just emptied, so each test starts with Counter at '0'.
            Sql("INSERT INTO Configuration (`Key`, Value) VALUES ('Counter', '0')");
        }

        protected static object Sql(string sql, params object[] args)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                // ExecuteScalar returns the first column of the first row, or null when there is
                // none, as with DELETE and INSERT.
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// 让控制器以 userName 的身份(及角色)处理请求
        /// </summary>
        protected static T SignIn<T>(T controller, string userName, params string[] roles) where T : Controller
        {
            // A null userName gives an empty identity name, so User.Identity.IsAuthenticated is
            // false. FakeRequest.IsAuthenticated stays true regardless.
            var context = new FakeHttpContext(new GenericPrincipal(new GenericIdentity(userName ?? "", userName == null ? "" : "Forms"), roles));
            var routes = new RouteCollection();
            // The application's real routes are used so Url produces the same URLs as the site.
            MvcApplication.RegisterRoutes(routes);
            var requestContext = new RequestContext(context, new RouteData());
            controller.ControllerContext = new ControllerContext(requestContext, controller);
            controller.Url = new UrlHelper(requestContext, routes);
            return controller;
        }

        /// <summary>
        /// 像 MVC 那样在动作之前运行它的授权过滤器：未获授权时返回 false
        /// </summary>
        protected static bool Authorized(Controller controller, string action)
        {
            // First throws when no action has this name. With same-name overloads, only the first
            // one's filters are checked.
            var descriptor = new ReflectedControllerDescriptor(controller.GetType()).GetCanonicalActions().First(a => a.ActionName == action);
            var context = new AuthorizationContext(controller.ControllerContext, descriptor);
            foreach (var filter in FilterProviders.Providers.GetFilters(controller.ControllerContext, descriptor))
                (filter.Instance as IAuthorizationFilter)?.OnAuthorization(context);
            return context.Result == null;
        }

        protected static FakeHttpContext Context(Controller controller)
        {
            // This cast is valid only after SignIn has set the controller's context.
            return (FakeHttpContext)controller.HttpContext;
        }
    }

    public class FakeHttpContext : HttpContextBase
    {
        private IPrincipal _user;
        private readonly FakeRequest _request = new FakeRequest();
        private readonly FakeResponse _response = new FakeResponse();
        private readonly System.Collections.Hashtable _items = new System.Collections.Hashtable();

        public FakeHttpContext(IPrincipal user) { _user = user; }
        public override IPrincipal User { get { return _user; } set { _user = value; } }
        public override HttpRequestBase Request { get { return _request; } }
        public override HttpResponseBase Response { get { return _response; } }
        public override System.Collections.IDictionary Items { get { return _items; } }
        public FakeRequest FakeRequest { get { return _request; } }
        public FakeResponse FakeResponse { get { return _response; } }
    }

    public class FakeRequest : HttpRequestBase
    {
        private readonly NameValueCollection _form = new NameValueCollection();
        private readonly NameValueCollection _serverVariables = new NameValueCollection { { "SERVER_NAME", "localhost" } };
        public string UserAgentValue = "Mozilla/5.0";
        public override NameValueCollection Form { get { return _form; } }
        public override NameValueCollection ServerVariables { get { return _serverVariables; } }
        public override string UserAgent { get { return UserAgentValue; } }
        public override string ApplicationPath { get { return "/"; } }
        public override string AppRelativeCurrentExecutionFilePath { get { return "~/"; } }
        public override string PathInfo { get { return ""; } }
        public override bool IsAuthenticated { get { return true; } }
    }

    public class FakeResponse : HttpResponseBase
    {
        public readonly MemoryStream Body = new MemoryStream();
        public readonly NameValueCollection Headers2 = new NameValueCollection();
        public override string ContentType { get; set; }
        public override void BinaryWrite(byte[] buffer) { Body.Write(buffer, 0, buffer.Length); }
        public override void AddHeader(string name, string value) { Headers2.Add(name, value); }
        /// <summary>
        /// End does nothing, so code after Response.End keeps running.
        /// </summary>
        public override void End() { }
        public override string ApplyAppPathModifier(string virtualPath) { return virtualPath; }
        /// <summary>
        /// The Authorize filter calls these two cache methods when authorization succeeds; each
        /// call returns a fresh instance that keeps nothing.
        /// </summary>
        public override HttpCachePolicyBase Cache { get { return new FakeCachePolicy(); } }
    }

    public class FakeCachePolicy : HttpCachePolicyBase
    {
        public override void SetProxyMaxAge(TimeSpan delta) { }
        public override void AddValidationCallback(HttpCacheValidateHandler handler, object data) { }
    }
}
