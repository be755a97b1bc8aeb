/*
 * Manages site links shown in the top bar, the bottom bar or both, with administrator-only list,
 * create or edit and delete actions and two public partial views that render each bar. Each Create
 * action rebuilds the same position dropdown, pairing a display label with the int value of a
 * LinkPosition member.
 */
using System.Collections.Generic;
using System.Web.Mvc;

using DomainModel.Entities;
using DomainModel.Abstract;
using System.Linq;

namespace WebUI.Controllers
{
    public class LinksController : Controller
    {
        private ILinksRepository _linksRepository;

        public LinksController(ILinksRepository linksRepository)
        {
            _linksRepository = linksRepository;
        }

        public ActionResult Index()
        {
            return View();
        }

        [Authorize(Roles = "Administrators")]
        public ViewResult List()
        {
            // The view gets the repository's Links sequence as it is, with no ordering or
            // materializing.
            return View(_linksRepository.Links);
        }

        [Authorize(Roles = "Administrators")]
        public ViewResult Create(int? id)
        {
            // Null or 0 means a new link; otherwise the link with this id is loaded, and the view
            // gets null if none matches.
            if (!id.HasValue || id.Value == 0)
            {
                // With "Value" and "Key" as value and text fields, each option posts the enum's
                // int value and shows the label.
                ViewData["Position"] = new SelectList(new List<KeyValuePair<string, int>>
                                           {
                                               new KeyValuePair<string, int>("顶部", (int) LinkPosition.Top),
                                               new KeyValuePair<string, int>("底部", (int) LinkPosition.Bottom),
                                               new KeyValuePair<string, int>("顶部和底部", (int) LinkPosition.Both),
                                           }, "Value", "Key");

                return View();
            }
            else
            {
                Link link = _linksRepository.Links.Where(a => a.Id == id).FirstOrDefault();
                // The stored position is preselected; -1 is used when the link or its position is
                // missing.
                ViewData["Position"] = new SelectList(new List<KeyValuePair<string, int>>
                                           {
                                               new KeyValuePair<string, int>("顶部", (int) LinkPosition.Top),
                                               new KeyValuePair<string, int>("底部", (int) LinkPosition.Bottom),
                                               new KeyValuePair<string, int>("顶部和底部", (int) LinkPosition.Both),
                                           }, "Value", "Key", link != null && link.Position.HasValue ? (int)link.Position.Value : -1);

                return View(link);
            }

          
        }


        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(Link link)
        {
            if (ModelState.IsValid)
            {
                _linksRepository.Save(link);
                return RedirectToAction("List");
            }
            else
            {
                // On a failed post the dropdown is rebuilt with the submitted position selected,
                // since ViewData does not carry over between requests.
                ViewData["Position"] = new SelectList(new List<KeyValuePair<string, int>>
                                           {
                                               new KeyValuePair<string, int>("顶部", (int) LinkPosition.Top),
                                               new KeyValuePair<string, int>("底部", (int) LinkPosition.Bottom),
                                               new KeyValuePair<string, int>("顶部和底部", (int) LinkPosition.Both),
                                           }, "Value", "Key", link.Position.HasValue ? (int)link.Position.Value : -1);
                return View();
            }
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "Administrators")]
        public ActionResult Delete(int id)
        {
            _linksRepository.Delete(id);
            return RedirectToAction("List");
        }

        public ActionResult TopView()
        {
            // A link whose Position is Both passes both filters, so it appears in the top and
            // bottom bars, ordered by TopOrder here and by BottomOrder in BottomView.
            var links = _linksRepository.Links.Where(l => l.Position.Value == LinkPosition.Top || l.Position.Value == LinkPosition.Both).OrderBy(l=>l.TopOrder).ToList();
            return PartialView(links);
        }
        public ActionResult BottomView()
        {
            var links = _linksRepository.Links.Where(l => l.Position.Value == LinkPosition.Bottom || l.Position.Value == LinkPosition.Both).OrderBy(l => l.BottomOrder).ToList();
            return PartialView(links);
        }
    }
}
