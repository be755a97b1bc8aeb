/*
 * Runs integration tests for the administration controllers: the admin home page's count of
 * health-record results, authority and department editing, links and positions. Each test builds
 * its data through the SQL repositories or raw Sql on the base class's ConnectionString. It then
 * checks the controller's output or the stored rows. The authority and department repositories are
 * shared fields, so data saved through them is what the controllers under test read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using DomainModel.Concrete;
using DomainModel.Entities;
using WebUI.Controllers;
using Xunit;

namespace WebUI.Tests
{
    public class AdministrationTest : TestBase
    {
        private readonly SqlAuthoritiesRepository _authorities = new SqlAuthoritiesRepository(ConnectionString);
        private readonly SqlDepartmentsRepository _departments = new SqlDepartmentsRepository(ConnectionString);

        /// <summary>
        /// Builds an AdminController signed in under the "Users" role and returns the PeResultCount
        /// value that its Index puts in ViewData.
        /// </summary>
        private object PeResultCount(string userName)
        {
            var controller = SignIn(new AdminController(new SqlArticlesRepository(ConnectionString), new SqlQARepository(ConnectionString),
                new SqlUserProfilesRepository(ConnectionString), new WebUI.Services.MembershipService(), new SqlPeResultRepository(ConnectionString), _authorities), userName, "Users");
            return ((ViewResult)controller.Index()).ViewData["PeResultCount"];
        }

        [Fact]
        public void AdminIndexCountsPeResultsByHealthRecordAuthority()
        {
            var one = new Department { Name = "一大队" };
            _departments.Save(one, true);
            // Three results: two for the organization with the department's name and one for
            // another organization.
            foreach (var organization in new[] { "一大队", "一大队", "二大队" })
                Sql("INSERT INTO PeResult (Organization) VALUES (@p0)", organization);
            var general = new Authority { Name = "健康档案管理" };
            var department = new Authority { Name = "健康档案管理", DepartmentId = one.Id };
            _authorities.Save(general);
            _authorities.Save(department);
            _authorities.SaveUserAuthorities("all", new[] { general.Id });
            _authorities.SaveUserAuthorities("one", new[] { department.Id });

            // An authority with no department counts all three results. One tied to the department
            // counts only the two whose Organization matches its name. A user with no authority
            // sees zero.
            Assert.Equal(3, PeResultCount("all"));
            Assert.Equal(2, PeResultCount("one"));
            Assert.Equal(0, PeResultCount("none"));
        }

        [Fact]
        public void AuthorityIsCreatedEditedAndRedisplayedWithBothLists()
        {
            var department = new Department { Name = "一大队" };
            _departments.Save(department, true);
            var controller = new AuthoritiesController(_authorities, new SqlArticlesRepository(ConnectionString), _departments, new SqlPeResultRepository(ConnectionString));

            // A valid new authority is saved and redirects. The single stored authority is then
            // reopened through the Create overload that takes an id.
            Assert.IsType<RedirectToRouteResult>(controller.Create(new Authority { Name = "栏目管理" }));
            var authority = (Authority)((ViewResult)controller.Create(_authorities.Authorities.Single().Id)).ViewData.Model;
            Assert.Equal("栏目管理", authority.Name);

            authority.Name = "健康档案管理";
            authority.DepartmentId = department.Id;
            controller.Create(authority);
            // After the edit the list returns the authority with its Department loaded, so the
            // department's name can be read.
            Assert.Equal(new[] { "一大队" }, controller.List(1, "Name", "Ascending").ViewData.Model is IEnumerable<Authority> list ? list.Select(a => a.Department.Name) : null);

            // A forced model error makes Create redisplay. Both dropdowns must be rebuilt, with
            // the department one showing the saved DepartmentId as selected.
            controller.ModelState.AddModelError("Id", "错误");
            var invalid = (ViewResult)controller.Create(authority);
            Assert.Equal(department.Id.ToString(), ((SelectList)invalid.ViewData["DepartmentId"]).SelectedValue.ToString());
            Assert.NotNull(invalid.ViewData["ArticleCategoryId"]);
        }

        [Fact]
        public void DepartmentIsCreatedWithAuthorityAndDeletedWithGrants()
        {
            var controller = new DepartmentsController(_departments, _authorities);
            var kept = new Department { Name = "二大队" };
            // Passing true creates a "健康档案管理" authority for the department; passing null, as for
            // 三大队, creates none.
            controller.Create(new Department { Name = "一大队" }, true);
            controller.Create(kept, true);
            controller.Create(new Department { Name = "三大队" }, null);
            var removed = _departments.Departments.Single(d => d.Name == "一大队");
            Assert.Equal(new int?[] { removed.Id, kept.Id }, _authorities.Authorities.Where(a => a.Name == "健康档案管理").Select(a => a.DepartmentId));
            // zhang is granted every authority, one per department, before the delete.
            _authorities.SaveUserAuthorities("zhang", _authorities.Authorities.Select(a => a.Id).ToArray());

            Assert.IsType<RedirectToRouteResult>(controller.Delete(removed.Id));
            Assert.Equal(new[] { "二大队", "三大队" }, _departments.Departments.Select(d => d.Name));
            Assert.Equal(kept.Id, _authorities.Authorities.Single().DepartmentId);
            // Deleting 一大队 removes its authority and the grant of it, leaving only the grant for
            // 二大队.
            Assert.Equal(1L, Sql("SELECT COUNT(*) FROM UserAuthority"));
        }

        [Fact]
        public void LinksArePlacedTopBottomOrBothAndOrdered()
        {
            var controller = new LinksController(new SqlLinksRepository(ConnectionString));
            controller.Create(new Link { Name = "顶", Position = LinkPosition.Top, TopOrder = 2 });
            controller.Create(new Link { Name = "底", Position = LinkPosition.Bottom, BottomOrder = 1 });
            controller.Create(new Link { Name = "都", Position = LinkPosition.Both, TopOrder = 1, BottomOrder = 2 });

            // TopView shows Top and Both links ordered by TopOrder (都 1, 顶 2). BottomView shows
            // Bottom and Both links ordered by BottomOrder (底 1, 都 2).
            Assert.Equal(new[] { "都", "顶" }, ((IEnumerable<Link>)((PartialViewResult)controller.TopView()).Model).Select(l => l.Name));
            Assert.Equal(new[] { "底", "都" }, ((IEnumerable<Link>)((PartialViewResult)controller.BottomView()).Model).Select(l => l.Name));
        }

        [Fact]
        public void PositionIsCreatedAndDeleted()
        {
            var repository = new SqlPositionsRepository(ConnectionString);
            var controller = new PositionsController(repository);
            Assert.IsType<RedirectToRouteResult>(controller.Create(new Position { Name = "科长" }));
            var position = repository.Positions.Single();
            Assert.Equal("科长", position.Name);

            controller.Delete(position.Id);
            Assert.Empty(repository.Positions);
        }
    }
}
