<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<string>>" %>
<% using (Html.BeginForm("SearchView", "Articles")) { %>
    <%= Html.TextBox("keyword") %> <input type="submit" value="搜索" />
<% } %>
<% foreach (var keyword in Model) { %><%= Html.ActionLink(keyword, "Index", "Articles", new { keyword }, null) %> <% } %>
