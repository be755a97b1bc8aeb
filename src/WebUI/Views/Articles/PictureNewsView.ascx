<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<Article>>" %>
<% var category = ViewData["category"] as ArticleCategory; %>
<h3><%= category == null ? "图片新闻" : Html.ActionLink(category.Name, "Index", "Articles", new { categoryId = category.Id }, null).ToString() %></h3>
<% foreach (var article in Model) { %>
<a href="<%= Url.Action("Details", "Articles", new { id = article.Id }) %>"><img src="<%: article.SubjectImage %>" alt="" /> <%: article.Title %></a>
<% } %>
