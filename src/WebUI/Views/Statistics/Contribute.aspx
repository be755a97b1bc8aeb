<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<UserProfile>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">贡献统计</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>贡献统计</h2>
<table>
    <tr><th>用户名</th><th>姓名</th><th><%= Html.SortableColumn("积分", "Score") %></th><th><%= Html.SortableColumn("已发布文章", "AllowPublishCount") %></th></tr>
<% foreach (var profile in Model) { %>
    <tr><td><%: profile.UserName %></td><td><%: profile.Name %></td><td><%: profile.Score %></td><td><%: profile.Articles.Count(a => a.AllowPublish == true) %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
