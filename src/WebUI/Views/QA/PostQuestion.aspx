<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Question>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">提问</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<% using (Html.BeginForm()) { %>
<%= Html.Hidden("Id", Model == null ? 0 : Model.Id) %>
<p>标题：<%= Html.TextBox("Title") %></p>
<p>分类：<%= Html.DropDownList("CategoryId") %></p>
<p>内容：<%= Html.TextArea("Body") %></p>
<p><%= Html.CheckBox("IsPublic") %> 公开</p>
<input type="submit" value="提交" />
<% } %>
</asp:Content>
