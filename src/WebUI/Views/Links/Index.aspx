<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">链接</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>链接</h2>
<% Html.RenderAction("TopView"); Html.RenderAction("BottomView"); %>
</asp:Content>
