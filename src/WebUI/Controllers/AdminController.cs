/*
 * Builds the admin dashboard. Site-wide counts of articles, users, online users and questions,
 * plus the current user's own question and answer counts, are passed through ViewData, and the
 * view model is the current user's profile. The health-examination result count depends on the
 * user's "健康档案管理" authorities. An authority without a department gives the full count, and
 * department-bound authorities limit it to results whose Organization matches one of those
 * department names. Without any such authority the count is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace WebUI.Controllers {
    [HandleError]
    public class AdminController : Controller {
        IArticlesRepository _articlesRepository;  //存取 文章资料用
        IQARepository _qaRepository;  //存取 讨论区资料用
        IUserProfilesRepository _profileRepository; //存取 用户Profile资料用
        IMembershipService _membership;  //存取 用户账户资料用
        IPeResultRepository _peResultRepository; //存取 体检结果资料用
        IAuthoritiesRepository _authoritiesRepository; //存取 用户权限资料用

        public AdminController(IArticlesRepository articlesRepository, IQARepository qaRepository, IUserProfilesRepository profileRepository, IMembershipService membership, IPeResultRepository peResultRepository, IAuthoritiesRepository authoritiesRepository) {
            _articlesRepository = articlesRepository;
            _qaRepository = qaRepository;
            _profileRepository = profileRepository;
            _membership = membership;
            _peResultRepository = peResultRepository;
            _authoritiesRepository = authoritiesRepository;
        }

        [Authorize(Roles = "Administrators, Users, Experts")]
        public ActionResult Index() {
            ViewData["ArticleCount"] = _articlesRepository.Articles.Count();

            int totalRecords;  //作为取得Membership资料的输出参数之用
            // GetAllUsers is called only for its out total: page 0 with size int.MaxValue, and the
            // returned list is discarded.
            _membership.GetAllUsers(0, int.MaxValue, out totalRecords);

            ViewData["UserCount"] = totalRecords;
            ViewData["OnlineUsersCount"] = _membership.GetNumberOfUsersOnline();

            ViewData["QuestionCount"] = _qaRepository.Questions.Count();

            IEnumerable<Authority> authorities = _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name);
            if (authorities.Any(x => x.Name == "健康档案管理")) {
                // An authority of this name with no DepartmentId means unrestricted scope, so
                // every result is counted.
                if (authorities.Count(x => x.Name == "健康档案管理" && !x.DepartmentId.HasValue) > 0) {
                    ViewData["PeResultCount"] = _peResultRepository.Items.Count();
                } else {
                    List<Authority> organizations = authorities.Where(x => x.Name == "健康档案管理" && x.DepartmentId.HasValue).ToList();
                    // ToList loads all results into memory before matching, so the department-name
                    // comparison runs in process. Example: authorities for departments A and B
                    // count only results whose Organization is "A" or "B".
                    ViewData["PeResultCount"] = _peResultRepository.Items.ToList().Count(x => organizations.Any(a => a.Department.Name == x.Organization));
                }
            } else {
                ViewData["PeResultCount"] = 0;
            }

            ViewData["MyQuestionCount"] = _qaRepository.Questions.Count(q => q.PostUserName == HttpContext.User.Identity.Name);
            ViewData["MyAnswerCount"] = _qaRepository.Answers.Count(a => a.PostUserName == HttpContext.User.Identity.Name);

            string postUserName = HttpContext.User.Identity.Name;
            // FirstOrDefault gives the view null when the user has no profile.
            return View(_profileRepository.Profiles.Where(p => p.UserName == postUserName).FirstOrDefault());
        }
    }
}
