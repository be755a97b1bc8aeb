<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Authority>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">权限</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>权限</h2>
<%= Html.ActionLink("新建权限", "Create") %>
<table>
<tr><th><%= Html.SortableColumn("名称", "Name") %></th><th>文章分类</th><th>部门</th><th></th></tr>
<% foreach (var a in Model) { %>
<tr><td><%: a.Name %></td><td><%: a.ArticleCategory == null ? "" : a.ArticleCategory.Name %></td><td><%: a.Department == null ? "" : a.Department.Name %></td>
<td><%= Html.ActionLink("编辑", "Create", new { id = a.Id }) %>
<% using (Html.BeginForm("Delete", "Authorities", new { id = a.Id })) { %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
