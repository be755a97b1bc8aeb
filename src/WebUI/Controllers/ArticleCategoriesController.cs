/*
 * Serves the admin pages that list, create, edit and delete article categories, plus three public
 * partial views that render category menus and shortcut links. The GET Create action doubles as
 * the edit form: an id of null or 0 opens an empty form, any other id loads that category. The
 * POST Create action saves the category and can also create a category-scoped authority. Delete
 * clears the authority records tied to the category before removing it. All data comes from the
 * two injected repositories, and the state choices for the form are built in three places with the
 * same three-entry list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DomainModel.Entities;
using DomainModel.Abstract;

using DomainModel;

namespace WebUI.Controllers
{
    public class ArticleCategoriesController : Controller
    {
        private IArticlesRepository _articlesRepository;
        private IAuthoritiesRepository _authoritiesRepository;

        /// <summary>
        /// Both repositories are supplied when WindsorControllerFactory resolves this controller
        /// from its container.
        /// </summary>
        public ArticleCategoriesController(IArticlesRepository articlesRepository, IAuthoritiesRepository authoritiesRepository)
        {
            _articlesRepository = articlesRepository;
            _authoritiesRepository = authoritiesRepository;
        }
        [Authorize(Roles = "Administrators")]
        public ActionResult List(int? parentId)
        {
            // Through the ArticleCategories/List/{parentId} route, parentId defaults to 0, so this
            // key is normally set. The model is the full category list whatever parentId is.
            if (parentId!=null)
            {
                ViewData["ParentId"] = parentId;
            }

            // The current user's authorities are looked up by login name and handed to the view
            // with the category list.
            ViewData["Authorities"] = _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name);
            return View(_articlesRepository.Categories.ToList());
        }


        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {
            
            // The default route supplies id = 0, so a plain /ArticleCategories/Create request
            // takes this "new category" branch.
            if (id == null||id==0) {//create category
                // Only top-level categories (ParentId null or 0) are offered as parents, so this
                // form can place a category at most one level below a root.
                ViewData["ParentId"] = new SelectList(_articlesRepository.Categories.Where(c => (!c.ParentId.HasValue) || c.ParentId == 0).ToList(), "Id", "Name");

                var status = new List<KeyValuePair<string, ArticleCategoryState>>() {
                     new KeyValuePair<string,ArticleCategoryState>("正常",ArticleCategoryState.Normal),
                        new KeyValuePair<string,ArticleCategoryState>("关闭",ArticleCategoryState.Off),
                        new KeyValuePair<string,ArticleCategoryState>("特殊",ArticleCategoryState.Special)};
                // The list's Value (the enum state) is the posted value and the Key (the display
                // label) is the shown text.
                ViewData["State"] = new SelectList(status,"Value","Key");
                return View();
            }
            else { //edit category
                // An unknown id ends the request with 404 rather than showing an empty edit form.
                var category = _articlesRepository.Categories.Where(c => c.Id == id).FirstOrDefault();
                if (category == null) {
                    return HttpNotFound();
                }
                // The category itself is left out of its own parent choices, and its current
                // ParentId is preselected.
                ViewData["ParentId"] = new SelectList(_articlesRepository.Categories.Where(c =>c.Id!=id&& ((!c.ParentId.HasValue) || c.ParentId == 0)).ToList(), "Id", "Name",category.ParentId);
                var status = new List<KeyValuePair<string,ArticleCategoryState>>() {
                        new KeyValuePair<string,ArticleCategoryState>("正常",ArticleCategoryState.Normal),
                        new KeyValuePair<string,ArticleCategoryState>("关闭",ArticleCategoryState.Off),
                        new KeyValuePair<string,ArticleCategoryState>("特殊",ArticleCategoryState.Special)};
                ViewData["State"] = new SelectList(status,"Value","Key",category.State);
                return View(category);
            }
        }

        //
        // POST: /Category/Create
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(ArticleCategory category, bool? createAuthority)
        {

            if (ModelState.IsValid)
            {
                _articlesRepository.SaveCategory(category);
                // A nullable bool is used so that an absent field binds as null; only an explicit
                // true creates the authority. This runs after SaveCategory, so the new authority
                // takes category.Id as it stands once the category is saved.
                if (createAuthority != null && createAuthority.Value) {
                    _authoritiesRepository.Save(new Authority { Name="栏目管理",ArticleCategoryId=category.Id});
                }
                 return RedirectToAction("List");
            }            
            else
            {
                // When validation fails, both dropdowns are rebuilt the same way as in the edit
                // branch so that the redisplayed form keeps the posted parent and state selected.
                ViewData["ParentId"] = new SelectList(_articlesRepository.Categories.Where(c => c.Id!=category.Id&&((!c.ParentId.HasValue) || c.ParentId == 0)).ToList(), "Id", "Name",category.ParentId);
                var status = new List<KeyValuePair<string, ArticleCategoryState>>() {
                     new KeyValuePair<string,ArticleCategoryState>("正常",ArticleCategoryState.Normal),
                        new KeyValuePair<string,ArticleCategoryState>("关闭",ArticleCategoryState.Off),
                        new KeyValuePair<string,ArticleCategoryState>("特殊",ArticleCategoryState.Special)};
                ViewData["State"] = new SelectList(status, "Value", "Key", category.State);
                return View(category);
            }
        }

        

        //  Delete:  /Category/Delete/5

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "Administrators")]
        public ActionResult Delete(int id)
        {
            // Dependent records go first: user links for every authority scoped to this category,
            // then the category's authorities, then the category itself.
            var authorityIds = _authoritiesRepository.Authorities.Where(a => a.ArticleCategoryId == id).Select(a => a.Id).ToArray();
            if (authorityIds!=null)
            {
                _authoritiesRepository.DeleteUserAuthorities(authorityIds);

            }
            _authoritiesRepository.DeleteArticleCategoryAuthorities(id);
            _articlesRepository.DeleteCategory(id);
            return RedirectToAction("List");
        }

        public ActionResult MenuView() {
            // Builds the navigation menu: categories with no Parent that are in Normal state,
            // ordered by NavBarOrder.
            return PartialView(_articlesRepository.Categories.Where(c => c.Parent == null && c.State==ArticleCategoryState.Normal).OrderBy(x => x.NavBarOrder).ToList());                           
        }
        public ActionResult CategoriesView()
        {
            // Builds the sidebar: categories with no ParentId that are in Normal state, ordered by
            // SideBarOrder.
            return PartialView(_articlesRepository.Categories.Where(c => !c.ParentId.HasValue && c.State == ArticleCategoryState.Normal).OrderBy(x => x.SideBarOrder).ToList());
        }

        public ActionResult ShortcutsView(string ids) {
            // ids is a comma-separated list such as "3,7". Each part is matched against the
            // category Id as text, so " 7" with a space would not match. Results follow the
            // repository's category order, not the order in ids, and a repeated id yields that
            // category twice.
            var shortcutIds = ids.Split(',');
            var shortcuts = _articlesRepository.Categories.ToList()
                .Join(shortcutIds, c => c.Id.ToString(), id => id, (c, id) => new { c = c, id = id })
                .Where(a => a.c.State == ArticleCategoryState.Normal)
                .Select(a => a.c);
            return PartialView(shortcuts.ToList());
        }


    }
}
