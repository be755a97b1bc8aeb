/*
 * Stores user profiles keyed by user name. Profiles loads every profile and attaches its
 * department with tree links, the articles it posted and its authorities; the authorities come
 * from one GetUserAuthorities call per profile, each reloading departments and categories, so the
 * cost grows with the number of profiles. GetProfile runs this full load and then picks the first
 * match. Deleting a profile clears its grants before the profile row.
 */
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlUserProfilesRepository : SqlRepository, IUserProfilesRepository
    {
        public SqlUserProfilesRepository(string connectionString) : base(connectionString) { }

        public IQueryable<UserProfile> Profiles
        {
            get
            {
                var departments = new SqlDepartmentsRepository(_connectionString).Departments.ToList();
                var articles = All<Article>();
                var authorities = new SqlAuthoritiesRepository(_connectionString);
                var profiles = All<UserProfile>();
                foreach (var profile in profiles)
                {
                    profile.Department = departments.FirstOrDefault(d => d.Id == profile.DepartmentId);
                    // Articles belong to a profile when PostUserName equals its UserName exactly.
                    profile.Articles = articles.Where(a => a.PostUserName == profile.UserName).ToList();
                    profile.Authorities = authorities.GetUserAuthorities(profile.UserName).ToList();
                }
                return profiles.AsQueryable();
            }
        }

        public UserProfile GetProfile(string userName)
        {
            return Profiles.FirstOrDefault(p => p.UserName == userName);
        }

        public void Save(UserProfile profile)
        {
            Save<UserProfile>(profile);
        }

        public void Delete(string userName)
        {
            // Grants are deleted before the profile so no UserAuthority row is left for a user
            // name with no profile.
            Execute("DELETE FROM UserAuthority WHERE UserName=@p0", userName);
            Execute("DELETE FROM UserProfile WHERE UserName=@p0", userName);
        }

        public void IncreaseScore(string userName, int score)
        {
            // The addition happens in SQL, so each call adds to the current stored value rather
            // than writing one read earlier.
            Execute("UPDATE UserProfile SET Score=Score+@p0 WHERE UserName=@p1", score, userName);
        }
    }
}
