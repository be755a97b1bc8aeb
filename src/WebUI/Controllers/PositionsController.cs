/*
 * Administrator-only pages for listing, creating, editing and deleting Position records through an
 * injected IPositionsRepository. The GET Create form doubles as the edit form: a non-zero id loads
 * that position, while no id or zero shows a blank form. A posted form is saved with
 * Save(position, true), and both saving and deleting end by redirecting to List.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DomainModel.Entities;
using System.Linq.Expressions;
using DomainModel.Abstract;

namespace WebUI.Controllers
{
    public class PositionsController : Controller
    {
        private IPositionsRepository _positionsRepository;

        public PositionsController(IPositionsRepository positionsRepository)
        {
            _positionsRepository = positionsRepository;
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult List()
        {
            return View(_positionsRepository.Positions.ToList());
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {
            if (!id.HasValue || id.Value == 0)
            {
                return View();
            }
            else
            {
                // FirstOrDefault yields null when no position has this id, so the view then gets a
                // null model, just as the blank form does.
                Position position = _positionsRepository.Positions.Where(p => p.Id == id).FirstOrDefault<Position>();
                return View(position);
            }
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(Position position)
        {
            // When validation fails, the posted position is rendered again so the user keeps what
            // they typed.
            if (ModelState.IsValid)
            {
                _positionsRepository.Save(position, true);
                return RedirectToAction("List");
            }
            else
                return View(position);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "Administrators")]
        public ActionResult Delete(int id)
        {
            _positionsRepository.Delete(id);
            return RedirectToAction("List");
        }
    }
}
