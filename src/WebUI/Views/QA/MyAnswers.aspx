<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Answer>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">我的回答</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<table>
<tr><th><%= Html.SortableColumn("问题", "Question.Title") %></th><th>回答</th><th><%= Html.SortableColumn("时间", "PostTime") %></th><th><%= Html.SortableColumn("状态", "State") %></th></tr>
<% foreach (var a in Model) { %>
<tr><td><a href="<%= Url.Action("Question", new { id = a.QuestionId }) %>"><%: a.Question.Title %></a></td><td><%: a.Body %></td><td><%: a.PostTime %></td><td><%: a.State == AnswerState.Accepted ? "已采纳" : "" %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
