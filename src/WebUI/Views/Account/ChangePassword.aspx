<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">修改密码</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>修改密码</h2>
    <p><%: ViewData["Message"] %></p>
    <p>新密码至少需要 <%: ViewData["PasswordLength"] %> 个字符。</p>
    <%= Html.ValidationSummary() %>
    <% using (Html.BeginForm()) { %>
        <p>当前密码：<%= Html.Password("currentPassword") %></p>
        <p>新密码：<%= Html.Password("newPassword") %></p>
        <p>确认新密码：<%= Html.Password("confirmPassword") %></p>
        <p><input type="submit" value="修改密码" /></p>
    <% } %>
</asp:Content>
