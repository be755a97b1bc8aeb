<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Article>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">文章管理</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>文章管理</h2>
<% using (Html.BeginForm("List", "Articles")) { %>
    <%= Html.DropDownList("categoryId", "全部分类") %> <%= Html.TextBox("keyword") %> <input type="submit" value="筛选" />
<% } %>
<p><%= Html.ActionLink("添加文章", "Create") %></p>
<table>
    <tr><th><%= Html.SortableColumn("标题", "Title") %></th><th>分类</th><th><%= Html.SortableColumn("作者", "PostUserName") %></th><th><%= Html.SortableColumn("点击", "Clicks") %></th><th>发布</th><th></th></tr>
<% foreach (var article in Model) { %>
    <tr>
        <td><%= Html.ActionLink(article.Title, "Details", new { id = article.Id }) %></td>
        <td><%: article.Category == null ? "" : article.Category.Name %></td>
        <td><%: article.PostUserName %></td>
        <td><%: article.Clicks %></td>
        <td><%: article.AllowPublish == true ? "是" : "否" %></td>
        <td><%= Html.ActionLink("编辑", "Create", new { id = article.Id }) %>
            <% using (Html.BeginForm("Delete", "Articles", new { id = article.Id })) { %><input type="submit" value="删除" /><% } %></td>
    </tr>
<% } %>
</table>
<%= Html.PageLinks() %>
</asp:Content>
