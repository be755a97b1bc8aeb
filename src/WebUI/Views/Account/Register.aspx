<%@ Page Title="" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">注册</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>注册</h2>
    <p>密码至少需要 <%: ViewData["PasswordLength"] %> 个字符。</p>
    <%= Html.ValidationSummary() %>
    <% using (Html.BeginForm()) { %>
        <p>用户名：<%= Html.TextBox("userName") %> <%= Html.ValidationMessage("userName") %></p>
        <p>姓名：<%= Html.TextBox("name") %></p>
        <p>警号：<%= Html.TextBox("policeId") %></p>
        <p>部门：<%= Html.DropDownList("departmentId", (SelectList)ViewData["DepartmentId"], "") %></p>
        <p>密码：<%= Html.Password("password") %> <%= Html.ValidationMessage("password") %></p>
        <p>确认密码：<%= Html.Password("confirmPassword") %></p>
        <p><input type="submit" value="注册" /></p>
    <% } %>
</asp:Content>
