/*
 * Lets administrators list, create or edit, and delete departments, where only top-level
 * departments (ParentId null or 0) can be picked as parents. Saving a department can also create
 * its management authority, and deleting one first removes the authorities tied to it, so both
 * repositories are written.
 */
using System.Linq;
using System.Web.Mvc;

using DomainModel.Entities;
using DomainModel.Abstract;

namespace WebUI.Controllers
{
    public class DepartmentsController : Controller
    {
        private IDepartmentsRepository _departmentsRepository;
        private IAuthoritiesRepository _authoritiesRepository;

        public DepartmentsController(IDepartmentsRepository departmentsRepository, IAuthoritiesRepository authoritiesRepository)
        {
            _departmentsRepository = departmentsRepository;
            _authoritiesRepository = authoritiesRepository;
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult List(int? parentId)
        {
            // The parent id only reaches the view; the model is every department whatever its
            // parent.
            if (parentId.HasValue)
            {
                ViewData["ParentId"] = parentId;
            }
            return View(_departmentsRepository.Departments.ToList());
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {

            // Null or 0 means a new department; any other id loads that department for editing,
            // and the view gets null if none matches.
            if (!id.HasValue || id.Value == 0)
            {
                ViewData["ParentId"] = new SelectList(_departmentsRepository.Departments.Where(d => !d.ParentId.HasValue || d.ParentId == 0).ToList(), "Id", "Name");

                return View();
            }
            else
            {
                Department dept = _departmentsRepository.Departments.Where(d => d.Id == id).FirstOrDefault();
                // The edited department is left out of the parent choices so it cannot be its own
                // parent, and its current parent is preselected.
                ViewData["ParentId"] = new SelectList(_departmentsRepository.Departments.Where(d => d.Id != id && (!d.ParentId.HasValue || d.ParentId == 0)).ToList(), "Id", "Name", dept != null ? dept.ParentId : null);
                return View(dept);
            }
            
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(Department department, bool? createAuthority)
        {
            if (ModelState.IsValid)
            {
                _departmentsRepository.Save(department, true);

                // The authority is added after the department is saved and takes its Id; its name
                // is the one GetListData filters on when scoping records.
                if (createAuthority.HasValue && createAuthority.Value)
                {
                    _authoritiesRepository.Save(new Authority() { Name = "健康档案管理", DepartmentId = department.Id });
                }
                return RedirectToAction("List");
            }

            ViewData["ParentId"] = new SelectList(_departmentsRepository.Departments.Where(d => d.Id != department.Id && (!d.ParentId.HasValue || d.ParentId == 0)).ToList(), "Id", "Name", department != null ? department.ParentId : null);

            return View(department);
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Delete(int id)
        {
            // User authorities go first, then the department's authorities, then the department,
            // so the department is removed last.
            var userauths = (from a in _authoritiesRepository.Authorities where a.DepartmentId == id select a.Id).ToArray();
            if (userauths != null)
            {
                _authoritiesRepository.DeleteUserAuthorities(userauths);
            }
            _authoritiesRepository.DeleteDepartmentAuthorities(id);
            _departmentsRepository.Delete(id);

            return RedirectToAction("List");
        }
    }
}
