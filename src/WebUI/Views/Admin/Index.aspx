<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<UserProfile>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">个人中心</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>个人中心</h2>
<% if (Model != null) { %>
<p>姓名：<%: Model.Name %> 警号：<%: Model.PoliceId %> 部门：<%: Model.Department == null ? "" : Model.Department.Name %> 积分：<%: Model.Score %></p>
<% } %>
<ul>
<li><%= Html.ActionLink("文章：" + ViewData["ArticleCount"], "List", "Articles") %></li>
<li><%= Html.ActionLink("用户：" + ViewData["UserCount"], "Users", "Account") %>（在线：<%: ViewData["OnlineUsersCount"] %>）</li>
<li><%= Html.ActionLink("问题：" + ViewData["QuestionCount"], "List", "QA") %></li>
<li><%= Html.ActionLink("体检结果：" + ViewData["PeResultCount"], "List", "Pe") %></li>
<li><%= Html.ActionLink("我的提问：" + ViewData["MyQuestionCount"], "MyQuestions", "QA") %></li>
<li><%= Html.ActionLink("我的回答：" + ViewData["MyAnswerCount"], "MyAnswers", "QA") %></li>
</ul>
</asp:Content>
