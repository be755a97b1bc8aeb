<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<PeCollectiveResult>>" %>
<% var levels = "ABCDEFGHIJKLMN"; %>
<%= Html.ActionLink("导出Excel", "ExportCollective", new { year = Request["year"], organization = Request["organization"] }) %>
<table>
<tr><th>单位</th><th>机关</th><% foreach (var c in levels) { %><th><%: c %>级</th><% } %></tr>
<% foreach (var r in Model) { %>
<tr><td><%: r.Organization %></td><td><%: r.Department %></td><% foreach (var c in levels) { %><td><%: typeof(PeCollectiveResult).GetProperty(c.ToString()).GetValue(r, null) %></td><% } %></tr>
<% } %>
</table>
