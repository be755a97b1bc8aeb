/*
 * Manages authorities, each tied to an article category or a department, and the UserAuthority
 * link rows that grant them to user names. Every read passes its rows through Fill, which loads
 * all departments and article categories and attaches the matching objects by id. Writes are plain
 * single-table SQL, and DeleteAuthority removes the link rows before the authority itself.
 */
using System.Collections.Generic;
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlAuthoritiesRepository : SqlRepository, IAuthoritiesRepository
    {
        public SqlAuthoritiesRepository(string connectionString) : base(connectionString) { }

        public IQueryable<Authority> Authorities
        {
            get { return Fill(All<Authority>()).AsQueryable(); }
        }

        private List<Authority> Fill(List<Authority> authorities)
        {
            // Departments come through SqlDepartmentsRepository so each attached department
            // carries its Parent and Children; categories come straight from the table and so have
            // no tree links.
            var departments = new SqlDepartmentsRepository(_connectionString).Departments.ToList();
            var categories = All<ArticleCategory>();
            foreach (var authority in authorities)
            {
                authority.Department = departments.FirstOrDefault(d => d.Id == authority.DepartmentId);
                authority.ArticleCategory = categories.FirstOrDefault(c => c.Id == authority.ArticleCategoryId);
            }
            return authorities;
        }

        public IEnumerable<Authority> GetUserAuthorities(string userName)
        {
            // The join keeps only authorities linked to this user name before Fill attaches
            // department and category; a user with no grants gets an empty list.
            return Fill(Query<Authority>("SELECT a.* FROM Authority a JOIN UserAuthority u ON u.AuthorityId=a.Id WHERE u.UserName=@p0", userName));
        }

        public void SaveUserAuthorities(string userName, int[] authorityIds)
        {
            // Deleting first turns the call into a full replacement, and each id then costs its
            // own INSERT on its own connection. Example: existing rows for ids 1 and 2 with
            // authorityIds {2, 3} leave rows for 2 and 3.
            Execute("DELETE FROM UserAuthority WHERE UserName=@p0", userName);
            foreach (var id in authorityIds)
                Execute("INSERT INTO UserAuthority (UserName, AuthorityId) VALUES (@p0, @p1)", userName, id);
        }

        public void Save(Authority authority)
        {
            Save<Authority>(authority);
        }

        public void DeleteAuthority(int id)
        {
            // Link rows go before the authority so no grant is left pointing at a removed id.
            DeleteUserAuthorities(new[] { id });
            Delete<Authority>(id);
        }

        public void DeleteUserAuthorities(int[] authorityIds)
        {
            foreach (var id in authorityIds)
                Execute("DELETE FROM UserAuthority WHERE AuthorityId=@p0", id);
        }

        public void DeleteArticleCategoryAuthorities(int articleCategoryId)
        {
            Execute("DELETE FROM Authority WHERE ArticleCategoryId=@p0", articleCategoryId);
        }

        public void DeleteDepartmentAuthorities(int departmentId)
        {
            Execute("DELETE FROM Authority WHERE DepartmentId=@p0", departmentId);
        }
    }
}
