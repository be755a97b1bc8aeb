<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">健康问答</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<%= Html.ActionLink("我要提问", "PostQuestion") %>
<% int count = 10;
   Html.RenderAction("SearchView");
   Html.RenderAction("CategoriesView");
   Html.RenderAction("StatView");
   Html.RenderAction("NewestQuestionsView", new { count = count });
   Html.RenderAction("HotQuestionsView", new { count = count });
   Html.RenderAction("FAQView", new { count = count }); %>
</asp:Content>
