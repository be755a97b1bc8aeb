<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<IEnumerable<PeResult>>" %>
<p>共 <%: ViewData["count"] %> 条</p>
<table>
<tr><th><%= Html.SortableColumn("年份", "Year") %></th><th><%= Html.SortableColumn("单位", "Organization") %></th><th><%= Html.SortableColumn("级别", "Level") %></th><th><%= Html.SortableColumn("姓名", "Name") %></th><th><%= Html.SortableColumn("性别", "Sex") %></th><th><%= Html.SortableColumn("年龄", "Age") %></th><th>身高</th><th>体重</th><th>血压</th><th>结论</th></tr>
<% foreach (var r in Model) { %>
<tr><td><%: r.Year %></td><td><%: r.Organization %></td><td><%: r.Level %></td><td><%: r.Name %></td><td><%: r.Sex %></td><td><%: r.Age %></td><td><%: r.Height %></td><td><%: r.Weight %></td><td><%: r.HighPressure %>/<%: r.LowPressure %></td><td><%: r.Result %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
