<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Link>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">链接</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>链接</h2>
<%= Html.ActionLink("新建链接", "Create") %>
<table>
<tr><th>名称</th><th>地址</th><th>位置</th><th>顶部顺序</th><th>底部顺序</th><th></th></tr>
<% foreach (var l in Model) { %>
<tr><td><%: l.Name %></td><td><%: l.Url %></td><td><%: l.Position.HasValue ? new[] { "顶部", "底部", "顶部和底部" }[(int)l.Position] : "" %></td><td><%: l.TopOrder %></td><td><%: l.BottomOrder %></td>
<td><%= Html.ActionLink("编辑", "Create", new { id = l.Id }) %>
<% using (Html.BeginForm("Delete", "Links", new { id = l.Id })) { %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
</asp:Content>
