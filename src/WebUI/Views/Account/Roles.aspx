<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Dictionary<string, string[]>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">角色管理</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>角色管理</h2>
    <p><%: TempData["Message"] %></p>
    <table>
        <tr><th>角色</th><th>用户</th><th></th></tr>
    <% foreach (var role in Model) { %>
        <tr>
            <td><%: role.Key %></td>
            <td><%: string.Join(", ", role.Value) %></td>
            <td><% using (Html.BeginForm("DeleteRole", "Account", new { roleName = role.Key })) { %><input type="submit" value="删除" /><% } %></td>
        </tr>
    <% } %>
    </table>
    <% using (Html.BeginForm("CreateRole", "Account")) { %>
        <p>新角色：<%= Html.TextBox("roleName") %> <input type="submit" value="创建" /></p>
    <% } %>
</asp:Content>
