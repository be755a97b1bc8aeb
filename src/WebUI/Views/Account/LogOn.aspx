<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">登录</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>登录</h2>
    <p>请输入用户名和密码。没有账户？<%= Html.ActionLink("注册", "Register") %></p>
    <%= Html.ValidationSummary() %>
    <% using (Html.BeginForm("LogOn", "Account", new { returnUrl = Request.QueryString["ReturnUrl"] })) { %>
        <p>用户名：<%= Html.TextBox("userName") %></p>
        <p>密码：<%= Html.Password("password") %></p>
        <p><%= Html.CheckBox("rememberMe") %> 记住我</p>
        <p><input type="submit" value="登录" /></p>
    <% } %>
</asp:Content>
