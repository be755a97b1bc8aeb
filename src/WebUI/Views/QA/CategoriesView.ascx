<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<QuestionCategory>>" %>
<h3>问题分类</h3>
<ul><% foreach (var c in Model) { %><li><a href="<%= Url.Action("Questions", new { categoryId = c.Id }) %>"><%: c.Name %></a></li><% } %></ul>
