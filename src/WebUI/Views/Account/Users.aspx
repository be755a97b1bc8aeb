<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<UserProfile>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">用户管理</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>用户管理</h2>
    <table>
        <tr>
            <th><%= Html.SortableColumn("用户名", "UserName") %></th>
            <th><%= Html.SortableColumn("姓名", "Name") %></th>
            <th>警号</th>
            <th>部门</th>
            <th><%= Html.SortableColumn("积分", "Score") %></th>
            <th><%= Html.SortableColumn("注册时间", "Account.CreationDate") %></th>
            <th></th>
        </tr>
    <% foreach (var profile in Model) { %>
        <tr>
            <td><%: profile.UserName %></td>
            <td><%: profile.Name %></td>
            <td><%: profile.PoliceId %></td>
            <td><%: profile.Department == null ? "" : profile.Department.Name %></td>
            <td><%: profile.Score %></td>
            <td><%: profile.Account.CreationDate %></td>
            <td>
                <%= Html.ActionLink("编辑", "EditUser", new { username = profile.UserName }) %>
                <% using (Html.BeginForm("DeleteUser", "Account", new { username = profile.UserName })) { %><input type="submit" value="删除" /><% } %>
            </td>
        </tr>
    <% } %>
    </table>
    <%= Html.PageLinks() %>
</asp:Content>
