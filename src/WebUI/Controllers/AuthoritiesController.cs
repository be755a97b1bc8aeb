/*
 * Provides admin pages to page through, create, edit and delete authority records. Each authority
 * can be scoped to an article category or a department. The create and edit forms share one GET
 * action (an id of null or 0 means new). Both form actions and the failed-POST path fill the two
 * dropdowns through GetDropDownList, which flattens a two-level hierarchy into an indented list.
 * The list action takes its page number and sort from the route defaults in Global.asax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DomainModel;
using DomainModel.Entities;
using DomainModel.Abstract;

namespace WebUI.Controllers
{
    public class AuthoritiesController : Controller
    {
        private IAuthoritiesRepository _authoritiesRepository;
        private IArticlesRepository _articlesRepository;
        private IDepartmentsRepository _departmentsRepository;
        private IPeResultRepository _peResultRepository;
        /// <summary>
        /// Number of rows per page in List. It is used for both the page count and the Skip/Take
        /// window.
        /// </summary>
        int _pageSize = 20;
        public AuthoritiesController(IAuthoritiesRepository authoritiesRepository,
            IArticlesRepository articlesRepository,
            IDepartmentsRepository departmentsRepository,
            IPeResultRepository peResultRepository)
        {
            _authoritiesRepository = authoritiesRepository;
            _articlesRepository = articlesRepository;
            _departmentsRepository = departmentsRepository;
            _peResultRepository = peResultRepository;
        }
        //
        // GET: /Authority/

        [Authorize(Roles = "Administrators")]
        public ViewResult List(int page, string sortColumn, string sortDirection)
        {            

            // Example: 45 authorities give Math.Ceiling(45 / 20.0) = 3 pages. Page 3 then skips (3
            // - 1) * 20 = 40 rows and takes the last 5.
            var count = _authoritiesRepository.Authorities.Count();
            ViewData["TotalPages"] = (int)Math.Ceiling(count / (double)_pageSize);
            var authorities = _authoritiesRepository.Authorities
                .OrderBy(sortColumn, sortDirection)
                .Skip((page - 1) * _pageSize)
                .Take(_pageSize)
                .ToList();
            return View(authorities);
        }


        //
        // GET: /Authority/Create
        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {

            if (id == null || id.Value == 0)
            {//create authority

                // Both dropdowns list roots with their children directly under them, rather than
                // in repository order.
                ViewData["ArticleCategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories.Cast<IHierachical>()), "Id", "Name");
                ViewData["DepartmentId"] = new SelectList(GetDropDownList(_departmentsRepository.Departments.Cast<IHierachical>()), "Id", "Name");
                return View();
            }
            else
            { //edit authority
                // An unknown authority id returns 404.
                var authority = _authoritiesRepository.Authorities.Where(a => a.Id == id).FirstOrDefault();
                if (authority == null)
                {
                    return HttpNotFound();
                }
                ViewData["ArticleCategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories.Cast<IHierachical>()), "Id", "Name", authority.ArticleCategoryId);
                ViewData["DepartmentId"] = new SelectList(GetDropDownList(_departmentsRepository.Departments.Cast<IHierachical>()), "Id", "Name", authority.DepartmentId);
                return View(authority);
            }
        }

        //
        // POST: /Authority/Create
        [ValidateInput(false)]
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(Authority authority)
        {

            // Because the POST action carries ValidateInput(false), ASP.NET request validation is
            // not applied, and form values containing markup reach model binding.
            if (ModelState.IsValid)
            {
                _authoritiesRepository.Save(authority);
                return RedirectToAction("List");
            }
            else
            {                
                // On failure, the dropdowns are refilled with the posted selections so that the
                // form redisplays as submitted.
                ViewData["ArticleCategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories.Cast<IHierachical>()), "Id", "Name", authority.ArticleCategoryId);
                ViewData["DepartmentId"] = new SelectList(GetDropDownList(_departmentsRepository.Departments.Cast<IHierachical>()), "Id", "Name", authority.DepartmentId);
                return View(authority);
            }
        }


        //
        // POST: /Authority/Delete/5
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Delete(int id)
        {
            // Only the authority is removed here. Unlike category deletion, no user-authority
            // links are removed first in this action.
            _authoritiesRepository.DeleteAuthority(id);
            return RedirectToAction("List");
        }

        /// <summary>
        /// Walks roots (ParentId null or 0) in Id order and places each root's direct children
        /// after it. Example: roots 1 and 4, with child 2 under 1, give the order 1, 2, 4. Items
        /// nested deeper than one level under a root never appear.
        /// </summary>
        private IEnumerable<IHierachical> GetDropDownList(IEnumerable<IHierachical> items)
        {
            var list = new List<IHierachical>();
            
            foreach (var parent in items.Where(c => c.ParentId == null || c.ParentId == 0).OrderBy(c => c.Id))
            {
                list.Add(parent);
                foreach (var child in items.Where(c => c.ParentId == parent.Id).OrderBy(c => c.Id))
                {
                    // The " - " prefix is written onto the item's own Name property, not onto a
                    // copy.
                    child.Name = " - " + child.Name;
                    list.Add(child);
                }
            }
            return list;
        }
    }
}
