<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Position>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">职务</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>职务</h2>
<%= Html.ActionLink("新建职务", "Create") %>
<table>
<% foreach (var p in Model) { %>
<tr><td><%: p.Name %></td><td><%= Html.ActionLink("编辑", "Create", new { id = p.Id }) %>
<% using (Html.BeginForm("Delete", "Positions", new { id = p.Id })) { %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
</asp:Content>
