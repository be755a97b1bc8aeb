using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using DomainModel.Concrete;
using DomainModel.Entities;
using WebUI.Controllers;
using WebUI.Services;
using Xunit;

namespace WebUI.Tests
{
    public class QATest : TestBase
    {
        private readonly SqlQARepository _qa = new SqlQARepository(ConnectionString);

        private static QAController Controller(string userName, params string[] roles)
        {
            return SignIn(new QAController(new SqlQARepository(ConnectionString), new SqlKeywordsRepository(ConnectionString),
                new RoleService(), new SqlUserProfilesRepository(ConnectionString)), userName, roles);
        }

        private static int Score(string userName)
        {
            return Convert.ToInt32(Sql("SELECT Score FROM UserProfile WHERE UserName=@p0", userName));
        }

        private Question Post(string userName, string title, bool isPublic, bool allowPublish)
        {
            var question = new Question { Title = title, Body = "内容", PostUserName = userName, PostTime = DateTime.Now,
                State = QuestionState.NotSolved, IsPublic = isPublic, IsFAQ = false, AllowPublish = allowPublish };
            _qa.PostQuestion(question, false);
            return question;
        }

        private static ViewDataDictionary Data(ActionResult result)
        {
            return ((ViewResultBase)result).ViewData;
        }

        private static string[] Titles(ActionResult result)
        {
            return ((IEnumerable<Question>)Data(result).Model).Select(q => q.Title).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void PostQuestionStoresItUnpublishedAndEditKeepsAskerTimeAndState()
        {
            Sql("INSERT INTO UserProfile (UserName, Name, Score) VALUES ('zhang', '张三', 0)");
            var result = (RedirectToRouteResult)Controller("zhang", "Users").PostQuestion(new Question { Title = "头痛", Body = "经常头痛", IsPublic = true });
            var question = _qa.Questions.Single();
            Assert.Equal(question.Id, result.RouteValues["id"]);
            Assert.Equal("zhang", question.PostUserName);
            Assert.False(question.AllowPublish.Value);
            Assert.False(question.IsFAQ.Value);
            Assert.Equal(1, Score("zhang"));

            Controller("zhang", "Users").ChangeQuestionState(question.Id, QuestionState.Closed);
            Controller("zhang", "Users").PostQuestion(new Question { Id = question.Id, Title = "偏头痛", Body = "改", IsPublic = false });
            var edited = _qa.Questions.Single();
            Assert.Equal("偏头痛", edited.Title);
            Assert.False(edited.IsPublic.Value);
            Assert.Equal("zhang", edited.PostUserName);
            Assert.Equal(question.PostTime, edited.PostTime);
            Assert.Equal(QuestionState.Closed, edited.State);
            Assert.Equal(1, Score("zhang"));

            Assert.IsType<HttpUnauthorizedResult>(Controller("wang", "Users").PostQuestion(new Question { Id = question.Id, Title = "改题", Body = "改" }));
            Assert.IsType<HttpUnauthorizedResult>(Controller("wang", "Users").ChangeQuestionState(question.Id, QuestionState.Solved));
            Assert.Null(Data(Controller("wang", "Users").PostQuestion(question.Id)).Model);
            Assert.Equal("偏头痛", _qa.Questions.Single().Title);
            Assert.Equal(QuestionState.Closed, _qa.Questions.Single().State);

            var invalid = Controller("zhang", "Users");
            invalid.ModelState.AddModelError("CategoryId", "无效");
            Assert.Equal("无效", ((Question)Data(invalid.PostQuestion(new Question { Title = "无效" })).Model).Title);
        }

        [Fact]
        public void AnsweringScoresOneAndAcceptingScoresTwoAndResolves()
        {
            Sql("INSERT INTO UserProfile (UserName, Name, Score) VALUES ('li', '李医生', 0)");
            var question = Post("zhang", "失眠", true, true);
            Controller("li", "Experts").PostAnswer(new Answer { Body = "早睡" }, question.Id);
            var answer = _qa.Answers.Single();
            Assert.Equal("li", answer.PostUserName);
            Assert.Equal(1, Score("li"));
            Assert.False((bool)Data(Controller("zhang", "Users").Question(question.Id))["Resolved"]);

            Assert.IsType<HttpUnauthorizedResult>(Controller("li", "Experts").ChangeAnswerState(answer.Id, AnswerState.Accepted));
            Assert.Equal(1, Score("li"));
            Controller("zhang", "Users").ChangeAnswerState(answer.Id, AnswerState.Accepted);
            Controller("zhang", "Users").ChangeAnswerState(answer.Id, AnswerState.Accepted);
            Assert.Equal(3, Score("li"));
            Assert.True((bool)Data(Controller(null).Question(question.Id))["Resolved"]);
        }

        [Fact]
        public void QuestionsHidePrivateFromOthersButNotFromExpertsOrAskerAndHideUnpublished()
        {
            Post("zhang", "公开", true, true);
            var hidden = Post("zhang", "私密", false, true);
            var unpublished = Post("zhang", "未发布", true, false);
            Assert.IsType<HttpNotFoundResult>(Controller("wang", "Users").Question(hidden.Id));
            Assert.IsType<HttpNotFoundResult>(Controller("li", "Experts").Question(unpublished.Id));
            Assert.Equal("私密", ((Question)Data(Controller("li", "Experts").Question(hidden.Id)).Model).Title);
            Assert.Equal("未发布", ((Question)Data(Controller("zhang", "Users").Question(unpublished.Id)).Model).Title);

            Assert.Equal(new[] { "公开" }, Titles(Controller(null).Questions(0, null, 1, "PostTime", "Descending")));
            Assert.Equal(new[] { "公开" }, Titles(Controller("wang", "Users").NewestQuestionsView(10)));
            Assert.Equal(new[] { "公开", "私密" }, Titles(Controller("li", "Experts").Questions(0, null, 1, "PostTime", "Descending")));
            Assert.Equal(new[] { "公开", "私密" }, Titles(Controller("zhang", "Users").Questions(0, null, 1, "PostTime", "Descending")));
        }

        [Fact]
        public void QuestionsArePagedByFortyWithMatchingPageCount()
        {
            for (int i = 0; i < 41; i++)
                Post("zhang", "问题" + i, true, true);
            var result = Controller(null).Questions(0, null, 2, "PostTime", "Descending");
            Assert.Equal(2, Data(result)["TotalPages"]);
            Assert.Single(Titles(result));
        }

        [Fact]
        public void SearchCountsTheKeywordAndMatchesAnswersToo()
        {
            var question = Post("zhang", "头痛", true, true);
            Post("zhang", "失眠", true, true);
            _qa.PostAnswer(new Answer { QuestionId = question.Id, Body = "量一下血压", State = AnswerState.NotSolved });

            Controller(null).SearchView(" 血压 ");
            Controller(null).SearchView((string)null);
            Assert.Equal(new[] { "血压" }, Data(Controller(null).SearchView()).Model);
            Assert.Equal(new[] { "头痛" }, Titles(Controller(null).Questions(0, "血压", 1, "PostTime", "Descending")));
            Assert.Equal(new[] { "失眠" }, Titles(Controller(null).Questions(0, "失眠", 1, "PostTime", "Descending")));
        }

        [Fact]
        public void FAQAndPublishTogglesChangeWhatIsShown()
        {
            var question = Post("zhang", "体检前要空腹吗", true, false);
            Assert.False(Authorized(Controller(null), "ChangeQuestionFAQ"));
            Assert.False(Authorized(Controller("zhang", "Users"), "ChangeQuestionAllowPublish"));
            Assert.True(Authorized(Controller("admin", "Administrators"), "ChangeQuestionAllowPublish"));
            Controller("admin", "Administrators").ChangeQuestionFAQ(question.Id, true);
            Assert.Empty(Titles(Controller(null).FAQView(5)));

            Controller("admin", "Administrators").ChangeQuestionAllowPublish(question.Id, true);
            Assert.Equal(new[] { "体检前要空腹吗" }, Titles(Controller(null).FAQView(5)));

            Controller("admin", "Administrators").ChangeQuestionFAQ(question.Id, false);
            Assert.Empty(Titles(Controller(null).FAQView(5)));
        }

        [Fact]
        public void CategoryIsCreatedRenamedAndDeleted()
        {
            var controller = Controller("admin", "Administrators");
            controller.CreateCategory(new QuestionCategory { Name = "饮食" });
            var category = _qa.QuestionCategories.Single();
            controller.CreateCategory(new QuestionCategory { Id = category.Id, Name = "营养" });
            Assert.Equal("营养", _qa.QuestionCategories.Single().Name);

            controller.DeleteCategory(category.Id);
            Assert.Empty(_qa.QuestionCategories);
        }

        [Fact]
        public void StatViewCountsTodayTotalAndResolved()
        {
            var old = Post("zhang", "旧问题", true, true);
            Sql("UPDATE Question SET PostTime=@p0 WHERE Id=@p1", DateTime.Now.AddDays(-2), old.Id);
            Post("zhang", "新问题", false, false);
            _qa.PostAnswer(new Answer { QuestionId = old.Id, Body = "答", State = AnswerState.Accepted });

            var viewData = Data(Controller(null).StatView());
            Assert.Equal(1, viewData["TodayCount"]);
            Assert.Equal(2, viewData["TotalCount"]);
            Assert.Equal(1, viewData["ResolvedCount"]);
        }
    }
}
