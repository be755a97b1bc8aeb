/*
 * Provides admin pages to list, create, edit and delete physical examination items, which can be
 * nested one level under a top-level item. The POST Create action folds the checked "Categories"
 * form values into a single bit-flag integer before validation. The GET Create action serves both
 * the new-item form (id null or 0) and the edit form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DomainModel.Entities;
using DomainModel.Abstract;

using DomainModel;

namespace WebUI.Controllers
{
    public class PhysicalExaminationItemsController : Controller
    {
        private IPhysicalExaminationItemsRepository _itemsRepository;

        public PhysicalExaminationItemsController(IPhysicalExaminationItemsRepository itemsRepository)
        {
            _itemsRepository = itemsRepository;            
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult List(int? parentId)
        {
            if (parentId != null)
            {
                ViewData["ParentId"] = parentId;
            }           
            return View(_itemsRepository.Items.ToList());
        }


        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {
            // The default route supplies id = 0, which selects the new-item form.
            if (id == null || id == 0)
            {//create item
                ViewData["ParentId"] = new SelectList(_itemsRepository.Items.Where(c => (!c.ParentId.HasValue) || c.ParentId == 0).ToList(), "Id", "Name");              
                return View();
            }
            else
            { //edit item
                var item = _itemsRepository.Items.Where(c => c.Id == id).FirstOrDefault();
                // If no item has this id, the form is shown with a null model and no parent
                // preselected, rather than returning 404.
                ViewData["ParentId"] = new SelectList(_itemsRepository.Items.Where(c => c.Id != id && ((!c.ParentId.HasValue) || c.ParentId == 0)).ToList(), "Id", "Name", item != null ? item.ParentId : null);              
                return View(item);
            }
        }

        //
        // POST: /PhysicalExaminationItem/Create
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(PhysicalExaminationItem item, FormCollection forms)
        {
            // At least one Categories value must be posted. Otherwise a model error is added and
            // ModelState.IsValid turns false below.
            if (forms.GetValues("Categories") == null || forms.GetValues("Categories").Length == 0)
            {
                ModelState.AddModelError("Categories", "请至少选择一个分类");
            }
            else {
                // Each checked value is OR-ed into one integer; for example, posting "1" and "4"
                // stores 5. int.Parse throws on a non-numeric value.
                int items = 0;
                foreach (var i in forms.GetValues("Categories")) {
                    items |= int.Parse(i);
                }
                item.Categories = items;
            }
            if (ModelState.IsValid)
            {
                _itemsRepository.Save(item,true);
                return  RedirectToAction("List");
            }            
            else
            {
                // The item itself is excluded from its own parent choices, as in the edit form.
                ViewData["ParentId"] = new SelectList(_itemsRepository.Items.Where(c => c.Id != item.Id && ((!c.ParentId.HasValue) || c.ParentId == 0)).ToList(), "Id", "Name", item.ParentId);
                return View(item);
            }
        }

        

        //  Delete:  /PhysicalExaminationItem/Delete/5

        [AcceptVerbs(HttpVerbs.Post)]
        [Authorize(Roles = "Administrators")]
        public ActionResult Delete(int id)
        {    
            _itemsRepository.Delete(id);
            return RedirectToAction("List");
        }
    }
}
