/*
 * Handles sign-in, registration and password change, plus administrator pages for users and roles.
 * Actions work through injected services: membership for accounts and passwords, the role service,
 * forms authentication for the cookie, and repositories for profiles, authorities and departments.
 * A registered user lives in several stores at once: a membership account, a UserProfile keyed by
 * user name, and membership in the "Users" role. The user pages join profile and account by user
 * name, and DeleteUser removes both. Form errors go into ModelState and the same view is returned,
 * while role pages report through TempData across a redirect.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using DomainModel;
using DomainModel.Abstract;
using DomainModel.Entities;
using WebUI.Services;

namespace WebUI.Controllers
{
    [HandleError]
    public class AccountController : Controller
    {
        private IFormsAuthenticationService _formsAuth;
        private IMembershipService _membership;
        private IRoleService _role;
        private IUserProfilesRepository _profilesRepository;
        private IAuthoritiesRepository _authoritiesRepository;
        private IDepartmentsRepository _departmentsRepository;
        /// <summary>
        /// Rows per page in the Users list; also the divisor for TotalPages.
        /// </summary>
        private int _pageSize = 20;

        public AccountController(IFormsAuthenticationService formsAuth, IMembershipService membership, IRoleService role, IUserProfilesRepository profilesRepository, IAuthoritiesRepository authoritiesRepository, IDepartmentsRepository departmentsRepository)
        {
            _formsAuth = formsAuth;
            _membership = membership;
            _role = role;
            _profilesRepository = profilesRepository;
            _authoritiesRepository = authoritiesRepository;
            _departmentsRepository = departmentsRepository;
        }

        #region 登录与注册
        public ActionResult LogOn()
        {
            return View();
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult LogOn(string userName, string password, bool? rememberMe, string returnUrl)
        {
            // A failed check adds a form-level error under "_FORM" and redisplays the view without
            // signing anyone in.
            if (!_membership.ValidateUser(userName, password))
            {
                ModelState.AddModelError("_FORM", "用户名或密码不正确");
                return View();
            }
            _formsAuth.SignIn(userName, rememberMe ?? false);
            // Only a local return URL is followed. An absolute URL, a protocol-relative one such
            // as //host/path, or none at all sends the user to Home instead.
            if (Url.IsLocalUrl(returnUrl))
                return Redirect(returnUrl);
            return RedirectToAction("Index", "Home");
        }

        public ActionResult LogOff()
        {
            _formsAuth.SignOut();
            return RedirectToAction("Index", "Home");
        }

        public ActionResult Register()
        {
            ViewData["PasswordLength"] = _membership.MinPasswordLength;
            ViewData["DepartmentId"] = new SelectList(_departmentsRepository.Departments.ToList(), "Id", "Name");
            return View();
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Register(string userName, string password, string confirmPassword, string name, string policeId, int? departmentId)
        {
            // All three checks run before ModelState is read, so one post can report several
            // errors at once.
            if (string.IsNullOrEmpty(userName))
                ModelState.AddModelError("userName", "请输入用户名");
            if (password == null || password.Length < _membership.MinPasswordLength)
                ModelState.AddModelError("password", "密码至少需要" + _membership.MinPasswordLength + "个字符");
            if (password != confirmPassword)
                ModelState.AddModelError("_FORM", "两次输入的密码不一致");
            if (ModelState.IsValid)
            {
                // The profile, the "Users" role and the sign-in follow only when the membership
                // account is created; on any other status none of them is written.
                MembershipCreateStatus status = _membership.CreateUser(userName, password);
                if (status == MembershipCreateStatus.Success)
                {
                    _profilesRepository.Save(new UserProfile { UserName = userName, Name = name, PoliceId = policeId, DepartmentId = departmentId });
                    _role.AddUserToRole(userName, "Users");
                    _formsAuth.SignIn(userName, false);
                    return RedirectToAction("Index", "Home");
                }
                // A duplicate name gets its own message; other failures show the status name.
                ModelState.AddModelError("_FORM", status == MembershipCreateStatus.DuplicateUserName ? "用户名已存在" : "注册失败：" + status);
            }
            // On redisplay the view data is rebuilt, and the department list keeps the posted
            // departmentId selected.
            ViewData["PasswordLength"] = _membership.MinPasswordLength;
            ViewData["DepartmentId"] = new SelectList(_departmentsRepository.Departments.ToList(), "Id", "Name", departmentId);
            return View();
        }

        [Authorize]
        public ActionResult ChangePassword()
        {
            ViewData["PasswordLength"] = _membership.MinPasswordLength;
            return View();
        }

        [Authorize]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ChangePassword(string currentPassword, string newPassword, string confirmPassword)
        {
            ViewData["PasswordLength"] = _membership.MinPasswordLength;
            // The confirmation is checked first, so the membership service is called only when the
            // two new passwords agree.
            if (newPassword != confirmPassword)
                ModelState.AddModelError("_FORM", "两次输入的新密码不一致");
            else if (!_membership.ChangePassword(User.Identity.Name, currentPassword, newPassword))
                ModelState.AddModelError("_FORM", "当前密码不正确或新密码无效");
            else
                ViewData["Message"] = "密码已修改";
            return View();
        }
        #endregion

        #region 用户管理
        [Authorize(Roles = "Administrators")]
        public ActionResult Users(int page, string sortColumn, string sortDirection)
        {
            // Each profile costs one membership lookup. Profiles with no account get a null
            // Account and are dropped before counting and paging.
            var profiles = _profilesRepository.Profiles.ToList();
            profiles.ForEach(p => p.Account = _membership.GetUser(p.UserName));
            var users = profiles.Where(p => p.Account != null).AsQueryable();
            // Rounded up: 45 users at 20 per page give 2.25, so 3 pages.
            ViewData["TotalPages"] = (int)Math.Ceiling((double)users.Count() / _pageSize);
            // page is 1-based, so page 3 skips 40 rows and takes up to 20. The sort column may be
            // a path such as Account.CreationDate.
            return View(users.OrderBy(sortColumn, sortDirection).Skip((page - 1) * _pageSize).Take(_pageSize).ToList());
        }

        [Authorize(Roles = "Administrators")]
        public ActionResult EditUser(string username)
        {
            var profile = _profilesRepository.GetProfile(username);
            ViewData["DepartmentId"] = new SelectList(_departmentsRepository.Departments.ToList(), "Id", "Name", profile.DepartmentId);
            // Maps every role name to whether this user is in it, for the role checkboxes.
            ViewData["Roles"] = _role.GetAllRoles().ToDictionary(r => r, r => _role.IsUserInRole(username, r));
            ViewData["Authorities"] = _authoritiesRepository.Authorities.ToList();
            return View(profile);
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult EditUser(string username, string name, string policeId, int? departmentId, string[] roles, int[] authorityIds)
        {
            var profile = _profilesRepository.GetProfile(username);
            profile.Name = name;
            profile.PoliceId = policeId;
            profile.DepartmentId = departmentId;
            _profilesRepository.Save(profile);

            // Brings role membership in line with the posted list. A role is added only if it is
            // checked and missing, and removed only if it is unchecked and present. A null roles
            // array counts as nothing checked, so the user leaves every role.
            foreach (var role in _role.GetAllRoles())
            {
                bool wanted = roles != null && roles.Contains(role);
                if (wanted && !_role.IsUserInRole(username, role))
                    _role.AddUserToRole(username, role);
                if (!wanted && _role.IsUserInRole(username, role))
                    _role.RemoveUserFromRole(username, role);
            }
            // A null authorityIds, as when no box is checked, is passed on as an empty array.
            _authoritiesRepository.SaveUserAuthorities(username, authorityIds ?? new int[0]);
            return RedirectToAction("Users");
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteUser(string username)
        {
            // The true argument asks the membership service to remove related data too; the tests
            // expect the user's roles to be gone afterwards.
            _membership.DeleteUser(username, true);
            _profilesRepository.Delete(username);
            return RedirectToAction("Users");
        }
        #endregion

        #region 角色管理
        [Authorize(Roles = "Administrators")]
        public ActionResult Roles()
        {
            // Maps each role name to the users in it.
            return View(_role.GetAllRoles().ToDictionary(r => r, r => _role.GetUsersInRole(r)));
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateRole(string roleName)
        {
            // Names are trimmed before creation. A blank or whitespace-only name creates nothing
            // and leaves a message in TempData, which survives the redirect to Roles.
            if (!string.IsNullOrWhiteSpace(roleName))
                _role.CreateRole(roleName.Trim());
            else
                TempData["Message"] = "请输入角色名";
            return RedirectToAction("Roles");
        }

        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeleteRole(string roleName)
        {
            try
            {
                _role.DeleteRole(roleName);
            }
            catch (ProviderException)
            {
                TempData["Message"] = "角色“" + roleName + "”中还有用户，不能删除";
            }
            return RedirectToAction("Roles");
        }
        #endregion
    }
}
