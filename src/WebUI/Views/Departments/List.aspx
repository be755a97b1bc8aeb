<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Department>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">部门</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>部门</h2>
<% var parentId = (ViewData["ParentId"] as int?) ?? 0; %>
<%= Html.ActionLink("新建部门", "Create") %> <% if (parentId != 0) { %><%= Html.ActionLink("返回上级", "List") %><% } %>
<table>
<% foreach (var d in Model.Where(d => (d.ParentId ?? 0) == parentId)) { %>
<tr><td><%= Html.ActionLink(d.Name, "List", new { parentId = d.Id }) %>（下级 <%: d.Children.Count %>）</td>
<td><%= Html.ActionLink("编辑", "Create", new { id = d.Id }) %>
<% using (Html.BeginForm("Delete", "Departments", new { id = d.Id })) { %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
</asp:Content>
