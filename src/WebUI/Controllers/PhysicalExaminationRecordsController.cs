/*
 * Serves physical examination records to two roles: users see only records whose PoliceId matches
 * their own profile, while administrators list, search, create, edit and delete records within the
 * departments their authorities cover. SearchRecords is shared by the admin list and by CanManage,
 * so the access check on Details, Create and Delete uses the same scope as the list an
 * administrator sees. Saving a record rebuilds all its detail rows from posted form fields named
 * after item ids, filling "{n}" placeholders in item formats or option texts. Record and details
 * are kept in step: details are always deleted before being rebuilt or before their record is
 * removed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;

using DomainModel;
using DomainModel.Abstract;
using DomainModel.Entities;

#endregion

namespace WebUI.Controllers
{
    public class PhysicalExaminationRecordsController : Controller
    {
        /// <summary>
        /// Page size shared by Index and SearchRecords for both Skip/Take and TotalPages; for
        /// example 45 matches give ceil(45/20) = 3 pages, and page 3 skips 40 and takes the last 5.
        /// </summary>
        private int _pageSize = 20;

        private IPhysicalExaminationItemsRepository _itemsRepository;
        private IPhysicalExaminationItemOptionsRepository _itemOptionsRepository;
        private IPhysicalExaminationRecordsRepository _recordsRepository;
        private IPhysicalExaminationDetailsRepository _detailsRepository;

        private IDepartmentsRepository _departmentsRepository;
        private IAuthoritiesRepository _authoritiesRepository;

        private IUserProfilesRepository _userProfilesRepository;

        /// <summary>
        /// Only stores the repositories for the actions below; nothing is checked or queried here.
        /// </summary>
        public PhysicalExaminationRecordsController(IPhysicalExaminationItemsRepository itemsRepository, IPhysicalExaminationItemOptionsRepository itemOptionsRepository, IPhysicalExaminationRecordsRepository recordsRepository, IPhysicalExaminationDetailsRepository detailsRepository, IDepartmentsRepository departmentsRepository, IAuthoritiesRepository authoritiesRepository, IUserProfilesRepository userProfilesRepository)
        {
            _itemsRepository = itemsRepository;
            _itemOptionsRepository = itemOptionsRepository;
            _recordsRepository = recordsRepository;
            _detailsRepository = detailsRepository;

            _departmentsRepository = departmentsRepository;
            _authoritiesRepository = authoritiesRepository;

            _userProfilesRepository = userProfilesRepository;
        }

        [Authorize(Roles = "Users")]
        public ActionResult Index(int? page, string sortColumn, string sortDirection)
        {
            int count;

            // Starts from every record and narrows it below; the query is deferred, so nothing
            // runs until Count or ToList.
            var items = _recordsRepository.Records;

            var userProfile = _userProfilesRepository.GetProfile(HttpContext.User.Identity.Name);

            // A signed-in user without a profile gets an empty list, so count is 0 and TotalPages
            // is 0 rather than seeing anyone's records.
            if (userProfile == null)
            {
                items = new List<PhysicalExaminationRecord>().AsQueryable();
            }
            else
            {
                items = items.Where(r => r.PoliceId == userProfile.PoliceId);
            }

            // Sorting is applied only when both column and direction are given; otherwise the
            // repository order is kept.
            if (!string.IsNullOrEmpty(sortColumn) && !string.IsNullOrEmpty(sortDirection))
            {
                items = items.OrderBy(sortColumn, sortDirection);
            }

            // Counted before paging so TotalPages covers all matches; when page is null the whole
            // set is returned unpaged.
            count = items.Count();
            if (page != null)
            {
                items = items.Skip(((int)page - 1) * _pageSize).Take(_pageSize);
            }

            ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

            return View(items.ToList());
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult List(int? departmentId, string keyword, int? page, string sortColumn, string sortDirection)
        {
            // The authorities are fetched once and passed to both the search and the department
            // drop-down, so the filter choices match the records in scope.
            IEnumerable<Authority> authorities = _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name);

            int count;
            var items = SearchRecords(departmentId, keyword, page, sortColumn, sortDirection, authorities, out count);
            ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

            // Keeps the current filter so the view can carry departmentId and keyword into paging
            // and sorting links.
            ViewData["RouteValues"] = new System.Web.Routing.RouteValueDictionary(new { departmentId, keyword });
            ViewData["DepartmentId"] = new SelectList(GetDropDownList(_departmentsRepository.Departments.ToList(), authorities), "Id", "Name");

            return View(items.ToList());
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult List(int? departmentId, string keyword)
        {
            // Turns the posted search form into a GET request, so the filtered list has its
            // parameters in the query string.
            return RedirectToAction("List", new { departmentId, keyword });
        }

        [Authorize(Roles = "Administrators, Users")]
        public ActionResult Details(int id)
        {
            // Both queries are only built here; they execute at FirstOrDefault and ToList, after
            // the not-found and access checks.
            var details = _detailsRepository.Items.Where(d => d.RecordId == id);
            var record = _recordsRepository.Records.Where(r => r.Id == id).FirstOrDefault();
            var items = _itemsRepository.Items.OrderBy(i => i.Id);
            if (record == null)
            {
                return HttpNotFound();
            }
            var userProfile = _userProfilesRepository.GetProfile(HttpContext.User.Identity.Name);
            // Because && binds tighter than ||, access is granted when the record belongs to the
            // caller's own profile, or when the caller is an administrator and CanManage finds the
            // record in their scope.
            if (!(userProfile != null && record.PoliceId == userProfile.PoliceId || HttpContext.User.IsInRole("Administrators") && CanManage(id)))
            {
                return new HttpUnauthorizedResult();
            }

            ViewData["Record"] = record;
            ViewData["UserProfile"] = record.Profile;
            // All items ordered by Id go to the view alongside the record's detail rows.
            ViewData["Items"] = items.ToList();

            return View(details.ToList());
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {
            // Every item and every option is passed to the form, for both a new record and an
            // edit.
            var items = _itemsRepository.Items.OrderBy(i => i.Id);
            ViewData["Items"] = items.ToList();

            var options = _itemOptionsRepository.Options.Select(o => o);
            ViewData["Options"] = options.ToList();

            // Create
            if (id == null || id == 0)
            {
                return View();
            }
            // Edit
            else
            {
                // An id of null or 0 means a blank form; any other id loads that record, returning
                // 404 if absent and unauthorized if outside the caller's scope.
                var record = _recordsRepository.Records.Where(c => c.Id == id).FirstOrDefault();
                if (record == null)
                {
                    return HttpNotFound();
                }
                if (!CanManage(record.Id))
                {
                    return new HttpUnauthorizedResult();
                }
                ViewData["Record"] = record;
                ViewData["UserProfile"] = record.Profile;

                return View(record.Details);
            }
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Create(int? id, string PoliceId, DateTime ExaminationDate)
        {
            // With an id the record is edited, otherwise a new one is created; either way recordId
            // ends up identifying the record the details are saved under.
            int recordId = 0;
            if (id != null)
            {
                recordId = id.Value;
                // CanManage succeeds only when a record with this id exists in the caller's scope,
                // so a missing id returns unauthorized before anything is changed.
                if (!CanManage(recordId))
                {
                    return new HttpUnauthorizedResult();
                }

                var record = _recordsRepository.Records.Where(r => r.Id == recordId).FirstOrDefault();
                if (record != null)
                {
                    // Only the examination date is updated on edit; the posted PoliceId is used
                    // only for new records.
                    record.ExaminationDate = ExaminationDate;
                    _recordsRepository.Save(record, false);
                }

                // All existing details are removed so the loop below rebuilds them entirely from
                // the form; any field left blank simply produces no row.
                _detailsRepository.DeleteByRecordId(recordId);
            }
            else
            {
                // CreateUserName is set to the current user, which keeps the new record visible to
                // its creator through SearchRecords even without a matching department authority.
                var record = new PhysicalExaminationRecord { PoliceId = PoliceId, ExaminationDate = ExaminationDate, CreateUserName = HttpContext.User.Identity.Name };
                _recordsRepository.Save(record, false);
                recordId = record.Id;
            }

            // 体检项目
            var listItems = _itemsRepository.Items.ToList();
            // Each item yields at most one detail row; items whose ValueType is neither 1 nor 2
            // are not saved.
            foreach (var item in listItems)
            {
                // 数值输入(文本框)，处理选项值
                if (item.ValueType != null && item.ValueType == 1)
                {
                    // Without a format the raw field "item-{Id}" is stored, and only when it is
                    // non-empty.
                    if (string.IsNullOrEmpty(item.ValueFormat))
                    {
                        var itemValue = Request.Form.Get("item-" + item.Id);
                        if (!string.IsNullOrEmpty(itemValue))
                        {
                            _detailsRepository.Save(new PhysicalExaminationDetail { RecordId = recordId, ItemId = item.Id, ItemValue = itemValue }, false);
                        }
                    }
                    else
                    {
                        // The format is a template whose "{n}" parts are filled from fields
                        // "item-{itemId}-{n}"; for item 3 with format "{5}/{6}", item-3-5 = "120"
                        // and item-3-6 empty give "120/". This row is saved even if every part is
                        // blank.
                        var itemValue = item.ValueFormat;

                        var matches = Regex.Matches(item.ValueFormat, @"\{(\d+)\}", RegexOptions.IgnoreCase);
                        if (matches != null && matches.Count > 0)
                        {
                            foreach (Match match in matches)
                            {
                                var itemOptionId = int.Parse(match.Groups[1].Value);

                                var itemValueTemp = Request.Form.Get("item-" + item.Id + "-" + itemOptionId);
                                if (!string.IsNullOrEmpty(itemValueTemp))
                                {
                                    // String.Replace swaps every occurrence of the placeholder, so
                                    // a repeated "{n}" is filled at once and later matches for it
                                    // find nothing left.
                                    itemValue = itemValue.Replace("{" + itemOptionId + "}", itemValueTemp);
                                }
                                else
                                {
                                    itemValue = Regex.Replace(itemValue, @"\{" + itemOptionId + @"\}", string.Empty);
                                }
                            }
                        }

                        _detailsRepository.Save(new PhysicalExaminationDetail { RecordId = recordId, ItemId = item.Id, ItemValue = itemValue }, false);
                    }
                }

                // 选择输入(单选按钮)，处理选项值
                if (item.ValueType != null && item.ValueType == 2)
                {
                    // When no option name holds a placeholder, the selected radio value is stored
                    // unchanged.
                    if (!item.Options.Any(o => Regex.IsMatch(o.Name, @"\{\d+\}", RegexOptions.IgnoreCase)))
                    {
                        var itemValue = Request.Form.Get("item-" + item.Id);
                        if (!string.IsNullOrEmpty(itemValue))
                        {
                            _detailsRepository.Save(new PhysicalExaminationDetail { RecordId = recordId, ItemId = item.Id, ItemValue = itemValue }, false);
                        }
                    }
                    else
                    {
                        // Otherwise the selected option text itself is the template: selecting
                        // "abnormal {7}" for item 4 with item-4-7 = "left" stores "abnormal left";
                        // nothing is saved when no option was chosen.
                        var itemValue = Request.Form.Get("item-" + item.Id);
                        if (!string.IsNullOrEmpty(itemValue))
                        {
                            var matches = Regex.Matches(itemValue, @"\{(\d+)\}", RegexOptions.IgnoreCase);
                            if (matches != null && matches.Count > 0)
                            {
                                foreach (Match match in matches)
                                {
                                    var itemOptionId = int.Parse(match.Groups[1].Value);

                                    var itemValueTemp = Request.Form.Get("item-" + item.Id + "-" + itemOptionId);
                                    if (!string.IsNullOrEmpty(itemValueTemp))
                                    {
                                        itemValue = itemValue.Replace("{" + itemOptionId + "}", itemValueTemp);
                                    }
                                    else
                                    {
                                        itemValue = Regex.Replace(itemValue, @"\{" + itemOptionId + @"\}", string.Empty);
                                    }
                                }
                            }

                            _detailsRepository.Save(new PhysicalExaminationDetail { RecordId = recordId, ItemId = item.Id, ItemValue = itemValue }, false);
                        }
                    }
                }
            }

            return RedirectToAction("List");
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Delete(int id)
        {
            // Details are deleted before the record so no detail rows remain for a removed record.
            if (!CanManage(id))
            {
                return new HttpUnauthorizedResult();
            }
            _detailsRepository.DeleteByRecordId(id);
            _recordsRepository.Delete(id);

            return RedirectToAction("List");
        }

        /// <summary>
        /// Applies, in order, the authority scope, department filter, keyword filter, sorting,
        /// count and paging, and returns the query with count covering all matches before paging.
        /// </summary>
        private IQueryable<PhysicalExaminationRecord> SearchRecords(int? departmentId, string keyword, int? page, string sortColumn, string sortDirection, IEnumerable<Authority> authorities, out int count)
        {
            var items = _recordsRepository.Records;

            if (authorities != null)
            {
                // With authorities, all records are loaded into memory and kept if the current
                // user created them (case-insensitive) or their profile's department is in the
                // authorities; every later step then runs in memory. Null authorities mean no
                // scope filter.
                items = items.ToList().Where(r => r.CreateUserName.Equals(HttpContext.User.Identity.Name, StringComparison.CurrentCultureIgnoreCase) || (r.Profile != null && authorities.Any(a => a.DepartmentId == r.Profile.DepartmentId))).AsQueryable();
            }

            if (departmentId != null && departmentId > 0)
            {
                // Matches records in the chosen department or in any of its direct child
                // departments.
                items = items.Where(r => r.Profile != null && (r.Profile.DepartmentId == departmentId || r.Profile.Department != null && r.Profile.Department.ParentId == departmentId));
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                // The keyword is matched against PoliceId, the profile name or the profile's
                // department name.
                items = items.Where(r => r.PoliceId.Contains(keyword) || (r.Profile != null && (r.Profile.Name.Contains(keyword) || r.Profile.Department != null && r.Profile.Department.Name.Contains(keyword))));
            }

            if (!string.IsNullOrEmpty(sortColumn) && !string.IsNullOrEmpty(sortDirection))
            {
                items = items.OrderBy(sortColumn, sortDirection);
            }

            count = items.Count();
            if (page != null)
            {
                items = items.Skip(((int)page - 1) * _pageSize).Take(_pageSize);
            }

            return items;
        }

        /// <summary>
        /// 当前用户能否管理该记录：与列表相同，按录入人和健康档案管理权限判断
        /// </summary>
        private bool CanManage(int id)
        {
            int count;
            // Runs the search with no filters, sorting or paging, so a record is manageable
            // exactly when it would appear in this administrator's unfiltered list.
            return SearchRecords(null, null, null, null, null, _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name), out count).Any(r => r.Id == id);
        }

        /// <summary>
        /// Builds a two-level list: top-level departments (ParentId 0 or null) by Id, each followed
        /// by its direct children by Id and prefixed " - ". With authorities, a parent is kept if
        /// it or one of its children is authorized, and a child is kept if it or its parent is; an
        /// authority on child 12 of parent 10 yields only parent 10 and " - " child 12. Deeper
        /// levels are not listed.
        /// </summary>
        private IEnumerable<Department> GetDropDownList(IEnumerable<Department> departments, IEnumerable<Authority> authorities)
        {
            var drops = new List<Department>();

            foreach (var parent in departments.Where(d => d.ParentId == 0 || d.ParentId == null).OrderBy(d => d.Id))
            {
                if (authorities != null)
                {
                    if (!authorities.Any(a => a.DepartmentId == parent.Id) && !authorities.Any(a => parent.Children.Any(c => c.Id == a.DepartmentId)))
                    {
                        continue;
                    }

                    // New Department objects carry only Id and Name, which is all the SelectList
                    // uses.
                    drops.Add(new Department() { Id = parent.Id, Name = parent.Name });
                    foreach (var children in departments.Where(d => d.ParentId == parent.Id).OrderBy(d => d.Id))
                    {
                        if (!authorities.Any(a => a.DepartmentId == parent.Id) && !authorities.Any(a => a.DepartmentId == children.Id))
                        {
                            continue;
                        }

                        drops.Add(new Department() { Id = children.Id, Name = " - " + children.Name });
                    }
                }
                else
                {
                    // Null authorities list every top-level department and all of its children.
                    drops.Add(new Department() { Id = parent.Id, Name = parent.Name });
                    foreach (var children in departments.Where(d => d.ParentId == parent.Id).OrderBy(d => d.Id))
                    {
                        drops.Add(new Department() { Id = children.Id, Name = " - " + children.Name });
                    }
                }
            }

            return drops;
        }
    }
}
