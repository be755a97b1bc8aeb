<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PhysicalExaminationItem>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">体检项目</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>体检项目</h2>
<% var parentId = (ViewData["ParentId"] as int?) ?? 0; %>
<%= Html.ActionLink("新建项目", "Create") %> <% if (parentId != 0) { %><%= Html.ActionLink("返回上级", "List", new { parentId = 0 }) %><% } %>
<table>
<% foreach (var i in Model.Where(i => (i.ParentId ?? 0) == parentId)) { %>
<tr><td><%= Html.ActionLink(i.Name, "List", new { parentId = i.Id }) %>（下级 <%: i.Children.Count %>）</td><td><%: i.ValueType == 2 ? "选项" : "数值/文本" %> <%: i.ValueFormat %></td>
<td><%= Html.ActionLink("编辑", "Create", new { id = i.Id }) %>
<% using (Html.BeginForm("Delete", "PhysicalExaminationItems", new { id = i.Id })) { %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
</asp:Content>
