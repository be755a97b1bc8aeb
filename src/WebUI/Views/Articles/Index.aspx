<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Article>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">文章</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<% var category = ViewData["Category"] as ArticleCategory; int categoryId = category == null ? 0 : category.Id; %>
<% Html.RenderAction("VideoView", new { categoryId }); %>
<% Html.RenderAction("PictureNewsView", new { categoryId, count = 5 }); %>
<% if (category != null && category.Children != null && category.Children.Count > 0) Html.RenderAction("ShortcutsView", "ArticleCategories", new { ids = string.Join(",", category.Children.Select(c => c.Id.ToString()).ToArray()) }); %>
<h2><%: category == null ? "文章" : category.Name %></h2>
<% if (!string.IsNullOrEmpty(Request["keyword"])) { %><p>关键词：<%: Request["keyword"] %></p><% } %>
<ul>
<% foreach (var article in Model) { %>
    <li><%= Html.ActionLink(article.Title, "Details", new { id = article.Id }) %> <%: article.PostTime %></li>
<% } %>
</ul>
<%= Html.PageLinks() %>
</asp:Content>
