<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<ArticleCategory>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">文章分类管理</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>文章分类管理</h2>
<p><%= Html.ActionLink("添加分类", "Create") %></p>
<% int parentId = (int)(ViewData["ParentId"] ?? 0); %>
<table>
<% foreach (var category in Model.Where(c => (c.ParentId ?? 0) == parentId)) { %>
    <tr>
        <td><%= Html.ActionLink(category.Name, "List", new { parentId = category.Id }) %></td>
        <td><%= Html.ActionLink("编辑", "Create", new { id = category.Id }) %></td>
        <td><% using (Html.BeginForm("Delete", "ArticleCategories", new { id = category.Id })) { %><input type="submit" value="删除" /><% } %></td>
    </tr>
<% } %>
</table>
<% if (parentId > 0) { %><%= Html.ActionLink("返回上级", "List", new { parentId = 0 }) %><% } %>
</asp:Content>
