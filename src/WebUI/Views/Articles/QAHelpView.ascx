<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<Article>>" %>
<h3>互动中心</h3>
<ul>
<% foreach (var article in Model) { %>
    <li><%= Html.ActionLink(article.Title, "Details", "Articles", new { id = article.Id }, null) %></li>
<% } %>
</ul>
