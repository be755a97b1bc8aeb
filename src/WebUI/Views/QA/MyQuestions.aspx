<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Question>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">我的提问</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<%= Html.ActionLink("我要提问", "PostQuestion") %>
<table>
<tr><th><%= Html.SortableColumn("标题", "Title") %></th><th><%= Html.SortableColumn("时间", "PostTime") %></th><th><%= Html.SortableColumn("发布", "AllowPublish") %></th><th></th></tr>
<% foreach (var q in Model) { %>
<tr><td><a href="<%= Url.Action("Question", new { id = q.Id }) %>"><%: q.Title %></a></td><td><%: q.PostTime %></td><td><%: q.AllowPublish == true ? "已发布" : "待审核" %></td><td><%= Html.ActionLink("编辑", "PostQuestion", new { id = q.Id }) %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
