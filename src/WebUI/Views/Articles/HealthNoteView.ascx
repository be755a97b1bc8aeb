<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<Article>" %>
<h3>健康提示</h3>
<% if (Model != null) { %><%= Html.ActionLink(Model.Title, "Details", "Articles", new { id = Model.Id }, null) %><% } %>
