<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Position>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">编辑职务</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>编辑职务</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
<%= Html.Hidden("Id", Model == null ? 0 : Model.Id) %>
<p>名称：<%= Html.TextBox("Name") %></p>
<input type="submit" value="保存" />
<% } %>
</asp:Content>
