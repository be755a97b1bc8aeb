/*
 * Administrator page that ranks member profiles in the Users role by a column named in the
 * request, shown in pages of 20. Every profile is loaded into memory and checked against the role
 * service one by one. Only then are the profiles sorted and sliced. The page count goes to
 * ViewData["TotalPages"] for the pager helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DomainModel;
using DomainModel.Entities;
using DomainModel.Abstract;
using System.Web.Security;

namespace WebUI.Controllers
{
    public class StatisticsController : Controller
    {
        private IUserProfilesRepository _profilesRepository;
        private IRoleService _role;
        private IArticlesRepository _articlesRepository;

        private int _pageSize = 20;

        //
        // Constructor

        public StatisticsController(IUserProfilesRepository profilesRepository, IRoleService role, IArticlesRepository articlesRepository)
		{
            _profilesRepository = profilesRepository;
            _role = role;
            _articlesRepository = articlesRepository;
		}

		//
		// Actions

        [Authorize(Roles = "Administrators")]
        public ActionResult Contribute(int? page, string sortColumn, string sortDirection)
        {
            // ToList runs the repository query first, so IsUserInRole can be called per profile in
            // memory; AsQueryable then lets the string-based OrderBy below apply to the filtered
            // set.
            IQueryable<UserProfile> profiles = _profilesRepository.Profiles.ToList().Where(p => _role.IsUserInRole(p.UserName, "Users")).AsQueryable<UserProfile>();
            IEnumerable<UserProfile> actsProfiles = null;
            // The published-article count is computed per profile rather than being a column, so
            // it gets its own sort expression.
            if (sortColumn == "AllowPublishCount")
            {
                if (sortDirection == "Descending")
                    actsProfiles = profiles.OrderByDescending(p => p.Articles.Count(a => a.AllowPublish == true));
                else
                    actsProfiles = profiles.OrderBy(p => p.Articles.Count(a => a.AllowPublish == true));
                
            }
            else
                actsProfiles = profiles.OrderBy(sortColumn, sortDirection);

            // Rounds up, so 45 profiles at 20 per page give 3 pages.
            ViewData["TotalPages"] = (int)Math.Ceiling((double)profiles.Count() / _pageSize);
            // page is 1-based: page 3 skips 40 profiles and takes up to 20.
            return View(actsProfiles.Skip((page.Value - 1) * _pageSize).Take(_pageSize).ToList());
        }
    }
}
