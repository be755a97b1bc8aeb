/*
 * Configures the web application. At start-up it registers the URL routes and installs the
 * Windsor-based controller factory. On each new session it increments a visit counter kept in the
 * configuration table. Routes are tried in the order they are added, so the specific, constrained
 * patterns come first and the catch-all {controller}/{action}/{id} comes last. Most list routes
 * supply default page, sortColumn and sortDirection values, which the List actions receive as
 * plain parameters.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Castle.Windsor;
using Castle.Windsor.Installer;
using Castle.MicroKernel.SubSystems.Configuration;

using DomainModel.Abstract;
using DomainModel.Concrete;
using WebUI.Models;
using System.Configuration;

namespace WebUI
{
    // Note: For instructions on enabling IIS6 or IIS7 classic mode, 
    // visit http://go.microsoft.com/?LinkId=9394801

    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handler resources bypass MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // The bare list URL gets page 1, sorted by PostTime descending. The next route accepts
            // an explicit form such as Articles/List/Page2-Title-Ascending.
            routes.MapRoute(null, "Articles/List",
                new { controller = "Articles", action = "List", page = 1, sortColumn = "PostTime", sortDirection = "Descending" });
            // The \d+ constraint only lets a numeric page through. A URL like
            // Articles/List/PageX-a-b falls to later routes.
            routes.MapRoute(null, "Articles/List/Page{page}-{sortColumn}-{sortDirection}",
                new { controller = "Articles", action = "List", page = 1, sortColumn = "PostTime", sortDirection = "Descending" },
                new { page = @"\d+" });
            routes.MapRoute(null, "Articles",
                new { controller = "Articles", action = "Index", categoryId = 0, page = 1, sortColumn = "PostTime", sortDirection = "Descending" });
            // Example: Articles/Category7 maps to Articles.Index with categoryId 7 and page 1.
            // Articles/Category7/Page3 matches the next route, with page 3.
            routes.MapRoute(null, "Articles/Category{categoryId}",
                new { controller = "Articles", action = "Index", categoryId = 0, page = 1, sortColumn = "PostTime", sortDirection = "Descending" },
                new { categoryId = @"\d+" });
            routes.MapRoute(null, "Articles/Category{categoryId}/Page{page}",
                new { controller = "Articles", action = "Index", categoryId = 0, page = 1, sortColumn = "PostTime", sortDirection = "Descending" },
                new { categoryId = @"\d+", page = @"\d+" });
            // parentId defaults to 0, so /ArticleCategories/List still binds a value to the List
            // action.
            routes.MapRoute(null, "ArticleCategories/List/{parentId}",
                new { controller = "ArticleCategories", action = "List", parentId = 0 });

            routes.MapRoute(null, "QA/Questions",
                new { controller = "QA", action = "Questions", categoryId = 0, page = 1, sortColumn = "PostTime", sortDirection = "Descending" });
            routes.MapRoute(null, "QA/Questions/Category{categoryId}",
                new { controller = "QA", action = "Questions", categoryId = 0, page = 1, sortColumn = "PostTime", sortDirection = "Descending" },
                new { categoryId = @"\d+" });
            routes.MapRoute(null, "QA/Questions/Category{categoryId}-Page{page}-{sortColumn}-{sortDirection}",
                new { controller = "QA", action = "Questions", categoryId = 0, page = 1, sortColumn = "PostTime", sortDirection = "Descending" },
                new { categoryId = @"\d+", page = @"\d+" });

            routes.MapRoute(null, "Statistics/Contribute",
                new { controller = "Statistics", action = "Contribute", page = 1, sortColumn = "Score", sortDirection = "Descending" });
            routes.MapRoute(null, "Statistics/Contribute/Page{page}-{sortColumn}-{sortDirection}",
                new { controller = "Statistics", action = "Contribute", page = 1, sortColumn = "Score", sortDirection = "Descending" },
                new { page = @"\d+" });

            routes.MapRoute(null, "Account/Users",
                new { controller = "Account", action = "Users", page = 1, sortColumn = "Account.CreationDate", sortDirection = "Descending" });

            routes.MapRoute(null, "QA/List",
                new { controller = "QA", action = "List", page = 1, sortColumn = "PostTime", sortDirection = "Descending" });
            routes.MapRoute(null, "QA/MyQuestions",
                new { controller = "QA", action = "MyQuestions", page = 1, sortColumn = "PostTime", sortDirection = "Descending" });
            routes.MapRoute(null, "QA/MyAnswers",
                new { controller = "QA", action = "MyAnswers", page = 1, sortColumn = "PostTime", sortDirection = "Descending" });

            routes.MapRoute(null, "Authorities/List",
                new { controller = "Authorities", action = "List", page = 1, sortColumn = "Name", sortDirection = "Ascending" });

            routes.MapRoute(null, "Resources/List",
                new { controller = "Resources", action = "List", page = 1, sortColumn = "Id", sortDirection = "Descending" });
            routes.MapRoute(null, "Resources/{id}",
                new { controller = "Resources", action = "Index" },
                new { id = @"\d+" });

            routes.MapRoute(null, "PhysicalExaminationItems/List/{parentId}",
                new { controller = "PhysicalExaminationItems", action = "List", parentId = 0 });

            routes.MapRoute(null, "Pe/List",
                new { controller = "Pe", action = "List", page = 1, sortColumn = "Year", sortDirection = "Descending" });
            routes.MapRoute(null, "Pe/My",
                new { controller = "Pe", action = "My", page = 1, sortColumn = "Year", sortDirection = "Descending" });

            routes.MapRoute(null, "PhysicalExaminationRecords/List",
                new { controller = "PhysicalExaminationRecords", action = "List", page = 1, sortColumn = "ExaminationDate", sortDirection = "Descending" });
            routes.MapRoute(null, "PhysicalExaminationRecords/List/Page{page}-{sortColumn}-{sortDirection}",
                new { controller = "PhysicalExaminationRecords", action = "List", page = 1, sortColumn = "ExaminationDate", sortDirection = "Descending" },
                new { page = @"\d+" });
            routes.MapRoute(null, "PhysicalExaminationRecords/Create/{id}",
                new { controller = "PhysicalExaminationRecords", action = "Create" },
                new { id = @"\d+" });
            routes.MapRoute(null, "PhysicalExaminationRecords/Create",
                new { controller = "PhysicalExaminationRecords", action = "Create" });
            routes.MapRoute(null, "PhysicalExaminationRecords",
                new { controller = "PhysicalExaminationRecords", action = "Index", page = 1, sortColumn = "ExaminationDate", sortDirection = "Descending" });
            // policeId has no constraint here, so any segment before /Page... is accepted. The
            // page part still has to fit the Page{page}-{sortColumn}-{sortDirection} shape.
            routes.MapRoute(null, "PhysicalExaminationRecords/{policeId}/Page{page}-{sortColumn}-{sortDirection}",
                new { controller = "PhysicalExaminationRecords", action = "Index", page = 1, sortColumn = "ExaminationDate", sortDirection = "Descending" });

            // Generic paged listing for any controller. It has no defaults, so the page, column
            // and direction must all appear in the URL.
            routes.MapRoute(null, "{controller}/{action}/Page{page}-{sortColumn}-{sortDirection}",
                null,
                new { page = @"\d+" });

            // The action constraint picks the parameter name. Actions ending in "User" (such as
            // EditUser) bind the last segment as username, and those ending in "Role" bind it as
            // roleName.
            routes.MapRoute(null, "Account/{action}/{username}",
                new { controller = "Account" },
                new { action = @"^\w+User$" });
            routes.MapRoute(null, "Account/{action}/{roleName}",
                new { controller = "Account" },
                new { action = @"^\w+Role$" });

            // Catch-all route. An empty path goes to Home/Index, and a missing id becomes 0, which
            // the Create actions treat as "new".
            routes.MapRoute(null, "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = 0 });
        }

        protected void Application_Start()
        {
            RegisterRoutes(RouteTable.Routes);
            // Every controller is then created through the Windsor container, so its constructor
            // dependencies are injected.
            ControllerBuilder.Current.SetControllerFactory(new WindsorControllerFactory());
        }

        protected void Session_Start()
        {
            // The application lock covers the read-increment-write of the counter, so two sessions
            // starting at once within this application don't both write the same value.
            Application.Lock();

            var configRep = new SqlConfigurationsRepository(ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
            // The counter is stored as text. For example, "41" is parsed, incremented and written
            // back as "42". A non-numeric value makes int.Parse throw.
            configRep["Counter"] = (int.Parse(configRep["Counter"]) + 1).ToString();
            Application.UnLock();
        }
    }
}
