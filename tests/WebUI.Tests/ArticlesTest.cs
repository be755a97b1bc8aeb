/*
 * Runs integration tests for articles, categories, resources and contribution statistics. Helpers
 * save categories and articles straight through the shared SqlArticlesRepository. Controllers are
 * then built on the same repositories, and both their results and the stored rows are checked.
 * Articles() signs the controller in through the base class. PostedFile supplies an in-memory
 * upload so the resource path can run without a web host.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DomainModel.Concrete;
using DomainModel.Entities;
using WebUI.Controllers;
using WebUI.Services;
using Xunit;

namespace WebUI.Tests
{
    public class ArticlesTest : TestBase
    {
        private readonly SqlArticlesRepository _articles = new SqlArticlesRepository(ConnectionString);
        private readonly SqlAuthoritiesRepository _authorities = new SqlAuthoritiesRepository(ConnectionString);
        private readonly SqlUserProfilesRepository _profiles = new SqlUserProfilesRepository(ConnectionString);

        /// <summary>
        /// Builds an ArticlesController on the shared repositories, signed in as userName with the
        /// given roles; null is used for anonymous visitors.
        /// </summary>
        private ArticlesController Articles(string userName, params string[] roles)
        {
            return SignIn(new ArticlesController(_articles, _authorities, new SqlKeywordsRepository(ConnectionString), new RoleService(), _profiles), userName, roles);
        }

        private ArticleCategory Category(string name, int? parentId = null)
        {
            // Callers read category.Id right after this save to link articles and child
            // categories.
            var category = new ArticleCategory { Name = name, ParentId = parentId };
            _articles.SaveCategory(category);
            return category;
        }

        private Article Post(string title, int categoryId, bool publish, string userName = "admin")
        {
            // Articles default to the "admin" author; publish sets AllowPublish, which Index and
            // Details filter on.
            var article = new Article { Title = title, CategoryId = categoryId, AllowPublish = publish, PostUserName = userName };
            _articles.Save(article, true);
            return article;
        }

        private int Score(string userName)
        {
            // Reads the Score of the user's profile, which changes when that user's article is
            // published or unpublished.
            return _profiles.GetProfile(userName).Score;
        }

        [Fact]
        public void CreateStoresTagsAndScoresUsersAuthorWhenPublishChanges()
        {
            var category = Category("新闻");
            var controller = Articles("admin", "Administrators");
            // The empty piece between the two commas is dropped, leaving two tags in their given
            // order. The author is taken from the signed-in admin.
            Assert.IsType<RedirectToRouteResult>(controller.Create(new Article { Title = "体检须知", CategoryId = category.Id }, "体检,,空腹", null));
            var created = _articles.Articles.Single();
            Assert.Equal(new[] { "体检", "空腹" }, created.Tags.Select(t => t.Name));
            Assert.Equal("admin", created.PostUserName);

            _profiles.Save(new UserProfile { UserName = "user" });
            // user is put in the Users role by raw SQL, since the score changes are checked for
            // such a user.
            Sql("INSERT INTO UsersInRoles VALUES ('user', 'Users')");
            var article = Post("投稿", category.Id, false, "user");
            article.AllowPublish = true;
            // Switching AllowPublish on for user's article adds 1 to their score; switching it
            // back off below takes the point away again.
            controller.Create(article, "a", false);
            Assert.Equal(1, Score("user"));
            article.AllowPublish = false;
            // A null tag string leaves the article with no tags.
            controller.Create(article, null, true);
            Assert.Equal(0, Score("user"));
            Assert.Empty(_articles.Articles.Single(a => a.Id == article.Id).Tags);
        }

        [Fact]
        public void ContributeStoresUnpublishedArticleOfTheUser()
        {
            var notice = Post("公告", Category("通知").Id, true);
            // The posted Id of an existing article is not used: a new article is created instead.
            // AllowPublish and IsHighlight come back false even though true was posted.
            var result = (RedirectToRouteResult)Articles("user", "Users").Contribute(new Article { Id = notice.Id, Title = "投稿", CategoryId = Category("新闻").Id, AllowPublish = true, IsHighlight = true });
            Assert.Equal("公告", _articles.Articles.Single(a => a.Id == notice.Id).Title);
            var article = _articles.Articles.Single(a => a.Id != notice.Id);
            Assert.Equal(article.Id, result.RouteValues["id"]);
            Assert.Equal("user", article.PostUserName);
            Assert.False(article.AllowPublish.Value);
            Assert.False(article.IsHighlight.Value);
        }

        [Fact]
        public void IndexShowsPublishedArticlesOfCategoryAndChildren()
        {
            var parent = Category("新闻");
            Post("父", parent.Id, true);
            Post("子", Category("子栏目", parent.Id).Id, true);
            Post("未发布", parent.Id, false);
            Post("别处", Category("其他").Id, true);

            var result = (ViewResult)Articles(null).Index(parent.Id, null, 1, "PostTime", "Descending");
            // Only published articles of the category and its child category appear. Titles are
            // compared sorted because both posts may share a PostTime.
            Assert.Equal(new[] { "子", "父" }, ((IEnumerable<Article>)result.Model).Select(a => a.Title).OrderBy(t => t));
            Assert.Equal(parent.Id, ((ArticleCategory)result.ViewData["Category"]).Id);

            // Eighteen more published posts make 20 in all, exactly one full page of 20, so
            // TotalPages stays 1.
            for (int i = 0; i < 18; i++)
                Post("旧闻" + i, parent.Id, true);
            result = (ViewResult)Articles(null).Index(parent.Id, null, 1, "PostTime", "Descending");
            Assert.Equal(20, ((IEnumerable<Article>)result.Model).Count());
            Assert.Equal(1, result.ViewData["TotalPages"]);
        }

        [Fact]
        public void DetailsCountsClicksOnlyForPublishedArticles()
        {
            var category = Category("新闻");
            var published = Post("已发布", category.Id, true);
            var draft = Post("未发布", category.Id, false);
            var controller = Articles(null);
            // Two views of the published article are counted; the draft view is not, and an id
            // with no article gives HttpNotFound.
            controller.Details(published.Id);
            controller.Details(published.Id);
            controller.Details(draft.Id);
            Assert.IsType<HttpNotFoundResult>(controller.Details(draft.Id + 1));
            Assert.Equal(2, _articles.Articles.Single(a => a.Id == published.Id).Clicks);
            Assert.Equal(0, _articles.Articles.Single(a => a.Id == draft.Id).Clicks);
        }

        [Fact]
        public void DeleteRemovesArticleAndItsTags()
        {
            var controller = Articles("admin", "Administrators");
            controller.Create(new Article { Title = "体检", CategoryId = Category("新闻").Id }, "体检", null);
            controller.Delete(_articles.Articles.Single().Id);
            Assert.Empty(_articles.Articles);
            // Tags are counted in the ArticleTag table directly, because the article they belonged
            // to no longer exists.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM ArticleTag"));
        }

        [Fact]
        public void CategoryIsCreatedWithItsAuthorityAndDeletedWithIt()
        {
            var controller = new ArticleCategoriesController(_articles, _authorities);
            // true creates a "栏目管理" authority pointing at the category; false, as for 公告, creates
            // none.
            controller.Create(new ArticleCategory { Name = "新闻" }, true);
            controller.Create(new ArticleCategory { Name = "公告" }, false);
            var category = _articles.Categories.Single(c => c.Name == "新闻");
            var authority = _authorities.Authorities.Single();
            Assert.Equal("栏目管理", authority.Name);
            Assert.Equal(category.Id, authority.ArticleCategoryId);
            _authorities.SaveUserAuthorities("admin", new[] { authority.Id });
            var article = Post("要闻", category.Id, true);
            _articles.CreateTag(new[] { new ArticleTag { ArticleId = article.Id, Name = "体检" } });

            // Deleting the category also removes its article, that article's tag, its authority
            // and the user's grant of it. The category 公告 stays.
            controller.Delete(category.Id);
            Assert.Empty(_articles.Articles);
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM ArticleTag"));
            Assert.Equal("公告", _articles.Categories.Single().Name);
            Assert.Empty(_authorities.Authorities);
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM UserAuthority"));
        }

        private class PostedFile : HttpPostedFileBase
        {
            /// <summary>
            /// Each read of InputStream returns a new MemoryStream over these bytes, so the content
            /// can be read more than once.
            /// </summary>
            private readonly byte[] _bytes;
            public PostedFile(byte[] bytes) { _bytes = bytes; }
            public override int ContentLength { get { return _bytes.Length; } }
            public override string ContentType { get { return "application/pdf"; } }
            /// <summary>
            /// The name carries a directory and an upper-case extension. The test expects the
            /// stored original name without the directory and a stored file name ending in
            /// lower-case .pdf.
            /// </summary>
            public override string FileName { get { return "docs/Guide.PDF"; } }
            public override Stream InputStream { get { return new MemoryStream(_bytes); } }
        }

        [Fact]
        public void ResourceIsRefusedWithoutFileThenUploadedListedAndDownloaded()
        {
            var repository = new SqlResourcesRepository(ConnectionString);
            var controller = SignIn(new ResourcesController(repository), "admin", "Administrators");
            // A null file is refused with a ModelState error on "filedata".
            Assert.IsType<ViewResult>(controller.Create(null));
            Assert.Equal("请指定要上传的文件", controller.ModelState["filedata"].Errors.Single().ErrorMessage);

            var bytes = new byte[] { 0, 1, 255 };
            // A fresh controller is used so the earlier ModelState error does not carry over.
            controller = SignIn(new ResourcesController(repository), "admin", "Administrators");
            Assert.IsType<RedirectToRouteResult>(controller.Create(new PostedFile(bytes)));
            var resource = ((IEnumerable<Resource>)controller.List(1, "Id", "Descending").Model).Single();
            Assert.Equal("Guide.PDF", resource.OriginalFileName);
            Assert.EndsWith(".pdf", resource.FileName);

            var file = (FileContentResult)controller.Index(resource.Id);
            Assert.Equal(bytes, file.FileContents);
            Assert.Equal("application/pdf", file.ContentType);
        }

        [Fact]
        public void ContributeRanksUsersByScoreOrByPublishedArticles()
        {
            foreach (var profile in new[] { new UserProfile { UserName = "a", Score = 5 }, new UserProfile { UserName = "b", Score = 1 }, new UserProfile { UserName = "x", Score = 9 } })
                _profiles.Save(profile);
            // x is an administrator and is expected to be absent from both rankings, which list
            // only the Users members a and b.
            Sql("INSERT INTO UsersInRoles VALUES ('a', 'Users'), ('b', 'Users'), ('x', 'Administrators')");
            var category = Category("新闻");
            Post("1", category.Id, true, "b");
            Post("2", category.Id, true, "b");
            Post("3", category.Id, false, "a");
            Post("4", category.Id, false, "a");
            Post("5", category.Id, false, "a");

            var controller = new StatisticsController(_profiles, new RoleService(), _articles);
            // By score, a (5) comes before b (1).
            var byScore = (IEnumerable<UserProfile>)((ViewResult)controller.Contribute(1, "Score", "Descending")).Model;
            Assert.Equal(new[] { "a", "b" }, byScore.Select(p => p.UserName));
            // By published articles, b (2) leads a, whose three posts are all unpublished.
            var byCount = (IEnumerable<UserProfile>)((ViewResult)controller.Contribute(1, "AllowPublishCount", "Descending")).Model;
            Assert.Equal(new[] { "b", "a" }, byCount.Select(p => p.UserName));
        }
    }
}
