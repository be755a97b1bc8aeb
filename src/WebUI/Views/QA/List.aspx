<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Question>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">问答管理</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<table>
<tr><th><%= Html.SortableColumn("标题", "Title") %></th><th><%= Html.SortableColumn("提问人", "PostUserName") %></th><th><%= Html.SortableColumn("时间", "PostTime") %></th><th>公开</th><th>常见问题</th><th>发布</th><th></th></tr>
<% foreach (var q in Model) { bool faq = q.IsFAQ == true, published = q.AllowPublish == true; %>
<tr><td><a href="<%= Url.Action("Question", new { id = q.Id }) %>"><%: q.Title %></a></td><td><%: q.PostUserName %></td><td><%: q.PostTime %></td><td><%: q.IsPublic == true ? "是" : "否" %></td>
<td><% using (Html.BeginForm("ChangeQuestionFAQ", "QA")) { %><%= Html.Hidden("id", q.Id) %><%= Html.Hidden("isFAQ", !faq) %><%: faq ? "是" : "否" %> <input type="submit" value="<%: faq ? "取消" : "设为常见问题" %>" /><% } %></td>
<td><%: published ? "已发布" : "未发布" %> <%= Html.ActionLink(published ? "取消发布" : "发布", "ChangeQuestionAllowPublish", new { id = q.Id, allowPublish = !published }) %></td>
<td><% using (Html.BeginForm("DeleteQuestion", "QA")) { %><%= Html.Hidden("id", q.Id) %><input type="submit" value="删除" /><% } %></td></tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
