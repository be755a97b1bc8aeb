<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<QuestionCategory>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">问答分类</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<%= Html.ActionLink("新建分类", "CreateCategory") %>
<table>
<% foreach (var c in Model) { %>
<tr><td><%: c.Name %></td><td><%= Html.ActionLink("编辑", "CreateCategory", new { id = c.Id }) %></td>
<td><% using (Html.BeginForm("DeleteCategory", "QA")) { %><%= Html.Hidden("id", c.Id) %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
</asp:Content>
