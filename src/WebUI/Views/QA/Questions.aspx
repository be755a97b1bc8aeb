<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Question>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">问题列表</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<% var category = ViewData["Category"] as QuestionCategory; %>
<h2><%: category == null ? "问题" : category.Name %> <%: Request["keyword"] %></h2>
<table>
<tr><th><%= Html.SortableColumn("标题", "Title") %></th><th><%= Html.SortableColumn("提问人", "PostUserName") %></th><th><%= Html.SortableColumn("时间", "PostTime") %></th><th>回答数</th></tr>
<% foreach (var q in Model) { %>
<tr><td><a href="<%= Url.Action("Question", new { id = q.Id }) %>"><%: q.Title %></a></td><td><%: q.PostUserName %></td><td><%: q.PostTime %></td><td><%: q.Answers.Count %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
