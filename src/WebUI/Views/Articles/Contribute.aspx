<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<Article>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">我要投稿</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<h2>我要投稿</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
    <p>标题：<%= Html.TextBox("Title") %> <%= Html.ValidationMessage("Title") %></p>
    <p>分类：<%= Html.DropDownList("CategoryId", "请选择") %> <%= Html.ValidationMessage("CategoryId") %></p>
    <p>内容：<%= Html.TextArea("Body") %></p>
    <p>标题图片：<%= Html.TextBox("SubjectImage") %></p>
    <input type="submit" value="投稿" />
<% } %>
</asp:Content>
