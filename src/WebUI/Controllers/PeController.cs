/*
 * Serves paged, sortable, filterable lists of PeResult records to MVC views. List restricts rows
 * by the caller's 健康档案管理 authorities and fills ViewData with year, organization, level and sex
 * choices. My shows only rows whose Name equals the caller's profile name, defaulting to the
 * latest year. Both hand off to SearchRecords, which builds one query, reports the total match
 * count before paging and returns one page of _pageSize rows. Each action then derives TotalPages
 * from that count and echoes the filters as RouteValues.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.Routing;
using DomainModel.Entities;
using DomainModel;
using DomainModel.Abstract;


namespace WebUI.Controllers
{
    public partial class PeController : Controller
    {
        /// <summary>
        /// Set once in the constructor from injected repositories and never reassigned.
        /// </summary>
        private IAuthoritiesRepository _authoritiesRepository;
        private IPeResultRepository _peResultRepository;
        private IPeResultDetailRepository _peResultDetailRepository;
        private IUserProfilesRepository _userProfilesRepository;
        private IPeCollectiveResultRepository _peCollectiveResultRepository;

		//fields
		private int _pageSize = 20;

		//constructor
        public PeController(IAuthoritiesRepository authoritiesRepository, IPeResultRepository peResultRepository, IPeResultDetailRepository peResultDetailRepository, IUserProfilesRepository userProfilesRepository, IPeCollectiveResultRepository peCollectiveResultRepository)
        {
            _authoritiesRepository = authoritiesRepository;
            _peResultRepository = peResultRepository;
            _peResultDetailRepository = peResultDetailRepository;
            _userProfilesRepository = userProfilesRepository;
            _peCollectiveResultRepository = peCollectiveResultRepository;
        }

		// GET: /Pe/List
        [Authorize(Roles = "Administrators, Users")]
        public ActionResult List(int? page, string sortColumn, string sortDirection, int? year, string org, string level, string name, string sex, int? ageFrom, int? ageTo)
        {
            // Passed on to SearchRecords so that rows are limited by authority scope rather than
            // by the caller's own name.
            IEnumerable<Authority> userAuthorities = _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name);

			int count;
            // count comes back as the number of filtered rows before paging, not the size of the
            // returned page.
            var peResults = SearchRecords(page, sortColumn, sortDirection, year, org, level, name, sex, ageFrom, ageTo, userAuthorities, out count);

			ViewData["count"] = count;

            //last year on the top
            ViewData["year"] = new SelectList(_peResultRepository.Items.Where(x => x.Year != null).Select(x => x.Year).Distinct().OrderByDescending(x => x).ToList());

            //筛选项：部门
            var orgs = _peResultRepository.Items.Where(x=>x.Organization != null && x.Organization.Trim() != string.Empty).Distinct().ToList();
            // Without an unscoped 健康档案管理 authority (null DepartmentId), the organization choices
            // are narrowed to those whose Organization equals a scoped authority's
            // Department.Name, matching the restriction SearchRecords applies to the rows.
            if (userAuthorities.Count(x => x.Name == "健康档案管理" && x.DepartmentId == null) == 0)
                orgs = orgs.Join(userAuthorities.Where(a => a.Name == "健康档案管理" && a.DepartmentId != null), x => x.Organization, a => a.Department.Name, (x, a) => x).ToList();

            // Distinct is needed again because the join yields one row per matching authority.
            ViewData["org"] = new SelectList(orgs.Select(x=>x.Organization).Distinct().OrderBy(o=>o));
            ViewData["level"] = new SelectList(_peResultRepository.Items.Where(x => x.Level != null && x.Level.Trim() != string.Empty).Select(x=>x.Level.Trim()).Distinct().OrderBy(x => x).ToList());
            ViewData["sex"] = new SelectList(_peResultRepository.Items.Where(x => x.Sex != null && x.Sex.Trim() != string.Empty).Select(x => x.Sex.Trim()).Distinct().OrderBy(x => x).ToList());

			// With 45 matches and page size 20, 45 / 20 = 2.25 rounds up to 3 pages; 0 matches
			// gives 0 pages.
			ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

            // Only the filters are kept, so paging and sorting links can add their own page and
            // sort values.
            ViewData["RouteValues"] = new RouteValueDictionary(new { year = year, org = org, level = level, name = name, sex = sex, ageFrom = ageFrom, ageTo = ageTo });

			return View(peResults.ToList());
        }

        // GET: /Pe/My
        [Authorize(Roles = "Users")]
        public ActionResult My(int? page, string sortColumn, string sortDirection, int? year)
        {
            // Takes the highest non-null Year, or 0 when there is none, in which case only rows
            // with Year 0 can match.
            int latestYear = _peResultRepository.Items.Where(x => x.Year != null).Select(x => x.Year).Distinct().OrderByDescending(x => x).FirstOrDefault() ?? 0;

			int count;
            // Null authorities selects the own-name branch, and the other null filters are all
            // disabled.
            var peResults = SearchRecords(page, sortColumn, sortDirection, year ?? latestYear, null, null, null, null, null, null, null, out count);

            ViewData["count"] = count;

            //last year on the top
            ViewData["year"] = new SelectList(_peResultRepository.Items.Where(x=>x.Year != null).Select(x => x.Year).Distinct().OrderByDescending(x => x).ToList());

			ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);

            // Holds the requested year, not latestYear, so a link without a year falls back to the
            // latest year again.
            ViewData["RouteValues"] = new RouteValueDictionary(new { year = year });

            return View(peResults.ToList());
        }

        /// <summary>
        /// 查询体检结果：authorities 为 null 时只查本人的结果，否则按健康档案管理权限限定单位
        /// </summary>
        private IQueryable<PeResult> SearchRecords(int? page, string sortColumn, string sortDirection, int? year, string org, string level, string name, string sex, int? ageFrom, int? ageTo, IEnumerable<Authority> authorities, out int count)
        {
            var items = _peResultRepository.Items;
            if (authorities != null)
            {
                // If no unscoped authority exists, only rows whose Organization matches a scoped
                // department name are kept; with no scoped authorities either, no rows match.
                if (authorities.Count(x => x.Name == "健康档案管理" && x.DepartmentId == null) == 0)
                {
                    var organizations = authorities.Where(a => a.Name == "健康档案管理" && a.Department != null).Select(a => a.Department.Name).ToList();
                    items = items.Where(x => organizations.Contains(x.Organization));
                }
            }
            else
            {
                var profile = _userProfilesRepository.GetProfile(HttpContext.User.Identity.Name);
                var ownName = profile == null ? null : profile.Name;
                // When there is no profile or name, the condition is always false and the result
                // is empty.
                items = items.Where(x => ownName != null && x.Name == ownName);
            }

            // Each clause is skipped when its filter is null or empty; name is a substring match,
            // the others are exact.
            items = items.Where(x => (!year.HasValue || x.Year == year) && (string.IsNullOrEmpty(org) || x.Organization == org) && (string.IsNullOrEmpty(level) || x.Level == level) && (string.IsNullOrEmpty(name) || x.Name.Contains(name)) && (string.IsNullOrEmpty(sex) || x.Sex == sex) && (!ageFrom.HasValue || x.Age >= ageFrom) && (!ageTo.HasValue || x.Age <= ageTo));
            if (!string.IsNullOrEmpty(sortColumn) && !string.IsNullOrEmpty(sortDirection))
            {
                // Sorting applies only when both column and direction are given.
                items = items.OrderBy(sortColumn, sortDirection);
            }

            // Counted after filtering but before Skip/Take, so it is the total across all pages.
            count = items.Count();
            if (page != null)
            {
                // Pages are 1-based: page 3 skips 40 rows and takes 20; a null page returns every
                // match.
                items = items.Skip(((int)page - 1) * _pageSize).Take(_pageSize);
            }
            return items;
        }
	}
}
