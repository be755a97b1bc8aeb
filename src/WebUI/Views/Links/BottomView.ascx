<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<Link>>" %>
<div id="bottomlinks">
<% foreach (var link in Model) { %>
    <a href="<%: link.Url %>"><%: link.Name %></a>
<% } %>
</div>
