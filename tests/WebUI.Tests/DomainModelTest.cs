using System;
using System.Linq;
using DomainModel;
using DomainModel.Concrete;
using DomainModel.Entities;
using Xunit;

namespace WebUI.Tests
{
    public class DomainModelTest : TestBase
    {
        [Fact]
        public void OrderByAndThenByTakeDirectionAndDottedPath()
        {
            var profiles = new[]
            {
                new UserProfile { UserName = "a", Score = 2, Department = new Department { Name = "B" } },
                new UserProfile { UserName = "b", Score = 1, Department = new Department { Name = "A" } },
                new UserProfile { UserName = "c", Score = 2, Department = new Department { Name = "A" } },
            }.AsQueryable();

            Assert.Equal(new[] { "b", "a", "c" }, profiles.OrderBy("Score", "Ascending").Select(p => p.UserName));
            Assert.Equal(new[] { "b", "c", "a" }, profiles.OrderBy("Department.Name", "Ascending").ThenBy("Score", "Ascending").Select(p => p.UserName));
            IQueryable<UserProfile> ordered = profiles.OrderByDescending(p => p.Score);
            Assert.Equal(new[] { "c", "a", "b" }, ordered.ThenBy("UserName", "Descending").Select(p => p.UserName));
            Assert.Equal(new[] { "c", "b", "a" }, profiles.ThenBy("UserName", "Descending").Select(p => p.UserName));
        }

        [Fact]
        public void SaveInsertsWithNewIdThenUpdates()
        {
            var repository = new SqlPositionsRepository(ConnectionString);
            var position = new Position { Name = "科长" };
            repository.Save(position, true);
            Assert.True(position.Id > 0);

            position.Name = "处长";
            repository.Save(position, true);
            Assert.Equal("处长", repository.Positions.Single().Name);
        }

        [Fact]
        public void KeywordsAreCountedPerType()
        {
            var repository = new SqlKeywordsRepository(ConnectionString);
            repository.Add("高血压", SearchType.FullArticle);
            repository.Add("体检", SearchType.FullArticle);
            repository.Add("体检", SearchType.FullArticle);
            repository.Add("失眠", SearchType.Question);

            Assert.Equal(new[] { "体检" }, repository.List(1, SearchType.FullArticle));
            Assert.Equal(new[] { "失眠" }, repository.List(8, SearchType.Question));
        }

        [Fact]
        public void ConfigurationCounterIsReadAndWritten()
        {
            var repository = new SqlConfigurationsRepository(ConnectionString);
            repository["Counter"] = (int.Parse(repository["Counter"]) + 1).ToString();
            Assert.Equal("1", repository["Counter"]);
            repository["Counter"] = null;
            Assert.Null(repository["Counter"]);
        }

        [Fact]
        public void UserAuthoritiesAreGrantedAndRemoved()
        {
            var departments = new SqlDepartmentsRepository(ConnectionString);
            var department = new Department { Name = "一大队" };
            departments.Save(department, true);
            var repository = new SqlAuthoritiesRepository(ConnectionString);
            var authority = new Authority { Name = "健康档案管理", DepartmentId = department.Id };
            var other = new Authority { Name = "栏目管理" };
            repository.Save(authority);
            repository.Save(other);

            repository.SaveUserAuthorities("zhang", new[] { authority.Id, other.Id });
            Assert.Equal("一大队", repository.GetUserAuthorities("zhang").Single(a => a.Id == authority.Id).Department.Name);

            repository.DeleteUserAuthorities(new[] { authority.Id });
            Assert.Equal(new[] { other.Id }, repository.GetUserAuthorities("zhang").Select(a => a.Id));
        }
    }
}
