<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<string>>" %>
<% using (Html.BeginForm("SearchView", "QA")) { %>
<%= Html.TextBox("keyword") %> <input type="submit" value="搜索问题" />
<% } %>
<p>热门搜索：<% foreach (var k in Model) { %><a href="<%= Url.Action("Questions", new { keyword = k }) %>"><%: k %></a> <% } %></p>
