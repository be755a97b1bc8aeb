<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<PhysicalExaminationRecord>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">我的体检记录</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>我的体检记录</h2>
<table>
<tr><th>体检日期</th><th></th></tr>
<% foreach (var r in Model) { %>
<tr><td><%: r.ExaminationDate.ToString("yyyy-MM-dd") %></td><td><%= Html.ActionLink("查看", "Details", new { id = r.Id }) %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
