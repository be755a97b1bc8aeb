<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<Link>>" %>
<div id="toplinks">
<% foreach (var link in Model) { %>
    <a href="<%: link.Url %>"><%: link.Name %></a>
<% } %>
</div>
