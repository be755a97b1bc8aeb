/*
 * Creates MVC controllers through a Castle Windsor container. The container is configured from the
 * "castle" configuration section, and every IController type in this assembly is registered on it
 * with a transient lifestyle. MVC asks this factory for each controller and hands it back
 * afterwards so the container can release it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Mvc;
using System.Web.Routing;
using Castle.Windsor;
using Castle.Windsor.Configuration.Interpreters;
using Castle.Core;
using Castle.Core.Resource;
using System.Reflection;

using DomainModel;
using Castle.Windsor.Configuration;
using System.Timers;
using Castle.MicroKernel.Registration;

namespace WebUI
{
    public class WindsorControllerFactory : DefaultControllerFactory
    {
        public WindsorControllerFactory()
        {
            // Create container
            container = new WindsorContainer(new XmlInterpreter(new ConfigResource("castle")));

            // Register every controller type so that factory can pick it up
            var components = from t in Assembly.GetExecutingAssembly().GetTypes()
                             where typeof(IController).IsAssignableFrom(t)
                             select t;
            // Each controller is registered under its full type name with a transient lifestyle,
            // so every request gets a new instance.
            components.ToList().ForEach(t => container.Register(Component.For(t).Named(t.FullName).LifestyleTransient()));

        }

        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            if (controllerType == null)
            {
                // A null type means no controller matched the request. The base factory then
                // raises its usual 404 HttpException.
                return base.GetControllerInstance(requestContext, controllerType);
            }
            return (IController)container.Resolve(controllerType);
        }

        public override void ReleaseController(IController controller)
        {
            // Controllers are handed back to the container so it can release them and their
            // transient dependencies.
            container.Release(controller);
        }

        private WindsorContainer container;
    }
}
