/*
 * Declares the storage contracts the domain layer works against, one interface per entity family,
 * each exposing IQueryable collections for reading and void methods for writing. The SQL
 * implementations load whole tables into lists and wrap them with AsQueryable, so LINQ over these
 * properties runs in memory after the load rather than being translated to SQL. Deletion of
 * dependent rows is split across interfaces, so removing an article category or a department
 * leaves its authorities to the matching IAuthoritiesRepository delete.
 */
using System.Collections.Generic;
using System.Linq;
using DomainModel.Entities;

namespace DomainModel.Abstract
{
    public interface IArticlesRepository
    {
        /// <summary>
        /// Each read loads every article with its Category and Tags already attached.
        /// </summary>
        IQueryable<Article> Articles { get; }
        IQueryable<ArticleCategory> Categories { get; }
        void Save(Article article, bool submitChanges);
        void Delete(int id);
        /// <summary>
        /// Removes every tag of one article; Delete(int) in SqlArticlesRepository calls this before
        /// removing the article row.
        /// </summary>
        void DeleteTags(int articleId);
        /// <summary>
        /// Each tag is passed to the base Save in turn, which inserts it when its Id is 0 and
        /// updates it otherwise.
        /// </summary>
        void CreateTag(IEnumerable<ArticleTag> tags);
        void SaveCategory(ArticleCategory category);
        void DeleteCategory(int id);
    }

    public interface IQARepository
    {
        IQueryable<Question> Questions { get; }
        IQueryable<Answer> Answers { get; }
        IQueryable<QuestionCategory> QuestionCategories { get; }
        /// <summary>
        /// With isEdit true only Title, Body, CategoryId and IsPublic are written; otherwise the
        /// whole question goes through the generic Save.
        /// </summary>
        void PostQuestion(Question question, bool isEdit);
        void DeleteQuestion(int id);
        /// <summary>
        /// The state is stored as its integer value.
        /// </summary>
        void ChangeQuestionState(int id, QuestionState state);
        void ChangeQuestionFAQ(int id, bool isFAQ);
        void ChangeQuestionAllowPublish(int id, bool allowPublish);
        void PostAnswer(Answer answer);
        void ChangeAnswerState(int id, AnswerState state);
        void SaveQuestionCategory(QuestionCategory category, bool submitChanges);
        void DeleteQuestionCategory(int id);
    }

    public interface IUserProfilesRepository
    {
        IQueryable<UserProfile> Profiles { get; }
        UserProfile GetProfile(string userName);
        void Save(UserProfile profile);
        void Delete(string userName);
        /// <summary>
        /// Adds score to the stored Score in one UPDATE, so a negative value lowers it and an
        /// unknown user name changes nothing.
        /// </summary>
        void IncreaseScore(string userName, int score);
    }

    public interface IAuthoritiesRepository
    {
        IQueryable<Authority> Authorities { get; }
        IEnumerable<Authority> GetUserAuthorities(string userName);
        /// <summary>
        /// Replaces the user's whole grant list: existing rows are deleted first, then one row per
        /// id is inserted, so an empty array leaves the user with no grants.
        /// </summary>
        void SaveUserAuthorities(string userName, int[] authorityIds);
        void Save(Authority authority);
        void DeleteAuthority(int id);
        /// <summary>
        /// Removes the grants of these authorities from every user; the authority rows themselves
        /// stay.
        /// </summary>
        void DeleteUserAuthorities(int[] authorityIds);
        void DeleteArticleCategoryAuthorities(int articleCategoryId);
        void DeleteDepartmentAuthorities(int departmentId);
    }

    public interface IDepartmentsRepository
    {
        IQueryable<Department> Departments { get; }
        void Save(Department department, bool submitChanges);
        void Delete(int id);
    }

    public interface ILinksRepository
    {
        IQueryable<Link> Links { get; }
        void Save(Link link);
        void Delete(int id);
    }

    public interface IPositionsRepository
    {
        IQueryable<Position> Positions { get; }
        void Save(Position position, bool submitChanges);
        void Delete(int id);
    }

    public interface IConfigurationsRepository
    {
        string this[string key] { get; set; }
    }

    public interface IResourcesRepository
    {
        IQueryable<Resource> Resources { get; }
        Resource Download(int id);
        void Upload(Resource resource);
        void Delete(int id);
    }

    public interface IKeywordsRepository
    {
        IEnumerable<string> List(int count, SearchType type);
        void Add(string keyword, SearchType type);
    }

    public interface IPhysicalExaminationItemsRepository
    {
        IQueryable<PhysicalExaminationItem> Items { get; }
        void Save(PhysicalExaminationItem item, bool submitChanges);
        void Delete(int id);
    }

    public interface IPhysicalExaminationItemOptionsRepository
    {
        IQueryable<PhysicalExaminationItemOption> Options { get; }
    }

    public interface IPhysicalExaminationRecordsRepository
    {
        IQueryable<PhysicalExaminationRecord> Records { get; }
        void Save(PhysicalExaminationRecord record, bool submitChanges);
        void Delete(int id);
    }

    public interface IPhysicalExaminationDetailsRepository
    {
        IQueryable<PhysicalExaminationDetail> Items { get; }
        void Save(PhysicalExaminationDetail detail, bool submitChanges);
        /// <summary>
        /// Removes all detail rows of one examination record in one statement; the record row
        /// itself is left alone.
        /// </summary>
        void DeleteByRecordId(int recordId);
    }

    public interface IPeResultRepository
    {
        IQueryable<PeResult> Items { get; }
    }

    public interface IPeResultDetailRepository
    {
        IQueryable<PeResultDetail> Items { get; }
    }

    public interface IPeCollectiveResultRepository
    {
        IQueryable<PeCollectiveResult> Items { get; }
    }
}
