/*
 * Serves the article pages of an MVC site. These are the admin list and the create/edit screens,
 * member contributions, deletion, the public list and detail pages, and small partial views for
 * page blocks. Most listings build their query through SearchArticles. It filters by category (the
 * category itself plus its direct children) and by keyword, puts top-most articles first, then
 * applies an optional column sort, then newest first, and optionally pages by _pageSize. Category
 * drop-downs come from GetDropDownList, which flattens top-level categories and their direct
 * children into one indented list, optionally limited by the current user's authorities. Saving an
 * article rebuilds its tags from a comma-separated string after the save and may change the
 * author's score when publication is toggled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DomainModel;
using DomainModel.Abstract;
using DomainModel.Entities;
namespace WebUI.Controllers
{
    [HandleError]
    public class ArticlesController : Controller
    {
        private IArticlesRepository _articlesRepository;
        private IAuthoritiesRepository _authoritiesRepository;
        private IKeywordsRepository _keywordsRepository;
        private IRoleService _role;
        private IUserProfilesRepository _profileRepository;
        /// <summary>
        /// Page size shared by SearchArticles, Index and every TotalPages calculation.
        /// </summary>
        private int _pageSize = 20;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="articlesRepository">文章类型仓储</param>
        /// <param name="authoritiesRepository">权限仓储</param>
        /// <param name="keywordsRepository">关键词仓储</param>
        /// <param name="role">会员角色轮询服务</param>
        /// <param name="profileRepository">会员资料仓储</param>
        public ArticlesController(IArticlesRepository articlesRepository, IAuthoritiesRepository authoritiesRepository, IKeywordsRepository keywordsRepository, IRoleService role, IUserProfilesRepository profileRepository)
        {
            _articlesRepository = articlesRepository;
            _authoritiesRepository = authoritiesRepository;
            _keywordsRepository = keywordsRepository;
            _role = role;
            _profileRepository = profileRepository;
            // Turns off request validation for the whole controller so article bodies containing
            // HTML can be posted; the POST actions also carry ValidateInput(false).
            ValidateRequest = false;//打开提交文章验证开关
        }
        #region 后台文章管理
        /// <summary>
        /// 后台文章列表
        /// </summary>
        /// <param name="categoryId">分类编号</param>
        /// <param name="keyword">关键词/短语</param>
        /// <param name="page">页码</param>
        /// <param name="sortColumn">排序列</param>
        /// <param name="sortDirection">排序方向</param>
        /// <returns>视图结果</returns>
        [Authorize(Roles = "Administrators")]
        public ViewResult List(int? categoryId, string keyword, int? page, string sortColumn, string sortDirection)
        {
            int count;
            //分页搜索文章
            var list = SearchArticles(categoryId, keyword, page, sortColumn, sortDirection, out count);

            //在ViewData中记录总页码
            ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);
            //在ViewData中记录路由数值
            ViewData["RouteValues"] = new RouteValueDictionary(new { categoryId, keyword });
            //在ViewData中记录文章分类下拉菜单
            ViewData["CategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories.ToList(), null), "Id", "Name");
            //读取会员权限
            ViewData["authorities"] = _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name);
            return View(list.ToList());
        }
        /// <summary>
        /// 后台文章筛选
        /// </summary>
        /// <param name="categoryId">分类编号</param>
        /// <param name="keyword">关键词/短语</param>
        /// <returns>视图结果</returns>
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult List(int? categoryId, string keyword)
        {
            // Turns the posted filter into a GET redirect so the filter lives in the URL; no page
            // is passed, so the list restarts without a page value.
            return RedirectToAction("List", new { categoryId, keyword });
        }
        /// <summary>
        /// 创建或修改文章
        /// </summary>
        /// <param name="id">文章编号(如果0或null,则为创建)</param>
        /// <returns>视图结果</returns>
        [Authorize(Roles = "Administrators")]
        public ActionResult Create(int? id)
        {
            // A null or zero id means a new article; the category list is limited to the
            // categories the current user has authorities for.
            if (!id.HasValue || id.Value == 0)
            {
                ViewData["CategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories, _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name)), "Id", "Name");
                ViewData["tags"] = string.Empty;
                return View();
            }
            Article article = _articlesRepository.Articles.Where(a => a.Id == id).FirstOrDefault();
            if (article == null)
            {
                return HttpNotFound();
            }
            // The last argument preselects the article's current category in the drop-down.
            ViewData["CategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories, _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name)), "Id", "Name", article.CategoryId);
            if (article.Tags != null && article.Tags.Count > 0)
            {
                // Joined with commas to match the Split(',') in the POST action, e.g. tags "a" and
                // "b" become "a,b".
                ViewData["tags"] = string.Join(",", article.Tags.Select( t => t.Name ).ToArray());
            }
            else 
            {
                ViewData["tags"] = string.Empty;
            }
            // Publish state before editing; the POST action receives it back as lastAllowPublish
            // and compares it with the new state to decide score changes.
            ViewData["LastAllowPublish"] = article.AllowPublish;
            return View(article);
        }
        /// <summary>
        /// 保存文章
        /// </summary>
        /// <param name="article">文章</param>
        /// <returns>视图结果</returns>
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult Create([Bind(Exclude = "tags")]Article article, string tags, bool? lastAllowPublish)
        {
            //错误信息处理
            if (ModelState["CategoryId"] != null && ModelState["CategoryId"].Errors.Count > 0)
            {
                // Replaces whatever binding errors CategoryId had with the single message the
                // article's string indexer returns for "CategoryId".
                ModelState["CategoryId"].Errors.Clear();
                ModelState["CategoryId"].Errors.Add(article["CategoryId"]);
            }

            //验证通过
            if (ModelState.IsValid)
            {
                //初始化
                if (article.Id == 0)
                {
                    // Only new articles get the current user as poster, zero clicks and immediate
                    // publication; an edit keeps the bound values.
                    article.PostUserName = HttpContext.User.Identity.Name;
                    article.Clicks = 0;
                    article.AllowPublish = true;
                }

                if (!string.IsNullOrEmpty(article.SubjectImage))
                {
                    string serverName = "http://" + HttpContext.Request.ServerVariables["SERVER_NAME"].ToLower();
                    if (article.SubjectImage.Trim().ToLower().StartsWith(serverName))
                    {
                        article.SubjectImage = article.SubjectImage.Trim().Substring(article.SubjectImage.Trim().ToLower().IndexOf(serverName) + serverName.Length);
                    }
                }
                // PostTime is reset to now on every save, edits included.
                article.PostTime = DateTime.Now;
                // The save runs before tag handling, which reads article.Id for every tag it
                // creates.
                _articlesRepository.Save(article, true);//提交修改

                //加积分：贡献文章审核通过后增加积分
                //减积分：已审核通过的贡献文章取消审核后减去所增加的积分
                if (_role.IsUserInRole(article.PostUserName, "Users") && (!_role.IsUserInRole(article.PostUserName, "Administrators")))
                {
                    // Only members in Users but not in Administrators gain or lose score.
                    // false→true adds 1 and true→false subtracts 1. A null lastAllowPublish, as
                    // when no previous state is posted, matches neither case.
                    if (lastAllowPublish == false && article.AllowPublish == true)
                    {
                        _profileRepository.IncreaseScore(article.PostUserName, 1);
                    }
                    if (lastAllowPublish == true && article.AllowPublish == false)
                    {
                        _profileRepository.IncreaseScore(article.PostUserName, -1);
                    }
                }
                //处理文章Tags
                if (article.Id > 0)
                {
                    // Old tags are removed first so the posted list replaces them entirely; an
                    // empty tags string therefore leaves the article with no tags.
                    _articlesRepository.DeleteTags(article.Id);
                }
                if (!string.IsNullOrEmpty(tags))
                {
                    List<ArticleTag> tagList = new List<ArticleTag>();
                    // Empty segments are skipped, e.g. "a,,b" gives "a" and "b"; segments are not
                    // trimmed and duplicates are kept.
                    foreach (string tag in tags.Split(','))
                    {
                        if (!string.IsNullOrEmpty(tag))
                        {
                            tagList.Add(new ArticleTag {ArticleId = article.Id, Name = tag});
                        }
                    }
                    _articlesRepository.CreateTag(tagList);
                }
                return RedirectToAction("List");
            }
            else
            {
                //验证失败
                ViewData["CategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories, _authoritiesRepository.GetUserAuthorities(HttpContext.User.Identity.Name)), "Id", "Name", article.CategoryId);
                return View(article);
            }
        }
        #endregion
        #region 会员贡献
        /// <summary>
        /// 会员：写稿/贡献文章(GET)
        /// </summary>
        /// <returns>视图结果</returns>
        [Authorize(Roles = "Users")]
        public ActionResult Contribute()
        {
            //判断是否异常提示页跳转
            if (TempData["error"] != null)
            {
                // The failed POST stored its ModelState in TempData before redirecting here;
                // copying its entries back lets the form show those errors.
                foreach (KeyValuePair<string, ModelState> state in ((ModelStateDictionary)TempData["error"]))
                {
                    ModelState.Add(state);
                }
            }
            // Members see every category in Normal state, with no authority filtering.
            ViewData["CategoryId"] = new SelectList(GetDropDownList(_articlesRepository.Categories.Where(c => c.State == ArticleCategoryState.Normal), null), "Id", "Name");
            return View();
        }
        /// <summary>
        /// 会员：写稿/贡献文章(POST)
        /// </summary>
        /// <param name="article">文章</param>
        /// <returns>视图结果</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        [Authorize(Roles = "Users")]
        public ActionResult Contribute(Article article)
        {
            if (ModelState.IsValid)
            {
                // Forces a new record, unpublished and not highlighted, so a contribution appears
                // publicly only after an administrator enables AllowPublish through Create, which
                // can also add the score point.
                article.Id = 0;
                article.PostUserName = User.Identity.Name;
                article.PostTime = DateTime.Now;
                article.AllowPublish = false;
                article.IsHighlight = false;
                article.Clicks = 0;
                _articlesRepository.Save(article, true);
                // Details displays the new article even though it is unpublished, but does not
                // count a click for it.
                return RedirectToAction("Details", "Articles", new { id = article.Id });//跳转至详细页
            }
            else
            {
                // Passes the validation state across the redirect; the GET action merges it back
                // into ModelState.
                TempData["error"] = ModelState;
                return RedirectToAction("Contribute");
            }
        }
        #endregion
        #region 文章删除
        /// <summary>
        /// 删除文章(POST)
        /// </summary>
        /// <param name="id">文章编号</param>
        /// <returns>视图结果</returns>
        [Authorize(Roles = "Administrators")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Delete(int id)
        {
            // Deletes by id with no existence check here, then returns to the admin list.
            _articlesRepository.Delete(id);
            return RedirectToAction("List");
        }
        #endregion
        #region 专家介绍
        /// <summary>
        /// 专家介绍
        /// </summary>
        /// <returns>视图结果</returns>
        public ActionResult Experts()
        {
            // Published articles whose category has this fixed name.
            return View(_articlesRepository.Articles.Where(a => a.Category.Name == "专家介绍" && a.AllowPublish == true));
        }
        #endregion
        #region 健康提示
        /// <summary>
        /// 健康提示
        /// </summary>
        /// <returns>视图结果</returns>
        public ActionResult HealthNoteView()
        {
            // The newest published article in that fixed category, or a null model if there is
            // none.
            return View(_articlesRepository.Articles.Where(a => a.Category.Name == "健康提示" && a.AllowPublish == true).OrderByDescending(a => a.PostTime).FirstOrDefault());
        }
        #endregion
        #region 文章页面Flash视频
        /// <summary>
        /// 文章列表页和文章页上方的Flash视频
        /// </summary>
        /// <param name="categoryId">分类Id/Category Id</param>
        /// <returns>视图结果</returns>
        public ActionResult VideoView(int categoryId)
        {
            // Chooses one published article of the category, preferring top-most, then
            // highlighted, then the most recent.
            Article article = _articlesRepository.Articles.Where(x => x.Category.Id == categoryId && x.AllowPublish == true).OrderByDescending(x => x.IsTopMost).ThenByDescending(x => x.IsHighlight).ThenByDescending(x => x.PostTime).FirstOrDefault();
            if (article == null || article.Body == null)
            {
                // An empty string tells the partial view there is no video to show.
                return PartialView("VideoView", string.Empty);
            }
            // Captures the quoted src value inside an embed tag, e.g. <embed src="v.swf" /> gives
            // "v.swf". The greedy .* before src picks the last src= on that line. Because . does
            // not cross line breaks, the tag must sit on one line.
            var src = Regex.Match(article.Body, "(?<=\\<embed).*src=\\\"(.[^\"]*)\\\".*(?=/>)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (src.Success)
            {
                return PartialView("VideoView", src.Groups[1].Value);
            }
            else
            {
                return PartialView("VideoView", string.Empty);
            }
        }
        #endregion
        #region 文章下拉分类菜单
        /// <summary>
        /// 文章分类菜单方法
        /// </summary>
        /// <param name="categories">文章分类</param>
        /// <param name="authorities">会员权限(为null时显示全部分类)</param>
        /// <returns>父子菜单链表</returns>
        private IEnumerable<ArticleCategory> GetDropDownList(IEnumerable<ArticleCategory> categories, IEnumerable<Authority> authorities)
        {
            //父子菜单链表
            List<ArticleCategory> lastOptionList = new List<ArticleCategory>();

            #region 会员下拉选择菜单
            // Authority mode shows a top-level category if the user has authority on it or on any
            // of its children. Example: authority only on child 5 of parent 1 shows parent 1 and
            // child 5 alone, while authority on parent 1 shows all of its children.
            if (authorities != null)
            {
                //先找出顶级文章分类(文章分类的父类Id为0或者为null)
                //再通过顶级文章分类的Id找出下一级的文章分类列表
                foreach (ArticleCategory parent in categories.Where(c => c.ParentId == 0 || c.ParentId == null).OrderBy(c => c.Id))
                {
                    if (authorities.Any(a => a.ArticleCategoryId == parent.Id) || authorities.Any(a => parent.Children.Any(c => c.Id == a.ArticleCategoryId)))
                    {
                        // New objects carrying only Id and Name are built so the indented display
                        // names never touch the repository's entities.
                        lastOptionList.Add(new ArticleCategory { Id = parent.Id, Name = parent.Name });
                        // Only direct children are listed, ordered by Id; deeper levels do not
                        // appear.
                        foreach (ArticleCategory children in categories.Where(c => c.ParentId == parent.Id).OrderBy(c => c.Id))
                        {
                            if (authorities.Any(a => a.ArticleCategoryId == parent.Id) || authorities.Any(a => a.ArticleCategoryId == children.Id))
                            {
                                lastOptionList.Add(new ArticleCategory { Id = children.Id, Name = " - " + children.Name });
                            }
                        }
                    }
                }
            }
            #endregion
            #region 管理员下拉选择菜单
            else
            {
                //先找出顶级文章分类(文章分类的父类Id为0或者为null)
                //再通过顶级文章分类的Id找出下一级的文章分类列表
                //前面添加" - "符号
                foreach (ArticleCategory parent in categories.Where(c => c.ParentId == 0 || c.ParentId == null).OrderBy(c => c.Id))
                {
                    // Without authorities every top-level category is listed, each followed by its
                    // direct children prefixed with " - ".
                    lastOptionList.Add(new ArticleCategory { Id = parent.Id, Name = parent.Name });
                    foreach (ArticleCategory children in categories.Where(c => c.ParentId == parent.Id).OrderBy(c => c.Id))
                    {
                        lastOptionList.Add(new ArticleCategory { Id = children.Id, Name = " - " + children.Name });
                    }
                }
            }
            #endregion
            return lastOptionList;
        }
        #endregion
        #region 文章列表
        /// <summary>
        /// 文章列表
        /// </summary>
        /// <param name="categoryId">文章分类编号</param>
        /// <param name="keyword">关键词</param>
        /// <param name="page">页码</param>
        /// <param name="sortColumn">排序列</param>
        /// <param name="sortDirection">排序方向</param>
        /// <returns>视图结果</returns>
        public ActionResult Index(int? categoryId, string keyword, int page, string sortColumn, string sortDirection)
        {
            int count;
            // SearchArticles is called without a page so the publish filter can be applied first.
            // The count is then taken again, because the count from SearchArticles includes
            // unpublished articles.
            IEnumerable<Article> articles = SearchArticles(categoryId, keyword, null, sortColumn, sortDirection, out count).Where(a => a.AllowPublish == true);
            count = articles.Count();
            // Paging happens after the publish filter, e.g. page 2 skips 20 and takes 20.
            articles = articles.Skip((page - 1) * _pageSize).Take(_pageSize);
            ViewData["TotalPages"] = (int)Math.Ceiling((double)count / _pageSize);
            ViewData["RouteValues"] = new RouteValueDictionary(new { keyword });
            // A null categoryId compares as false, so no category is looked up.
            if ((categoryId > 0))
            {
                ViewData["Category"] = _articlesRepository.Categories.Where(c => c.Id == categoryId).FirstOrDefault();
            }
            return View(articles.ToList());
        }
        #endregion
        #region 文章详细页
        /// <summary>
        /// 文章详细页
        /// </summary>
        /// <param name="id">文章编号</param>
        /// <returns>视图结果</returns>
        public ActionResult Details(int id)
        {
            Article article = _articlesRepository.Articles.Where(a => a.Id == id).FirstOrDefault();
            if (article == null)
            {
                return HttpNotFound();
            }
            // Only published articles have their click count increased and saved; unpublished ones
            // are still shown, just not counted.
            if (article.AllowPublish.HasValue && article.AllowPublish.Value == true)
            {
                //增加文章浏览次数
                article.Clicks = article.Clicks + 1;
                _articlesRepository.Save(article, false);
            }
            return View(article);
        }
        #endregion
        #region 搜索栏
        /// <summary>
        /// 搜索栏视图
        /// </summary>
        /// <returns>视图结果</returns>
        public ActionResult SearchView()
        {
            // Supplies eight keywords of the FullArticle search type to the search bar.
            return PartialView(_keywordsRepository.List(8, SearchType.FullArticle));
        }
        /// <summary>
        /// 搜索栏表单(POST)
        /// </summary>
        /// <param name="keyword">搜索关键词</param>
        /// <returns>视图结果</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult SearchView(string keyword)
        {
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                // Blank keywords are not recorded; the stored keyword is trimmed, but the redirect
                // passes it as typed.
                _keywordsRepository.Add(keyword.Trim(), SearchType.FullArticle);
            }
            // categoryId 0 makes SearchArticles skip the category filter.
            return RedirectToAction("Index", new { categoryId = 0, keyword });
        }
        #endregion
        #region 图片新闻
        /// <summary>
        /// 图片新闻视图
        /// </summary>
        /// <param name="categoryId">分类Id</param>
        /// <param name="count">显示条数</param>
        /// <returns>视图结果</returns>
        public ActionResult PictureNewsView(int categoryId, int count)
        {
            // The category itself is passed to the view alongside its articles.
            ViewData["category"] = _articlesRepository.Categories.Where(c => c.Id == categoryId).FirstOrDefault();
            int number;
            // Keeps published articles with a non-empty subject image; the later OrderByDescending
            // replaces SearchArticles' ordering.
            IQueryable<Article> articles = SearchArticles(categoryId, null, null, null, null, out number).Where(a => a.SubjectImage != null && a.SubjectImage != string.Empty && a.AllowPublish == true);
            IQueryable<Article> limitedArticles = articles.OrderByDescending(a => a.PostTime).Take(count);
            return PartialView(limitedArticles.ToList());
        }
        #endregion
        #region 栏目新闻(多栏目)
        /// <summary>
        /// 栏目新闻(多栏目)
        /// </summary>
        /// <param name="count">每个栏目显示文章的条数</param>
        /// <returns>视图结果</returns>
        public ActionResult HotArticlesView(int count)
        {
            // Hot categories in Normal state, in their HomeOrder sequence.
            List<ArticleCategory> hotCategories = _articlesRepository.Categories.Where(c => c.IsHot == true && c.State == ArticleCategoryState.Normal).OrderBy(c => c.HomeOrder).ToList();
            List<KeyValuePair<ArticleCategory, IEnumerable<Article>>> articleList = new List<KeyValuePair<ArticleCategory, IEnumerable<Article>>>();
            Dictionary<int, int> articleCount = new Dictionary<int, int>();
            foreach (ArticleCategory category in hotCategories)
            {
                int itemCount;
                // Newest first via the string-based column sort, restricted to published articles.
                IQueryable<Article> articles = SearchArticles(category.Id, null, null, "PostTime", "Descending", out itemCount).Where(a => a.AllowPublish == true);
                // Categories with no published articles are left out of the list but still get a 0
                // entry in articleCount.
                if (articles.Count() > 0)
                {
                    articleList.Add(new KeyValuePair<ArticleCategory, IEnumerable<Article>>(category, articles.Take(count).ToList()));
                }
                articleCount.Add(category.Id, articles.Count());
            }
            ViewData["articleCount"] = articleCount;
            ViewData["count"] = count;
            return PartialView(articleList);
        }
        #endregion
        #region 互动中心
        /// <summary>
        /// 互动中心视图
        /// </summary>
        /// <returns>视图结果</returns>
        public ActionResult QAHelpView()
        {
            // Lists every article of that fixed category name.
            return PartialView(_articlesRepository.Articles.Where(a => a.Category.Name == "互动中心").ToList());
        }
        #endregion
        #region SearchArticles
        /// <summary>
        /// 查询文章
        /// </summary>
        /// <param name="categoryId">分类编号</param>
        /// <param name="keyword">关键词</param>
        /// <param name="page">页码</param>
        /// <param name="sortColumn">排序列</param>
        /// <param name="sortDirection">排序方向</param>
        /// <param name="count">总共符合条件的文章</param>
        /// <returns>符合条件的文章列表</returns>
        private IQueryable<Article> SearchArticles(int? categoryId, string keyword, int? page, string sortColumn, string sortDirection, out int count)
        {
            IQueryable<Article> articles = _articlesRepository.Articles;
            if ((categoryId > 0))
            {
                // A positive categoryId matches the category itself and its direct children; null
                // or non-positive ids apply no filter.
                articles = articles.Where(a => a.CategoryId == categoryId || a.Category.ParentId == categoryId);
            }
            if (!string.IsNullOrEmpty(keyword))
            {
                // Substring match on the title or on any tag name.
                articles = articles.Where(a => a.Tags.Any(t => t.Name.Contains(keyword)) || a.Title.Contains(keyword));
            }
            // Top-most articles come first; this also makes the query ordered so the ThenBy calls
            // can follow.
            articles = articles.OrderByDescending(a => a.IsTopMost);
            if (!string.IsNullOrEmpty(sortColumn) && !string.IsNullOrEmpty(sortDirection))
            {
                // The column and direction are passed by name, and only when both are given.
                articles = articles.ThenBy(sortColumn, sortDirection);
            }
            // The cast holds because both branches above leave an ordered query; newest-first is
            // the final tiebreak.
            articles = ((IOrderedQueryable<Article>)articles).ThenByDescending(a => a.PostTime);
            // Counts all matches before paging, so callers can compute total pages.
            count = articles.Count();
            if (page != null)
            {
                // Pages are 1-based, e.g. page 3 skips 40 and takes 20.
                articles = articles.Skip(((int)page - 1) * _pageSize).Take(_pageSize);
            }
            return articles;
        }
        #endregion
    }
}
