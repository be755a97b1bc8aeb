/*
 * Stores articles, their tags and their category tree through the SqlRepository helpers. Reads
 * load whole tables into memory and link objects by id: Articles first builds the category tree
 * through Categories, then attaches each article's category and tag list. Deletes run child-first,
 * removing tag rows before articles and articles before their category, so no row is left pointing
 * at a removed parent.
 */
using System.Collections.Generic;
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlArticlesRepository : SqlRepository, IArticlesRepository
    {
        public SqlArticlesRepository(string connectionString) : base(connectionString) { }

        public IQueryable<Article> Articles
        {
            get
            {
                // Going through Categories means each attached category already has its Parent and
                // Children linked; an article whose CategoryId is null or matches no row gets a
                // null Category.
                var categories = Categories.ToList();
                var tags = All<ArticleTag>();
                var articles = All<Article>();
                foreach (var article in articles)
                {
                    article.Category = categories.FirstOrDefault(c => c.Id == article.CategoryId);
                    // The tag list is scanned once per article; an article without tags gets an
                    // empty list, not null.
                    article.Tags = tags.Where(t => t.ArticleId == article.Id).ToList();
                }
                return articles.AsQueryable();
            }
        }

        public IQueryable<ArticleCategory> Categories
        {
            get
            {
                var categories = All<ArticleCategory>();
                foreach (var category in categories)
                {
                    // Parent and Children point at objects in the same list, so walking the tree
                    // never queries again; a category whose ParentId is null or unmatched gets a
                    // null Parent and acts as a root.
                    category.Parent = categories.FirstOrDefault(c => c.Id == category.ParentId);
                    category.Children = categories.Where(c => c.ParentId == category.Id).ToList();
                }
                return categories.AsQueryable();
            }
        }

        public void Save(Article article, bool submitChanges)
        {
            Save<Article>(article);
        }

        public void Delete(int id)
        {
            DeleteTags(id);
            Delete<Article>(id);
        }

        public void DeleteTags(int articleId)
        {
            Execute("DELETE FROM ArticleTag WHERE ArticleId=@p0", articleId);
        }

        public void CreateTag(IEnumerable<ArticleTag> tags)
        {
            foreach (var tag in tags)
                Save<ArticleTag>(tag);
        }

        public void SaveCategory(ArticleCategory category)
        {
            Save<ArticleCategory>(category);
        }

        public void DeleteCategory(int id)
        {
            // Tags go first because the subquery needs the Article rows that the next statement
            // removes.
            Execute("DELETE FROM ArticleTag WHERE ArticleId IN (SELECT Id FROM Article WHERE CategoryId=@p0)", id);
            Execute("DELETE FROM Article WHERE CategoryId=@p0", id);
            Delete<ArticleCategory>(id);
        }
    }
}
