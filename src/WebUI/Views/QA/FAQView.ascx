<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<Question>>" %>
<h3>常见问题</h3>
<ul><% foreach (var q in Model) { %><li><a href="<%= Url.Action("Question", new { id = q.Id }) %>"><%: q.Title %></a></li><% } %></ul>
