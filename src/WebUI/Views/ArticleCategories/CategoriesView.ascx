<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<ArticleCategory>>" %>
<ul>
<% foreach (var category in Model) { %>
    <li><%= Html.ActionLink(category.Name, "Index", "Articles", new { categoryId = category.Id }, null) %></li>
<% } %>
</ul>
