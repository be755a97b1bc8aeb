/*
 * Renders the home page, passing a list size read from the "HomeListCount" configuration value,
 * and a footer partial that shows the raw "Counter" configuration value, which Session_Start
 * increments.
 */
using System;
using System.Web;
using System.Web.Mvc;
using DomainModel.Entities;
using DomainModel.Abstract;

namespace WebUI.Controllers
{
    public class HomeController : Controller
    {
        private IConfigurationsRepository _configurationsRepository;

        public HomeController(IConfigurationsRepository configurationsRepository)
        {
            _configurationsRepository = configurationsRepository;                                           
        }

        //
        // GET: /Home/

        public ActionResult Index()
        {
            // The setting is parsed with int.Parse, so a missing or non-numeric value throws.
            ViewData["Count"] = int.Parse(_configurationsRepository["HomeListCount"]);
            return View();
        }

        //
        // GET: /Footerview/
        public ActionResult FooterView()
        {
            return PartialView("FooterView", _configurationsRepository["Counter"]);
        }     

    }
}
