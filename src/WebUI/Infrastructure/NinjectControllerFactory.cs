/*
 * Builds a Ninject kernel that maps service and repository interfaces to concrete classes, each
 * given the same "PoliceHealth" connection string from application configuration. The kernel is
 * built in the factory's constructor, and building it runs the nested module's Load. A bad
 * configuration entry therefore fails when the factory itself is created, not later when a service
 * is first requested. The factory derives from MVC's DefaultControllerFactory and keeps the kernel
 * in an instance field.
 */
using System.Web.Mvc;
using System.Web.Routing;
using Ninject;
using Ninject.Modules;
using WebUI.Services;
using DomainModel.Abstract;
using DomainModel.Concrete;
using System.Configuration;

namespace WebUI.Infrastructure
{
    public class NinjectControllerFactory : DefaultControllerFactory
   {
       /// <summary>
       /// Each factory instance owns its own kernel, so its bindings are set once, when the factory
       /// is built.
       /// </summary>
       IKernel kernel;

        public NinjectControllerFactory()
        {
            // Passing the module to StandardKernel loads its bindings at once. An exception from
            // Load is thrown out of this constructor.
            kernel = new StandardKernel(new PoliceHealthServices());
        }

        /// <summary>
        /// Every binding in this module targets the same configured database.
        /// </summary>
        private class PoliceHealthServices : NinjectModule
        {
            public override void Load()
            {
                // The connection string is read here, once, and stored as a fixed argument. Later
                // configuration changes are not seen by this kernel. If "PoliceHealth" is absent,
                // the indexer returns null and .ConnectionString throws NullReferenceException.
                // The name "connectionString" must match the constructor parameter name of the
                // bound class for the value to be supplied.
                Bind<IFormsAuthenticationService>().To<FormsAuthenticationService>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IMembershipService>().To<MembershipService>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IRoleService>().To<RoleService>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                // Repository bindings follow the same pattern as the services above. Ninject's
                // default transient scope applies, so each resolution builds a new instance with
                // the same string.
                Bind<IArticlesRepository>().To<SqlArticlesRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IQARepository>().To<SqlQARepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<ILinksRepository>().To<SqlLinksRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IAuthoritiesRepository>().To<SqlAuthoritiesRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IUserProfilesRepository>().To<SqlUserProfilesRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IResourcesRepository>().To<SqlResourcesRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IKeywordsRepository>().To<SqlKeywordsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IConfigurationsRepository>().To<SqlConfigurationsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IDepartmentsRepository>().To<SqlDepartmentsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IPhysicalExaminationItemsRepository>().To<SqlPhysicalExaminationItemsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IPhysicalExaminationRecordsRepository>().To<SqlPhysicalExaminationRecordsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IPhysicalExaminationDetailsRepository>().To<SqlPhysicalExaminationDetailsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IPhysicalExaminationResultsRepository>().To<SqlPhysicalExaminationResultsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                Bind<IPhysicalExaminationItemOptionsRepository>().To<SqlPhysicalExaminationItemOptionsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
                // Adding a repository means adding a line of this shape, keeping the
                // "connectionString" parameter name.
                Bind<IPositionsRepository>().To<SqlPositionsRepository>().WithConstructorArgument("connectionString", ConfigurationManager.ConnectionStrings["PoliceHealth"].ConnectionString);
            }
        }
    }

}
