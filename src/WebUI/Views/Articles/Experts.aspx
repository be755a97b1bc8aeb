<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Article>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">专家介绍</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>专家介绍</h2>
<% foreach (var article in Model) { %>
<h3><%= Html.ActionLink(article.Title, "Details", new { id = article.Id }) %></h3>
<div><%= article.Body %></div>
<% } %>
</asp:Content>
