<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<ArticleCategory>>" %>
<ul id="menu">
    <li><%= Html.ActionLink("首页", "Index", "Home") %></li>
<% foreach (var category in Model) { %>
    <li><%= Html.ActionLink(category.Name, "Index", "Articles", new { categoryId = category.Id }, null) %></li>
<% } %>
    <li><%= Html.ActionLink("健康问答", "Index", "QA") %></li>
    <li><%= Html.ActionLink("专家介绍", "Experts", "Articles") %></li>
</ul>
