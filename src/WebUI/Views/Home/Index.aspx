<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">首页</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <% var count = (int)ViewData["Count"]; %>
    <div id="side">
        <% Html.RenderAction("SearchView", "Articles"); %>
        <% Html.RenderAction("CategoriesView", "ArticleCategories"); %>
        <% Html.RenderAction("HealthNoteView", "Articles"); %>
    </div>
    <div id="content">
        <% Html.RenderAction("PictureNewsView", "Articles", new { categoryId = 0, count }); %>
        <% Html.RenderAction("HotArticlesView", "Articles", new { count }); %>
    </div>
    <div id="qa">
        <% Html.RenderAction("SearchView", "QA"); %>
        <% Html.RenderAction("StatView", "QA"); %>
        <% Html.RenderAction("NewestQuestionsView", "QA", new { count }); %>
        <% Html.RenderAction("HotQuestionsView", "QA", new { count }); %>
        <% Html.RenderAction("FAQView", "QA", new { count }); %>
        <% Html.RenderAction("CategoriesView", "QA"); %>
    </div>
</asp:Content>
